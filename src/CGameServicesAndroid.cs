/*
 * Connects saves, achievements and leaderboards to Google Play Games, and extends the local file
 * bridge so each save is also written to disk. Init must run before LogIn. LogIn must succeed and
 * yield a saved-game client before StartDownload or StoreFile use the cloud; otherwise both fall
 * back to the local base implementation. Cloud reads finish asynchronously in
 * OnSavedGameOpenedForReading, which finds the pending Download by file name and fills it for
 * callers that poll GetDownloadStatus. Cloud writes share m_LastStoreRequestId with
 * OnApplicationPause, so a write that fails after a pause raises no saving error.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;


public class CGameServicesAndroid : CGameServicesLocal {
	/// <summary>
	/// Set only by a successful LogIn and cleared by LogOut; while it is null, StartDownload and
	/// StoreFile stay local.
	/// </summary>
	ISavedGameClient m_savedGameClient = null;
	/// <summary>
	/// Set when a cloud write fails outside a pause; the next successful write clears it and the
	/// on-screen error.
	/// </summary>
	bool m_savingError = false;
	/// <summary>
	/// Shared by all achievements: the first failed report sets it and schedules one delayed retry,
	/// and a failure while it is set clears it without retrying again.
	/// </summary>
	bool m_retryingAchievement = false;
	protected Dictionary<string, Download> downloadsByFilename = null;
	/// <summary>
	/// Remembered so that OnSavedGameOpenedForReading can load the local copy when the callback
	/// gives no usable file name.
	/// </summary>
	protected EFileId lastFileId;
	/// <summary>
	/// A fresh id is made for each cloud write that passes the availability checks, and the write
	/// callbacks compare it with m_PausedDuringRequestId.
	/// </summary>
	private Guid m_LastStoreRequestId = new Guid();
	/// <summary>
	/// Copied from m_LastStoreRequestId on pause, so equality means no newer write has started
	/// since the app was paused.
	/// </summary>
	private Guid m_PausedDuringRequestId = new Guid();

	public CGameServicesAndroid() : base() {}

	#region implementation of abstract members
	public override void Init() {
		// Stays Initializing until activation ends in Ready, or in Failed with the abort scene
		// loaded.
		m_Status = EServiceStatus.Initializing;
		var config = new PlayGamesClientConfiguration.Builder();
		// Saved-game access is enabled because StartDownload and StoreFile depend on the
		// saved-game client fetched in LogIn.
		config.EnableSavedGames();
		var Config = config.Build();
		PlayGamesPlatform.InitializeInstance(Config);
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate makes this platform Social.Active, which the Social.* calls below rely on.
		PlayGamesPlatform activatedInstance = PlayGamesPlatform.Activate();
		if (activatedInstance == null) {
			Debug.LogError("CGameServicesAndroid: PlayGamesPlatform.Activate() failed");
			m_Status = EServiceStatus.Failed;
			GameShouter.SayError(CText.GetText("ERROR") + " (ERR_GOOGLE_PLAY_UNAVAILABLE)");
			SceneManager.LoadScene("Scene_Abort");
			return;
		}
		m_Status = EServiceStatus.Ready;
	}
	
	public override EGameServicesName GetServicesName() {
		return EGameServicesName.ANDROID;
	}

	public override void LogIn() {
		m_LoginStatus = ELoginStatus.LoginInProgress;
		// Authentication completes asynchronously. A success without a saved-game client shows an
		// error and leaves the status at LoginInProgress.
		Social.localUser.Authenticate(
			(bool success) => {
				if (success) {
					m_savedGameClient = PlayGamesPlatform.Instance.SavedGame;
					if (m_savedGameClient == null) {
						Debug.LogError("CGameServicesAndroid: PlayGamesPlatform.Instance.SavedGame is null");
						GameShouter.SayError(CText.GetText("ERROR") + " (ERR_CANT_ACCESS_SAVED_GAMES)");
					} else
						m_LoginStatus = ELoginStatus.LoggedIn;
				} else
					m_LoginStatus = ELoginStatus.NotLoggedIn;
			}
		);
	}
	
	public override void LogOut() {
        if (PlayGamesPlatform.Instance != null)
		    PlayGamesPlatform.Instance.SignOut();
		m_savedGameClient = null;
		m_LoginStatus = ELoginStatus.NotLoggedIn;
	}
	
	public override string GetLocalPlayerName() {
		return Social.localUser.userName;
	}
	
	public override void SetAchievement(string achievementID, bool increment, float percentageIncrement) {
		if (PlayGamesPlatform.Instance == null) {
			Debug.Log("CGameServicesAndroid: PlayGamesPlatform not instantiated, ignoring achievement");
			return;
		}
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			Debug.Log("CGameServicesAndroid: Google Play Games not authenticated, ignoring achievement");
			return;
		}

        // For a plain unlock this value is not sent, since 100 is reported instead.
        float totalProgress = percentageIncrement;  
        if (increment)
        {
            // The Google implementation is needed to read step counts; under any other
            // Social.Active only percentageIncrement is reported.
            var playGamesPlatform = Social.Active as PlayGamesPlatform;
            if (playGamesPlatform != null)
            {
                var achievement = playGamesPlatform.GetAchievement(achievementID);
                if (achievement != null)                 {
                    // Adds the current completion as a percentage: with 3 of 10 steps and
                    // percentageIncrement 5, totalProgress is 5 + 30 = 35.
                    totalProgress += achievement.CurrentSteps / (float)achievement.TotalSteps * 100;
                    Debug.Log("CGameServicesAndroid: Recalculating totalProgress for " + achievementID + " --- achievement: " + achievement + ", achievement.CurrentSteps: " + achievement.CurrentSteps + ", achievement.TotalSteps: " + achievement.TotalSteps + ", percentageIncrement: " + percentageIncrement + ", totalProgress: " + totalProgress);
                }
            }
        }

		Debug.Log("CGameServicesAndroid: Gonna report progress for " + achievementID + " --- increment: " + increment + ", percentageIncrement: " + percentageIncrement + ", totalProgress: " + totalProgress);
		if (increment) {
			// Reports the summed percentage; a failed report leads to at most one delayed retry
			// through SetAchievementLater.
			Social.ReportProgress(achievementID, totalProgress,
			(bool success) => {
				if (!success) {
					Debug.LogError("CGameServicesAndroid: ERR_CANT_WRITE_ACHIEVEMENT, m_retryingAchievement: " + m_retryingAchievement);
					if (m_retryingAchievement)
						m_retryingAchievement = false;
					else {
						m_retryingAchievement = true;
						// The retry passes the original increment, so SetAchievement recomputes
						// totalProgress from the step counts current at that time.
						StartCoroutine(SetAchievementLater(achievementID, increment, percentageIncrement));
					}
				}
			});
		} else
			Social.ReportProgress(achievementID, 100.0,
				(bool success) => {
					if (!success) {
						Debug.LogError("CGameServicesAndroid: ERR_CANT_WRITE_ACHIEVEMENT, m_retryingAchievement: " + m_retryingAchievement);
						if (m_retryingAchievement)
							m_retryingAchievement = false;
						else {
							m_retryingAchievement = true;
							StartCoroutine(SetAchievementLater(achievementID, increment, percentageIncrement));
						}
					}
				});
	}
	
	/// <summary>
	/// Waits ten seconds, then repeats the whole SetAchievement call, including the authentication
	/// checks.
	/// </summary>
	private IEnumerator SetAchievementLater(string achievementId, bool increment, float percentageIncrement) {
		yield return new WaitForSeconds(10);
		SetAchievement(achievementId, increment, percentageIncrement);
	}
	
	public override void SubmitLeaderboardTime(string leaderboardId, long timeInMilliseconds) {
		if (PlayGamesPlatform.Instance == null) {
			Debug.Log("CGameServicesAndroid: PlayGamesPlatform not instantiated, ignoring leaderboard");
			return;
		}
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			Debug.Log("CGameServicesAndroid: Google Play Games not authenticated, ignoring leaderboard");
			return;
		}
		// The millisecond time is reported as the raw score value.
		Social.ReportScore(timeInMilliseconds, leaderboardId, (bool success) => {
			if (!success)
				GameShouter.SayError(CText.GetText("ERROR") + " (ERR_CANT_WRITE_SCORE)");
		});
	}
	
	public override void SubmitLeaderboardScore(string leaderboardId, long score) {
		if (PlayGamesPlatform.Instance == null)
			return;
		// A failed report shows ERR_CANT_WRITE_SCORE and is not retried.
		Social.ReportScore(score, leaderboardId, (bool success) => {
			if (!success)
				GameShouter.SayError(CText.GetText("ERROR") + " (ERR_CANT_WRITE_SCORE)");
		});
	}
	 
	public override void ShowAchievements() {
		Social.ShowAchievementsUI();
	}
	
	public override void ShowLeaderboards() {
		Social.ShowLeaderboardUI();
	}
	
	public override void StartDownload(EFileId fileId) {
		lastFileId = fileId;
		// A nonzero flag is used only once: it is reset and saved before the local copy loads, so
		// the next call tries the cloud again.
		if (PlayerPrefs.GetInt("gpg_unresolved_conflict", 0) >= 1)
		{
			Debug.LogWarning("CGameServicesAndroid: had unresolved GPG conflict last time; trying local copy instead");
			PlayerPrefs.SetInt("gpg_unresolved_conflict", 0);
			PlayerPrefs.Save();
			base.StartDownload(fileId);
			return;
		}
		// With cloud disabled, no login or no saved-game client, the local file loads
		// synchronously instead.
		if (!CGameServicesAbstraction.s_CloudEnabled || m_LoginStatus == ELoginStatus.NotLoggedIn || m_savedGameClient == null) {
			Debug.LogWarning("CGameServicesAndroid: StartDownload: Google Play Games not available (probably not allowed by player), going local");
			base.StartDownload(fileId);
			return;
		}

		// Cloud files use the common names without extension, not the local .sav names.
		string filename = FileIdToCommonFileName(fileId);
		// With a message box the player resolves conflicts; otherwise the original copy, shown as
		// remote in the dialog, wins automatically.
		if (PrestarterScript.messageBox) {
			m_savedGameClient.OpenWithManualConflictResolution(filename, DataSource.ReadNetworkOnly, false, (resolver, original, originalData, unmerged, unmergedData) => {
					string unmergedText = CText.GetText("CLOUD_LOCAL") + System.Environment.NewLine + unmerged.LastModifiedTimestamp.ToShortDateString() + " " + unmerged.LastModifiedTimestamp.ToShortTimeString();
					string originalText = CText.GetText("CLOUD_REMOTE") + System.Environment.NewLine + original.LastModifiedTimestamp.ToShortDateString() + " " + original.LastModifiedTimestamp.ToShortTimeString();
					string disableText = CText.GetText("CLOUD_DISABLE");
					// The returned button text is compared with the two timestamp labels to pick
					// that metadata; any other result disables cloud saving and loads the local
					// file.
					PrestarterScript.messageBox.Show(CText.GetText("CLOUD_CONFLICT"), CText.GetText("CLOUD_CHOOSE_RESOLUTION"), (result) => {
							if (result == unmergedText)
								resolver.ChooseMetadata(unmerged);
							else if (result == originalText)
								resolver.ChooseMetadata(original);
							else {
								// Disabling cloud is also saved to PlayerPrefs, so later
								// StartDownload and StoreFile calls go local.
								CGameServicesAbstraction.s_CloudEnabled = false;
								PlayerPrefs.SetInt("at_cloud_save_enabled", 0);
								PlayerPrefs.Save();
								base.StartDownload(fileId);
							}
						}, disableText, unmergedText, originalText);
				}, OnSavedGameOpenedForReading);
		} else {
			m_savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseOriginal, OnSavedGameOpenedForReading);
		}
		// Registered after the open request; the read callback finds this entry by file name, and
		// a later call for the same file id replaces it.
		Download d = AddDownload(fileId, filename, EDownloadStatus.DOWNLOADING);
		if (null == downloadsByFilename)
			downloadsByFilename = new Dictionary<string, Download>();
		downloadsByFilename[filename] = d;
	}
	
	public void OnSavedGameOpenedForReading(SavedGameRequestStatus status, ISavedGameMetadata game) {
		// Each case where the file can't be identified falls back to loading the local copy of
		// lastFileId.
		if (null == game) {
			Debug.LogError("CGameServicesAndroid: got null instead of ISavedGameMetadata object");
			base.StartDownload(lastFileId);
			return;
		}
		Download d = GetDownloadByFilename(game.Filename);
		if (null == d) {
			Debug.LogWarning("CGameServicesAndroid: received unexpected download: " + game.Filename);
			base.StartDownload(lastFileId);
		} else if (status == SavedGameRequestStatus.Success) {
			Debug.Log("CGameServicesAndroid: file opened: " + game.Filename);
			// handle reading or writing of saved game.
			m_savedGameClient.ReadBinaryData(game,
				(readStatus, data) => {
					if (readStatus == SavedGameRequestStatus.Success) {
						Debug.Log("CGameServicesAndroid: file read successfully: " + game.Filename + " (" + data.Length + " bytes)");
						// handle processing the byte array data
						if (data.Length > 0) {
							d.status = EDownloadStatus.READY;
							d.data = data;
						} else {
							Debug.Log("CGameServicesAndroid: Cloud file is empty, loading local file");
							base.StartDownload(d.fileId);
						}
					} else
						d.status = EDownloadStatus.IO_ERROR;
				}
			);
		} else {
			d.status = EDownloadStatus.IO_ERROR;
		}
	}
	
	public override void StoreFile(EFileId fileId, byte[] data) {
		Debug.Log("CGameServicesAndroid: START Registry status: " + Registry.GetStatus());
		Debug.Log("CGameServicesAndroid: START StoreFile status: " + m_Status);
		// The local copy is written first and registered as READY, so the save is kept even when
		// the cloud write is skipped or fails.
		base.StoreFile(fileId, data);
		// Busy skips only the cloud part; the local write above has already happened.
		if (m_Status == EServiceStatus.Busy) {
			Debug.LogError("CGameServicesAndroid: still busy with previous request");
			return;
		}
		if (!CGameServicesAbstraction.s_CloudEnabled || m_LoginStatus == ELoginStatus.NotLoggedIn || m_savedGameClient == null) {
			Debug.LogWarning("CGameServicesAndroid: StoreFile: Google Play Games not available (probably not allowed by player), going local");
			return;
		}
		// The new id tags this write, so the callbacks can tell whether a pause happened while it
		// ran.
		m_LastStoreRequestId = Guid.NewGuid();
		string filename = FileIdToCommonFileName(fileId);
		Debug.Log("CGameServicesAndroid: storing file: " + filename + " (" + data.Length + " bytes)");
				// Any conflict is resolved automatically in favour of the unmerged version before
				// the commit replaces the data.
				m_savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseUnmerged, 
			(SavedGameRequestStatus status, ISavedGameMetadata game) => {
				if (status == SavedGameRequestStatus.Success) {
					Debug.Log("CGameServicesAndroid: file opened successfully: " + filename);
					// handle reading or writing of saved game.
					SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
					// An update with no fields set changes only the data.
					SavedGameMetadataUpdate updatedMetadata = builder.Build();
					m_savedGameClient.CommitUpdate(game, updatedMetadata, data, 
						(writeStatus, game2) => {
							if (writeStatus == SavedGameRequestStatus.Success) {
								Debug.Log("CGameServicesAndroid: file written successfully: " + filename);
								if (m_savingError) {
									m_savingError = false;
									GameShouter.ClearError();
								}
							} else {
								Debug.Log("CGameServicesAndroid: error writing file: " + filename + ": " + writeStatus);
                                // After a pause during this write, the failure doesn't set
                                // m_savingError.
                                if (m_PausedDuringRequestId == m_LastStoreRequestId)
                                {
                                    Debug.Log("CGameServicesAndroid: process was paused during this save; not shouting error, it will be retried on registry change anyway");
                                } else
								    m_savingError = true;
							}
							// Ready is restored however the write ends.
							m_Status = EServiceStatus.Ready;
						});
				} else {
					Debug.Log("CGameServicesAndroid: error opening file for writing: " + filename + ": " + status);
                    if (m_PausedDuringRequestId == m_LastStoreRequestId)
                    {
                        Debug.Log("CGameServicesAndroid: process was paused during this save; not shouting error, it will be retried on registry change anyway");
                    } else
					    m_savingError = true;
					m_Status = EServiceStatus.Ready;
				}
			});
		// Registered at once with the new data, before the asynchronous cloud write completes.
		AddDownload(fileId, filename, EDownloadStatus.READY, data);
	}

    /// <summary>
    /// Unity calls this on pause and resume; only pausing is recorded.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause) {
            m_PausedDuringRequestId = m_LastStoreRequestId;
        }
    }
	#endregion
}
