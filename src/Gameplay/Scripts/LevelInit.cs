/*
 * Bootstraps each scene through a single CLevelInit component and runs everything from scene load
 * until the player gets control. Awake claims the static s_Instance, applies quality, screen and
 * input settings, creates helper objects and GUI, and starts GetStoredData, which restores
 * registry preferences and then sets m_StoredDataRestored. The Start coroutine waits for that
 * flag. It then sets up generated missions, loads a saved game when asked, fades in, hides the
 * loader scene and hands control to the player. Most static accessors read fields through
 * s_Instance, so they expect the singleton to exist. Destroying the singleton runs
 * ResetAllStaticVars, which clears shared static state in many gameplay and GUI classes, and scene
 * changes go through LoadScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/*=====================================================================================
  TYPEDEFS
=====================================================================================*/
/// <summary>
/// states returnable after mission end
/// </summary>
public enum EMissionDoneResult
{
	NONE,					// no result yet: the mission is in progress
	/// <summary>
	/// Shares value 0 with NONE, so the two names compare equal and a mission with no result reads
	/// as in progress.
	/// </summary>
	IN_PROGRESS = NONE,
	WON,
	LOST,
	WON_OPERATORS_REACHED_EXIT_ZONE,
	WON_ALL_EXPLOSIVES_DEFUSED,
	WON_MAIN_TARGET_KILLED,
	WON_POSITION_HELD,
	FAIL_OPERATOR_KILLED,
	FAIL_ALL_OPERATORS_INCAPACITATED,
	OBJECTIVE_FAILED
}
/// <summary>
/// Number of different generated missions
/// </summary>
public enum EGeneratedMissionType
{
	RANDOM,
	/// <summary>
	/// Shares value 0 with RANDOM, which shifts the rest to ESCAPE_AND_EVASION = 1 up to
	/// SEARCH_AND_DESTROY = 4.
	/// </summary>
	KILL_ENEMIES = 0,
	ESCAPE_AND_EVASION,
	HOLD_POSITION,
	MOVE_THROUGH,
	SEARCH_AND_DESTROY,
	/// <summary>
	/// Equals 5, the number of distinct values counted from 0.
	/// </summary>
	MAX
}
/// <summary>
/// List of available game languages
/// </summary>
public enum EGameLanguage
{
	/// <summary>
	/// Member names are stored as text under DefaultPlayer_Prefs_Language via ToString and matched
	/// by exact name in SetCurrGameLanguage, so renaming a member changes which stored preferences
	/// are recognized.
	/// </summary>
	ENGLISH,
	FRENCH,
	GERMAN,
	SPANISH,
	CZECH,
	RUSSIAN,
	ITALIAN,
	CHINESE
}
/// <summary>
/// General stuff:
/// - ressource management and initialization
/// - startup screen ticker
/// - crappy level progress system
/// </summary>
public class CLevelInit : MonoBehaviour
{
	/// <summary>
	/// Reference values for the scaling factors in PossiblyDelayedInitialization: a screen at 150
	/// DPI and 1366 pixels wide gives both factors 0.25.
	/// </summary>
	private const float BASE_DEVICE_DPI = 150.0f;
	private const float BASE_DEVICE_WIDTH = 1366.0f;

	public GameObject m_SpecialStrategyCam = null;
	/// <summary>
	/// Bounds handed out by GetOvrhdCamLevelValues, set per scene in the inspector.
	/// </summary>
	public Vector2 m_OverheadCamLevelMax = new Vector2(32, 43);
	public Vector2 m_OverheadCamLevelMin = new Vector2(-22, -23);
	public CCameraStrategy.EInitialCameraRot m_StrategyCameraInitialRotation = CCameraStrategy.EInitialCameraRot.DEG_245;

	public CGeneratedMissionDef m_DebugGeneratedMission = null;
	CGeneratedMissionDef m_CurrGeneratedMissionDef = null;

	/// <summary>
	/// Hidden in the inspector and read only in debug builds, where it makes Start load the saved
	/// game as if CTransLevelData had requested it.
	/// </summary>
	[HideInInspector]
	public bool m_DebugLoadSaveOnInit = false;
	public bool m_DebugSkipDatapad = false;
	public bool m_DebugInfiniteAP = false;
	public bool m_DebugInfiniteMoveDist = false;
	public bool m_ShowInvisibleChars = false;
	public bool m_ShowTutorialHints = false;
	public bool m_ShowFPS = false;
	public bool m_SkyboxAlwaysOn = false;
	public bool m_ForceIndoorCamera = false;

	//stores which level has been loaded after an interlevel loader splash
	//corresponds with CLoaderScene.s_Status
	int m_LevelIdx = -1;
	int m_CampaignIdx = -1;

	/// <summary>
	/// Passed to CTurnManager.EnableTurnMode in Start and reported inverted by
	/// LevelStartedInFreeMode.
	/// </summary>
	bool m_StartInTurnMode = true;

	EGeneratedMissionType m_GeneratedMissionType = EGeneratedMissionType.RANDOM;
	/// <summary>
	/// Seeded from CTransLevelData in PossiblyDelayedInitialization and switched on by
	/// InitGeneratedMissions for debug or restored generated missions.
	/// </summary>
	bool m_IsGeneratedMission = false;

	EGameLanguage m_CurrentLanguage = EGameLanguage.ENGLISH;

	//DPI factor
	float m_DPIFactor = 1.0f;
	float m_ScreenFactor = 1.0f;

	/// <summary>
	/// Set when Start loads a saved game; together with the bootcamp it lets enemy buttons show
	/// right away.
	/// </summary>
	bool m_GameWasRestored = false;
	/// <summary>
	/// Set on quit; IsGameQutting reports it, or true when no instance exists.
	/// </summary>
	bool m_GameIsQuitting = false;

	public static CLevelInit s_Instance = null;

	int m_NextSceneCampIdx = -1;
	int m_NextSceneIdx = -1;

	//Is level ready (all importand objecs have been created and initialized)?
	bool m_LevelReadyToRun = false;

	/// <summary>
	/// Set once Start finds a loader scene to hide.
	/// </summary>
	bool m_RunFromLoader = false;

	//level done state
	EMissionDoneResult m_MissionDone;

	bool m_VeteranModeEnabled = false;
	bool m_EnhGFXModeEnabled = false;

	/// <summary>
	/// Counts InitialGameFadeInCor runs, so the mission timestamp text shows only on the first one.
	/// </summary>
	int m_LevelInitedTimes = 0;
		
	/// <summary>
	/// Skybox captured at the end of Start's setup and restored by EnableSkybox(true).
	/// </summary>
	Material m_OrigSkyboxMax = null;

	float m_LevelStartTime = 0.0f;
	float m_LevelStartRealTime = 0.0f;
	float m_LastLevelTimeRefresh = 0.0f;
	/// <summary>
	/// Zero until Start hands control over; IsLevelInSaveableState and the resume handling treat
	/// zero as "no control yet".
	/// </summary>
	float m_TimePlayerGotControls = 0.0f;

	/// <summary>
	/// Movement restriction for hold-position missions: InitGeneratedMissions sets a center and a
	/// radius of 20 units, while ResetAllStaticVars clears only the flag.
	/// </summary>
	static bool s_MoveOnlyInsideArea = false;
	static Vector3 s_MoveAreaCenter;
	static float s_MoveAreaMaxDistFromCenter = 0.0f;

	// keeps track of whether textures for loading screens are laoded
	private static bool s_LoadingInited = false;

	//build version
	private static float m_BuildVersion = 0.31f;
	/// <summary>
	/// Appended to the version string by GetBuildVersion only when above zero.
	/// </summary>
	private static int m_BuildVersionAlt = 0;

	public static bool s_InitActive	= false;

	bool m_GameIsBeingLoaded = false;

	/// <summary>
	/// Set at the end of GetStoredData; Start waits on it, so nothing after that wait runs before
	/// preferences and texts are restored.
	/// </summary>
	bool m_StoredDataRestored = false;

	string m_AndroidBundleId = string.Empty;
	string m_GameVersion = string.Empty;

	/// <summary>
	/// The match is not anchored, so any loaded scene name containing Scene_, digits, underscore,
	/// digits counts as playable, including the bootcamp Scene_0_0.
	/// </summary>
	private static Regex s_PlayableLvlNamePattern = new Regex("Scene_[0-9]+_[0-9]+.*");

	//Needed if the component is enabled after the start is already executed
	bool m_needDelayedInit = false;

	/// <summary>
	/// Gets the initial position of the overhead camera at the start of the mission.
	/// </summary>
	/// <returns>The initial overhead camera position.</returns>
	public static Vector3 GetInitMapCamPos()
	{
		// Looks for the operator under the _Characters parent first, then by name alone; one of
		// them has to exist, since its transform is read right after.
		GameObject charPrefab = GameObject.Find ("_Characters/Operator1");
		if (!charPrefab) 
		{
			charPrefab = GameObject.Find("Operator1");
		}

		Vector3 pos = charPrefab.transform.position;

		// Keeps the operator's x and z and puts the camera at a fixed height of 35.
		return new Vector3(pos.x, 35.0f, charPrefab.transform.position.z);
	}
	
	/// <summary>
	/// Gets the LevelInit singleton object. DOES NOT INITIALIZE THE OBJECT, which means it can return NULL!
	/// </summary>
	/// <returns>The singleton.</returns>
	public static CLevelInit Instance()
	{
		return s_Instance;
	}

	/// <summary>
	/// Requests the LevelInit singleton object. If it already exists, it is returned. Otherwise it is created (but not intialized, yet).
	/// </summary>
	/// <returns>The singleton.</returns>
	public static CLevelInit RequestInstance()
    {
    	// Creates a fresh _LevelInit object only when none exists; AddComponent runs its Awake,
    	// which registers it and performs the full initialization.
    	if (s_Instance == null) 
    	{
			GameObject obj = new GameObject( "_LevelInit" );
			s_Instance = obj.AddComponent<CLevelInit>();
		}
		return s_Instance;
	}

	public static bool IsLevelInSaveableState()
	{
		// All must hold: the player has control (time above zero), the level is playable and not
		// the bootcamp, the turn manager waits for player input, and no mission-end text is shown.
		return GetTimePlayerGotControls() > 0.0f
			   && IsPlayableLvl() && !IsLevelBootcamp()
			   && CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION
			   && !CGUIHUD.IsMissionEndTextVisible();
	}

	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	void OnApplicationPause(bool pause)
	{
		Debug.Log("CLevelInit.OnApplicationPause() invoked");

		// Pause handling is skipped entirely in the Windows editor and on PS3.
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.PS3)
		{
			return;
		}

		// Also skipped while screen touches are not being processed.
		if (!CControls.CanProcessScreenTouches())
		{
			return;
		}

		// On pause the game is saved when the level allows it, the focus-lost flag is persisted
		// and scaled time is frozen.
		if (pause)
		{
			if (IsLevelInSaveableState())
			{
				Debug.Log("CLevelInit: triggering on-pause save");
				CSaveGame.Save(false);
			}
			
			Registry.StoreBool("DefaultPlayer_AT_FocusLost", true);
			Time.timeScale = 0;
		}
		else
		{
			Registry.StoreBool("DefaultPlayer_AT_FocusLost", false);
			Time.timeScale = 1;
			
		    // Reopens the datapad on resume only in running gameplay with no datapad, menu, equip
		    // screen, talk or mission text already on screen.
		    if (GetTimePlayerGotControls() > 0.0f &&
				IsPlayableLvl() && 
		        !CGUIDatapad.IsDatapadActive() &&
		        IsLevelReadyToRun() &&
		        !CGUIIngameMenu.IsInGameMenuActive() &&
		        !CGUIEquipScreen.IsEquipScreenActive() &&
		        !CGUICharIngameTalk.IsActive() && 
				!CGUIHUD.IsMissionTextVisible() &&
		        !CGUIHUD.IsMissionEndTextVisible() &&
		        IsLevelReadyToRun())
		    {
			    //We have to delay the datapad opening.
				//Otherwise the call is ignored sometimes.
			    StartCoroutine(EnableDatapadDelayed(true, CGUIDatapad.OpeningContext.FromGame));
		    }
		}
	}
	
	private IEnumerator EnableDatapadDelayed(bool state, CGUIDatapad.OpeningContext ctxt)
	{
		// Uses scaled time, which runs again because resume set timeScale back to 1 before
		// starting this.
		yield return new WaitForSeconds(0.05f);
		CGUIDatapad.OpenDatapad(ctxt);
	}
	
	/// <summary>
	/// Raises the application quit event.
	/// </summary>
	void OnApplicationQuit()
	{
		// Set before the demo check, so it stays true even when the quit is cancelled.
		m_GameIsQuitting = true;
		
		// In a demo, quitting from a playable level is cancelled and the player is sent to the
		// main menu instead.
		if (CTools.IsDemo() && IsPlayableLvl())
		{
			Application.CancelQuit();
			LoadMainMenu();
		}
	}
	
	void OnDestroy()
	{
		// Only the registered singleton resets shared state; a duplicate removed in Awake leaves
		// it alone.
		if (s_Instance == this)
		{
			Debug.Log("CLevelInit.OnDestroy(): singleton instance removed");
			ResetAllStaticVars();
		}
	}
	
	public static void ResetAllStaticVars()
	{
		// Unity's overloaded check also catches a destroyed but non-null reference; the message is
		// only logged and the reset goes on.
		if (s_Instance == null || !s_Instance)
		{
			Debug.Log("CLevelInit.ResetAllStaticVars(): no instance exists (this is normal if the level is run standalone)");
		}
		
		// Only the flag is cleared; the move-area center and radius keep their values until
		// InitGeneratedMissions sets them again.
		s_MoveOnlyInsideArea = false;
		
		// General classes with static vars
		CObjectList.ResetStaticVars();
		CGamepadControls.ResetVars();
		CEnhancedGFXFeature.ClearList();
		CCharToCharInteraction.ClearLists();
		CCharacterSpawner.ClearList();
		CKillTrigger.ClearList();
		CArmory.ClearList();
		CStats.ClearList();
		CCharAnimation.ResetStaticVars();
		CConditions.Clear();
		CMortarExplosion.ResetStaticVars();
		CGUIFlyOutText.ResetVars();
		CDebugMessaging.ResetInstance();
		CCharacterManager.ResetStaticVars();
		CGUIIntelPOI.ResetStaticVars();
		CDebugKeyboard.ResetInstance();
		
		// GUI classes with static vars
		CTurnManager.ResetStatVars();
		CGUIWeaponBar.ResetStaticVars();
		CGUITutorialHints.ResetStaticVars();
		CGUITurnProgressBar.ResetStaticVars();
		CGUIPlacementGhostLabel.ResetStaticVars();
		CGUIPOITree.ResetStaticVars();
		CGUIOptions.ResetStaticVars();
		CGUIMainMenu.ResetStaticVars();
		CGUIIngameMenu.ResetStaticVars();
		CGUIHUD.ResetStaticVars();
		CCharFloatName.ResetStaticVars();
		CGUIHPBar.ResetStaticVars();
		CGUIGameInfo.ResetStaticVars();
		CGUIGame.ResetStaticVars();
		CGUIFPSLabel.ResetStaticVars();
		CGameEvents.ResetStaticVars();
		CGUIEquipScreen.ResetStaticVars();
		CGUIEnemyPanel.ResetStaticVars();
		CGUIEnemyButton.ResetStaticVars();
		CGUIEndTurn.ResetStaticVars();
		CGUIDebugMenu.ResetStaticVars();
		CGUICtrlHints.ResetStaticVars();
		CGUICharPortrait.ResetStaticVars();
		CGUICharIngameTalk.ResetStaticVars();
		CGUIArmory.ResetStaticVars();
		CGUIActCharPanel.ResetStaticVars();
		CGUIAPPoints.ResetStaticVars();
		
		//Functional classes with static vars
		CCutscenesManager.ResetStaticVars();
		CLevelTapSolver.ResetStaticVars();
		CCoverEnvSilhouette.ResetStaticVars();
		CControls.ResetStaticVars();
		CCharDestGhost.ResetStaticVars();
		CCameraSpectate.ResetStaticVars();
		CCameraMap.ResetStaticVars();
		CCameraManager.ResetStaticVars();
		CCameraIdleFlyThru.ResetStaticVars();
		CGeneratedMissionDef.ResetStaticVars();
		CTutorial.ResetStaticVars();
		CSpeech.ResetStaticVars();
		CLoadGame.ResetStaticVars();
		CShooting.ResetStaticVars();
		CGUIHUDInvItems.ResetStaticVars();
		CGUIInAppText.ResetStaticVars();
		CLevelSpotSelection.ResetStaticVars();
		CGUIEnmTurnIndicator.ResetStaticVars();
		CCharPath.ResetStaticVars();
		CTutorial.ResetStaticVars();
		CGUIDatapadCharDot.ResetStaticVars();
		CTriggerZone.ResetStaticVars();
		CExperiencePoints.ResetStaticVars();
		CUnclickableArea.ResetStaticVars();
		CMissionState.ResetStaticVars();
		CCharWalkRange.ResetStaticVars();
		CShootTrailMoving.ResetStaticVars();
		CEffectBulletHit.ResetStaticVars();

		// Drops the singleton last, destroying its object if it is still alive, so Instance()
		// returns null and RequestInstance builds a new one.
		if (s_Instance != null)
		{
			if (s_Instance)
				Destroy(s_Instance.gameObject);
			s_Instance = null;
		}
	}

	/// <summary>
    /// called on object constructions
    /// basic initialization stuff should be made here
    /// </summary>
    void Awake ()
    {
		// A second instance removes only this component, not its game object, and the existing
		// singleton stays registered.
		if (s_Instance != null)
		{
			Debug.LogWarning("CLevelInit: created instance '" + name + "' but another exists ('" + s_Instance.gameObject.name + "'), preferring the old one");
			Destroy(this);
			return;
		}
		s_Instance = this;
		Debug.Log("CLevelInit: created");

		Resources.UnloadUnusedAssets ();

		// Start runs this same setup again later when m_needDelayedInit is set.
		PossiblyDelayedInitialization();
	}

	private void PossiblyDelayedInitialization()
	{

		if (string.IsNullOrEmpty(m_AndroidBundleId))
		{
			m_AndroidBundleId = CTools.GetStoredBundleId();
		}

		Debug.Log("CLevelInit: android bundle id = " + m_AndroidBundleId);

		CTools.SetInvertScreenFlag();

	    if (CTools.PlayedOnComputer()
            && Application.platform == RuntimePlatform.WindowsPlayer)
	    {
	        // Custom cursor only for computer play in the Windows player.
	        Cursor.SetCursor(Resources.Load("Textures/Cursor", typeof(Texture2D)) as Texture2D, Vector2.zero, CursorMode.Auto);
	    }
			
		CTools.StoreScreenAspect();
		SetOverallQuality();
		// -1 is Unity's SleepTimeout.NeverSleep value, keeping the screen on during play.
		Screen.sleepTimeout = -1;

		CTools.CheckForNvidiaShield();
		
		// The registry restore runs as a coroutine that yields one frame before reading; Start
		// waits for m_StoredDataRestored before using its results.
		StartCoroutine(GetStoredData());
		CAnalytics.StartSession(EAnalyticsService.DELTADNA);
		// Runs before the GUI is created, so the scene indices and the _GeneralManager components
		// exist for the later steps.
		CreateGOandComponents();
		CStats.PopulateStatsList();

		CRealtimeTiming.Init();

		//dynamically create GUI
		CGUIGame.CreateGUI();
		CCharFloatName.InitFloatingNames();

		CGamepadControls.InitMOGAInputs();

		if (Screen.dpi != 0)
		{
			// Scales inversely with screen density: at 300 DPI the factor is 150 / 300 * 0.25 =
			// 0.125; a device reporting 0 DPI gets the base 0.25.
			m_DPIFactor = BASE_DEVICE_DPI / Screen.dpi * 0.25f;
		}
		else
		{
			m_DPIFactor = 0.25f;
		}
		
		// Scales inversely with width: 1366 pixels give 0.25 and 2732 pixels give 0.125.
		m_ScreenFactor = BASE_DEVICE_WIDTH / Screen.width * 0.25f;
			
		// Without transferred level data, m_IsGeneratedMission keeps its default of false.
		if (CTransLevelData.s_Instance)
		{
			m_IsGeneratedMission = CTransLevelData.IsGeneratedMission();
		}

		CLevelBoundingBox.Update();
		
		// The frame count runs from app launch, so device details are logged only when this runs
		// within the first 50 frames.
		if (Time.frameCount < 50)
		{
			Debug.Log("INIT: res: " + Screen.width + "x" + Screen.height + " Model: " + SystemInfo.deviceModel +
						" type:  " + SystemInfo.deviceType +
						" gdid: " + SystemInfo.graphicsDeviceID +
						" gdname: " + SystemInfo.graphicsDeviceName +
						" UID: " + SystemInfo.deviceUniqueIdentifier);
		}

		// Caps wide Android screens at 1280 pixels wide while keeping aspect: a 2560x1600 screen
		// has aspect 1.6 and becomes 1280x800, with the cast truncating any fraction.
		if (Application.platform == RuntimePlatform.Android && Screen.width > 1790)
		{
			float aspect = (float) Screen.width/Screen.height;
			Screen.SetResolution(1280, (int) (1280.0f/aspect), true);
		}
    }

	IEnumerator Start () 
    {
		// Repeats the Awake setup here when the flag asks for it, then clears the flag so it runs
		// once.
		if (m_needDelayedInit)
		{
			PossiblyDelayedInitialization();
			m_needDelayedInit = false;
			Debug.Log("LevelInit.Start(): delayed initialization done");
		}

		// initialise app content that must be initialised after unity's internal systems

		m_LevelStartTime = Time.time;
		// Scaled and real start times feed GetLevelRunTime and GetLevelRealRuntTime; the refresh
		// mark starts RefreshTimePlayedStat's first interval.
		m_LevelStartRealTime = Time.realtimeSinceStartup;
		m_LastLevelTimeRefresh = Time.time;

		CIngameShaderSwitch.SwitchRendererShaders(false);

		//Show mission intro splash and fade it out.
		//These happens immediately at the start of the mission.
		if (IsPlayableLvl())
		{
			// The black overlay goes up at once so level setup happens unseen; a FadeFromBlack
			// further down reveals the scene.
			CCameraFade.BlackIsOnTop(true);
			CCameraFade.FadeToBlack(-1.0f);
		}
		//Wait until all level inits are finished
		while (!m_StoredDataRestored)
		{
			// yield return 0 waits one frame per pass until GetStoredData finishes.
			yield return 0;
		}

		// Runs after the wait and before CGeneratedMissionDef.InitMission below, which receives
		// the definition it selects.
		InitGeneratedMissions();
		CGameSounds.RestoreSoundsEnabledState();
		CArmory.InitArmoryItemList();
		CEnhancedGFXFeature.RefreshObjects();
		CharacterInteractSelection.Reset();
		CMissionState.ResetMissionData();
		CDifficultySettings.SetDiffChangedDuringMission(false);
		CLootBox.InitLevelLootBoxes();

		// Fetched before any save is loaded; loading clears it, so a restored game skips the intro
		// dialog.
		CIngameDialog levelInitDialog = CIngameDialog.GetLevelInitDialog();
		// Player input stays off until the end of Start hands over control.
		CInput.EnableSceneTouchControls(false, false);
		CInput.EnableNGUIButtons(false, false);
		
		// Fog of war is off unless the stored option enables it; surface shaders switch only when
		// the system exists.
		FOWSystem.SetEnabledByOptions(Registry.RestoreBool("DefaultPlayer_Prefs_FOWEnabled", false));
		if (FOWSystem.instance && FOWSystem.GetEnabledByOptions())
		{
			FOWSystem.SwitchSurfaceShaders(true);
		}

		bool gameLoaded = false;

		if (IsPlayableLvl())
		{
			CCameraFade.ShowBlack(true);

			if (m_EnhGFXModeEnabled)
			{
				CCameraManager.GetStrategyCamera().SetCameraObjType(CCameraStrategy.ECameraType.ENHANCED);
			}

			yield return new WaitForSeconds(0.1f);
			
			// A condition requested by the previous scene is raised once the level is set up.
			if (!string.IsNullOrEmpty(CTransLevelData.GetConditionToSetOnLoad()))
			{
				CConditions.Set(CTransLevelData.GetConditionToSetOnLoad(), true);
			}

			// The level is marked ready before turn mode starts and before any save is loaded.
			SetLevelReadyToRun(true);

			CTurnManager.EnableTurnMode(m_StartInTurnMode, false);
			
			yield return new WaitForSeconds(0.1f);
			
			CGUIEnemyButton.RefreshVisibleEnemiesInfo();

			if (m_IsGeneratedMission)
			{
				CGeneratedMissionDef.InitMission(m_CurrGeneratedMissionDef);
			}

			// Loads a save when transferred data asks for it, or in debug builds when
			// m_DebugLoadSaveOnInit is set.
			if (CTransLevelData.ShouldLoadeSavedGameOnInit() || (Debug.isDebugBuild && m_DebugLoadSaveOnInit))
			{
				m_GameWasRestored = true;
				m_GameIsBeingLoaded = true;
				// A failed load invalidates the save and requests the main menu.
				if (!CLoadGame.Load())
				{
					GameShouter.Say(CText.GetText("LOADING_ERROR"));
					CSaveGame.InvalidateSave();
					LoadMainMenu();
				}
				// Trigger-zone entry events are ignored while the restored state settles, until
				// they are re-enabled after the 1.5 second wait below.
				CTriggerZone.SetIgnoreEntriesEvents(true);
				gameLoaded = true;
				levelInitDialog = null;
			}

			yield return new WaitForSeconds(1.5f);

			if (gameLoaded)
			{
				// Whether a save was loaded chooses between the continued and started events; the
				// mission type string is empty for non-generated levels.
				CAnalytics.LogEvent_LevelContinued(m_CampaignIdx, m_LevelIdx, m_IsGeneratedMission,
											m_IsGeneratedMission ? m_CurrGeneratedMissionDef.m_MissionType.ToString() : string.Empty,
											CLoaderScene.GetLoadedLevelName());
			}
			else
			{
				CAnalytics.LogEvent_LevelStarted(m_CampaignIdx, m_LevelIdx, m_IsGeneratedMission,
											m_IsGeneratedMission ? m_CurrGeneratedMissionDef.m_MissionType.ToString() : string.Empty,
											CLoaderScene.GetLoadedLevelName());
			}
						
			m_GameIsBeingLoaded = false;

			// Restored games and the bootcamp show enemy buttons immediately.
			if (m_GameWasRestored || IsLevelBootcamp())
			{
				CGUIEnemyButton.s_CanShowEnemyButtons = true;
			}

			CTriggerZone.SetIgnoreEntriesEvents(false);

			CIngameShaderSwitch.SwitchRendererShaders(false);
			CGUIHUD.ShowLoaderBcg(false);
				
			// Restored games and the basic bootcamp fade straight in; fresh missions freeze time
			// and show the mission text first.
			if (gameLoaded || IsLevelBasicBootcamp())
			{
				CCameraFade.FadeFromBlack(0.5f);
			}
			else
			{
				Time.timeScale = 0;
				CGUIIngameMenu.EnableBcg(true);
				CGUIHUD.EnableHUDButtons(false);
				CGUIHUD.ShowMissionText(true);
				
				CCameraFade.FadeFromBlack(0.5f);
					
				//wait until player clicked on the mission hints
				while (CGUIDatapad.IsDatapadActive())
				{
					// Waits frame by frame with yield return 0, which keeps running while
					// timeScale is 0, unlike WaitForSeconds.
					yield return 0;
				}
			}
		}
		else
		{
			// Non-playable scenes skip all mission setup and only become ready after a short
			// delay.
			CIngameShaderSwitch.SwitchRendererShaders(false);
			yield return new WaitForSeconds(0.1f);
			SetLevelReadyToRun(true);
		}

		if (CAmbientSoundManager.GetInstance())
		{
			// Ambient sounds follow the stored sound setting and are refreshed only when sounds
			// are on.
			CAmbientSoundManager.GetInstance().ToggleSounds(CGameSounds.AreSoundsEnabled());
			if (CGameSounds.AreSoundsEnabled())
			{
				CAmbientSoundManager.GetInstance().RefreshSounds();
			}
		}
		
		// Snapshot of scene objects taken after all setup above has run.
		CObjectList.StoreObjects();
				
		// The skybox is captured here so EnableSkybox(true) can restore it after a disable.
		m_OrigSkyboxMax = RenderSettings.skybox;
		EnableSkybox(m_SkyboxAlwaysOn);
		
		if (m_ForceIndoorCamera)
		{
			CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.INDOOR);
		}

		//Hide the loader scene again
		if (CLoaderScene.s_Instance != null)
		{
			if (CLoaderScene.IsVisible())
			{
				// A loader that is still visible starts a 1.5 second hide, a second Toggle with
				// 0.6 follows, and the loop waits on fixed updates until the loader is gone before
				// destroying it.
				CLoaderScene.Toggle(false, 1.5f);
			}

			m_RunFromLoader = true;
			CLoaderScene.Toggle(false, 0.6f);

			while (CLoaderScene.IsVisible())
			{
				yield return new WaitForFixedUpdate();
			}
			CLoaderScene.DestroyLoader();
		}

		CGUIEnemyButton.RefreshVisibleEnemiesInfo();
		// Clears the load-on-init request so the next scene starts fresh unless asked again.
		CTransLevelData.SetLoadSavedGameOnInit(false);

		if (IsPlayableLvl())
		{
			CRagdollCreator.PatchAllRagdolls();
		}

		// Hand-authored level logic runs only for non-generated missions and is told whether a
		// save was loaded.
		if (!m_IsGeneratedMission)
		{
			CLevelSpecificLogic specificLogicScript = CLevelSpecificLogic.GetScriptForCurrentLevel();
			if (specificLogicScript)
			{
				specificLogicScript.OnLevelReady(gameLoaded);
			}
		}
		
		if (IsPlayableLvl())
		{
			// With an intro dialog, it plays after one second and scene touch and NGUI input are
			// not enabled here; without one, input is enabled at once; both paths stamp the
			// control time.
			if (levelInitDialog)
			{
				yield return new WaitForSeconds(1.0f);

				CGUICharIngameTalk.PlayDialog(levelInitDialog, null);
				SetTimePlayerGotControls(Time.time);
			}
			else
			{
				CInput.EnableSceneTouchControls(true, false);
				CInput.EnableNGUIButtons(true, false);
				SetTimePlayerGotControls(Time.time);
			}
			
			// Records the running level in the registry; non-playable scenes reset these keys to
			// false and -1.
			Registry.StoreBool("AT_LevelInProgress", true);
			Registry.StoreInt("AT_CurrentCampaign", m_CampaignIdx);
			Registry.StoreInt("AT_CurrentLevel", m_LevelIdx);

			yield return new WaitForSeconds(1.0f);
			
			// The jukebox waits until any dialog has finished plus one more second.
			if (CGUICharIngameTalk.IsActive())
			{
				while (CGUICharIngameTalk.IsActive())
				{
					yield return new WaitForSeconds(1.0f);
				}
				yield return new WaitForSeconds(1.0f);
			}
		    CMusic.StartJukebox();
		}
		else
		{
			// reset in-progress level data
			Registry.StoreBool("AT_LevelInProgress", false);
			Registry.StoreInt("AT_CurrentCampaign", -1);
			Registry.StoreInt("AT_CurrentLevel", -1);
			// Non-playable scenes stamp the control time right away, so the value is above zero
			// outside missions too.
			SetTimePlayerGotControls(Time.time);
		}

		// Marks upgrade 2 of the item named "Weap M4A1" as bought every time a scene starts.
		CArmory.SetArmoryItemUpgradeBought(CArmory.GetItemForName("Weap M4A1"), 2, true);
		if (GameObject.Find("GUILoader"))
		{
			Destroy(GameObject.Find("GUILoader"));
		}

		CGUIHUD.ShowMenuIcon(true);
		
		//Store new start positions after dynamic move (avoid jump effect on start)
		CCharacter activeChar = CCharacterManager.GetActiveChar();
		// Rebuilds the walk-range display from the active character's final position.
		if (activeChar)
		{
			CCharWalkRange.ResetStaticVars();
			CCharWalkRange.Show(activeChar);
		}
	}

	private IEnumerator GetStoredData()
	{
		yield return 0;
		// On the first launch on a device, credits, skills and a detected language are seeded;
		// that coroutine has no yield before its end, so it finishes before the language is read
		// below.
		if (!Registry.RestoreBool("AT_AlreadyStarted", false))
		{
			StartCoroutine(InitFirstGameStartValues());
		}

		// Counts launches only within the first 50 frames; the default of 1 makes the first launch
		// store 2.
		if (Time.frameCount < 50)
        {
			int prevGame = Registry.RestoreInt("AT_GameStartedTimes", 1);
			Registry.StoreInt("AT_GameStartedTimes", prevGame + 1);
		}

		CLevelUnlocking.InitLevelUnlocking();
		// Persists whether SetOverallQuality picked quality level 1.
		Registry.StoreBool("DefaultPlayer_Prefs_UseHightVisQuality", QualitySettings.GetQualityLevel() == 1);
		
		m_VeteranModeEnabled = Registry.RestoreBool("DefaultPlayer_Prefs_VeteranDiffEnabled", false);
		// The default comes from the device check, and writing the value back stores that default
		// on the first run.
		m_EnhGFXModeEnabled = Registry.RestoreBool("DefaultPlayer_Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX());
		Registry.StoreBool("DefaultPlayer_Prefs_EnhGFXEnabled", m_EnhGFXModeEnabled);
		
		AudioListener.volume = Registry.RestoreFloat("DefaultPlayer_Prefs_MasterVolume", 0.75f);
		CGameSounds.volume = Registry.RestoreFloat("DefaultPlayer_Prefs_SFXVolume", 1.0f);
		CMusic.volume = Registry.RestoreFloat("DefaultPlayer_Prefs_MusicVolume", 1.0f);
		CGamepadControls.SetGamepadAllowed(Registry.RestoreBool("DefaultPlayer_Prefs_GamepadAllowed", true));

		Debug.Log("LevelInit: setting language");
		// SetCurrGameLanguage maps the stored name and writes it back; the text table is then
		// built for that language's suffix.
		SetCurrGameLanguage(Registry.RestoreString("DefaultPlayer_Prefs_Language", EGameLanguage.ENGLISH.ToString()));
		CText.RequestInstance().InitGameTextsStruct(CText.GetCurrLangSuffix());
		
		CCameraManager.LoadActionCameraProbabilitySetting();
		CShadows.EnableShadows(m_EnhGFXModeEnabled);
		
		// Set last, so Start's wait is released only once all restored values are in place.
		m_StoredDataRestored = true;
		yield break;
	}

	public IEnumerator InitFirstGameStartValues()
	{
		Registry.StoreBool("AT_AlreadyStarted", true);
	
		if (CTools.IsDemo())
		{
			// Demo builds start with five times the usual credits.
			CCredits.Set(CGameplayInitValues.s_InitalCredits * 5);
		}
		else
		{
			CCredits.Set(CGameplayInitValues.s_InitalCredits);
		}
		
		CGameplayInitValues.SetInitCharacterSkills();

		// detect language automatically when game starts first time on device
		string languageStr = string.Empty;
		// Only the listed system languages are stored; any other, including English, exits early,
		// so no language key is written and later reads fall back to ENGLISH.
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Czech:
				languageStr = EGameLanguage.CZECH.ToString();
				break;
			case SystemLanguage.Italian:
				languageStr = EGameLanguage.ITALIAN.ToString();
				break;
			case SystemLanguage.Russian:
				languageStr = EGameLanguage.RUSSIAN.ToString();
				break;
			case SystemLanguage.Spanish:
				languageStr = EGameLanguage.SPANISH.ToString();
				break;
			case SystemLanguage.German:
				languageStr = EGameLanguage.GERMAN.ToString();
				break;
			case SystemLanguage.French:
				languageStr = EGameLanguage.FRENCH.ToString();
				break;
			case SystemLanguage.Chinese:
				languageStr = EGameLanguage.CHINESE.ToString();
				break;
			default:
				yield break;
		}
		
		Registry.StoreString("DefaultPlayer_Prefs_Language", languageStr);
	}

	private void CreateGOandComponents()
	{
		//create the Jukebox GO
		if (IsPlayableLvl())
		{
			// The scene indices are set here during Awake, before Start uses them for analytics
			// and the registry.
			StoreLvlAndCampIdxs();

			if (Application.platform == RuntimePlatform.PS3)
			{
				CTools.CreateGOFromRes("Prefabs/LevelEssentials/WeaponFlashes_PS3", "_WeaponFlashes", string.Empty);
			}
			else
			{
				CTools.CreateGOFromRes("Prefabs/LevelEssentials/WeaponFlashes", "_WeaponFlashes", string.Empty);
			}
		}

		CTools.CreateGOFromRes("Prefabs/LevelEssentials/Jukebox", "_Jukebox", string.Empty);
		// Created in every scene under the _Gameplay parent.
		CTools.CreateGOFromRes("Prefabs/Gameplay/GenericKillEnmFirstDlg", "[Dialog] Generic Kill Enms First", "_Gameplay");

		//Create components if not set
		GameObject manager = GameObject.Find("_GeneralManager");
		// Each component is added only when missing, so none is duplicated; without a
		// _GeneralManager object nothing is added.
		if (manager != null)
		{
			if (manager.GetComponent<CLevelSpotSelection>() == null)
			{
				manager.AddComponent<CLevelSpotSelection>();
			}
			if (manager.GetComponent<CSpeech>() == null)
			{
				manager.AddComponent<CSpeech>();
			}
			if (manager.GetComponent<CTurnManager>() == null)
			{
				manager.AddComponent<CTurnManager>();
			}
			if (manager.GetComponent<CPerfInspector>() == null)
			{
				manager.AddComponent<CPerfInspector>();
			}
			if (manager.GetComponent<CGameEvents>() == null)
			{
				manager.AddComponent<CGameEvents>();
			}
		}
	}
	
	//store campaign and level indexes based on levelname (where names should be like scene_x_y)
	void StoreLvlAndCampIdxs()
	{
		//Fix broken camp/mission assigns on missing level name
		if (!CLoaderScene.GetLoadedLevelName().Contains("_"))
		{
			// A name with no underscore gets campaign 1, level 1 rather than -1.
			m_CampaignIdx = 1;
			m_LevelIdx = 1;
			return;
		}

		if (!IsPlayableLvl())
		{
			m_CampaignIdx = -1;
			m_LevelIdx = -1;
			return;
		}
		
		// Splits on underscores and parses parts 1 and 2: Scene_2_4_Night gives campaign 2, level
		// 4, and any later parts are ignored.
		string[] splitLevelName = CLoaderScene.GetLoadedLevelName().Split('_');
		m_CampaignIdx = int.Parse(splitLevelName[1]);
		m_LevelIdx = int.Parse(splitLevelName[2]);
	}
		
	public static bool IsPlayableLvl()
	{
		Match m = s_PlayableLvlNamePattern.Match(CLoaderScene.GetLoadedLevelName());

		return m.Success;
	}
	
	public static string GetBuildVersion ()
	{
		// Concatenates the float as text, so 0.31 with alt 2 gives "0.31.2" and alt 0 gives
		// "0.31".
		string buildVersion = string.Empty;
		buildVersion += m_BuildVersion;
		if (m_BuildVersionAlt > 0)
		{
			buildVersion += "." + m_BuildVersionAlt;
		}
		return buildVersion;
	}
	
	//static wrapper for nonstatic fading method
	public static void InitialGameFadeInStatic ()
	{
		s_Instance.InitialGameFadeIn();
	}
	
	//nice initial fade in of the game after the level has loaded
	public void InitialGameFadeIn()
	{
		StartCoroutine (InitialGameFadeInCor());
	}
	
	public IEnumerator InitialGameFadeInCor()
	{
		// Waits until an active character exists before showing anything.
		while(!CCharacterManager.GetActiveChar())
		{
			yield return 0;
		}
	
		// The timestamp shows only on the first run with transferred level data; for campaign 2,
		// level 4 the text key is MISSION_2_4_TIMESTAMP, followed by a 4 second wait.
		if (CTransLevelData.s_Instance != null && m_LevelInitedTimes == 0)
		{
			CGUIGame.ToggleTypeOutLocationText(true, CText.GetText("MISSION_" + GetCurrCampaignIdx() + "_" + GetCurrLevelIdx() + "_TIMESTAMP"), true, 0.5f, 0.035f);
			yield return new WaitForSeconds(4.0f);
		}
		
		m_LevelInitedTimes++;
	}
	
	//Stuff to call when the player Leaves or completes a level
	public static void LoadNextLevel()
	{
		//Reset the spawner possibilities just in case of whatever
		CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);

		// Demo builds always go to campaign 2, level 4; otherwise the level index goes up by one
		// in the current campaign, so 2.4 leads to 2.5.
		if (CTools.IsDemo())
		{
			LoadScene(2, 4);
		}
		else
		{
            LoadScene(GetCurrCampaignIdx(), GetCurrLevelIdx() + 1);
		}
	}
	
	//Loads a scene based on campaign and level index and plays an unique transition for
	//every campaign. If camp_idx AND lvl_idx are -1, the startscreen is loaded.
	public static void LoadScene (int camp_idx, int lvl_idx)
	{
		Debug.Log("LoadScene() called with " + camp_idx + "." + lvl_idx);

		// Saves the playable level being left before switching.
		if (IsPlayableLvl())
		{
			Debug.Log("CLevelInit: saving game state before loading new level");
			CSaveGame.Save(false);
		}
		
	    {
		    // Restores normal time in case a pause or the mission text left it at 0.
		    Time.timeScale = 1.0f;
		
		    Debug.Log("LoadScene " + camp_idx + " " + lvl_idx);
			

			// The target indices go to CTransLevelData, and the loader scene is loaded in place of
			// the target.
			CTransLevelData.SetLevelToLoadIdx(camp_idx, lvl_idx);
			CLoaderScene.LoadLevel("Scene_Loader");
	    }
	}
	
	public static void LoadMainMenu()
	{
		LoadScene(-1, -1);
	}
	
	public static void GetOvrhdCamLevelValues(out Vector2 max, out Vector2 min)
	{
		max = s_Instance.m_OverheadCamLevelMax;
		min = s_Instance.m_OverheadCamLevelMin;
	}
	
	public static float GetBaseDeviceDPI()
	{
		return BASE_DEVICE_DPI;
	}
	
	public static float GetBaseDeviceWidth()
	{
		return BASE_DEVICE_WIDTH;
	}
	
	//calculates all distances to the actual DPI
	public static float GetDPIFactor()
	{
		return s_Instance.m_DPIFactor;
	}
	
	public static float GetScreenFactor()
	{
		return s_Instance.m_ScreenFactor;
	}
	
	//getter for level ready state
	public static bool IsLevelReadyToRun()
	{
		// Safe to call without an instance: it reports "not ready".
		if (!s_Instance)
		{
			return false;
		}
		
		return s_Instance.m_LevelReadyToRun;
	}
	
	//setter for level ready state
	public static void SetLevelReadyToRun(bool is_ready)
	{
		// Like most setters and getters here, this goes through s_Instance, so it needs the
		// singleton to exist.
		s_Instance.m_LevelReadyToRun = is_ready;
	}
	
	//getter for run from loader state
	public static bool IsLevelRunFromLoader()
	{
		return s_Instance.m_RunFromLoader;
	}
	
	//store 'mission done' state
	public static void SetMissionDoneState(EMissionDoneResult state)
	{
		s_Instance.m_MissionDone = state;
	}
	
	//returns 'mission done' state
	public static EMissionDoneResult GetMissionDoneState()
	{
		return s_Instance.m_MissionDone;
	}
	
	//returns current campaign index
	public static int GetCurrCampaignIdx()
	{
		return s_Instance.m_CampaignIdx;
	}

	//returns current level index
	public static int GetCurrLevelIdx()
	{
		return s_Instance.m_LevelIdx;
	}
	
	//returns whether the level started outside of turn mode
	public static bool LevelStartedInFreeMode()
	{
		return (s_Instance.m_StartInTurnMode == false);
	}
	
	public static bool CanShowTutorialHints()
	{
		return s_Instance.m_ShowTutorialHints;
	}
	
	public static bool ShowShowFPS()
	{
		return s_Instance.m_ShowFPS;
	}
	
	public static bool ShowInvisibleChars()
	{
		return s_Instance.m_ShowInvisibleChars;
	}
	
	public static EGeneratedMissionType GetGeneratedMissionType()
	{
		return s_Instance.m_GeneratedMissionType;
	}
	
	public static bool IsGeneratedMission()
	{
		return s_Instance.m_IsGeneratedMission;
	}

    private static CGeneratedMissionDef GetCurrGeneratedMissionDef()
    {
        return s_Instance.m_CurrGeneratedMissionDef;
    }

	public static void ResetInstance()
	{
		s_Instance = null;
	}
	
	//debug skip datapad (only in debug build)
	public static bool WillSkipDatapad()
	{
		// Debug cheats and options always report false outside debug builds.
		if(!Debug.isDebugBuild)
		{
			return false;
		}

		return s_Instance.m_DebugSkipDatapad;
	}
	
	//returns the status of the infinite ap cheat (only in debug build)
	public static bool InifiniteAPEnabled()
	{
		if(!Debug.isDebugBuild)
		{
			return false;
		}
		
		return s_Instance.m_DebugInfiniteAP;
	}
	
	//returns the status of the no move cost cheat (only in debug build)
	public static bool InfiniteMoveDistEnabled()
	{
		if(!Debug.isDebugBuild)
		{
			return false;
		}

		return s_Instance.m_DebugInfiniteMoveDist;
	}

	//enables all debug cheats (only in debug build)
	public static void EnableDebugMode()
	{
		// Sets both cheat flags, but their getters still return false outside debug builds.
		s_Instance.m_DebugInfiniteAP = true;
		s_Instance.m_DebugInfiniteMoveDist = true;
	}
	
	public static bool IsVeteranModeEnabled()
	{
		return s_Instance.m_VeteranModeEnabled;
	}
	
	public static void EnableVeteranMode(bool enable)
	{
		// Persists the choice, switches the difficulty mode to match and syncs the options
		// checkbox.
		s_Instance.m_VeteranModeEnabled = enable;
		Registry.StoreBool("DefaultPlayer_Prefs_VeteranDiffEnabled", s_Instance.m_VeteranModeEnabled);
		
		if (s_Instance.m_VeteranModeEnabled)
		{
			CDifficultySettings.SetCurrentDiffMode(EDiffMode.VETERAN);
		}
		else
		{
			CDifficultySettings.SetCurrentDiffMode(EDiffMode.DEFAULT);
		}
		
		CGUIOptions.SetVeteranDiffCheckBox(s_Instance.m_VeteranModeEnabled);
	}
	
	public static void EnableEnhGFXMode(bool enable)
	{
		s_Instance.m_EnhGFXModeEnabled = enable;
		// Persisted in every scene; the camera, shadows, objects and sounds update only in
		// playable levels.
		Registry.StoreBool("DefaultPlayer_Prefs_EnhGFXEnabled", s_Instance.m_EnhGFXModeEnabled);

		if (!IsPlayableLvl())
		{
			return;
		}
		
		if (s_Instance.m_EnhGFXModeEnabled)
		{
			CCameraManager.GetStrategyCamera().SetCameraObjType(CCameraStrategy.ECameraType.ENHANCED);
		}
		else
		{
			CCameraManager.GetStrategyCamera().SetCameraObjType(CCameraStrategy.ECameraType.BASIC);
		}
		
		// The zoom limit is recomputed after the camera type changes.
		CCameraManager.GetStrategyCamera().UpdateMaxZoomDist();
		CGUIOptions.SetHightGFXCheckBox(s_Instance.m_EnhGFXModeEnabled);
		
		CShadows.EnableShadows(s_Instance.m_EnhGFXModeEnabled);
		CEnhancedGFXFeature.RefreshObjects();
		if (CGameSounds.AreSoundsEnabled() && CAmbientSoundManager.GetInstance())
		{
			CAmbientSoundManager.GetInstance().RefreshSounds();
		}
		
		//Characters have their own shadows and
		//the prototype shadow needs to be disabled or hided
		CCharacterManager.ToggleBlobShadows();
	}
	
	public static bool IsEnhGFXModeEnabled()
	{
		// Without an instance, the stored value is read with the same device-based default that
		// GetStoredData uses.
		if (!s_Instance)
		{
			//The value is needed sometimes before the GFXMode-Bool is initialized
			return Registry.RestoreBool("DefaultPlayer_Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX());
		}
		return s_Instance.m_EnhGFXModeEnabled;
	}
	
	public static void EnableSkybox(bool enable)
	{
		if (s_Instance == null)
		{
			return;
		}

		// Disabling is ignored for computer play and when the scene forces the skybox on; any
		// change applies only in playable levels.
		if (CTools.PlayedOnComputer() && !enable)
		{
			return;
		}

		if (s_Instance.m_SkyboxAlwaysOn && !enable)
		{
			return;
		}

        if (IsPlayableLvl())
        {
			if (enable)
			{
				 // Restores the skybox captured in Start.
				 RenderSettings.skybox = s_Instance.m_OrigSkyboxMax;
			}
			else
			{
			    RenderSettings.skybox = null;
			}
        }
	}

	public static float GetLevelRunTime()
	{
		// Scaled time stops while timeScale is 0, so pauses are left out; GetLevelRealRuntTime
		// counts them.
		return Time.time - s_Instance.m_LevelStartTime;
	}
	
	public static float GetLevelRealRuntTime()
	{
		return Time.realtimeSinceStartup - s_Instance.m_LevelStartRealTime;
	}
	
	public static void RefreshTimePlayedStat()
	{
		// Adds only the time since the last refresh: last at 100 s, now 160 s adds 60; moving the
		// mark keeps the next call from counting it twice.
		float time = Time.time - s_Instance.m_LastLevelTimeRefresh;
		s_Instance.m_LastLevelTimeRefresh = Time.time;
		CStats.AdjValue(EStats.TIME_PLAYED, 0, time, string.Empty, false, true);
	}
	
	public static EGameLanguage GameCurrGameLanguage()
	{
		// Reapplies the stored language, which also updates m_CurrentLanguage and rewrites the
		// key.
		return SetCurrGameLanguage(Registry.RestoreString("DefaultPlayer_Prefs_Language", EGameLanguage.ENGLISH.ToString()));
	}
	
	public static void ToggleGameLanguage()
	{
		EGameLanguage newLanguage = EGameLanguage.ENGLISH;

		// Cycles English, French, German, Spanish, Czech, Russian, Italian and back to English;
		// Chinese leads to English and is not reached by the cycle.
		switch (s_Instance.m_CurrentLanguage)
		{
			case EGameLanguage.ENGLISH:
				newLanguage = EGameLanguage.FRENCH;
				break;
			case EGameLanguage.FRENCH:
				newLanguage = EGameLanguage.GERMAN;
				break;
			case EGameLanguage.GERMAN:
				newLanguage = EGameLanguage.SPANISH;
				break;
			case EGameLanguage.SPANISH:
				newLanguage = EGameLanguage.CZECH;
				break;
			case EGameLanguage.CZECH:
				newLanguage = EGameLanguage.RUSSIAN;
				break;
			case EGameLanguage.RUSSIAN:
				newLanguage = EGameLanguage.ITALIAN;
				break;
			case EGameLanguage.ITALIAN:
				newLanguage = EGameLanguage.ENGLISH;
				break;
		    case EGameLanguage.CHINESE:
                newLanguage = EGameLanguage.ENGLISH;
                break;
		}

		s_Instance.m_CurrentLanguage = newLanguage;
		
		// Stores the new language, then rebuilds the texts and refreshes the labels already on
		// screen.
		Registry.StoreString("DefaultPlayer_Prefs_Language", s_Instance.m_CurrentLanguage.ToString());
		CText.InitGameTextsStructSt(CText.GetCurrLangSuffix());
		CText.RefreshLabelTexts();
		CGUIIntelPOI.RefreshAllLabels();
		CGUIHUD.RefreshOperatorButtons();
	}
	
	public static EGameLanguage SetCurrGameLanguage(string lang)
	{
		if (s_Instance != null)
		{
			// Resets to English first, then overrides with the mapped language; the raw string is
			// what ends up stored, so an unrecognized name stays stored while ENGLISH is returned.
			s_Instance.m_CurrentLanguage = EGameLanguage.ENGLISH;
		}
		Registry.StoreString("DefaultPlayer_Prefs_Language", EGameLanguage.ENGLISH.ToString());
		
		EGameLanguage defaultLang = EGameLanguage.ENGLISH;

		// Matching is exact and case-sensitive on the enum member names.
		switch (lang)
		{
			case "FRENCH": //"FR"
				defaultLang = EGameLanguage.FRENCH;
				break;
			case "GERMAN": //"DE"
				defaultLang = EGameLanguage.GERMAN;
				break;
			case "SPANISH": //"ES"
				defaultLang = EGameLanguage.SPANISH;
				break;
			case "ENGLISH": //""
				defaultLang = EGameLanguage.ENGLISH;
				break;
			case "CZECH": //"CZ"
				defaultLang = EGameLanguage.CZECH;
				break;
			case "RUSSIAN": //"RU"
				defaultLang = EGameLanguage.RUSSIAN;
				break;
			case "ITALIAN": //"IT"
				defaultLang = EGameLanguage.ITALIAN;
				break;
			case "CHINESE":
				defaultLang = EGameLanguage.CHINESE;
				break;
			default:
				break;
		}
		
		if (s_Instance != null)
		{
			s_Instance.m_CurrentLanguage = defaultLang;
		}

		Registry.StoreString("DefaultPlayer_Prefs_Language", lang);

		return defaultLang;
	}

	//init the generated missions
	private void InitGeneratedMissions()
	{
		Debug.Log("InitGeneratedMissions ");

		bool wasGenMission = false;
		EGeneratedMissionType genMissionType = EGeneratedMissionType.RANDOM;
		
		// Only a saved game tells whether the mission was generated and which type it had.
		if (CTransLevelData.ShouldLoadeSavedGameOnInit())
		{
			wasGenMission = CLoadGame.GetSavedGameGenMissionDef(out genMissionType, string.Empty);
		}

		// Enters for a playable level that is a generated mission or, in debug builds, has a debug
		// definition, or when a generated mission's save is being loaded.
		if ((IsPlayableLvl() && 
		    (m_IsGeneratedMission || (Debug.isDebugBuild && m_DebugGeneratedMission != null))) || (CTransLevelData.ShouldLoadeSavedGameOnInit() && wasGenMission != false))
		{
			// An assigned debug definition wins over both other sources.
			if (m_DebugGeneratedMission != null)
			{
				//debug mission
				CGeneratedMissionDef.ClearGameplayFolder(m_DebugGeneratedMission);
				m_CurrGeneratedMissionDef = m_DebugGeneratedMission;
				m_GeneratedMissionType = m_DebugGeneratedMission.GetMissionType();
				m_IsGeneratedMission = true;
			}
			else
			{
				//normal random generated mission
				if (CTransLevelData.ShouldLoadeSavedGameOnInit() && wasGenMission != false)
				{
					m_GeneratedMissionType = genMissionType;
					m_IsGeneratedMission = true;
					
					// Restored generated missions use fixed definitions by type; every type
					// besides the three named here, including KILL_ENEMIES and SEARCH_AND_DESTROY,
					// uses the kill definition.
					if (m_GeneratedMissionType == EGeneratedMissionType.ESCAPE_AND_EVASION)
					{
						m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionEscape1").GetComponent<CGeneratedMissionDef>();
					}
					else if (m_GeneratedMissionType == EGeneratedMissionType.HOLD_POSITION)
					{
						m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionHoldPos1").GetComponent<CGeneratedMissionDef>();
					}
					else if (m_GeneratedMissionType == EGeneratedMissionType.MOVE_THROUGH)
					{
						m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionMoveThru1").GetComponent<CGeneratedMissionDef>();
					}
					else
					{
						m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionKillTerrorist1").GetComponent<CGeneratedMissionDef>();
					}
				}
				else
				{
					// Fresh generated missions pick a random available definition of the type
					// chosen before the level was loaded.
					m_CurrGeneratedMissionDef = CGeneratedMissionDef.GetRandomAvailableGenMission(CTransLevelData.GetGeneratedMissionType());
					m_GeneratedMissionType = CTransLevelData.GetGeneratedMissionType();
				}
				
				CGeneratedMissionDef.ClearGameplayFolder(m_CurrGeneratedMissionDef);
			}
			
			CGeneratedMissionDef.InitGeneratedMissionObjectives(m_GeneratedMissionType);
			CGeneratedMissionDef.InitGameplayObjects(m_CurrGeneratedMissionDef);
			
			// Hold-position missions with a move zone confine movement to 20 units around the
			// zone's position.
			if (m_CurrGeneratedMissionDef.m_MissionType == EGeneratedMissionType.HOLD_POSITION && m_CurrGeneratedMissionDef.m_MoveZone)
			{
				SetMoveOnlyInsideArea(true);
				SetMoveAreaCenter(m_CurrGeneratedMissionDef.m_MoveZone.gameObject.transform.position);
				SetMoveAreaMaxDistFromCenter(20.0f);
			}
		}
	}

	private void SetOverallQuality()
	{
		// The presence of the _UseHalfTextures resource selects quality level 1; otherwise level
		// 0.
		GameObject go = Resources.Load("_UseHalfTextures") as GameObject;
		if (go)
		{
			QualitySettings.SetQualityLevel(1);
		}
		else
		{
			QualitySettings.SetQualityLevel(0);
		}
	}
	
	public static bool WasGameRestored()
	{
		return s_Instance.m_GameWasRestored;
	}
	
	public static void SetTimePlayerGotControls(float time)
	{
		s_Instance.m_TimePlayerGotControls = time;
	}
	public static float GetTimePlayerGotControls()
	{
		return s_Instance.m_TimePlayerGotControls;
	}

	public static void SetMoveOnlyInsideArea(bool enabled)
	{
		s_MoveOnlyInsideArea = enabled;
	}

	public static bool GetMoveOnlyInsideArea()
	{
		return s_MoveOnlyInsideArea;
	}

	public static void SetMoveAreaCenter(Vector3 center)
	{
		s_MoveAreaCenter = center;
	}

	public static Vector3 GetMoveAreaCenter()
	{
		return s_MoveAreaCenter;
	}

	public static void SetMoveAreaMaxDistFromCenter(float dist)
	{
		s_MoveAreaMaxDistFromCenter = dist;
	}

	public static float GetMoveAreaMaxDistFromCenter()
	{
		return s_MoveAreaMaxDistFromCenter;
	}

	public static void SetLoadingInited(bool val)
	{
		s_LoadingInited = val;
	}

	public static bool GetLoadingInited()
	{
		return s_LoadingInited;
	}
	
	public static bool IsGameQutting()
	{
		// With no instance, this reports that the game is quitting.
		if (!s_Instance)
		{
			return true;
		}
		return s_Instance.m_GameIsQuitting;
	}

	public static void SetNextScene(int campIdx, int lvlIdx)
	{
		s_Instance.m_NextSceneCampIdx = campIdx;
		s_Instance.m_NextSceneIdx = lvlIdx;
	}

	public static int GetNextSceneCampIdx()
	{
		return s_Instance.m_NextSceneCampIdx;
	}

	public static int GetNextSceneIdx()
	{
		return s_Instance.m_NextSceneIdx;
	}

	public static bool ProcessingLoad()
	{
		return s_Instance.m_GameIsBeingLoaded;
	}
	
	public static bool IsLevelBootcamp()
	{
		// Any loaded name containing Scene_0_0 counts as the bootcamp.
		return CLoaderScene.GetLoadedLevelName().Contains("Scene_0_0");
	}
	
	public static bool IsLevelBasicBootcamp()
	{
		//This method returns false if the Bootcamp is loaded from
		//specific triggers or the ExperienceZones
		return (IsLevelBootcamp() &&
			    CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL);
	}
	
	public static bool IsLevelExtendedBootcamp()
	{
		// Extended bootcamp is the same scene loaded in the EXP_ZONES level mode.
		return (IsLevelBootcamp() &&
				CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES);
	}

	public static string androidBundleId
	{
		get
		{
			// Fetched lazily and cached on the instance after the first non-empty result.
			if (string.IsNullOrEmpty(s_Instance.m_AndroidBundleId))
			{
				s_Instance.m_AndroidBundleId = CTools.GetStoredBundleId();
				Debug.Log("Android bundle id: " + s_Instance.m_AndroidBundleId);
			}
			return s_Instance.m_AndroidBundleId;
		}
	}

	public static string gameVersion
	{
		get
		{
			// Read from file once and cached on the instance.
			if (string.IsNullOrEmpty(s_Instance.m_GameVersion))
			{
				s_Instance.m_GameVersion = CTools.GetVersionNumFromFile();
			}
			return s_Instance.m_GameVersion;
		}
	}

	public static bool storedDataRestored
	{
		get
		{
			// Reports false when no instance exists.
			if (!s_Instance)
			{
				return false;
			}
			return s_Instance.m_StoredDataRestored;
		}
	}

	public static void SavePS3WiiURegistry()
	{
	}
	
	public static void SavePS3File(string filename, string data)
	{
	}
	
	//set mouse confinement outside of the editor
	void InitMultiMonitorScreenMouseLock()
	{
		// Confines the cursor to the game window, except in the editor.
		if (!Application.isEditor)
		{
			Cursor.lockState = CursorLockMode.Confined;
		}
	}
}
