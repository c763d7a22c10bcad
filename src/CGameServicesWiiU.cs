/*
 * Stub bridge: Init marks it Failed and StoreFile throws, while inherited local downloads and
 * removals still work.
 */
using System;
using UnityEngine;


public class CGameServicesWiiU : CGameServicesLocal {
	public CGameServicesWiiU() : base() {}
	
	#region CGameServicesBridgeBase members
	public override void Init() {
		Debug.Log("GameServicesWiiU: not supported on this platform");
		m_Status = EServiceStatus.Failed;
	}
	
	public override EGameServicesName GetServicesName() { return EGameServicesName.WIIU; }
	
	public override void StoreFile(EFileId fileId, byte[] data) { throw new NotImplementedException("not running on a WiiU"); }
	#endregion
}
