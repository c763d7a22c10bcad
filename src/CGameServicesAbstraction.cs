using UnityEngine;

using System.Collections;

using System.Collections.Generic;

/// <summary>
/// Wraps different store/cloud infrastructures to provide convenient,
/// unified API calls for the game.
/// The unified API can be used to:
/// 1) Get up and running on different platforms (Kindle, iOS, OSX, Android, PC..),
/// without having to change or maintain our game logic for each platform. This
/// script can be adapted so it supports all these platforms, while keeping the
/// same common API into which the game logic makes calls. For instance:
/// - iOS: This would wrap the GameKit APIs
/// - OSX: Would do the same as iOS
/// - Kindle: Would wrap GCQ (Game Circle Queries) and GC (Game Circle) APIs
/// - Android: Would wrap whatever cloud service we use there
/// - PC: Would wrap whatever cloud service we use there
/// 2) Encapsulate the various sub-entities required by each service, such as
/// downloadable files: for cloud saving and leaderboards.
/// 
/// The call chain for using this abstraction layer is:
/// - Scripts that interface with the service -> CGameServicesAbstraction.cs (this file) -> IGameServicesBridge.cs -> Specific implementation of the bridge (eg: CGameServicesAndroid.cs)
/// 
/// Usage notes:
/// - This will be accessed through static methods. The game will call CGameServicesAbstraction.X methods.
/// - The actual implementation is abstracted in the IGameServicesBridge object that this component adds to itself
/// - Don't keep references to the IGameServicesBridge objects outside this script, operate ALWAYS through the static methods.
/// </summary>
public class CGameServicesAbstraction : MonoBehaviour
{
	//----------------------------------------------------------------------
	// Fields
	//----------------------------------------------------------------------

	/// <summary>
	/// List of Steam leaderboard names that will be accessed in the game. The position in this list
	/// will be used as semi-arbitrary unique id to identify each leaderboard in Steam. This must match the
	/// order and names specified in the EParParams enum.
	/// </summary>
	public List<string> m_SteamLeaderboardNames = new List<string>();
	
	/// <summary>
	/// Client may specify whether to use Kindle servers for all game services.
	/// This should be true for Kindle and Android clients.
	/// </summary>
	public bool m_UseKindleCircle;
	
	/// <summary>
	/// Client may specify whether to use Steam servers for all game services.
	/// This should be true for SteamOSX, Linux and Windows Steam clients.
	/// </summary>
	public bool m_UseSteam;
	
	//----------------------------------
	// Private
	//----------------------------------
	
	// Our singleton instance
	private static CGameServicesAbstraction s_ActiveInstance = null;
	
	// The services bridge.
	private static IGameServicesBridge s_Bridge = null;
	
	/// <summary>
	/// Loaded from PlayerPrefs only when RequestInstance creates the object. A stored value of 1 or
	/// more means enabled, and a missing key defaults to enabled.
	/// </summary>
	public static bool s_CloudEnabled = true;
	
	//----------------------------------------------------------------------
	// Public
	//----------------------------------------------------------------------

	/// <summary>
	/// Get a reference to the currently active instance, if any.
	/// Never use this. Call RequestInstance() instead.
	/// </summary>
	public static CGameServicesAbstraction Instance
	{
		get
		{
			return s_ActiveInstance;
		}
	}

	/// <summary>
	/// Request the instance of CGameServicesAbstraction (which wraps the services,
	/// CloudSaving and Leaderboards).
	/// 
	/// If the object does not exist, will be created automatically.
	/// </summary>
	/// <returns>An instance, or null upon errors</returns>
	public static CGameServicesAbstraction RequestInstance()
	{
		if (s_ActiveInstance == null)
		{
			// First time we call this, create the instance to avoid bugs.
			// This call will invoke Awake on the new object

			GameObject go = new GameObject("_GameServicesAbstraction");
			// DontSave keeps this runtime object out of saved scenes.
			go.hideFlags = HideFlags.DontSave;
			// AddComponent runs Awake immediately, which already registers the component. This
			// assignment stores the same reference.
			s_ActiveInstance = go.AddComponent<CGameServicesAbstraction>();

			s_CloudEnabled = PlayerPrefs.GetInt("at_cloud_save_enabled", 1) >= 1;
		}

		// Return the new instance
		return s_ActiveInstance;
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		// We already have an instance and it is not us.
		if (s_ActiveInstance != null && s_ActiveInstance != this)
		{
			Debug.LogError("CGameServicesAbstraction: another instance already exists");
			return;
		}

		if (s_ActiveInstance == null)
		{
			s_ActiveInstance = this;
		}
		
		// Survives scene loads, including the switch to Scene_Abort.
		DontDestroyOnLoad(gameObject);
		
		Debug.Log("CGameServicesAbstraction: created (but no bridge yet!)");
	}

	public IEnumerator Start()
	{
		// Discard instance if it is not in use.
		if (s_ActiveInstance != this)
		{
			yield break;
		}

		s_Bridge = null;
		
		// Demo builds use the local bridge. Every other build uses the Android bridge.
		if (CTools.IsDemo())
        {
			s_Bridge = gameObject.AddComponent<CGameServicesLocal>(); 
        }
        else  
		{
			s_Bridge = gameObject.AddComponent<CGameServicesAndroid>(); 	
		}
		
		// If no bridge component could be added, show the error and go to the abort scene.
		if (s_Bridge == null)
		{
			GameShouter.SayError(CText.GetText("ERROR") + " (ERR_NO_BRIDGE)");
			Debug.LogError("CGameServicesAbstraction: could not decide on a bridge, this should never happen!");
			UnityEngine.SceneManagement.SceneManager.LoadScene("Scene_Abort");
			// Parks the coroutine for good so Init is never called on a null bridge.
			while (true)
			{
				yield return null;
			} 
		}
		
		// Initialize bridge
		s_Bridge.Init();
		
		// Then wait for it to init
		while (s_Bridge.GetStatus() != EServiceStatus.Ready && s_Bridge.GetStatus() != EServiceStatus.Failed)
		{
			// Polls once per physics step until Ready or Failed, with no timeout.
			yield return new WaitForFixedUpdate();
		}

		if (s_Bridge.GetStatus() == EServiceStatus.Failed)
		{
			Debug.LogError("CGameServicesAbstraction: bridge initialization failed");
			// The bridge stays assigned but not Ready, so the Ready()-guarded static calls keep
			// refusing.
			UnityEngine.SceneManagement.SceneManager.LoadScene("Scene_Abort");
			while (true)
			{
				yield return null;
			}
		}

		// Log in to service!
		s_Bridge.LogIn();

		// Then wait for login to be resolved one way or another
		while (s_Bridge.GetLoginStatus() == ELoginStatus.LoginInProgress)
		{
			yield return new WaitForFixedUpdate();
		}

		Debug.Log("CGameServicesAbstraction: ready with " + s_Bridge.GetServicesName());
	}
	
	/// <summary>
	/// This is an additional update pump to the one provided by default in 
	/// the bridge implementation. The update pump is always active, even before
	/// the bridge is instanced and after it has been destroyed. It also serves
	/// the purpose of being a default provider of an update pump in case of error.
	/// </summary>
	public void Update()
	{
		// Discard instance if it is not in use.
		if (s_ActiveInstance != this)
		{
			return;
		}

		// Once the bridge is instanced, redirect calls here to it.
		if (s_Bridge != null)
		{
			// Forwards the per-frame pump to the bridge once it exists.
			s_Bridge.Update();
		}
	}

	void OnDestroy()
	{
		if (s_ActiveInstance == this)
		{
			Debug.Log("CGameServicesAbstraction: destroyed");
			// Must run before s_ActiveInstance is cleared, because Cleanup returns early unless
			// this is the active instance.
			Cleanup();
			s_ActiveInstance = null;
		}
	}
	
	/// <summary>
	/// Clear up the bridge: remove it to save resources. Bridge must be reinstanced
	/// after calling this, although no benefit right now since this is not compatible
	/// with calling RequestInstance again later, which is what Awake does.
	/// </summary>
	private void Cleanup()
	{
		// Discard instance if it is not in use.
		if (s_ActiveInstance != this)
		{
			return;
		}

		if (s_Bridge != null)
		{
			s_Bridge.Cleanup();
			s_Bridge = null;
		}
	}

	#region STATIC INTERFACE

	//----------------------------
	// Login management
	//----------------------------

	/// <summary>
	/// Get the name for the service in use
	/// </summary>
	public static EGameServicesName GetServicesName()
	{
		// Ready() calls RequestInstance, so any static call guarded by it creates the service
		// object if it is absent. It stays false until Start has finished Init.
		if (!Ready())
			return EGameServicesName.NONE;

		return s_Bridge.GetServicesName();
	}

	/// <summary>
	/// Start login procedure in the service.
	/// </summary>
	public static bool LogIn()
	{
		if (!Ready())
		{
			Debug.LogWarning("CGameServices: LogIn(): bridge is not ready");
			return false;
		}

		// True only means login was started. Poll GetLoginStatus for the result.
		s_Bridge.LogIn();
		return true;
	}

	/// <summary>
	/// Start logout procedure in the service.
	/// </summary>
	public static void LogOut()
	{
		if (!Ready())
		{
			Debug.LogWarning("CGameServices: LogOut(): bridge is not ready");
			return;
		}

		s_Bridge.LogOut();
	}

	/// <summary>
	/// Returns whether there is a user currently logged in to
	/// the service.
	/// </summary>
	public static bool IsLoggedIn()
	{
		// Unlike Ready(), this checks the bridge directly and never creates the service object.
		if (s_Bridge == null)
		{
			Debug.LogWarning("CGameServices: LogOut(): no bridge");
			return false;
		}

		return s_Bridge.IsLoggedIn();
    }

    /// <summary>
    /// Gets the name of the currently logged in user in the current service.
    /// </summary>
    /// <returns></returns>
    public static string GetLocalPlayerName()
    {
        if (s_Bridge == null)
        {
            // Empty when no bridge exists. UserLoginNameWidget shows this as not logged in.
            return string.Empty;
        }

        return s_Bridge.GetLocalPlayerName();
    }

	/// <summary>
	/// Retrieves the current status of the login process in the service.
	/// </summary>
	/// <returns></returns>
	public static ELoginStatus GetLoginStatus()
	{
		if (s_Bridge == null)
		{
			// A missing bridge is reported as not logged in.
			return ELoginStatus.NotLoggedIn;
		}

		return s_Bridge.GetLoginStatus();
	}

	//------------------------------
	// Bridge status polling
	//------------------------------
		
	/// <summary>
	/// Returns the general status of the bridge
	/// </summary>
	public static EServiceStatus GetStatus()
	{
		if (s_Bridge == null)
		{
			// A missing bridge is reported as not initialized.
			return EServiceStatus.NotInitialized;
		}

		return s_Bridge.GetStatus();
	}

	/// <summary>
	/// Returns whether the bridge is available and usable
	/// </summary>
	public static bool Ready()
	{
		// Side effect: creates the service object on first use.
		RequestInstance();
		
		if (s_Bridge == null)
		{
			return false;
		}

		return s_Bridge.GetStatus() == EServiceStatus.Ready;
	}

	/// <summary>
	/// Returns whether we are awaiting a reply from the server currently.
	/// If this is true, don't start any other communication until we get a new
	/// Ready() == true response. Otherwise other calls may refuse to work.
	/// </summary>
	public static bool Busy()
	{
		// Also creates the service object on first use.
		RequestInstance();
		
		if (s_Bridge == null)
		{
			return false;
		}

		return s_Bridge.GetStatus() == EServiceStatus.Busy;
	}

	/// <summary>
	/// Download a file from the service. It may not be available immediately.
	/// Poll GetDownloadStatus(EFileId) to know if it is ready to use/charge.
	/// </summary>
	public static bool StartDownload(EFileId fileId)
	{
		if (!Ready())
		{
			Debug.LogWarning("CGameServices: StartDownload(): bridge is not ready");
			return false;
		}
		
		s_Bridge.StartDownload(fileId);
		return true;
	}

	/// <summary>
	/// Retrieve the status of a file download. See EDownloadStatus for additional comments.
	/// </summary>
	public static EDownloadStatus GetDownloadStatus(EFileId fileId)
	{
		// Busy is accepted so a download in flight can still be polled.
		if (Ready() || Busy())
			return s_Bridge.GetDownloadStatus(fileId);

		// Without a usable bridge the download is reported as an IO error.
		return EDownloadStatus.IO_ERROR;
	}

	/// <summary>
	/// Get whether a download of a cloud file has finished either succesfully or not.
	/// </summary>
	public static bool IsDownloadResolved(EFileId fileId)
	{
		// Reads the bridge directly, without Ready(). Failure outcomes (NOT_FOUND, NOT_READY,
		// IO_ERROR) also count as resolved. Any other status is still pending.
		if (s_Bridge == null)
			return false;

		EDownloadStatus status = s_Bridge.GetDownloadStatus(fileId);
		return status == EDownloadStatus.READY || status == EDownloadStatus.NOT_FOUND ||
			   status == EDownloadStatus.NOT_READY || status == EDownloadStatus.IO_ERROR;
	}

	/// <summary>
	/// Retrieve a file downloaded from the server. Can return the file even only 
	/// partially downloaded, so check the status with GetDownloadStatus before calling this.
	/// </summary>
	public static byte[] GetDownloadedFile(EFileId fileId)
	{
		if (Ready() || Busy())
			return s_Bridge.GetDownloadedFile(fileId);

		// Null when the bridge is neither Ready nor Busy.
		return null;
	}

	/// <summary>
	/// Release the memory of the bytestream downloaded with GetDownloadedFile(EFileId fileId).
	/// </summary>
	private void DiscardDownloadedFile(EFileId fileId)
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: DiscardDownloadedFile(): bridge is not ready");
			return;
		}

		s_Bridge.DiscardDownloadedFile(fileId);
	}

	/// <summary>
	/// Upload data to the cloud. 
	/// Name can be whatever you want, but for GameCircle it needs to be
	/// in the form AMZN_gc_{chosen_file_name}
	/// </summary>
	public static bool StoreFile(EFileId fileId, byte[] data)
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: StoreFile(): bridge is not ready");
			return false;
		}

		// True means the data was handed to the bridge, not that the upload finished.
		s_Bridge.StoreFile(fileId, data);
		return true;
	}

	/// <summary>
	/// Tell the service to discard whatever it might have stored before.
	/// </summary>
	public static void RemoveFile(EFileId fileId)
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: RemoveFile(): bridge is not ready");
			return;
		}

		s_Bridge.RemoveFile(fileId);
	}

	//---------------------------------------
	// Achievements & Leaderboards
	//---------------------------------------

	/// <summary>
	/// Display achievements UI
	/// </summary>
	public static void ShowAchievements()
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: ShowAchievements(): bridge is not ready");
			return;
		}

		s_Bridge.ShowAchievements();
	}

	/// <summary>
	/// Display leaderboards UI
	/// </summary>
	public static void ShowLeaderboards()
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: ShowLeaderboards(): bridge is not ready");
			return;
		}

		s_Bridge.ShowLeaderboards();
	}

	/// <summary>
	/// Try to increment an achievement
	/// </summary>
	public static void SetAchievement(string achievementID, bool increment, float percentageIncrement)
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: SetAchievement(): bridge is not ready");
			return;
		}

		s_Bridge.SetAchievement(achievementID, increment, percentageIncrement);
	}
	
	/// <summary>
	/// Add a user record in a leaderboard
	/// </summary>
	public static void SubmitLeaderboardTime(string leaderboardId, long timeInMiliseconds)
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: SubmitLeaderboardTime(): bridge is not ready");
			return;
		}

		s_Bridge.SubmitLeaderboardTime(leaderboardId, timeInMiliseconds);
	}
	
	/// <summary>
	/// Add a user record in a leaderboard
	/// </summary>
	public static void SubmitLeaderboardScore(string leaderboardId, long score)
	{
		if (!Ready())
		{
			Debug.LogError("CGameServices: SubmitLeaderboardScore(): bridge is not ready");
			return;
		}

		s_Bridge.SubmitLeaderboardScore(leaderboardId, score);
	}
	
	#endregion
}
