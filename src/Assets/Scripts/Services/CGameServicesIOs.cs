/*
 * Implements the services bridge for iOS as a stub: Init logs an error and sets the status to
 * Failed, GetServicesName reports IOS, and the update, cleanup and file methods do nothing.
 */
using UnityEngine;

public class CGameServicesIOs : CGameServicesBridgeBase
{
    //---------------------------------------------------------------------------//
    override public void Init()
    {
        Debug.LogError("GameServicesIOS: not supported on this platform");
        m_Status = EServiceStatus.Failed;
    }
    
    //---------------------------------------------------------------------------//
    override public void Update()
    {
    }

    //---------------------------------------------------------------------------//
    override public void Cleanup()
    {
    }

    //---------------------------------------------------------------------------//
    override public EGameServicesName GetServicesName()
    {
        // CAchievements checks this value to decide which id table to look up.
        return EGameServicesName.IOS;
    }
    
    //---------------------------------------------------------------------------//
    //FILE SERVICES
    override public void StartDownload(EFileId fileId)
    {
    }
    
    override public void StoreFile(EFileId fileId, byte[] data)
    {
    }
    override public void RemoveFile(EFileId fileId)
    {
    }

    
    
}
