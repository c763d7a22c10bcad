/*
 * Drives the main menu scene, from start-up through each sub-screen until a mission scene is
 * loaded. Start restores volume and input preferences, reconciles unlock flags, shows the scene
 * behind a foreground fade and waits for stored data before it marks the menu ready. Update then
 * routes gamepad B/Back and Escape into whichever back button belongs to the current EMenuState.
 * Each Focus* method records the state, clears the transition flag and selects a default control
 * through a coroutine that polls for it, while many methods rewire NGUI UIButtonKeys links so
 * gamepad navigation loops only through visible buttons. Team, mission-generator and campaign
 * screens read and write skills, XP and unlock flags, then hand off to a loader scene after
 * setting CTransLevelData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance per scene, registered in Awake; the static helpers below all reach it through
/// s_Instance, so they need Awake to have run.
/// </summary>
public class CGUIMainMenu : MonoBehaviour
{
	/// <summary>
	/// Tracks the open screen. PressedBack picks which back button to click from it, FocusControl
	/// callers set it, and ListenForCheats only reacts in MAIN_MENU, CAMPAIGN and MISSION_LIST.
	/// </summary>
	public enum EMenuState
	{
		MAIN_MENU = 0,
		OPTIONS = 1,
		TEAM = 2,
		CREDITS = 3,
		CAMPAIGN = 4,
		ARMORY = 5,
		MISSION_LIST = 6,
		MISSION_GENERATOR = 7,
		GOOGLE_MENU = 8,
		MODE_SELECTION = 9,
	}
	
	/// <summary>
	/// Set in Awake and cleared by ResetStaticVars; static members such as
	/// IsTeamDetailScreenActive, GetMenuState and RefreshStats dereference it without a null check.
	/// </summary>
	private static CGUIMainMenu s_Instance = null;
	/// <summary>
	/// Becomes true only at the end of Start, after stored data is restored; PressedBack,
	/// PressedBackS, ToggleButton and FocusMissionGenerator do nothing while it is false.
	/// </summary>
	private static bool m_ready = false;
	/// <summary>
	/// Static, so it keeps its value when the menu scene is loaded again; the first Start plays the
	/// camera intro and shows the menu after 3 s, later ones show it after 0.5 s.
	/// </summary>
	private static bool s_MainMenuStartedBefore = false;

	/// <summary>
	/// Hierarchy paths passed to GameObject.Find; a renamed panel or button makes Find return null
	/// and the navigation wiring that uses these paths throws.
	/// </summary>
	private const string MainMenu_PlayButtonPath = "UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay";
	private const string MainMenu_ContinueButtonPath = "UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonContinue";
	private const string MainMenu_OptionsButtonPath = "UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions";

	/// <summary>
	/// When false, OnApplicationQuit cancels the quit and shows the demo panel; Start clears it in
	/// demo builds and every demo quit path sets it back to true before calling Application.Quit.
	/// </summary>
	[SerializeField] private bool m_AllowQuit = true;
	/// <summary>
	/// Read only by FocusCampaingMenu, where it decides whether the third campaign button can take
	/// the initial focus outside the editor.
	/// </summary>
	[SerializeField] private bool m_SecondCampaignEnabled = true;
	public bool DebugSkipInitAnim = false;
	public GameObject m_ContinueGameButton = null;

	public UILabel m_CurrCampaignDesc = null;
	public GameObject[] m_MissionButtons = new GameObject[5];
	public UISprite m_Foreground = null;

	/// <summary>
	/// Number of mission buttons RefreshMissionScreen shows for each campaign index; each value
	/// must not exceed m_MissionButtons.Length, and m_SelectedCampaign must stay below this array's
	/// length.
	/// </summary>
	public int[] m_CampaignsMissionCount = new int[3] {2, 5, 0};
	public GameObject[] m_CampaignButtons = new GameObject[5];
	public GameObject[] m_SoldierImages = new GameObject[4];

	/// <summary>
	/// Index 0 to 3 into m_InternalTeamNames and into the cases of RefreshCurrSoldier;
	/// ShowNextSoldier and ShowPrevSoldier wrap it at both ends.
	/// </summary>
	private int m_ActiveSoldierIdx = 1;
	private int m_PrevActiveSoldierIdx = 0;
	private EMenuState m_MenuState = EMenuState.MAIN_MENU;

	// Store selected mission data
	private int m_SelectedCampaign = 0; 

	public UILabel m_SoldierName = null;
	public UILabel m_SoldierNameSuff = null;
	public UILabel m_SoldierSpec = null;
	public UILabel m_StatLabelNameCol = null;
	public UILabel m_StatLabelValCol = null;
	public UILabel m_CreditsText = null;

	/// <summary>
	/// Keys passed to CCharSkills for skill storage and to CSpeech for voice lines; position i
	/// belongs to soldier index i, so reordering changes whose skills each screen shows.
	/// </summary>
	string[] m_InternalTeamNames = new string[] 
	{
		"IAN", "MARCO", "STAN", "DEREK"
	};

	public GameObject m_SkillDetailPanel = null;
	public GameObject m_RaiseSkillButton = null;
	public GameObject m_SkillDetailBackButton = null;
	public GameObject m_ResetSkillsButton = null;
	/// <summary>
	/// Flipped only by ToggleSkillDetailPanel; PressedBack and FocusTeamMenu use it to choose the
	/// detail window's back button over the skill list's.
	/// </summary>
	bool m_SkillDetailPanelShown = false;
	/// <summary>
	/// Set by the ClickedSkill* handlers just before the detail panel opens, and read by
	/// RefreshSkillDetailPanel and RaiseCurrentSkill.
	/// </summary>
	CCharSkills.ECharSkills m_SelectedCharSkill = CCharSkills.ECharSkills.NONE;
	
	/// <summary>
	/// RefreshSkillValuesInList identifies each label by its GameObject name, so the label names
	/// must match the cases listed there.
	/// </summary>
	public UILabel[] m_SkillListValuesLabels = null;
	
	bool m_CreditsRolling = false;
	/// <summary>
	/// Armed by any press while credits roll; Update stops the credits on the first later frame
	/// with no press.
	/// </summary>
	bool m_StopCreditsOnNoInput = false;

	/// <summary>
	/// Backing field of skillResetConfirmed; write through the property so the reset button's label
	/// follows.
	/// </summary>
	bool m_SkillResetConfimed = false;

	/// <summary>
	/// Update compares this with the current mouse position each frame and shows a hidden cursor
	/// again as soon as the mouse moves.
	/// </summary>
	Vector3 m_LastMousePos = Vector3.zero;		// indicates that user is using m/k, instead of touch controls

	/// <summary>
	/// Target local position of the credits label; StartRollingCreditsCor tweens it there from y =
	/// -220 over the scroll time.
	/// </summary>
	Vector3 m_CreditsFinalPos = new Vector3(0, 2300, 0);

	public UISprite m_BuyCredsGamePadButtIcon = null;

	public UILabel		m_StatDesc			= null;
	public UILabel 		m_StatRaiseText		= null;
	public GameObject	m_RaiseButton		= null;

	public GameObject	m_MMPanel			= null;
	public GameObject 	m_TeamPanelBio  	= null;
	public GameObject 	m_TeamPanelStats	= null;
	
	/// <summary>
	/// Chooses in InitTeamMenu and SwitchTeamPanels whether the stats panel is hidden; the bio
	/// panel is active in both cases.
	/// </summary>
	bool 				m_TeamPanelShowsBio = false;
	
	public GameObject 	m_ArmoryPanel		= null;
	
	/// <summary>
	/// Matched one letter at a time by ListenForCheats, which only recognises the keys A, I, W, N,
	/// T, R and M, so any letter here must be one of those.
	/// </summary>
	string 				m_CheatString		= "IWANTARMA";

	/// <summary>
	/// Uses NGUI color markup: a six-digit hex tag in brackets starts a color and [-] ends it, so
	/// role headings and names get different colors.
	/// </summary>
	string				m_CreditsTextString = "[8E8674]DEVELOPMENT DIRECTOR[-]\n[F7BE36]Alan[-] Fairbrook\n\n[8E8674]PRODUCER[-]\n[F7BE36]Bruno[-] Castell\n\n[8E8674]LEAD DESIGNER[-]\n[F7BE36]Cyril[-] Dunmore\n\n[8E8674]LEAD ARTIST[-]\n[F7BE36]Dalton[-] Everly\n\n[8E8674]ART / LEVEL DESIGN[-]\n[F7BE36]Emil[-] Farrow\n\n[8E8674]PROGRAMMING[-]\n[F7BE36]Felix[-] Garnet\n\n[8E8674]MUSIC & SOUND EFFECTS[-]\n[F7BE36]Gordon[-] Hale\n\n[8E8674]ANIMATION & MOCAP[-]\n[F7BE36]Hugo[-] Irving\n[F7BE36]Ivan[-] Jarrell\n[F7BE36]Jonas[-] Kettle\n\n[8E8674]MOCAP ACTORS[-]\n[F7BE36]Kevin[-] Lorne\n[F7BE36]Leon[-] Marsh\n\n[8E8674]ADDITIONAL PROGRAMMING[-]\n[F7BE36]Max[-] Nolan\n\n[8E8674]PUBLISHING DIRECTOR[-]\n[F7BE36]Neil[-] Oakes\n\n[8E8674]PRODUCTION[-]\n[F7BE36]Oscar[-] Pike\n\n[8E8674]LOCALIZATIONS[-]\n[F7BE36]Peter[-] Quarry\n\n[F7BE36]Quentin[-] Reeve\n[F7BE36]Ralph[-] Stone\n[F7BE36]Simon[-] Thorne\n[F7BE36]Tobias[-] [D6C3A3]'Nightowl'[-] Upton\n[D6C3A3]Example eSports Club[-]\n[F7BE36]Victor[-][D6C3A3] 'Falcon'[-] Vance\n[F7BE36]Walter [-][D6C3A3] 'Ember'[-] Wells\n[F7BE36]Xavier [-][D6C3A3] 'pixel'[-] Yates\n[F7BE36]Yann [-][D6C3A3] 'Comet'[-] Zeller\n\n[8E8674]SUPPORT&QA MANAGER[-]\n[F7BE36]Aaron[-] Bishop\n\n[8E8674]QA LEAD[-]\n[F7BE36]Boris[-] Crane\n[F7BE36]Colin[-] Drake\n[F7BE36]Dean[-] Ellis\n\n[8E8674]QA[-]\n[F7BE36]Eric[-] Fenton\n[F7BE36]Fred[-] Gibson\n\n[8E8674]WEBDESIGNER[-]\n[F7BE36]Glen[-] Harper\n\n[8E8674]CUSTOMER SUPPORT[-]\n[F7BE36]Henry[-] Irwin\n[F7BE36]Igor[-] Jensen\n[F7BE36]Jack[-] Keller\n\n[8E8674]IT SUPPORT[-]\n[F7BE36]Karl[-] Lindqvist\n[F7BE36]Luke[-] Morrow\n\n[8E8674]CFO[-]\n[F7BE36]Mark[-] Nash\n\n[8E8674]OPERATIONS MANAGER[-]\n[F7BE36]Nina[-] Olsen\n\n[8E8674]ASSISTANTS[-]\n[F7BE36]Olga[-] Prentice\n[F7BE36]Paula[-] Quinn\n\n[8E8674]ACCOUNTING MANAGER[-]\n[F7BE36]Rita[-] Sloane\n\n[8E8674]ACCOUNTANTS[-]\n[F7BE36]Sara[-] Tate\n[F7BE36]Tina[-] Underwood\n\n[8E8674]3RD PARTY PLUGINS[-]\n[F7BE36]NGUI[-]\n[F7BE36]uSequencer[-]\n[F7BE36]Prime31 plugins[-]\n\n\n\n[8E8674]Made with [-] [F7BE36]UNITY ENGINE[-]";
	
	public GameObject	m_CreditsBackButton = null;

	public UILabel m_SkillDetail_SkillName           = null;
	public UILabel m_SkillDetail_SkillCurrEffect     = null;
	public UILabel m_SkillDetail_SkillBonusActive    = null;
	public UILabel m_SkillDetail_SkillNextBonusActiveAt = null;
	public UILabel m_SkillRaiseInfo                  = null;
	public UILabel m_SkillRaiseInfoWarning           = null;
	public GameObject m_ExitButton                   = null;

	// generated mission - we store map and mission type choosen by player
	// it's in main menu so when player return to main menu from mission he doesn't have to 
	// choose all over again.
	public GameObject m_MissionGeneratorButton      = null;
	public UILabel    m_MissionGeneratorTypeName    = null;
	public UILabel    m_MissionGeneratorTypeDesc    = null;
	public UILabel    m_MissionGeneratorTypeDescInfo= null;
	public UILabel    m_MissionGeneratorTypeButtonText = null;

	public UILabel    m_MissionGeneratorMapName     = null;
	public UILabel    m_MissionGeneratorMapDesc     = null;
	public UILabel    m_MissionGeneratorMapDescInfo = null;
	public UILabel	  m_MissionGeneratorMapButtonText = null;
	

	/// <summary>
	/// RANDOM is resolved to a concrete unlocked map by LoadGeneratedMission; NONE means no
	/// generator map is unlocked and makes LoadGeneratedMission return without loading.
	/// </summary>
	public enum EMissionGeneratorMaps
	{
		RANDOM = 0,
		MAP_1_1,
		MAP_1_2,
		MAP_1_3,
		MAP_1_4,
		MAP_1_5,
		MAP_2_1,
		MAP_2_2,
		MAP_2_3,
		MAP_2_4,
		MAP_2_5,
		NONE
	}

	/// <summary>
	/// Cycled by ChangeMissionGeneratorType and passed to CTransLevelData when a generated mission
	/// loads.
	/// </summary>
	EGeneratedMissionType m_CurrGenMissionType =  EGeneratedMissionType.RANDOM;
	/// <summary>
	/// Starts as NONE; RefreshGenMissionMap in Start replaces it from the unlock flags.
	/// </summary>
	EMissionGeneratorMaps m_CurrGenMissionMap = EMissionGeneratorMaps.NONE;
	/// <summary>
	/// True while generator map 1_1 is locked; FocusMissionGenerator then locks the play button and
	/// RefreshMissionGeneratorTexts skips the more-maps hint.
	/// </summary>
	bool	m_NoMapsUnlocked = false;

	// sounds
	AudioSource m_RadioSong = null;
	/// <summary>
	/// Both stay null until RadioTalkVolUp or Start cache them, so the static volume helpers check
	/// them before use.
	/// </summary>
	AudioSource m_AmbientSounds = null;
	AudioSource m_RadioTalk = null;

	public ParticleSystem m_LightDust = null;
	
	/// <summary>
	/// Previous connection state, so Update calls ShowGamepadButtonIcons only when a gamepad
	/// connects or disconnects.
	/// </summary>
	bool m_GamepadWasConnected = false;
	
	/// <summary>
	/// Set by MenuTransitionStarted and cleared by MenuTransitionStopped, FocusControlCor and the
	/// Focus* methods; PressedBack ignores input while it is set.
	/// </summary>
	bool m_TransitionsActive = false;
	
	public GameObject m_OptionsPanel = null;
	
	public GameObject m_DemoPanel         = null;
	public GameObject m_DemoExitButton    = null;
	public UILabel    m_DemoCounter       = null;
	public GameObject m_DemoMMBuyButton   = null;
	public GameObject m_DemoWatermark     = null;
	public UISprite m_DemoBootCCampArrow  = null;
	public UISprite m_DemoNoDealCampArrow = null;
	public UISprite m_DemoScene_0_0_Arrow = null;
	public UISprite m_DemoScene_2_4_Arrow = null;

	public GameObject m_DbgCleanInstallButton = null;
	public GameObject m_DbgUnlockAllButton = null;
	public GameObject m_DbgAddXPButton = null;
	
	/// <summary>
	/// Together with the counter below, lets DebugUnlockClicked detect five quick clicks in a row.
	/// </summary>
	float m_LastTimeDebugUnlockBtnClicked = 0;
	int   m_DebugUnlockClickedTimes = 0;

	/// <summary>
	/// How many leading letters of m_CheatString have been typed in sequence.
	/// </summary>
	int	  m_CheatLettersMatched = 0;

	public static CGUIMainMenu Instance { get { return s_Instance; } }
	public static bool Ready { get { return m_ready; } }
	
	////////////////////////////////////////////////////////////////////////////////
	void Awake()
	{
		// Registers before any Start runs, so other scripts' Start code can already use Instance.
		s_Instance = this;
	}
	
	////////////////////////////////////////////////////////////////////////////////
	IEnumerator Start()
	{	
		// Runs first, so the state starts as GOOGLE_MENU and the Google panel's navigation ring is
		// wired before the rest of setup.
		FocusGoogleMenu();

		CTools.SetInvertScreenFlag();

		GameObject guiLoader = GameObject.Find("GUILoader");
		if(!CTools.IsDemo())
		{
			// Propagates unlocks in the second campaign: when level n+1 is unlocked, generator map
			// 2_n is unlocked. For example, with level 2_4 unlocked, maps 2_2 and 2_3 get their
			// generator flag set.
			if(CLevelUnlocking.IsCampaignUnlocked(2))
			{
				if(CLevelUnlocking.IsLevelUnlocked(2, 2))
					CLevelUnlocking.SetLevelGenMissionUnlockState(2, 1, true);
				if(CLevelUnlocking.IsLevelUnlocked(2, 3))
					CLevelUnlocking.SetLevelGenMissionUnlockState(2, 2, true);
				if(CLevelUnlocking.IsLevelUnlocked(2, 4))
					CLevelUnlocking.SetLevelGenMissionUnlockState(2, 3, true);
				if(CLevelUnlocking.IsLevelUnlocked(2, 5))
					CLevelUnlocking.SetLevelGenMissionUnlockState(2, 4, true);
			}
		}

		// Unlocking generator map 1_5 also unlocks level 1 of campaign 2 in full builds.
		if(!CTools.IsDemo() && CLevelUnlocking.GetLevelGenMissionUnlockState(1, 5))
		{
			CLevelUnlocking.UnlockLevel(2, 1);
		}

        // Removes the GUILoader object when one is present in the scene.
        if (guiLoader)
		    MonoBehaviour.Destroy(guiLoader);
		
		// Demo builds block quitting (OnApplicationQuit then shows the demo panel) and show the
		// buy button; full builds hide that button.
		if(CTools.IsDemo())
		{
			m_AllowQuit = false;
			if(m_DemoMMBuyButton)
			{
				m_DemoMMBuyButton.SetActive(true);
			}
		}
		else
		{
			if(m_DemoMMBuyButton)
			{
				m_DemoMMBuyButton.SetActive(false);
			}
		}

		CTools.StoreScreenAspect();

		// Texts are not refreshed here; RefreshMissionGeneratorTexts runs later in Start, once the
		// labels' texts are set up.
		RefreshGenMissionMap(false);

		// Resets the stored focus-lost flag whenever it is found set.
		if(Registry.RestoreBool("DefaultPlayer_AT_FocusLost", false))
			Registry.StoreBool("DefaultPlayer_AT_FocusLost", false);

		// The custom cursor texture is applied only on Windows player builds played on a computer.
		if(CTools.PlayedOnComputer() && UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
			Cursor.SetCursor((Texture2D)Resources.Load("Textures/Cursor", typeof(Texture2D)), Vector2.zero, CursorMode.Auto);

		// Saved volumes with defaults: master 0.75, sound effects 1.0, music 1.0; the scene audio
		// below is scaled by these values.
		AudioListener.volume = Registry.RestoreFloat("DefaultPlayer_Prefs_MasterVolume", 0.75f);
		CGameSounds.volume	 = Registry.RestoreFloat("DefaultPlayer_Prefs_SFXVolume", 1.0f);
		CMusic.volume		 = Registry.RestoreFloat("DefaultPlayer_Prefs_MusicVolume", 1.0f);

		CGamepadControls.SetGamepadAllowed(Registry.RestoreBool("DefaultPlayer_Prefs_GamepadAllowed", true));

		// Applies the saved enhanced-graphics preference to the menu camera before the first frame
		// is shown.
		ToggleEnhMenuCamera();

		// Scales the inspector volumes of the ambient and radio sources by the saved levels before
		// playback starts.
		GameObject.Find("Audio/AmbientSounds").GetComponent<AudioSource>().volume *= CGameSounds.volume;
		GameObject.Find("Audio/RadioMusic").GetComponent<AudioSource>().volume *= CMusic.volume;
		
		GameObject.Find("Audio/AmbientSounds").GetComponent<AudioSource>().Play();
		GameObject.Find("Audio/RadioMusic").GetComponent<AudioSource>().Play();

		// Shows the build label with the game version, prefixed by LITE on iPhone demo builds and
		// DEMO on other demo builds.
		GameObject obj = GameObject.Find("UI Root (2D)/Camera/AnchorBR/DebugBuildTest");
		if(obj)
		{
			obj.GetComponent<UILabel>().enabled = true;
			
			if (CTools.IsDemo()) {
				if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
					obj.GetComponent<UILabel>().text = "LITE\n"+CLevelInit.gameVersion;
				} else {
					obj.GetComponent<UILabel>().text = "DEMO\n"+CLevelInit.gameVersion;
				}
			} else {
			   	obj.GetComponent<UILabel>().text = CLevelInit.gameVersion;
			}
		}

		// The foreground covers the scene for at least one second, and then until stored data is
		// ready.
		m_Foreground.enabled = true;
		yield return new WaitForSeconds(1.0f);
		
		// Polls once per frame; every step below reads saved progress or preferences and must wait
		// for CLevelInit to restore them.
		while(!CLevelInit.storedDataRestored)
			yield return 0;

		// GUI camera size is set from platform and aspect only after data is restored, since
		// CTools may read saved settings.
		GameObject.Find("UI Root (2D)/Camera").GetComponent<Camera>().orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();

		// Fades the foreground to transparent over 0.5 s, revealing the scene.
		TweenColor.Begin(m_Foreground.gameObject, 0.5f, Color.clear);

		StartCoroutine(SoldierIdleAnims());

		m_AmbientSounds = GameObject.Find("Audio/AmbientSounds").GetComponent<AudioSource>();
		// Ambient sound is silenced when sounds are disabled; ToggleSounds restores it later.
		if(!CGameSounds.AreSoundsEnabled())
			m_AmbientSounds.volume = 0;

		// Clears any NGUI selection so no button is highlighted before a Focus* call picks one.
		UICamera.selectedObject = null;

		// First visit: radio starts at 10% of music volume and fades up, the camera intro plays
		// and the menu panel appears after 3 s. Later visits skip the intro, set the radio to 30%
		// and show the menu after 0.5 s.
		if(!s_MainMenuStartedBefore)
		{
			GameObject.Find("Audio/RadioMusic").GetComponent<AudioSource>().volume = 0.1f * CMusic.volume;
			StartCoroutine(RadioTalkVolUp());
			StartCoroutine(RadioMusicVolUp());

			GameObject.Find("Camera Main").GetComponent<Animation>().Play("CameraMM_FromPoster2Basic");
		  	StartCoroutine(ShowMMdelayed(3));
		}
		else
		{
			GameObject.Find("Audio/RadioMusic").GetComponent<AudioSource>().volume = 0.3f * CMusic.volume;
			StartCoroutine(ShowMMdelayed(0.5f));
		}
		// Music switched off overrides the volumes set just above.
		if(!CMusic.GetMusicState())
			GameObject.Find("Audio/RadioMusic").GetComponent<AudioSource>().volume = 0;
		
		CGamepadControls.InitMOGAInputs();

		s_MainMenuStartedBefore = true;

		// Must run before ToogleVersionSpecificsButtons, which reads the continue button's active
		// state and overwrites some of the links set here.
		EnableContinueButton();

		ToogleVersionSpecificsButtons();

		CText.RefreshLabelTexts();

		// Fills the team screen for the default soldier and hides its detail and stats panels so
		// it opens on the skill list.
		RefreshCurrSoldier();
		RefreshSkillValuesInList();
		m_SkillDetailPanel.SetActive(false);
		m_TeamPanelStats.SetActive(false);
		
		RefreshMissionGeneratorTexts();

		// debug cleanup install
		m_DbgCleanInstallButton.SetActive(Debug.isDebugBuild);
		
		// Debug-only buttons are shown just in development builds.
		m_DbgUnlockAllButton.SetActive(Debug.isDebugBuild);
		m_DbgAddXPButton.SetActive(Debug.isDebugBuild);

		// From here on, back input and the Ready-guarded methods respond.
		m_ready = true;

		yield return new WaitForSeconds(4);
	}
	
	void OnDisable()
	{
	}

	////////////////////////////////////////////////////////////////////////////////
	void Update()
	{
		// Screen inversion is checked every frame, so a device flip is applied while the menu is
		// open.
		if(CTools.ShouldInvertScreen())
		{
			CTools.InvertScreen();
		}

		Cheat.ListenForCheats();
		CRealtimeTiming.UpdateRealTimeDelta();
		
		// On computers the cursor is shown again as soon as the mouse moves after being hidden.
		if(CTools.PlayedOnComputer() && !Cursor.visible)
		{
			if(m_LastMousePos != Input.mousePosition)
			{
				Cursor.visible = true;
			}
			m_LastMousePos = Input.mousePosition;
		}

		// shwo/hide gamepad icons on buttons
		if(CGamepadControls.IsGamepadConnected() != m_GamepadWasConnected)
		{
			// Runs only when the gamepad connection changes, then records the new state.
			ShowGamepadButtonIcons(CGamepadControls.IsGamepadConnected());
			m_GamepadWasConnected = CGamepadControls.IsGamepadConnected();
		}
		
		// Example: A held for three frames keeps arming the flag; on the fourth frame, with
		// nothing pressed, StopCreditsRolling runs. Credits therefore stop on release, not on the
		// press itself.
		if(m_CreditsRolling)
		{
			// false start - ignore until no key is pressed
			if(Input.anyKeyDown || Input.GetMouseButtonDown(0) || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_A) || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_B))
			{
				m_StopCreditsOnNoInput = true;
			}
			else if(m_StopCreditsOnNoInput)
			{
				m_StopCreditsOnNoInput = false;
				StopCreditsRolling();	
			}
		}
		
		// Gamepad B or Back goes through PressedBackS with pressedB = true; Escape is checked only
		// in frames without those buttons, so one frame never handles both.
		CGamepadControls.RecheckConnectedGamepads();
		if(CGamepadControls.GetButtonState(EGamepadControls.BUTTON_B) || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_BACK))
		{
			PressedBackS(true);
		}else{
			CheckAndroidButtons();
		}
	}
	
	void CheckAndroidButtons()
	{
		// Escape is the Android back key and also the keyboard key on computers.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			PressedBack();
		}
	}

	/// <summary>
	/// Static entry for other scripts; the Ready check keeps it from dereferencing s_Instance
	/// before Start finishes.
	/// </summary>
	public static void PressedBackS(bool pressedB = false)
	{
		if(!Ready)
			return;
		
		s_Instance.PressedBack(pressedB);
	}
	
	/// <summary>
	/// Goes back by sending OnClick to the current screen's back button, so that button's own
	/// handlers run the transition exactly as a click would. Input is dropped while a transition
	/// animation is marked active.
	/// </summary>
	void PressedBack(bool pressedB = false)
	{
		if(!Ready)
			return;
		
		if(m_TransitionsActive)
			return;

		// The detail window's back button closes the skill detail; otherwise the list's back
		// button leaves the team screen.
		if(m_MenuState == EMenuState.TEAM)
		{
			if(m_SkillDetailPanelShown)
			{
				GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack").SendMessage("OnClick");
			}
			else
			{
				GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack").SendMessage("OnClick");
			}
		}
		else if(m_MenuState == EMenuState.ARMORY)
		{
			// Besides clicking the exit button, CGUIArmory is told directly that the armory is
			// being left.
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExitArm").SendMessage("OnClick");
			CGUIArmory.ExitArmorySt();
		}
		else if(m_MenuState == EMenuState.OPTIONS)
		{
			// While credits roll, back does nothing here; Update stops the credits on its own.
			if(!m_CreditsRolling)
			{
				// The audio sub-page has its own back button, which returns to the options page
				// instead of leaving options.
				if(CGUIOptions.audioControlsShown)
				{
					GameObject go = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/AudioOptions/ButtonBack");
					if(go)
						go.SendMessage("OnClick");
				}else{
					GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack").SendMessage("OnClick");
				}
			}
		}
		else if(m_MenuState == EMenuState.CAMPAIGN)
		{
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBack").SendMessage("OnClick");
		}
		else if(m_MenuState == EMenuState.MISSION_GENERATOR)
		{
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonBack").SendMessage("OnClick");
		}
		else if(m_MenuState == EMenuState.GOOGLE_MENU)
		{
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonBack").SendMessage("OnClick");
		}else if(m_MenuState == EMenuState.MISSION_LIST){
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack").SendMessage("OnClick");
		}
		else if(m_MenuState == EMenuState.MAIN_MENU)
		{
			// On the main menu only Escape (pressedB false) on non-computer builds quits; gamepad
			// B never quits from here.
			if(!pressedB && !CTools.PlayedOnComputer())
			{
				if(CTools.IsDemo() && CTools.PlayedOnComputer())
					ShowDemoPanel();
				else
					UnityEngine.Application.Quit();
			}
		}
	}
	
	/// <summary>
	/// Clears only the instance reference; m_ready and s_MainMenuStartedBefore keep their values.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	/// <summary>
	/// Waits, then plays the main menu panel's NGUI show animation forward.
	/// </summary>
	IEnumerator ShowMMdelayed(float time)
	{
		yield return new WaitForSeconds(time);
		m_MMPanel.GetComponent<UIPlayAnimation>().Play(true);
	}
	
	/// <summary>
	/// Runs for as long as the coroutine is alive: the base pose for 2.13 s, then one of two idle
	/// clips. StartRollingCredits stops it through StopAllCoroutines and StopCreditsRolling starts
	/// it again.
	/// </summary>
	IEnumerator SoldierIdleAnims()
	{
		// Not a loop: when the menu is not ready yet it waits 0.5 s once and then continues.
		if(!Ready)
			yield return new WaitForSeconds(0.5f);
		
		GameObject soldier = GameObject.Find("Soldier_Anim");
	
		while(true)
		{
			soldier.GetComponent<Animation>().CrossFade("MainMenu", 0.1f, PlayMode.StopAll);
			yield return new WaitForSeconds(2.13f);
			
			// Range(0, 100) yields 0 to 99, so values 0 to 59 pick the drink clip (60% chance,
			// 4.467 s) and the rest pick the look-up clip (40%, 8.23 s).
			int rand = UnityEngine.Random.Range(0, 100);
			if(rand < 60)
			{
				soldier.GetComponent<Animation>().CrossFade("MainMenuDrink", 0.1f, PlayMode.StopAll);
				yield return new WaitForSeconds(4.467f);
			}else 
			{
				soldier.GetComponent<Animation>().CrossFade("MainMenuLookUp", 0.1f, PlayMode.StopAll);
				yield return new WaitForSeconds(8.23f);
			}
		}
	}
	
	/// <summary>
	/// Compares the stored previous and active indices, not the argument; when they differ the old
	/// image fades out over 0.25 s and the new one fades in over 0.75 s.
	/// </summary>
	void ToggleSoldierImage(int idx)
	{
		if(m_PrevActiveSoldierIdx == m_ActiveSoldierIdx)
			return;
		
		// prev
		TweenColor.Begin(m_SoldierImages[m_PrevActiveSoldierIdx], 0.25f, Color.clear);
		TweenColor.Begin(m_SoldierImages[m_ActiveSoldierIdx], 0.75f, Color.white);
	}
	
	/// <summary>
	/// Needs child objects named Info and Name; Info is cleared each time, and only mission buttons
	/// get their Name text replaced.
	/// </summary>
	void ToggleButton(GameObject button_obj, bool is_mission_butt, bool enabled, int idx)
	{
		if(!Ready)
			return;
		
		if(!button_obj)
			return;
		
		UILabel l_info = button_obj.transform.Find("Info").gameObject.GetComponent<UILabel>();
		UILabel l_name = button_obj.transform.Find("Name").gameObject.GetComponent<UILabel>();
		
		l_info.text = string.Empty;
		
		if(is_mission_butt)
		{
			// Text key from campaign and 1-based mission number: campaign 1, button index 2 gives
			// MAINMENU_MISSION_NAME_1_3.
			l_name.text = CText.GetText("MAINMENU_MISSION_NAME_"+m_SelectedCampaign+"_"+(idx+1));
		}
		
		// The first button of campaign 0 always gets this info line.
		if(is_mission_butt && m_SelectedCampaign == 0 && idx == 0)
			l_info.text = "TUTORIAL NOT YET IMPLEMENTED";
	}
	
	/// <summary>
	/// Swaps the detail window and the stats panel, so exactly one of them is active after each
	/// call.
	/// </summary>
	void ToggleSkillDetailPanel()
	{	
		m_SkillDetailPanelShown = !m_SkillDetailPanelShown;
		
		m_SkillDetailPanel.SetActive(m_SkillDetailPanelShown);
		m_TeamPanelStats.SetActive(!m_SkillDetailPanelShown);
		
		CText.RefreshLabelTexts();
		
		// Opening fills the detail for m_SelectedCharSkill; closing refreshes the list, the reset
		// button and the soldier, because a raise may have changed values.
		if(m_SkillDetailPanelShown)
		{
			RefreshSkillDetailPanel();
			FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
		}
		else
		{
			RefreshSkillValuesInList();
			ShowResetSkillsButtons();
			RefreshCurrSoldier();
			FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
		}
	}
	
	/// <summary>
	/// Requires an instance; there is no null check.
	/// </summary>
	public static bool IsTeamDetailScreenActive()
	{
		return s_Instance.m_SkillDetailPanelShown;
	}
	
	/// <summary>
	/// Clearing the reset confirmation first means a half-confirmed reset never carries over to
	/// another soldier.
	/// </summary>
	void ShowNextSoldier()
	{
		skillResetConfirmed = false;
		
		m_PrevActiveSoldierIdx = m_ActiveSoldierIdx;
		m_ActiveSoldierIdx++;
		// Wraps 3 to 0, matching the four entries of m_InternalTeamNames.
		if(m_ActiveSoldierIdx > 3) m_ActiveSoldierIdx = 0;
		
		RefreshCurrSoldier();
		RefreshSkillValuesInList();
		ShowResetSkillsButtons();

		PlayRandomSoldierTalk();
	}
	
	void ShowPrevSoldier()
	{
		skillResetConfirmed = false;
		
		m_PrevActiveSoldierIdx = m_ActiveSoldierIdx;
		m_ActiveSoldierIdx--;
		// Wraps 0 to 3.
		if(m_ActiveSoldierIdx < 0) m_ActiveSoldierIdx = 3;
		
		RefreshCurrSoldier();
		RefreshSkillValuesInList();
		ShowResetSkillsButtons();

		PlayRandomSoldierTalk();
	}

	/// <summary>
	/// Sets name, specialisation and head material for the active index; only index 1 gets the
	/// leader suffix, the others clear it.
	/// </summary>
	void RefreshCurrSoldier()
	{
		string face_txt = string.Empty;
		string spec_txt = string.Empty;
		// An index outside 0 to 3 matches no case, leaving empty texts and an empty material name.
		switch(m_ActiveSoldierIdx)
		{
			case 0:
				m_SoldierName.text 		= CText.GetText("OPERATOR_FULL_NAME_IAN");
				face_txt   				= "Armafinity_Ian";
				spec_txt   				= CText.GetText("OPERATOR_INFO_IAN");
				m_SoldierNameSuff.text	= string.Empty;
				break;
			case 1:
				m_SoldierName.text      = CText.GetText("OPERATOR_FULL_NAME_MARCO");
				face_txt                = "Armafinity_Marco";
				spec_txt                = CText.GetText("OPERATOR_INFO_MARCO");
				m_SoldierNameSuff.text	= CText.GetText("OPERATOR_INFO_LEADER");
				break;
			case 3:
				m_SoldierName.text      = CText.GetText("OPERATOR_FULL_NAME_DEREK");
				face_txt                = "Armafinity_Derek";
				spec_txt                = CText.GetText("OPERATOR_INFO_DEREK");
				m_SoldierNameSuff.text	= string.Empty;
				break;
			
			case 2:
				m_SoldierName.text      = CText.GetText("OPERATOR_FULL_NAME_STAN");
				face_txt                = "Armafinity_Stanley";
				spec_txt                = CText.GetText("OPERATOR_INFO_STAN");
				m_SoldierNameSuff.text	= string.Empty;
				break;
		}
		
		m_SoldierSpec.text = spec_txt;

		SetHeadTexture(face_txt);
	}
	
	/// <summary>
	/// All mission buttons are hidden first, then the first
	/// m_CampaignsMissionCount[m_SelectedCampaign] are shown. With the default counts, campaign 0
	/// shows 2 buttons, campaign 1 shows 5 and campaign 2 shows none.
	/// </summary>
	public void RefreshMissionScreen()
	{
		//hide/show buttons
		for(int i=0;i<m_MissionButtons.Length;i++)
			m_MissionButtons[i].SetActive(false);
		
		for(int i=0;i<m_CampaignsMissionCount[m_SelectedCampaign];i++)
		{			
			m_MissionButtons[i].SetActive(true);
			
			// Levels are 1-based in CLevelUnlocking, so button i stands for level i + 1.
			bool b = CLevelUnlocking.IsLevelUnlocked(m_SelectedCampaign, i+1);
			
			ToggleButton(m_MissionButtons[i], true, b, i);
				
			// The lock icon is shown exactly when the level is locked.
			m_MissionButtons[i].transform.Find("Lock").GetComponent<UISprite>().enabled = !b;
		}
	}
	
	/// <summary>
	/// Loads a material from Resources by name and assigns it to the Heads child renderer of the
	/// menu soldier; a name with no matching asset assigns null.
	/// </summary>
	public void SetHeadTexture(string face_mat_name)
	{
		GameObject soldier = GameObject.Find("Soldier_Anim");
		Transform soldierHead = soldier.transform.Find("Heads");
		
		Material faceMat = (Resources.Load("Prefabs/Characters/Materials/"+face_mat_name, typeof(Material))) as Material;		
		soldierHead.gameObject.GetComponent<Renderer>().material = faceMat;
	}
	
	/// <summary>
	/// Locked levels are ignored. Level mode is reset to NOT_DEF first, so a tutorial mode set
	/// earlier does not leak into other missions.
	/// </summary>
	void LoadMission(int levelIdx)
	{
		if(!CLevelUnlocking.IsLevelUnlocked(m_SelectedCampaign, levelIdx))
			return;

		CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);

		if(m_SelectedCampaign == 0)
		{
			// Campaign 0 missions 1 and 2 set the basic-tutorial and experience-zone modes;
			// LoadGameForCampaign then maps both to the same scene index.
			if(levelIdx == 1)
				CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.BASIC_TUTORIAL);
			else if(levelIdx == 2)
				CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.EXP_ZONES);
		}
		
		StartCoroutine(LoadGameForCampaign(m_SelectedCampaign, levelIdx));
	}
	
	/// <summary>
	/// Parameterless entry points that each fix one level index for LoadMission.
	/// </summary>
	void LoadMission_1()
	{
		LoadMission(1);
	}
	void LoadMission_2()
	{
		LoadMission(2);
	}
	void LoadMission_3()
	{
		LoadMission(3);
	}
	void LoadMission_4()
	{
		LoadMission(4);
	}
	void LoadMission_5()
	{
		LoadMission(5);
	}
	
	/// <summary>
	/// Converts a campaign and level into CTransLevelData values, then starts the loader scene.
	/// </summary>
	IEnumerator LoadGameForCampaign(int camp_idx, int lvl_idx, bool noCutscene=false)
	{
		UnityEngine.Debug.Log("GUIMainMenu: preparing for loading level "+camp_idx+"."+lvl_idx);

		// Stops without loading when CTools rejects the device.
		if(!CTools.IsDeviceAllowed()) yield break;

		// Campaign 0 remap: level 1 becomes 0, and level 2 becomes 1 and then 0, so both tutorial
		// missions load index 0 and differ only by level mode.
		if(camp_idx == 0 && lvl_idx != 0)
			lvl_idx = lvl_idx-1;
		if(camp_idx == 0 && lvl_idx == 1)
			lvl_idx = 0;
		
		// Without noCutscene, level 1_1 loads index 101 and level 2_1 loads index 201 in place of
		// their own; level 1_5 first queues the named intro cutscene and then also loads 101.
		if(camp_idx == 1 && lvl_idx == 1 && !noCutscene)
			CTransLevelData.SetLevelToLoadIdx(101, 0);
		else if(camp_idx == 1 && lvl_idx == 5 && !noCutscene)
		{
			CTransLevelData.SetCutsceneToStartAtLvlLoad("Intro_1_ALL_sequence");
			CTransLevelData.SetLevelToLoadIdx(101, 0); // Start normally via loader
		}
		else if(camp_idx == 2 && lvl_idx == 1 && !noCutscene)
			CTransLevelData.SetLevelToLoadIdx(201, 0);
		else
			CTransLevelData.SetLevelToLoadIdx(camp_idx, lvl_idx);			

		// Clears the generated-mission flag so a previous generator run does not affect a campaign
		// mission.
		CTransLevelData.DisableGeneratedMission();
		
		CLoaderScene.LoadLevel("Scene_Loader");
	}
	
	/// <summary>
	/// Same campaign-0 remap as LoadGameForCampaign, without cutscene substitution, and marks the
	/// load as a generated mission.
	/// </summary>
	IEnumerator LoadGameForGeneratedMission(int camp_idx, int lvl_idx)
	{
		UnityEngine.Debug.Log("GUIMainMenu: preparing for loading level "+camp_idx+"."+lvl_idx+" (generated mission)");

		if(!CTools.IsDeviceAllowed()) yield break;

		if(camp_idx == 0 && lvl_idx != 0)
			lvl_idx = lvl_idx-1;		
		if(camp_idx == 0 && lvl_idx == 1)
			lvl_idx = 0;

		
		CTransLevelData.SetLevelToLoadIdx(camp_idx, lvl_idx);			
		CTransLevelData.EnableGeneratedMission();
		
		CLoaderScene.LoadLevel("Scene_Loader");
	}
	
	/// <summary>
	/// Requires an instance; used by other scripts to refresh the level statistics columns.
	/// </summary>
	public static void RefreshStats()
	{
		s_Instance.SetStatsText();
	}
	
	public void SetStatsText()
	{
		m_StatLabelNameCol.text =  CStats.GetFormatedStatNameColumn(EGameStatType.LEVEL);
		
		m_StatLabelValCol.text = CStats.GetFormatedStatValColumn(EGameStatType.LEVEL);
	}
	
	public void RefreshOptions()
	{
		CGUIOptions.RefreshLabels();
	}
	
	/// <summary>
	/// StopAllCoroutines ends the soldier idle loop, pending focus coroutines and the radio fades;
	/// StopCreditsRolling restarts only the idle loop.
	/// </summary>
	public void StartRollingCredits()
	{
		CAnalytics.LogEvent_CreditsEntered();

		m_CreditsRolling = true;
		
		StopAllCoroutines();
		
		m_CreditsText.text = m_CreditsTextString;
		
		// The coroutine is started by name, which is what lets StopCoroutine with the same string
		// stop it later.
		StopCoroutine("StartRollingCreditsCor");
		StartCoroutine("StartRollingCreditsCor");
	}
	IEnumerator StartRollingCreditsCor()
	{
		float scrollTime = 35f;
		
		m_CreditsText.gameObject.SetActive(true);
		m_CreditsText.color = Color.clear;
		
		// The label starts transparent below the view at y = -220, is faded in over 1 s after a 1
		// s delay and scrolls to m_CreditsFinalPos over 35 s.
		m_CreditsText.gameObject.transform.localPosition = new Vector3(0, -220, 0);
		
		yield return new WaitForSeconds(1.0f);
		TweenColor.Begin(m_CreditsText.gameObject, 1f, Color.white);
		
		TweenPosition.Begin(m_CreditsText.gameObject, scrollTime, m_CreditsFinalPos);
		
		
		yield return new WaitForSeconds(2f);
		
		// Waits 2 + (35 - 3) = 34 s after the scroll starts, so the credits stop 35 s after they
		// open, with the scroll almost at its end.
		yield return new WaitForSeconds(scrollTime-3);
		
		// When the label was deactivated meanwhile, the credits were already stopped.
		if(!m_CreditsText.gameObject.activeInHierarchy)
			yield break;
		
		StopCreditsRolling();
	}
	
	/// <summary>
	/// Disabling the TweenPosition freezes the scroll; the options panel, idle animations and
	/// options focus are then restored.
	/// </summary>
	public void StopCreditsRolling()
	{
		StopCoroutine("StartRollingCreditsCor");
		m_CreditsText.gameObject.GetComponent<TweenPosition>().enabled = false;
		
		m_CreditsRolling               = false;
		m_CreditsText.gameObject.SetActive(false);
		
		m_OptionsPanel.SetActive(true);
		
		StartCoroutine(SoldierIdleAnims());
		FocusOptionsMenu();
	}
	
	public void EnableLightDust()
	{
		if(m_LightDust)
			m_LightDust.Play(true);
	}
	public void DisableLightDust()
	{
		if(m_LightDust)
			m_LightDust.Stop(true);
	}

	/// <summary>
	/// Parameterless entries for the three campaign buttons.
	/// </summary>
	public void SelectedCamp0()
	{
		CampaignSelect(0);
	}
	public void SelectedCamp1()
	{
		CampaignSelect(1);
	}
	public void SelectedCamp2()
	{
		CampaignSelect(2);
	}
	
	/// <summary>
	/// Campaign description comes from key MAINMENU_CAMPAIGN_DESC_ plus the index; the mission
	/// buttons are rebuilt for the new campaign.
	/// </summary>
	public void CampaignSelect(int camp_idx)
	{
		m_CurrCampaignDesc.text = CText.GetText("MAINMENU_CAMPAIGN_DESC_"+camp_idx);
		m_SelectedCampaign = camp_idx;
		RefreshMissionScreen();
	}
	
	/// <summary>
	/// Each skill handler stores its skill and then opens the detail panel, which reads
	/// m_SelectedCharSkill.
	/// </summary>
	void ClickedSkillSR()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.SNIPER_RIFLES;
		ToggleSkillDetailPanel();
	}
	void ClickedSkillShotgun()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.SHOTGUNS;
		ToggleSkillDetailPanel();
	}
	void ClickedSkillLMG()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.LMACHINE_GUNS;
		ToggleSkillDetailPanel();
	}
	void ClickedSkillCC()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.CLOSE_COMBAT;
		ToggleSkillDetailPanel();
	}
	void ClickedSkillAR()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.RIFLES;
		ToggleSkillDetailPanel();
	}

	void ClickedSkillMovement()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.MOVEMENT;
		ToggleSkillDetailPanel();
	}

	void ClickedSkillMedicine()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.MEDICAL;
		ToggleSkillDetailPanel();
	}

	void ClickedSkillGrenades()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.GRENADE;
		ToggleSkillDetailPanel();
	}

	void ClickedSkillExplosives()
	{
		m_SelectedCharSkill = CCharSkills.ECharSkills.EXPLOSIVES;
		ToggleSkillDetailPanel();
	}
	
	/// <summary>
	/// After a 6.5 s delay the radio music rises by one volume unit per second of frame time until
	/// it reaches 48% of the music volume. From 0.1 at music volume 1.0 it reaches 0.48 in about
	/// 0.38 s.
	/// </summary>
	public IEnumerator RadioMusicVolUp()
	{
		m_RadioSong = GameObject.Find("Audio/RadioMusic").GetComponent<AudioSource>();
		
		if(!CMusic.GetMusicState())
			m_RadioSong.volume = 0;
			
	    yield return new WaitForSeconds(6.5f);
		
		// Music switched off means the radio stays silent and no fade happens.
		if(!CMusic.GetMusicState())
			yield break;
		
    	while(m_RadioSong.volume<0.48f * CMusic.volume)
		{
			m_RadioSong.volume += Time.deltaTime;
			yield return 0;
		}
	}
	
	/// <summary>
	/// Keeps the same 48% ratio that the fade-in targets.
	/// </summary>
	public static void AdjustMusicVolume()
	{
		if(s_Instance.m_RadioSong && CMusic.GetMusicState())
			s_Instance.m_RadioSong.volume = 0.48f * CMusic.volume;
	}

	/// <summary>
	/// Applies the current sound-effects volume to the cached radio talk and ambient sources,
	/// skipping any source not yet cached.
	/// </summary>
	public static void AdjustSFXVolume()
	{
		if(s_Instance.m_RadioTalk)
			s_Instance.m_RadioTalk.volume = 1f * CGameSounds.volume;
		if(s_Instance.m_AmbientSounds)
			s_Instance.m_AmbientSounds.volume = 1 * CGameSounds.volume;
	}
	
	/// <summary>
	/// Half a second in, radio talk starts at volume 0 and rises by 0.6 per second; at effects
	/// volume 1.0 that takes about 1.7 s.
	/// </summary>
	public IEnumerator RadioTalkVolUp()
	{
	    yield return new WaitForSeconds(0.5f);
		
		m_RadioTalk = GameObject.Find("Audio/RadioTalk").GetComponent<AudioSource>();
		m_RadioTalk.Play();
		m_RadioTalk.volume = 0;
		
		// Talk stays at zero when either music or sounds are switched off.
		if(!CMusic.GetMusicState() || !CGameSounds.AreSoundsEnabled())
			yield break;
		
		while(m_RadioTalk.volume<1f * CGameSounds.volume)
		{
			m_RadioTalk.volume += Time.deltaTime*0.6f;
			yield return 0;
		}
	}

	/// <summary>
	/// Volumes follow CGameSounds' own state; the argument is not read.
	/// </summary>
	public static void ToggleSounds(bool enabled)
	{
		if(!s_Instance)
			return;
		
		if(s_Instance.m_RadioTalk)
		{
			if(!CGameSounds.AreSoundsEnabled())
				s_Instance.m_RadioTalk.volume = 0.0f;			
			else if(CGameSounds.AreSoundsEnabled())
				s_Instance.m_RadioTalk.volume = 1f * CGameSounds.volume;
		}

		if(s_Instance.m_AmbientSounds)
		{
			if(!CGameSounds.AreSoundsEnabled())
				s_Instance.m_AmbientSounds.volume = 0.0f;			
			else if(CGameSounds.AreSoundsEnabled())
				s_Instance.m_AmbientSounds.volume = 1f * CGameSounds.volume;
		}
		
	}

	/// <summary>
	/// Music volume follows CMusic's state; the argument is not read.
	/// </summary>
	public static void ToggleMusic(bool enabled)
	{
		if(!s_Instance)
			return;

		if(s_Instance.m_RadioSong)
		{
			if(!CMusic.GetMusicState())
				s_Instance.m_RadioSong.volume = 0.0f;			
			else if(CMusic.GetMusicState())
				s_Instance.m_RadioSong.volume = CMusic.volume;
		}
	}
	
	void ResetFocus()
	{
		UICamera.selectedObject = null;
	}
	
	/// <summary>
	/// Enters the armory: state, focus on exit, key links, analytics, then CGUIArmory setup.
	/// </summary>
	public void FocusArmory(){
		m_MenuState = EMenuState.ARMORY;

		FocusControl("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExitArm");
		
		CGUIArmory.RefreshKeysConnection();
		CAnalytics.LogEvent_ArmoryEntered();
		m_TransitionsActive = false;
		
		CGUIArmory.EnterArmory();
	}
	
	/// <summary>
	/// With no generator map unlocked, the play button shows its lock, focus goes to back and the
	/// button's NGUI play animations are disabled so clicking it starts no transition.
	/// </summary>
	public void FocusMissionGenerator(){
		if(!Ready)
			return;
		
		m_MenuState = EMenuState.MISSION_GENERATOR;
		
		GameObject btn = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonPlay");
		GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonPlay/Lock").GetComponent<UISprite>().enabled = m_NoMapsUnlocked;
		if(m_NoMapsUnlocked)
			FocusControl("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonBack");
		else
			FocusControl("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonPlay");

		// disble vis tween if locked
		UIPlayAnimation[] anims = btn.GetComponents<UIPlayAnimation>();
		m_TransitionsActive = false;
		// Re-enabled as soon as a map is unlocked, since each call sets them from
		// m_NoMapsUnlocked.
		foreach(UIPlayAnimation ani in anims)
		{
			ani.enabled = !m_NoMapsUnlocked;
		}
	}
	
	/// <summary>
	/// Focus goes to Continue when a valid save exists, otherwise to Play.
	/// </summary>
	public void FocusMainMenu(){
		m_MenuState = EMenuState.MAIN_MENU;

		if (CLoadGame.IsSavedGameValid())
		{
			FocusControl(MainMenu_ContinueButtonPath);
		}
		else
		{
			FocusControl(MainMenu_PlayButtonPath);
		}

		m_TransitionsActive = false;

		// Persists the registry on every return to the main menu.
		CLevelInit.SavePS3WiiURegistry();
	}
	
	/// <summary>
	/// Wires a vertical ring G+ → Achievements → Leaderboards → Back → G+ in both directions, then
	/// adjusts it for the login state.
	/// </summary>
	public void FocusGoogleMenu(){
		
		m_MenuState = EMenuState.GOOGLE_MENU;

		FocusControl("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonBack");
		
		GameObject me    = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonBack");
		GameObject gplus = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonG+");
		GameObject l1 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements");
		GameObject l2 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards");

		gplus.GetComponent<UIButtonKeys>().selectOnDown = l1.GetComponent<UIButtonKeys>();
        l1.GetComponent<UIButtonKeys>().selectOnDown = l2.GetComponent<UIButtonKeys>();
		l2.GetComponent<UIButtonKeys>().selectOnDown = me.GetComponent<UIButtonKeys>();
		me.GetComponent<UIButtonKeys>().selectOnDown = gplus.GetComponent<UIButtonKeys>();
		
		gplus.GetComponent<UIButtonKeys>().selectOnUp = me.GetComponent<UIButtonKeys>();
		me.GetComponent<UIButtonKeys>().selectOnUp = l2.GetComponent<UIButtonKeys>();
		l2.GetComponent<UIButtonKeys>().selectOnUp = l1.GetComponent<UIButtonKeys>();
		l1.GetComponent<UIButtonKeys>().selectOnUp = gplus.GetComponent<UIButtonKeys>();

		UILabel gText = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonG+/Name").GetComponent<UILabel>();
		
		// Signed in: the G+ label shows the player name and the achievement and leaderboard
		// entries are drawn at full strength.
		if(CGameServicesAbstraction.IsLoggedIn())
		{
			gText.text = CText.GetText("MAINMENU_GPLUSSIGNED")+CGameServicesAbstraction.GetLocalPlayerName();
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards/Name").GetComponent<UILabel>().color = Color.black;
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/Name").GetComponent<UILabel>().color = Color.black;
			
			l2.GetComponent<UIButtonColor>().enabled = true;
			l1.GetComponent<UIButtonColor>().enabled = true;
		}
		else
		{
			// Signed out: those two entries are dimmed to 40% alpha with hover colors off, and
			// Back and G+ are linked directly so up/down navigation skips them.
			l2.GetComponent<UIButtonColor>().enabled = false;
			l1.GetComponent<UIButtonColor>().enabled = false;
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards/Name").GetComponent<UILabel>().color = new Color(0,0,0, 0.4f);
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/Name").GetComponent<UILabel>().color = new Color(0,0,0, 0.4f);
			gText.text = CText.GetText("MAINMENU_GPLUS");

			me.GetComponent<UIButtonKeys>().selectOnUp = gplus.GetComponent<UIButtonKeys>();
			gplus.GetComponent<UIButtonKeys>().selectOnDown = me.GetComponent<UIButtonKeys>();
		}
		
		m_TransitionsActive = false;
	}
	
	/// <summary>
	/// After one frame, KINDLE game services hide the G+ button and the icons and remove the
	/// up-link from achievements that pointed at it.
	/// </summary>
	IEnumerator GooglePlayPressed()
	{
		yield return 0;
		
		if(CGameServicesAbstraction.GetServicesName() == EGameServicesName.KINDLE)
		{
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonG+").SetActive(false);
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/").GetComponent<UIButtonKeys>().selectOnUp = null; 
			
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards/Icon").SetActive(false);
			GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/Icon").SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows Continue only when a save is valid and wires vertical navigation so the topmost
	/// visible button and the bottom one link to each other.
	/// </summary>
	void EnableContinueButton()
	{
		bool haveSavedGame = CLoadGame.IsSavedGameValid();

		// Exit takes part in the loop only when it is active and the platform is not PS3, Xbox or
		// mobile.
		bool showFullscreenButton = m_ExitButton.activeInHierarchy && UnityEngine.Application.platform != RuntimePlatform.PS3 && !CTools.IsDeviceXbox() && !UnityEngine.Application.isMobilePlatform; // do not show QUIT and OPTIONS in mobiles

		// With a save: Play's up leads to Continue, and Continue's up leads to the buy button in
		// demos, Exit when it is shown, or Options otherwise; the bottom button's down returns to
		// Continue.
		if (haveSavedGame)
		{
			Debug.Log("Enabling the \"Continue\" button");

			m_ContinueGameButton.SetActive(true);

			UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = m_ContinueGameButton.GetComponent<UIButtonKeys>();

			// Change selection on the continue button in case no fullscreen button is shown
			if (showFullscreenButton)
			{
				UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();

				// We're a demo and the demo buy button is shown
				if (CTools.IsDemo())
				{
					m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
					m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
					m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
				}
				else
				{
					m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();

					// Closing the loop
					m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
				}
			}
			else
			{
				if (CTools.IsDemo())
				{
					m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
					m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
				}
				else
				{
					// No fullscreen button is shown - continue crosslinks directly to options, instead
					m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>();
					UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
				}
			}
		}
		else
		{
			// Without a save, Play is the top button and is looped with the buy button, Exit or
			// Options in the same way.
			Debug.Log("Disabling the \"Continue\" button");

			m_ContinueGameButton.SetActive(false);

			// Change selection on the options button in case no fullscreen button is show
			if (showFullscreenButton)
			{
				UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();

				// We're a demo and the demo buy button is shown
				if (CTools.IsDemo())
				{
					UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
					m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>();
					m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
				}
				else
				{
					UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
					
					// Closing the loop
					m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>();
				}
			}
			else
			{
				// No fullscreen button is shown - play crosslinks directly to options, instead
				UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>();
				UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>();
			}
		}
	}

	/// <summary>
	/// Rebuilds the mission buttons, then picks focus and wires navigation for the selected
	/// campaign.
	/// </summary>
	public void FocusMissionList()
	{
		RefreshMissionScreen();
		
		m_MenuState = EMenuState.MISSION_LIST;

		bool selectedCampaign = false;
		// Demo arrows point at the first campaign's first mission until campaign 2 is unlocked,
		// and afterwards at campaign 2's arrow target.
		if(CTools.IsDemo())
		{
			if(m_DemoScene_0_0_Arrow && m_DemoScene_2_4_Arrow)
			{
				if(m_SelectedCampaign == 0)
				{
					m_DemoScene_0_0_Arrow.enabled = !CLevelUnlocking.IsCampaignUnlocked(2);
					m_DemoScene_2_4_Arrow.enabled = false;
				}
				else if(m_SelectedCampaign == 2)
				{
					m_DemoScene_0_0_Arrow.enabled = false;
					Debug.Log("Scene arrow enabled "+CLevelUnlocking.IsCampaignUnlocked(2));
					m_DemoScene_2_4_Arrow.enabled = CLevelUnlocking.IsCampaignUnlocked(2);
				}
				else
				{
					m_DemoScene_0_0_Arrow.enabled = false;
					m_DemoScene_2_4_Arrow.enabled = false;
				}
			}
		}

		// Focuses the first unlocked level whose next level is still locked. Example: levels 1 to
		// 3 unlocked gives ButtonMission3; if none matches, Back is focused.
		if(m_SelectedCampaign > 0)
		{
			for(int i=1; i <= 5; i++)
			{
				if(CLevelUnlocking.IsLevelUnlocked(m_SelectedCampaign, i) && !CLevelUnlocking.IsLevelUnlocked(m_SelectedCampaign, i+1))
				{
					selectedCampaign = true;
					FocusControl("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission"+i);
					break;
				}
			}
		}
		
		if(!selectedCampaign)
			FocusControl("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack");

		// Any campaign 1 unlock also unlocks campaign 0's second mission.
		if(CLevelUnlocking.IsCampaignUnlocked(1))
			CLevelUnlocking.UnlockLevel(0, 2);

		UIButtonKeys buttBack = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack").GetComponent<UIButtonKeys>();
		UIButtonKeys butt1 	  = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission1").GetComponent<UIButtonKeys>();
		UIButtonKeys butt2 	  = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission2").GetComponent<UIButtonKeys>();
		UIButtonKeys butt3 	  = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission3").GetComponent<UIButtonKeys>();
		UIButtonKeys butt4 	  = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission4").GetComponent<UIButtonKeys>();
		UIButtonKeys butt5 	  = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission5").GetComponent<UIButtonKeys>();
		
		// closing the loop
		if(m_SelectedCampaign == 0)
		{
			// Campaign 0 shows two buttons, so Back and Mission2 are looped; other campaigns loop
			// Back with Mission5 and restore Mission2's link to Mission3.
			buttBack.selectOnUp = butt2;
			butt2.selectOnDown = buttBack;
		}
		else
		{
			buttBack.selectOnUp = butt5;
			butt2.selectOnDown = butt3;
		}

		m_TransitionsActive = false;
	}
	
	/// <summary>
	/// Updates lock icons and the generator lock, then focuses the first campaign the player has
	/// not finished opening.
	/// </summary>
	public void FocusCampaingMenu()
	{
		if(CTools.IsDemo())
		{
			if(m_DemoBootCCampArrow)
				m_DemoBootCCampArrow.enabled = !CLevelUnlocking.IsCampaignUnlocked(2);
			if(m_DemoNoDealCampArrow)
				m_DemoNoDealCampArrow.enabled = CLevelUnlocking.IsCampaignUnlocked(2);
		}
		
		m_MenuState = EMenuState.CAMPAIGN;

		
		// Null slots are skipped, so m_CampaignButtons may have unused entries.
		for(int i=0; i < m_CampaignButtons.Length; i++)
		{
			if(m_CampaignButtons[i] != null)
			{
				bool b = CLevelUnlocking.IsCampaignUnlocked(i);
	
				ToggleButton(m_CampaignButtons[i], false, b, i);
				
				Transform t = m_CampaignButtons[i].transform.Find("Lock");
				if(t) t.GetComponent<UISprite>().enabled = !b;
			}
			m_TransitionsActive = false;
		}

		// The mission generator opens with campaign 1.
		if(CLevelUnlocking.IsCampaignUnlocked(1))
			m_MissionGeneratorButton.transform.Find("Lock").GetComponent<UISprite>().enabled = false;
		else
			m_MissionGeneratorButton.transform.Find("Lock").GetComponent<UISprite>().enabled = true;
		
		// Focus order: first campaign while campaign 1 is locked, second while campaign 2 is
		// locked, third while level 2_4 is locked and that campaign is allowed here, otherwise
		// Back.
		if(!CLevelUnlocking.IsCampaignUnlocked(1))
		{
			FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBootCamp");
		}
		else if(!CLevelUnlocking.IsCampaignUnlocked(2))
		{
			FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonOpTempest");
		}else{
			if(!CLevelUnlocking.IsLevelUnlocked(2,4) && (UnityEngine.Application.isEditor || m_SecondCampaignEnabled))
				FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonOpNoDeal");
			else
				FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBack");
		}
		
		// Unlocking level 1_1 also unlocks campaign 0's second mission.
		if(CLevelUnlocking.IsLevelUnlocked(1,1))
			CLevelUnlocking.UnlockLevel(0, 2);
	}
	
	/// <summary>
	/// The bio panel is active in both cases; the stats panel is shown only when the bio view is
	/// not selected.
	/// </summary>
	void InitTeamMenu()
	{	
		if(m_TeamPanelShowsBio)
		{
			m_TeamPanelBio.SetActive(true);
			m_TeamPanelStats.SetActive(false);
		}else{
			m_TeamPanelBio.SetActive(true);
			m_TeamPanelStats.SetActive(true);
		}
		
		RefreshCurrSoldier();
		
		RefreshTextLabels();
	}
	
	/// <summary>
	/// A voice line plays only when entering the skill list, not the detail window.
	/// </summary>
	public void FocusTeamMenu()
	{
		CAnalytics.LogEvent_TeamEntered();
		
		m_MenuState = EMenuState.TEAM;
		
		if(m_SkillDetailPanelShown)
		{
			FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
		}
		else
		{
			FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
			
			PlayRandomSoldierTalk();
		}
	
		m_TransitionsActive = false;
	}
	
	/// <summary>
	/// Goes through the property, which also resets the reset button's label.
	/// </summary>
	void ResetSkillResetButton()
	{
		skillResetConfirmed = false;	
	}
	
	/// <summary>
	/// Skipped entirely when CTools disallows button focus on the current platform.
	/// </summary>
	void FocusControl(string controlName)
	{
		if(!CTools.AllowButtonFocus())
			return;
		
		StartCoroutine(FocusControlCor(controlName));
	}
	
	/// <summary>
	/// Flips the bio/stats view and refocuses the team screen.
	/// </summary>
	void SwitchTeamPanels()
	{
		m_TeamPanelShowsBio = !m_TeamPanelShowsBio;
		m_TeamPanelBio.SetActive(true);
		m_TeamPanelStats.SetActive(!m_TeamPanelShowsBio);
		
		FocusTeamMenu();
	}
	
	/// <summary>
	/// Polls each frame until the named object exists, so controls still being activated by an
	/// animation get focus once they appear. Selecting also switches NGUI to the controller scheme.
	/// </summary>
	IEnumerator FocusControlCor(string controlName)
	{
		// Not a loop: before Ready it waits one fixed update once.
		if(!Ready)
			yield return new WaitForFixedUpdate();
		
		MenuTransitionStopped();
		
		while(true)
		{
			GameObject go = GameObject.Find(controlName);
			if(go)
			{
				UICamera.currentScheme  = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = go;

				break;
			}
			yield return 0;
		}
	}
	
	/// <summary>
	/// Writes each skill value of the active soldier into the label whose name matches; labels with
	/// other names are left unchanged.
	/// </summary>
	void RefreshSkillValuesInList()
	{
		foreach(UILabel label in m_SkillListValuesLabels)
		{
			switch(label.name)
			{
				case "ValuesExplosives":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.EXPLOSIVES, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesGrenades":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.GRENADE, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesMedical":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.MEDICAL, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesMovement":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.MOVEMENT, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesAR":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesCC":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.CLOSE_COMBAT, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesLMG":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.LMACHINE_GUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesShotgun":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.SHOTGUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
				case "ValuesSR":
				{
					label.text = string.Empty+CCharSkills.RestoreSkill(CCharSkills.ECharSkills.SNIPER_RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the detail window for m_SelectedCharSkill and the active soldier, then decides whether
	/// the raise button is shown.
	/// </summary>
	void RefreshSkillDetailPanel()
	{
		int skillVal = CCharSkills.RestoreSkill(m_SelectedCharSkill, m_InternalTeamNames[m_ActiveSoldierIdx]);
		
		m_SoldierNameSuff.text   = string.Empty;
		// Title format is name followed by value over maximum, e.g. a skill at 3 reads "(3/" plus
		// GetSkillMaxValue() plus ")".
		m_SkillDetail_SkillName.text = CCharSkills.GetSkillName(m_SelectedCharSkill)+" ("+ skillVal+"/"+CCharSkills.GetSkillMaxValue() +")";
		
		// The four weapon skills share one branch; the weapon type for the modifiers comes from
		// the skill.
		switch(m_SelectedCharSkill)
		{
			case CCharSkills.ECharSkills.RIFLES:
			case CCharSkills.ECharSkills.SHOTGUNS:
			case CCharSkills.ECharSkills.LMACHINE_GUNS:
			case CCharSkills.ECharSkills.SNIPER_RIFLES:
			{
				// Modifiers are fractions scaled to percent and printed with two decimals, e.g.
				// 0.125 becomes "12.50".
				float hitBonus  = 100f*CCombatMath.GetWeaponHitProbModifier(skillVal, CCharSkills.GetWeaponTypeBySkill(m_SelectedCharSkill));
				float dmgcBonus = 100f*CCombatMath.GetWeaponCritProbModifier(skillVal, CCharSkills.GetWeaponTypeBySkill(m_SelectedCharSkill));
				m_SkillDetail_SkillCurrEffect.text 	 = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_WEAPON"), hitBonus.ToString("F2"), dmgcBonus.ToString("F2"));
				m_SkillDetail_SkillBonusActive.text  = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_WEAPON"), CCharSkills.GetAPFreeActionChance(skillVal, m_SelectedCharSkill)*100f);
				
				break;
			}	
			case CCharSkills.ECharSkills.GRENADE:
			{
				m_SkillDetail_SkillCurrEffect.text 	 = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_GRENADE"), CCharSkills.GetGrenadeSkillDistanceAdd(skillVal).ToString("F2"));
				m_SkillDetail_SkillBonusActive.text  = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_GRENADE"), CCharSkills.GetAPFreeActionChance(skillVal, m_SelectedCharSkill)*100f);

				break;
			}	
			case CCharSkills.ECharSkills.EXPLOSIVES:
			{
				m_SkillDetail_SkillCurrEffect.text 	 = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_EXPLOSIVES"), CCharSkills.GetExplosivesSkillDistanceAdd(skillVal).ToString("F2"));
				m_SkillDetail_SkillBonusActive.text  = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_EXPLOSIVES"), CCharSkills.GetAPFreeActionChance(skillVal, m_SelectedCharSkill)*100f);
	
				break;
			}	
			case CCharSkills.ECharSkills.CLOSE_COMBAT:
			{
				float hitBonus  = 100f*CCombatMath.GetCloseCombatHitProbModifier(skillVal);
				float dmgcBonus = 100f*CCombatMath.GetCloseCombatCritProbModifier(skillVal);
				m_SkillDetail_SkillCurrEffect.text 	 = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_CLOSE_COMBAT"), hitBonus.ToString("F2"), dmgcBonus.ToString("F2"));
				m_SkillDetail_SkillBonusActive.text  = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_CLOSE_COMBAT"), CCharSkills.GetAPFreeActionChance(skillVal, m_SelectedCharSkill)*100f);

				break;
			}	
			case CCharSkills.ECharSkills.MEDICAL:
			{
				m_SkillDetail_SkillCurrEffect.text 	 = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_MEDICAL"), CCharSkills.GetHealAmount(skillVal));
				m_SkillDetail_SkillBonusActive.text  = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_MEDICAL"), CCharSkills.GetAPFreeActionChance(skillVal, m_SelectedCharSkill)*100f);

				break;
			}	
			case CCharSkills.ECharSkills.MOVEMENT:
			{
				m_SkillDetail_SkillCurrEffect.text 	 = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_MOVEMENT"), CCharSkills.GetMovementSkillDistAdd(skillVal));
				m_SkillDetail_SkillBonusActive.text  = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_MOVEMENT"), CCharSkills.GetMovementSkillIntrptAvoidProb(skillVal)*100f);

				break;
			}	
		}
		
		// Shows the free-action chance at the next bonus level; GetNextBonusSkillLvl returning 0
		// clears the line below.
		m_SkillDetail_SkillNextBonusActiveAt.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_NEXT_BONUS"), CCharSkills.GetAPFreeActionChance(CCharSkills.GetNextBonusSkillLvl(skillVal), m_SelectedCharSkill)*100f+"%", CCharSkills.GetNextBonusSkillLvl(skillVal));
		
		if(CCharSkills.GetNextBonusSkillLvl(skillVal) == 0)
			m_SkillDetail_SkillNextBonusActiveAt.text = string.Empty;
		
		// Cost is for the next value. Example: cost 300 with 120 XP hides the raise button and the
		// warning shows 180 missing.
		int skillRaiseCost = CCharSkills.GetSkillRaiseXPCost(skillVal+1);
		int currXP = CExperiencePoints.GetCurrent();
		if(skillRaiseCost <= currXP)
		{
			m_SkillRaiseInfo.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_RAISE_COST"), skillRaiseCost, currXP);
			m_SkillRaiseInfoWarning.gameObject.SetActive(false);
			m_RaiseSkillButton.SetActive(true);
			
			// When affordable, up from Back leads to Raise; otherwise the link is removed and Back
			// takes focus.
			m_SkillDetailBackButton.GetComponent<UIButtonKeys>().selectOnUp = m_RaiseSkillButton.GetComponent<UIButtonKeys>();
		}
		else
		{
			m_SkillRaiseInfo.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_RAISE_COST_INVALID"), skillRaiseCost, currXP);
			m_RaiseSkillButton.SetActive(false);
			m_SkillRaiseInfoWarning.gameObject.SetActive(true);
			m_SkillRaiseInfoWarning.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_RAISE_WARNING"), (skillRaiseCost-currXP));

			m_SkillDetailBackButton.GetComponent<UIButtonKeys>().selectOnUp = null;
			FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
		}
	}
	
	/// <summary>
	/// Returns at the maximum value. XP is not checked here; affordability is enforced by
	/// RefreshSkillDetailPanel hiding the raise button.
	/// </summary>
	void RaiseCurrentSkill()
	{
		int skillVal = CCharSkills.RestoreSkill(m_SelectedCharSkill, m_InternalTeamNames[m_ActiveSoldierIdx]);
		if(skillVal+1 > CCharSkills.GetSkillMaxValue())
			return;
		
		// The cost is taken by adding its negative before the new value is stored.
		CExperiencePoints.Add(-CCharSkills.GetSkillRaiseXPCost(skillVal+1));
		
		CCharSkills.StoreSkill(m_SelectedCharSkill, m_InternalTeamNames[m_ActiveSoldierIdx], skillVal + 1);
		RefreshSkillDetailPanel();

		CAnalytics.LogEvent_SkillRaised(CCharSkills.GetSkillName(m_SelectedCharSkill), 1, (skillVal + 1));

		CLevelInit.SavePS3WiiURegistry();
	}
	
	/// <summary>
	/// Resets skills for all four soldiers through CCharSkills; XP is not refunded here.
	/// </summary>
	public void ResetSkills()
	{
		for(int i = 0; i < m_InternalTeamNames.Length; i++)
		{
			CCharSkills.ResetSkills(m_InternalTeamNames[i]);
		}

		CAnalytics.LogEvent_SkillsReset();
	}

	/// <summary>
	/// Label texts are refreshed one frame later, after the SetActive calls in InitTeamMenu have
	/// taken effect.
	/// </summary>
	void RefreshTextLabels()
	{
		StartCoroutine(RefreshTextLabelsDelayed());
	}
	
	IEnumerator RefreshTextLabelsDelayed()
	{
		yield return null;
		CText.RefreshLabelTexts();
	}
	
	/// <summary>
	/// Links the gamepad option and the credits button up and down when both exist, then focuses
	/// Back.
	/// </summary>
	public void FocusOptionsMenu()
	{
		GameObject go1 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonCredits");
		UIButtonKeys btn1 = null;

		if(go1)
			btn1 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonCredits").GetComponent<UIButtonKeys>();
		
		GameObject go2 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonGamepad");
		if(go2 && btn1)
		{
			UIButtonKeys btn2 = go2.GetComponent<UIButtonKeys>();
			btn2.selectOnDown = btn1;
			btn1.selectOnUp   = btn2;
		}

		FocusControl("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack");

		CText.RefreshLabelTexts();
		m_TransitionsActive = false;
	}
	
	/// <summary>
	/// Hides the options panel and clears focus before the credits start.
	/// </summary>
	void ShowCredits()
	{
		m_OptionsPanel.SetActive(false);
		ResetFocus();
	   	StartRollingCredits();
	}
	
	/// <summary>
	/// Activates the armory panel and lets CGUIArmory set it up.
	/// </summary>
	void ShowArmoryPanel()
	{
		m_ArmoryPanel.SetActive(true);
		CGUIArmory.EnterArmory();
	}
	
	void HideArmoryPanel()
	{
		m_ArmoryPanel.SetActive(true);
	}
	
	/// <summary>
	/// Maps the current type and map to text keys and writes the four labels.
	/// </summary>
	void RefreshMissionGeneratorTexts()
	{
		string typeName      	      = string.Empty;
		string typeDesc      	      = string.Empty;
		
		string mapName      	      = string.Empty;
		string mapDesc      	      = string.Empty;

		
		switch(m_CurrGenMissionType)
		{
			case EGeneratedMissionType.RANDOM:
			{
				typeName      = "MISSION_GENERATOR_MISSION_TYPE_NAME_RANDOM";
				typeDesc      = "MISSION_BACKGROUND_RANDOM";
				break;
			}
			case EGeneratedMissionType.ESCAPE_AND_EVASION:
			{
				typeName      = "MISSION_GENERATOR_MISSION_TYPE_NAME_ESCAPE";
				typeDesc      = "MISSION_BACKGROUND_ESCAPE";
				break;
			}
			case EGeneratedMissionType.HOLD_POSITION:
			{
				typeName      = "MISSION_GENERATOR_MISSION_TYPE_NAME_HOLDPOS";
				typeDesc      = "MISSION_BACKGROUND_HOLDPOS";
				break;
			}
			case EGeneratedMissionType.SEARCH_AND_DESTROY:
			{
				typeName      = "MISSION_GENERATOR_MISSION_TYPE_NAME_SEARCHDESTROY";
				typeDesc      = "MISSION_BACKGROUND_SEARCHDESTROY";
				break;
			}
			case EGeneratedMissionType.MOVE_THROUGH:
			{
				typeName      = "MISSION_GENERATOR_MISSION_TYPE_NAME_MOVETHROUGH";
				typeDesc      = "MISSION_BACKGROUND_MOVETHROUGH";
				break;
			}
		}
		switch(m_CurrGenMissionMap)
		{
			case EMissionGeneratorMaps.RANDOM:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_RANDOM";
				mapDesc      = "MAP_DESCRIPTION_RANDOM";
				break;
			case EMissionGeneratorMaps.MAP_1_1:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_1_1";
				mapDesc      = "MAP_DESCRIPTION_1_1";
				break;
			case EMissionGeneratorMaps.MAP_1_2:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_1_2";
				mapDesc      = "MAP_DESCRIPTION_1_2";
				break;
			case EMissionGeneratorMaps.MAP_1_3:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_1_3";
				mapDesc      = "MAP_DESCRIPTION_1_3";
				break;
			case EMissionGeneratorMaps.MAP_1_4:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_1_4";
				mapDesc      = "MAP_DESCRIPTION_1_4";
				break;
			case EMissionGeneratorMaps.MAP_1_5:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_1_5";
				mapDesc      = "MAP_DESCRIPTION_1_5";
				break;
			case EMissionGeneratorMaps.MAP_2_1:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_2_1";
				mapDesc      = "MAP_DESCRIPTION_2_1";
				break;
			case EMissionGeneratorMaps.MAP_2_2:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_2_2";
				mapDesc      = "MAP_DESCRIPTION_2_2";
				break;
			case EMissionGeneratorMaps.MAP_2_3:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_2_3";
				mapDesc      = "MAP_DESCRIPTION_2_3";
				break;
			case EMissionGeneratorMaps.MAP_2_4:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_2_4";
				mapDesc      = "MAP_DESCRIPTION_2_4";
				break;
			case EMissionGeneratorMaps.MAP_2_5:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_2_5";
				mapDesc      = "MAP_DESCRIPTION_2_5";
				break;
			case EMissionGeneratorMaps.NONE:
				mapName      = "MISSION_GENERATOR_MISSION_MAP_NONE";
				mapDesc      = "MAP_DESCRIPTION_NONE";
				break;
		}
		
		m_MissionGeneratorTypeName.text = CText.GetText(typeName);
		m_MissionGeneratorTypeDesc.text = CText.GetText(typeDesc);
		
		m_MissionGeneratorMapName.text = CText.GetText(mapName);
		m_MissionGeneratorMapDesc.text = CText.GetText(mapDesc);
		
		// The more-maps hint is written only while some map is unlocked and map 1_5 is still
		// locked; otherwise the label keeps its old text.
		bool moreMapsUnlocked = CLevelUnlocking.GetLevelGenMissionUnlockState(1, 5);
		if(!m_NoMapsUnlocked && !moreMapsUnlocked)
			m_MissionGeneratorMapDescInfo.text = CText.GetText("MISSION_GENERATOR_MORE_MAPS_INFO");
	}
	
	/// <summary>
	/// Type cycle: RANDOM → MOVE_THROUGH → ESCAPE_AND_EVASION → SEARCH_AND_DESTROY → HOLD_POSITION
	/// → RANDOM.
	/// </summary>
	void ChangeMissionGeneratorType()
	{
		switch(m_CurrGenMissionType)
		{
			case EGeneratedMissionType.RANDOM:
			{
				m_CurrGenMissionType = EGeneratedMissionType.MOVE_THROUGH;
				break;
			}
			case EGeneratedMissionType.ESCAPE_AND_EVASION:
			{
				m_CurrGenMissionType = EGeneratedMissionType.SEARCH_AND_DESTROY;
				break;
			}
			case EGeneratedMissionType.HOLD_POSITION:
			{
				m_CurrGenMissionType = EGeneratedMissionType.RANDOM;
				break;
			}
			case EGeneratedMissionType.SEARCH_AND_DESTROY:
			{
				m_CurrGenMissionType = EGeneratedMissionType.HOLD_POSITION;
				break;
			}
			case EGeneratedMissionType.MOVE_THROUGH:
			{
				m_CurrGenMissionType = EGeneratedMissionType.ESCAPE_AND_EVASION;
				break;
			}
		}
		
		RefreshMissionGeneratorTexts();
	}
	
	/// <summary>
	/// Advances to the next map in the order 1_1 … 2_5, RANDOM; a locked map makes the method call
	/// itself to skip ahead, and only the innermost call refreshes the texts.
	/// </summary>
	void ChangeMissionGeneratorMap()
	{
		switch(m_CurrGenMissionMap)
		{
			// NONE stays NONE, so the map cannot change until RefreshGenMissionMap finds an
			// unlock.
			case EMissionGeneratorMaps.NONE:
			{
				m_CurrGenMissionMap  = EMissionGeneratorMaps.NONE;
				break;
			}
			case EMissionGeneratorMaps.RANDOM:
			{
				m_CurrGenMissionMap  = EMissionGeneratorMaps.MAP_1_1;
				break;
			}
			case EMissionGeneratorMaps.MAP_1_1:
			{
				// Example with only 1_1 and 1_2 unlocked: from 1_2 each locked map recurses until
				// 2_5 yields RANDOM, which stops because 1_2 is unlocked.
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_2;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(1, 2))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_1_2:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_3;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(1, 3))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_1_3:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_4;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(1, 4))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_1_4:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_5;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(1, 5))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_1_5:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_1;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(2, 1))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_2_1:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_2;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(2, 2))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_2_2:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_3;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(2, 3))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_2_3:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_4;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(2, 4))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_2_4:
			{
				m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_5;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(2, 5))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
			case EMissionGeneratorMaps.MAP_2_5:
			{
				// RANDOM is offered only when map 1_2 is unlocked; otherwise the next call moves
				// on to MAP_1_1.
				m_CurrGenMissionMap = EMissionGeneratorMaps.RANDOM;
				if(!CLevelUnlocking.GetLevelGenMissionUnlockState(1, 2))
				{
					ChangeMissionGeneratorMap();
					return;
				}
				break;
			}
		}
		
		RefreshMissionGeneratorTexts();
	}
	
	/// <summary>
	/// Turns the chosen map into a campaign and level pair and starts the generated-mission load
	/// with the current type.
	/// </summary>
	void LoadGeneratedMission()
	{
		int camp_idx = -1;
		int lvl_idx = -1;
		
		switch(m_CurrGenMissionMap)
		{
			case EMissionGeneratorMaps.NONE:
				return;
			// RANDOM is replaced by a concrete unlocked map before recursing, so the stored choice
			// shows that map afterwards.
			case EMissionGeneratorMaps.RANDOM:
				m_CurrGenMissionMap  = GetRandomUnlockedMap(camp_idx);
				LoadGeneratedMission();
				return;
			case EMissionGeneratorMaps.MAP_1_1:
				lvl_idx = 1;
				camp_idx = 1;
				break;
			case EMissionGeneratorMaps.MAP_1_2:
				lvl_idx = 2;
				camp_idx = 1;
				break;
			case EMissionGeneratorMaps.MAP_1_3:
				lvl_idx = 3;
				camp_idx = 1;
				break;
			case EMissionGeneratorMaps.MAP_1_4:
				lvl_idx = 4;
				camp_idx = 1;
				break;
			case EMissionGeneratorMaps.MAP_1_5:
				lvl_idx = 5;
				camp_idx = 1;
				break;
			case EMissionGeneratorMaps.MAP_2_1:
				lvl_idx = 1;
				camp_idx = 2;
				break;
			case EMissionGeneratorMaps.MAP_2_2:
				lvl_idx = 2;
				camp_idx = 2;
				break;
			case EMissionGeneratorMaps.MAP_2_3:
				lvl_idx = 3;
				camp_idx = 2;
				break;
			case EMissionGeneratorMaps.MAP_2_4:
				lvl_idx = 4;
				camp_idx = 2;
				break;
			case EMissionGeneratorMaps.MAP_2_5:
				lvl_idx = 5;
				camp_idx = 2;
				break;
		}
		
		CTransLevelData.SetGeneratedMissionType(m_CurrGenMissionType);
		StartCoroutine(LoadGameForGeneratedMission(camp_idx, lvl_idx));
	}
	
	/// <summary>
	/// Counts unlocked generator maps and returns one of the first countMaps maps in order; the
	/// argument is not read.
	/// </summary>
	EMissionGeneratorMaps GetRandomUnlockedMap(int campaginIdx)
	{
		int countMaps= 0;
		int randIdx = 0;
		for(int i = 0; i < 10; i++)
		{
			// Index i covers maps in order: i / 5 + 1 is the campaign and i % 5 + 1 the level,
			// e.g. i = 7 gives campaign 2, level 3.
			if(CLevelUnlocking.GetLevelGenMissionUnlockState(i / 5 + 1, i % 5 + 1))
				countMaps++;
		}
		
		// Range with int bounds excludes the upper bound, so randIdx runs from 1 to countMaps;
		// with 3 unlocked maps the result is 1_1, 1_2 or 1_3.
		randIdx = UnityEngine.Random.Range(0, countMaps) + 1;
		
		switch(randIdx)
		{
			case 1:
					return EMissionGeneratorMaps.MAP_1_1;
			case 2:
					return EMissionGeneratorMaps.MAP_1_2;
			case 3:
					return EMissionGeneratorMaps.MAP_1_3;
			case 4:
					return EMissionGeneratorMaps.MAP_1_4;
			case 5:
					return EMissionGeneratorMaps.MAP_1_5;
			case 6:
					return EMissionGeneratorMaps.MAP_2_1;
			case 7:
					return EMissionGeneratorMaps.MAP_2_2;
			case 8:
					return EMissionGeneratorMaps.MAP_2_3;
			case 9:
					return EMissionGeneratorMaps.MAP_2_4;
			case 10:
					return EMissionGeneratorMaps.MAP_2_5;
		}
		
		return EMissionGeneratorMaps.MAP_1_1;
	}
	
	/// <summary>
	/// Deletes all preferences and registry data, invalidates the save and re-runs first-start
	/// setup for unlocks, armory and skills.
	/// </summary>
	void DbgSimulateClearInstall()
	{
		PlayerPrefs.DeleteAll();
		Registry.DeleteAll();
		
		CSaveGame.InvalidateSave();
		
		CLevelUnlocking.InitLevelUnlocking();
		RefreshGenMissionMap();
		
		CLevelInit.s_Instance.StartCoroutine(CLevelInit.s_Instance.InitFirstGameStartValues());
		
		CArmory.InitArmoryItemList();
		ResetSkills();

		CGameplayInitValues.SetInitCharacterSkills();
	}
	
	/// <summary>
	/// Unlocks every mission and refreshes the mission buttons and the generator map.
	/// </summary>
	void DbgUnlockAllMissions()
	{
		CLevelUnlocking.UnlockAllMissions();
		RefreshMissionScreen();
		RefreshGenMissionMap();
	}
	
	/// <summary>
	/// NONE when map 1_1 is locked, RANDOM once 1_2 is also unlocked, otherwise MAP_1_1.
	/// </summary>
	public void RefreshGenMissionMap(bool refreshTexts=true)
	{
		m_NoMapsUnlocked = !CLevelUnlocking.GetLevelGenMissionUnlockState(1, 1);
		
		if(m_NoMapsUnlocked)
		{
			m_CurrGenMissionMap = EMissionGeneratorMaps.NONE;
		}
		else if(CLevelUnlocking.GetLevelGenMissionUnlockState(1, 2))
		{
			m_CurrGenMissionMap = EMissionGeneratorMaps.RANDOM;
		}
		else
		{
			m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_1;
		}
		
		if(refreshTexts)
			RefreshMissionGeneratorTexts();
	}
	
	/// <summary>
	/// Five clicks, each within 0.5 s of the previous one, unlock all missions; e.g. clicks at 0.0,
	/// 0.3, 0.6, 0.9 and 1.2 s trigger it, while a 0.6 s gap restarts the count. Demo builds ignore
	/// it.
	/// </summary>
	void DebugUnlockClicked()
	{
		if(CTools.IsDemo())
			return;
		
		if(Time.time - m_LastTimeDebugUnlockBtnClicked > 0.5f)
		{
			m_DebugUnlockClickedTimes = 0;
		}
		
		m_LastTimeDebugUnlockBtnClicked = Time.time;
		
		m_DebugUnlockClickedTimes++;
		if(m_DebugUnlockClickedTimes == 5)
		{
			CLevelUnlocking.UnlockAllMissions();
		}
	}
	
	void DbgAddXP()
	{
		CExperiencePoints.Add(200);
		
		RefreshSkillDetailPanel();
	}
	
	/// <summary>
	/// Blocks back input during a transition and hides all demo arrows until the target screen
	/// shows them again.
	/// </summary>
	void MenuTransitionStarted()
	{
		m_TransitionsActive = true;
		
		if(m_DemoBootCCampArrow)
		   	m_DemoBootCCampArrow.enabled = false;
		if(m_DemoNoDealCampArrow)
		   	m_DemoNoDealCampArrow.enabled = false;
		if(m_DemoScene_0_0_Arrow)
		   	m_DemoScene_0_0_Arrow.enabled = false;
		if(m_DemoScene_2_4_Arrow)
		   	m_DemoScene_2_4_Arrow.enabled = false;
	}
	
	void MenuTransitionStopped()
	{
		m_TransitionsActive = false;
	}
	
	public void ShowGamepadButtonIcons(bool show)
	{
		m_BuyCredsGamePadButtIcon.enabled = show;
	}
	
	/// <summary>
	/// Speech key ends with the soldier name and a number from 1 to 3, since the int Range upper
	/// bound is exclusive.
	/// </summary>
	void PlayRandomSoldierTalk()
	{
		CSpeech.PlaySpeech("INGAME_TALK_SELECTED_"+m_InternalTeamNames[m_ActiveSoldierIdx].ToUpper()+"_"+UnityEngine.Random.Range(1, 4), null, 1);
	}

	/// <summary>
	/// Requires an instance; there is no null check.
	/// </summary>
	public static EMenuState GetMenuState()
	{
		return s_Instance.m_MenuState;
	}

	void RefreshArmoryTexts()
	{
		CGUIArmory.RefreshAll();
	}
	
	/// <summary>
	/// Hiding the options panel also applies the chosen resolution.
	/// </summary>
	void HideOptionsPanel()
	{
		m_OptionsPanel.SetActive(false);
		CGUIOptions.ApplyResolution();
	}
	
	void OpenOptionsMenuDelayed()
	{
		StartCoroutine(OpenOptionsMenuDelayerCor());
	}
	
	/// <summary>
	/// After one second the options panel is shown, the state becomes OPTIONS and focus is set.
	/// </summary>
	IEnumerator OpenOptionsMenuDelayerCor()
	{
		yield return new WaitForSeconds(1.0f);
		
		m_OptionsPanel.SetActive(true);
		m_MenuState = CGUIMainMenu.EMenuState.OPTIONS;
		FocusOptionsMenu();
	}

	private void ShowAchievements ()
	{
        CGameServicesAbstraction.ShowAchievements ();
	}
	
	private void ShowLeaderboards ()
	{
        CGameServicesAbstraction.ShowLeaderboards ();
	}
	
	private void LoginToGPlus()
	{
		StartCoroutine(ToggleGoogleLogin());
	}
	
	/// <summary>
	/// Toggles the game-services login and waits for it to settle before acting.
	/// </summary>
	IEnumerator ToggleGoogleLogin()
	{
		bool wasLoggedIn = CGameServicesAbstraction.IsLoggedIn();
		
		if(wasLoggedIn)
		{ // Sign off
			Debug.Log("CGUIMainMenu: ToggleGoogleLogin: LogOut attempt");
	
			CGameServicesAbstraction.LogOut();
			// Polls each frame until the service reports logged out, then rebuilds the Google
			// panel for the signed-out state.
			while(CGameServicesAbstraction.IsLoggedIn())
			{
				Debug.Log("CGUIMainMenu: ToggleGoogleLogin: Waiting for LogOut to finish...");
				yield return null;
			}
			
			FocusGoogleMenu();
		}
		else // Sign on
		{ 
			Debug.Log("CGUIMainMenu: ToggleGoogleLogin: LogIn attempt");

			CGameServicesAbstraction.LogIn();
			// Waits while login is in progress; a successful login loads the prestarter scene, and
			// a failure leaves the menu as it is.
			while(CGameServicesAbstraction.GetLoginStatus() == ELoginStatus.LoginInProgress)
			{
				Debug.Log("CGUIMainMenu: ToggleGoogleLogin: Waiting for LogIn to finish...");
				yield return null;
			}

			if (CGameServicesAbstraction.IsLoggedIn()) {
				CLoaderScene.LoadLevel("Scene_Prestarter_PC");
			}
		}
	}
	
	/// <summary>
	/// With quitting blocked, the quit is cancelled and the demo panel's countdown quits later.
	/// </summary>
	void OnApplicationQuit()
	{
		if(!m_AllowQuit)
		{
			Application.CancelQuit();
			ShowDemoPanel();
		}
	}
	
	/// <summary>
	/// Demo builds on computers show the demo panel instead of quitting at once.
	/// </summary>
	void QuitGame()
	{
		if(CTools.IsDemo() && CTools.PlayedOnComputer())
			ShowDemoPanel();
		else
			UnityEngine.Application.Quit();
	}
	
	/// <summary>
	/// Two-step reset confirmation; setting it updates the reset button's label and penalty hint.
	/// </summary>
	bool skillResetConfirmed
	{
		get {
				return m_SkillResetConfimed;
			}
		set {
				// While the reset button is inactive the flag is forced to false and no label is
				// touched.
				if(!m_ResetSkillsButton.activeInHierarchy)
				{
					m_SkillResetConfimed = false;
					return;
				}
				m_SkillResetConfimed = value;
				
				GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonReset/LabelPenalty").GetComponent<UILabel>().enabled = value;
				
				CText.RefreshLabelTexts();
				if(value)
					GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonReset/Label").GetComponent<UILabel>().text = CText.GetText("TEAM_RESET_SKILLS_CONFIRM");
				else
					GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonReset/Label").GetComponent<UILabel>().text = CText.GetText("TEAM_RESET_SKILLS");
				RefreshCurrSoldier();
			}
	}
	
	/// <summary>
	/// The first press only arms the confirmation; the second refunds the active soldier's points
	/// for all nine skills at 80%.
	/// </summary>
	void ResetCurrCharSkills()
	{
		if(skillResetConfirmed)
		{
			int skillExpReturned = 0;
			
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.EXPLOSIVES, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.GRENADE, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.MEDICAL, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.MOVEMENT, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.CLOSE_COMBAT, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.LMACHINE_GUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.SHOTGUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
			skillExpReturned += CCharSkills.RefundPoints(CCharSkills.ECharSkills.SNIPER_RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
			
			// Truncated to int, e.g. 333 refunded points give 266.
			skillExpReturned = (int)(skillExpReturned*0.8f);
			
			CExperiencePoints.Add(skillExpReturned);
			RefreshSkillDetailPanel();
			RefreshSkillValuesInList();
			
			// Disarms and hides the reset button, since the soldier now has no skills to reset.
			skillResetConfirmed = false;
			m_ResetSkillsButton.SetActive(false);
			
			FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
		}else
		{
			skillResetConfirmed = true;
		}

		// The registry is saved on both presses.
		CLevelInit.SavePS3WiiURegistry();
	}

	/// <summary>
	/// The reset button and the left link from Prev exist only while the active soldier has any
	/// skill points.
	/// </summary>
	void ShowResetSkillsButtons()
	{
		if(CCharSkills.GetSkillsTotal(m_InternalTeamNames[m_ActiveSoldierIdx]) > 0)
		{
			m_ResetSkillsButton.SetActive(true);

			UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonPrev").GetComponent<UIButtonKeys>().selectOnLeft = m_ResetSkillsButton.GetComponent<UIButtonKeys>();
		}
		else
		{
			m_ResetSkillsButton.SetActive(false);

			UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonPrev").GetComponent<UIButtonKeys>().selectOnLeft = null;
		}
	}
	
	/// <summary>
	/// Allows quitting, shows the demo panel, selects its exit button and starts a 10-second
	/// countdown to quit.
	/// </summary>
	void ShowDemoPanel()
	{
		if(!m_DemoPanel)
			return;
		
		m_AllowQuit = true;
		m_DemoPanel.SetActive(true);
		UICamera.selectedObject = m_DemoExitButton;
		
		CText.RefreshLabelTexts();
		
		StartCoroutine(DemoEndCountDown());
	}
	
	/// <summary>
	/// Shows 10 down to 1, one per second, then quits.
	/// </summary>
	IEnumerator DemoEndCountDown()
	{
		for(int i=10; i > 0; i--)
		{
			m_DemoCounter.text = string.Empty+i;
			yield return new WaitForSeconds(1);
		}
		m_AllowQuit = true;
		UnityEngine.Application.Quit();
	}
	
	void DemoInstantQuit()
	{
		m_AllowQuit = true;
		UnityEngine.Application.Quit();
	}
	
	/// <summary>
	/// Opens the desktop store page on computers, the iOS store page on iPhone and WSA ARM players,
	/// and the Android store page elsewhere.
	/// </summary>
	void BuyGameURL()
	{
		if(CTools.PlayedOnComputer())
		{
			UnityEngine.Application.OpenURL("http://store.steampowered.com/app/STEAM_APP_ID/");
		}else{
			if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
			{
				UnityEngine.Application.OpenURL("https://itunes.apple.com/us/app/arma-tactics/idAPP_STORE_APP_ID?ls=1&mt=8");
			}else if(UnityEngine.Application.platform == RuntimePlatform.WSAPlayerARM)
			{
				UnityEngine.Application.OpenURL("https://itunes.apple.com/us/app/arma-tactics/idAPP_STORE_APP_ID?ls=1&mt=8");
			}else{
				UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=GOOGLE_PLAY_APP_ID");
			}
		}
	}
	
	void BuyGame()
	{
		BuyGameURL();
	}
	
	void DemoBuyGame()
	{
		BuyGameURL();
		UnityEngine.Application.Quit();
	}
	
	/// <summary>
	/// The preference defaults to CTools' device check; Activate or Deactivate is broadcast to the
	/// main camera's hierarchy, and components without a receiver are skipped.
	/// </summary>
	public static void ToggleEnhMenuCamera()
	{
		bool enhGFX  = Registry.RestoreBool("DefaultPlayer_Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX());
		
		GameObject cam = GameObject.Find("Camera Main");
		if(!cam)
			return;
		
		if(enhGFX)
		{
			// DontRequireReceiver keeps the broadcast from logging errors for objects without the
			// method.
			cam.BroadcastMessage ("Activate", null, SendMessageOptions.DontRequireReceiver);
		}
		else 
		{
			cam.BroadcastMessage ("Deactivate", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Tracks cheat letters typed on the keyboard in the main menu, campaign and mission-list
	/// screens of full builds.
	/// </summary>
	void ListenForCheats()
	{		
		if(!Input.anyKeyDown)
			return;
		
		// Other screens and keys outside the recognised letters return without changing the
		// matched count.
		if(m_MenuState != EMenuState.MAIN_MENU && m_MenuState != EMenuState.CAMPAIGN && m_MenuState != EMenuState.MISSION_LIST)
			return;
		
		if(CTools.IsDemo())
			return;
			
		char curChar = ' ';
		
		if(Input.GetKeyDown(KeyCode.A))
			curChar = 'A';
		else if(Input.GetKeyDown(KeyCode.I))
			curChar = 'I';
		else if(Input.GetKeyDown(KeyCode.W))
			curChar = 'W';
		else if(Input.GetKeyDown(KeyCode.N))
			curChar = 'N';
		else if(Input.GetKeyDown(KeyCode.T))
			curChar = 'T';
		else if(Input.GetKeyDown(KeyCode.R))
			curChar = 'R';
		else if(Input.GetKeyDown(KeyCode.M))
			curChar = 'M';
		else
			return;
			
		// A correct letter advances the count; the full sequence unlocks all missions and
		// refreshes the current screen, or clicks Play on the main menu.
		if(curChar == m_CheatString[m_CheatLettersMatched])
		{
			m_CheatLettersMatched++;
			if(m_CheatLettersMatched == m_CheatString.Length)
			{
				CLevelUnlocking.UnlockAllMissions();
				if(m_MenuState == EMenuState.CAMPAIGN)
					FocusCampaingMenu();
				else if(m_MenuState == EMenuState.MISSION_LIST)
					FocusMissionList();
				else
				{
					GameObject.Find(MainMenu_PlayButtonPath).SendMessage("OnClick");
				}
			}
		}
		else if(Input.GetKeyDown(KeyCode.I))
		{
			m_CheatLettersMatched = 1;			
		}
		else
			m_CheatLettersMatched = 0;
	}
	
	/// <summary>
	/// Level mode is reset so tutorial modes do not apply to a saved game.
	/// </summary>
	void LoadSavedGame()
	{
		CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);
		StartCoroutine(LoadSavedGameCoroutine());
	}
	
	/// <summary>
	/// Reads the saved campaign and level, marks the load as a saved game and starts the loader
	/// scene.
	/// </summary>
	IEnumerator LoadSavedGameCoroutine()
	{
		int campIdx = -1;
		int lvlIdx = -1;
		CLoadGame.GetSavedGameLvlInfo(out campIdx, out lvlIdx);

		CTransLevelData.SetLoadSavedGameOnInit(true);
		CTransLevelData.SetLevelToLoadIdx(campIdx, lvlIdx);
		
		CLoaderScene.LoadLevel("Scene_Loader");
		yield break;
	}
	
	/// <summary>
	/// Shows or hides platform-specific main menu buttons and rewires navigation around them, after
	/// EnableContinueButton has set its links.
	/// </summary>
	void ToogleVersionSpecificsButtons()
	{
		// Full Android builds (not streaming boxes) hide Exit and put the Google Play button into
		// the loop between Options and Play or Continue.
		if(UnityEngine.Application.platform == RuntimePlatform.Android && !CTools.IsDemo() && !CTools.IsAmazonStreamingBox()) // only android
		{
			m_ExitButton.SetActive(false);
			
			// KINDLE services instead relabel that button and hide its gamepad icon without
			// rewiring links.
			if(CGameServicesAbstraction.GetServicesName() != EGameServicesName.KINDLE)
			{
				if(m_ContinueGameButton.activeInHierarchy)
				{ // Play->Google Play->Continue
					UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
					m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>();
				}
				else // Play->Google Play->Play
				{
					UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>();
					UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>();
				}
			
			UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>();
			}
			else
			{
				UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay/Label").GetComponent<UILabel>().text = CText.GetText("AMAZON_GAME_CIRCLE");
				UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay/GamepadIcon").SetActive(false);
			}
		}
		else // not android
		{
			// Other platforms hide the Google Play button; consoles and non-desktop players link
			// Options downward to the buy, Continue or Play button and hide Exit.
			UnityEngine.GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").SetActive(false);
			
			if (UnityEngine.Application.platform != RuntimePlatform.OSXPlayer &&
			    UnityEngine.Application.platform != RuntimePlatform.WindowsPlayer &&
			    UnityEngine.Application.platform != RuntimePlatform.LinuxPlayer && 
			    !UnityEngine.Application.isEditor)
			{
				if(CTools.IsDemo())
				{ // Play->Options->Buy full game
					UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
					m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnUp = UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>();
				}
				else if(m_ContinueGameButton.activeInHierarchy)
				{ // Play->Options->Continue
					UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
				}
				else
				{ // Play->Options->Play
					UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>();
					UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>();
				}
	
				m_ExitButton.SetActive(false);

				} else if (CTools.PlayedOnComputer())
				{
					// Computers keep Exit and link it between Options and the top button, or to
					// the buy button in demos.
					UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();

					// Change the selection on the Continue button in case demo buy button is shown
					if(m_ContinueGameButton.activeInHierarchy)
					{
						m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();

						if(CTools.IsDemo() && CTools.PlayedOnComputer())
							m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
						else
							m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
					} else
					{
						m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>();
						
						if(CTools.IsDemo() && CTools.PlayedOnComputer())
							UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
						else
							UnityEngine.GameObject.Find(MainMenu_PlayButtonPath).GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
					}

					// close the circle
				if(CTools.IsDemo() && CTools.PlayedOnComputer())
				{
					// In computer demo builds Exit leads down to the buy button.
					m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
				}

					UnityEngine.GameObject.Find(MainMenu_OptionsButtonPath).GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();
					
					// Exit is visible on computers.
					m_ExitButton.SetActive(true);
				}
			
		}
	}
}
