/*
 * Stub bridge with no storage: Init marks it Failed and every file call does nothing, so
 * GetDownloadStatus always returns NOT_DOWNLOADED.
 */
using UnityEngine;


public class CGameServicesXboxOne : CGameServicesBridgeBase {
	public CGameServicesXboxOne() : base() {}
	
	#region CGameServicesBridgeBase members
	public override EGameServicesName GetServicesName() { return EGameServicesName.XBOXONE; }
	
	public override void Init() {
		Debug.LogError("not running on an Xbox");
		m_Status = EServiceStatus.Failed;
	}
	
	public override void Update() {}
	
	public override void Cleanup() {}
	
	public override void StartDownload(EFileId fileId) {}
	
	public override void StoreFile(EFileId fileId, byte[] data) {}
	
	public override void RemoveFile(EFileId fileId) {}
	#endregion
}
