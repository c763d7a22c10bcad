/*
 * Holds the status, login state and in-memory download table that each platform bridge shares, and
 * answers the IGameServicesBridge queries from them. Subclasses start reads in StartDownload and
 * fill Download records through AddDownload, while callers poll GetDownloadStatus and fetch bytes
 * with GetDownloadedFile. The table is keyed by file id, so each file has at most one record at a
 * time.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class CGameServicesBridgeBase : MonoBehaviour, IGameServicesBridge {
	protected EServiceStatus m_Status;
	protected ELoginStatus m_LoginStatus;
	/// <summary>
	/// A later AddDownload for the same id replaces the record, so an older Download reference no
	/// longer changes what callers see.
	/// </summary>
	protected Dictionary<EFileId, Download> m_downloads;
	protected class Download {
		public EFileId fileId;
		public EDownloadStatus status;
		public byte[] data;
		public string fileName;
	}

	protected CGameServicesBridgeBase () {
		m_downloads = new Dictionary<EFileId, Download>();
	}
	
	#region implementation of IGameServicesBridge
	public abstract void Init();
	public abstract void Update();
	public abstract void Cleanup();
	public EServiceStatus GetStatus() { return m_Status; }
	public ELoginStatus GetLoginStatus() { return m_LoginStatus; }
	public bool IsLoggedIn() { return m_LoginStatus == ELoginStatus.LoggedIn; }
	/// <summary>
	/// Returns null for an unknown id; the Android bridge uses these names as cloud file names.
	/// </summary>
	public string FileIdToCommonFileName(EFileId fileId) {
		switch (fileId) {
			case EFileId.REGISTRY:
				return "registry";
			case EFileId.AUTOSAVE:
				return "savefile";
			default:
				Debug.LogError("unrecognized file ID " + fileId);
				return null;
		}
	}
	public abstract EGameServicesName GetServicesName();
	public virtual void LogIn() {}
	public virtual void LogOut() {}
	public virtual string GetLocalPlayerName() { return string.Empty; }
	protected Download AddDownload(EFileId fileId, string fileName, EDownloadStatus status, byte[] data = null) {
		Download d = new Download();
		d.fileId = fileId;
		// A null name falls back to the common name; for example, AUTOSAVE gives "savefile".
		d.fileName = (fileName == null) ? FileIdToCommonFileName(fileId) : fileName;
		d.status = status;
		d.data = data;
		// Overwrites any earlier record for the id.
		m_downloads[fileId] = d;
		return d;
	}
	protected Download GetDownload(EFileId fileId) {
		Download d;
		if (m_downloads.TryGetValue(fileId, out d)) {
			return d;
		} else {
			return null;
		}
	}
	protected Download GetDownloadByFilename(string fileName) {
		// Scans the table linearly; the first record with a matching name wins.
		foreach (var item in m_downloads) {
			if (item.Value.fileName == fileName)
				return item.Value;
		}
		return null;
	}
	public void RemoveDownload(EFileId fileId) {
		if (m_downloads.ContainsKey(fileId))
			m_downloads.Remove(fileId);
	}
	public abstract void StartDownload(EFileId fileId);
	public EDownloadStatus GetDownloadStatus(EFileId fileId) {
		Download d = GetDownload(fileId);
		if (d == null)
			return EDownloadStatus.NOT_DOWNLOADED;
		else
			return d.status;
	}
	public byte[] GetDownloadedFile(EFileId fileId) {
		Download d = GetDownload(fileId);
		if (d == null)
			return null;
		else
			return d.data;
	}
	/// <summary>
	/// Keeps the record but resets it, so GetDownloadStatus reports NOT_DOWNLOADED, the same as for
	/// an id with no record.
	/// </summary>
	public void DiscardDownloadedFile(EFileId fileId) {
		Download d = GetDownload(fileId);
		if (d != null) {
			d.data = null;
			d.status = EDownloadStatus.NOT_DOWNLOADED;
		}
	}
	public abstract void StoreFile(EFileId fileId, byte[] data);
	public abstract void RemoveFile(EFileId fileId);

	public virtual void ShowAchievements() {}
	public virtual void ShowLeaderboards() {}
	public virtual void SetAchievement(string achievementID, bool increment, float percentageIncrement) {}
	public virtual void SubmitLeaderboardTime(string leaderboardId, long timeInMiliseconds) {}
	public virtual void SubmitLeaderboardScore(string leaderboardId, long score) {}
	#endregion
}
