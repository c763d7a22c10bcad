/*
 * Stores save files as gzip-compressed files in the app's persistent data folder and serves them
 * through the shared download table, with no login or online service. Reads and writes are
 * synchronous, so a download is already READY or NOT_FOUND when StartDownload returns. The static
 * file helpers work without an instance.
 */
using System;
using UnityEngine;
using System.IO;
using Ionic.Zlib;


public class CGameServicesLocal : CGameServicesBridgeBase {
	private string displayName;
	
	public CGameServicesLocal() : base() {}

	#region CGameServicesBridgeBase members
	public override void Init() {
		m_Status = EServiceStatus.Ready;
		m_LoginStatus = ELoginStatus.NotLoggedIn;
	}
	
	void OnApplicationPause(bool paused) {
	}
	
	public override void Update() {}
	
	public override void Cleanup() {}
	
	public override void LogIn() {}
	
	public override void LogOut() {}
	
	public override string GetLocalPlayerName() {
		// Returns the operating-system user name and keeps it in displayName.
		displayName = System.Environment.UserName;
		return displayName;
	}
	
	public override EGameServicesName GetServicesName() { return EGameServicesName.LOCAL; }
	
	private static string BuildLocalFilePath(EFileId fileId) {
		string filename = FileIdToFileName(fileId);
		// For REGISTRY this gives persistentDataPath + separator + "registry.sav".
		return Application.persistentDataPath + Path.DirectorySeparatorChar + filename;
	}
	
	public static string FileIdToFileName(EFileId fileId) {
		switch (fileId) {
		case EFileId.REGISTRY:
			return "registry.sav";
		case EFileId.AUTOSAVE:
			return "savefile.sav";
		default:
			Debug.LogError("unrecognized file ID " + fileId);
			return string.Empty;
		}
	}
	
	public override void StartDownload(EFileId fileId) {
		byte[] data = LoadLocalFile(fileId);
		// Any load failure, such as a missing file or bad gzip data, gives NOT_FOUND with null
		// data.
		AddDownload(fileId, FileIdToFileName(fileId), (data == null) ? EDownloadStatus.NOT_FOUND : EDownloadStatus.READY, data);
	}
	
	public override void StoreFile(EFileId fileId, byte[] contents) {
		StoreLocalFile(fileId, contents);
		// Registered as READY even if the disk write failed, since StoreLocalFile only logs
		// errors.
		AddDownload(fileId, FileIdToFileName(fileId), EDownloadStatus.READY, contents);
	}
	
	public override void RemoveFile(EFileId fileId) {
		RemoveLocalFile(fileId);
		DiscardDownloadedFile(fileId);
	}
	
	public static bool LocalFileExists(EFileId fileId) {
		Debug.Log("checking local file existence: " + BuildLocalFilePath(fileId));
		try {
			// Any exception during the check is reported as a missing file.
			return File.Exists(BuildLocalFilePath(fileId));
		} catch (Exception e) {
			return false;
		}
	}
	
	public static void RemoveLocalFile(EFileId fileId) {
		try {
			Debug.Log("removing local file: " + BuildLocalFilePath(fileId));
			File.Delete(BuildLocalFilePath(fileId));
		} catch (Exception e) {}
	}
	
	public static void StoreLocalFile(EFileId fileId, byte[] data) {
		try {
			Debug.Log("storing local file: " + BuildLocalFilePath(fileId));
			// FileMode.Create truncates an existing file, so each store replaces the whole
			// previous content.
			using (FileStream f = new FileStream(BuildLocalFilePath(fileId), FileMode.Create)) {
				using (GZipStream z = new GZipStream(f, CompressionMode.Compress)) {
					z.Write(data, 0, data.Length);
				}
			}
		} catch (Exception e) {
			Debug.LogError("error storing local file: " + e);
		}
	}
	
	public static byte[] LoadLocalFile(EFileId fileId) {
		try {
			Debug.Log("loading local file: " + BuildLocalFilePath(fileId));
			using (FileStream f = new FileStream(BuildLocalFilePath(fileId), FileMode.Open)) {
				using (GZipStream z = new GZipStream(f, CompressionMode.Decompress)) {
					MemoryStream m = new MemoryStream();
					byte[] buf = new byte[1024];
					// Reads 1024-byte chunks until Read returns zero, so data of any size is fully
					// decompressed.
					while (true) {
						int l = z.Read(buf, 0, 1024);
						if (l <= 0)
							break;
						m.Write(buf, 0, l);
					}
					return m.ToArray();
				}
			}
		} catch (Exception e) {
			// Returns null on any failure, which StartDownload treats as not found.
			Debug.Log("GameServicesLocal: error opening file: " + BuildLocalFilePath(fileId) + ": " + e.Message);
			return null;
		}
	}
	#endregion
}
