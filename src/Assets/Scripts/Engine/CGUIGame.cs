/*
 * Owns the in-level NGUI HUD through a static instance set in Awake, and most static methods reach
 * their widgets through it, so that instance must exist first. CreateGUI rebuilds the datapad,
 * POI, HUD, interaction and equipment roots from prefabs. Start runs the Init coroutine, which
 * sets default widget states and marks the GUI as initialised. For playable levels it then waits
 * until characters are stored before sizing the UI root by physical screen width. Static flags for
 * GUI and HUD setup persist until ResetStaticVars clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CGUIGame : MonoBehaviour {
	
	/// <summary>
	/// Bounds for UIRoot.manualHeight, interpolated by screen width in inches in SetGUISize.
	/// </summary>
	const int GUI_SIZE_MAX = 750;
	const int GUI_SIZE_MIN = 650;

	public bool					m_ShowTutorialOnStart;
	public GameObject			m_GUICamGO;
	public Camera				m_GUICam;
	public GameObject			m_DebugMenuPanel;
	public GameObject			m_MouseCatcherPanel;
	public GameObject			m_HUDPanel;
	public GameObject			m_MissionEndPanel;
	public GameObject			m_MenuButton;
	public GameObject			m_HintButton;
    public GameObject           m_MenuCloseButton;
	public GameObject			m_FPSPanel;
	public UISprite				m_FPSCross1;		
	public UISprite				m_FPSCross2;		
	public UISprite				m_FPSCross3;		
	public UISprite				m_FPSCross4;		
	public GameObject			m_PausedActionButton;
	public GameObject[]			m_CharModeButtons = new GameObject[3];
	public GameObject[]			m_BasicButtons = new GameObject[4];
	public GameObject[]			m_IntItemButtons = new GameObject[4];
	public UILabel[]			m_IntItemCountLabels = new UILabel[4];
	public GameObject			m_CharPortrait;
	public GameObject			m_CharPortraitName;
	public GameObject			m_ActiveItemButton;
	public GameObject			m_ActiveItemImage;
	public GameObject			m_StoredActionName;
	public GameObject			m_StoredActionIcon;
    public GameObject           m_HUDMessageBottom;
    public GameObject           m_CharAggrModeIcon;
    
    public GameObject           m_TacticPauseButton;
	
	public UILabel				m_DbgConditionsLbl;
	public UILabel				m_AmmoCountText;
	public UILabel				m_TypedOutLocationText;
	
	public UIFilledSprite[]		m_TeamButtonsBloodTiles = new UIFilledSprite[4];
	public UIFilledSprite[]		m_TeamButtonsDeathTiles = new UIFilledSprite[4];
	
	public UILabel 				m_MissionHeadline;
	public UILabel 				m_MissionReason;
	public UILabel 				m_MissionQuickStats;
	public GameObject 			m_MissionFailStatsButt;
	public GameObject			m_MissionFailMM;
	public GameObject			m_MissionFailRestart;
	public GameObject 			m_MissionOKStatsButt;
	public GameObject			m_MissionOKMM;
	public GameObject			m_MissionOKRestart;
	public GameObject			m_MissionOKNext;
	
	public GameObject			m_InGameMenu;
	public GameObject			m_PortraitButton;
	
	public GameObject 			m_StoringEventGO;
	public UILabel	 			m_StoringEventLabel;
	public GameObject 			m_RunStoredEventsButton;

	public GameObject			m_FireButton;
	public GameObject 			m_ReloadButton;
	
	public UILabel				m_ActiveItemCountLabel;
		
	public bool					m_InventoryShown;
	
	static bool s_GameHUDInitDone = false;
	static bool s_GameGUIInitDone = false;

	/// <summary>
	/// Team buttons shared by all instances; SetHUDButtonsClickable skips null entries.
	/// </summary>
	static GameObject[] m_TeamButtons = new GameObject[4];
	public static CGUIGame		s_Instance;

	/// <summary>
	/// Reused hit buffer for CheckElement's raycasts.
	/// </summary>
	static RaycastHit m_Hit = new RaycastHit();
	
	public static void CreateGUI() {
		// Non-playable levels get none of these objects.
		if (!CLevelInit.IsPlayableLvl()) {
			return;
		}
        // Existing roots found by name are destroyed, and fresh prefab copies are created and
        // moved 5000 units below the origin.
        GameObject go = GameObject.Find("_GUIIntel");
        if (go != null) {
            Destroy(go);
        }
        go = CTools.CreateGOFromRes("Prefabs/GUI/CGUIDatapad", "_GUIDatapad");
        go.transform.position = new Vector3(0, -5000, 0);

        go = GameObject.Find("_GUIPOIs");
        if (go != null) {
            Destroy(go);
        }
        go = CTools.CreateGOFromRes("Prefabs/GUI/GUIPOIs", "_GUIPOIs");
        go.transform.position = new Vector3(0, -5000, 0);

		go = GameObject.Find("_GUIHUD");
		if (go != null) {
			Destroy(go);
		}
		go = CTools.CreateGOFromRes("Prefabs/GUI/GUIHUD","_GUIHUD");
		go.transform.position = new Vector3(0, -5000, 0);
		
		go = GameObject.Find("_GUICharInteractPanel");
		if (go != null) {
			Destroy(go);
		}
		go = CTools.CreateGOFromRes("Prefabs/GUI/GUICharInteractPanels","_GUICharInteractPanel");
		go.transform.position = new Vector3(0, -5000, 0);
				
		go = GameObject.Find("_GUIEquip");
		if (go != null) {
			Destroy(go);
		}
		go = CTools.CreateGOFromRes("Prefabs/GUI/GUIEquipMenu","_GUIEquip");
		go.transform.position = new Vector3(0, -5000, -1);
	}
	
	public static void ToggleMissionEndPanel(bool enable) {
		s_Instance.m_MissionEndPanel.SetActive(enable);
		if (enable) {
			// Opening the panel freezes time; closing it leaves Time.timeScale as it is.
			Time.timeScale = 0;
		}		
	}
	
	public static void SetMissionPanelValues(EMissionDoneResult result) {
		bool haveToQuit = false;
        CText.RefreshLabelTexts();
		switch (result) {
    		// Only an operator death counts as a failure; every other result, including reaching
    		// the exit zone, shows the success buttons.
    		case EMissionDoneResult.FAIL_OPERATOR_KILLED:
    			haveToQuit = true;
    			break;
    		case EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE:
    			haveToQuit = false;
    			break;
    		default:
    			haveToQuit = false;
                break;
		}
		s_Instance.m_MissionFailStatsButt.SetActive(haveToQuit);
		s_Instance.m_MissionFailMM.SetActive(haveToQuit);
		s_Instance.m_MissionFailRestart.SetActive(haveToQuit);

		s_Instance.m_MissionOKStatsButt.SetActive(!haveToQuit);
		s_Instance.m_MissionOKMM.SetActive(!haveToQuit);
		s_Instance.m_MissionOKRestart.SetActive(!haveToQuit);
		if (!haveToQuit && CTransLevelData.s_Instance != null) {
			// Next is hidden for level index -1 and 3, and Restart moves to x=0 to sit alone;
			// otherwise Restart shifts to x=-83 to make room beside Next.
			if (CLevelInit.GetCurrLevelIdx() == -1 || CLevelInit.GetCurrLevelIdx() == 3) {
				s_Instance.m_MissionOKNext.SetActive(false);
				s_Instance.m_MissionOKRestart.transform.localPosition = new Vector3(0, s_Instance.m_MissionOKRestart.transform.localPosition.y, s_Instance.m_MissionOKRestart.transform.localPosition.z);
			} else {
				s_Instance.m_MissionOKRestart.transform.localPosition = new Vector3(-83, s_Instance.m_MissionOKRestart.transform.localPosition.y, s_Instance.m_MissionOKRestart.transform.localPosition.z);
				s_Instance.m_MissionOKNext.SetActive(true);
			}		
		} else {
			s_Instance.m_MissionOKNext.SetActive(false);
		}
	}
	
	static void ToggleGUIComplete(bool enable) {
		s_Instance.gameObject.SetActive(enable);
	}

	public static void ToggleHUDPanel(bool enable) {
		s_Instance.m_HUDPanel.GetComponent<UIPanel>().enabled = enable;
		// Whether the panel is enabled or not, the active-item and fire/reload widgets are hidden.
		s_Instance.m_ActiveItemButton.SetActive(false);
		s_Instance.m_ActiveItemCountLabel.gameObject.SetActive(false);
		s_Instance.m_ActiveItemImage.gameObject.SetActive(false);
		s_Instance.m_FireButton.SetActive(false);
		s_Instance.m_ReloadButton.SetActive(false);
		
	}
	
	public static void ResetStaticVars() {
		s_GameHUDInitDone = false;
		s_GameGUIInitDone = false;
		s_Instance = null;
	}
	
	void ToggleHUDCam(bool enable) {
		s_Instance.m_GUICam.gameObject.SetActive(enable);
	}
	
	void Awake() {
		// Set in Awake so that Init, started from Start, and other objects' Start methods can
		// already use s_Instance.
		s_Instance = this;
	}
	
	void Start() {
		StopAllCoroutines();
		StartCoroutine(Init());
	}

	IEnumerator Init() { 
		// Resets widgets to their default state; each of these calls goes through s_Instance.
		ToggleGUIComplete(true);
		ToggleHUDCam(true);
		ToggleInfoText(false, EInfoTextType.NONE);
		ShowFPSButtons(false);
		ToggleMissionEndPanel(false);
		ToggleHintButton(false);
		// Set before the playable-level check, so IsGameGUIInited reports true on non-playable
		// levels too.
		s_GameGUIInitDone = true;
		if (!CLevelInit.IsPlayableLvl()) {
			m_HUDPanel.SetActive(false);
			yield break;
		}
		
		CGUIHUD.EnableConditionsList(Registry.RestoreBool("DefaultPlayer_Prefs_DbgCondsShown", false));
		
		// Polls once per physics step until the character manager has stored its characters.
		while (!CCharacterManager.s_CharactersStored) {
			yield return new WaitForFixedUpdate();
		}
		SetGUISize();		
	}
	
	public static void ToggleHintButton(bool state) {
		s_Instance.m_HintButton.SetActive(state);
	}
	
	public static void InitHUD() {
		// Runs once until ResetStaticVars clears the flag.
		if (s_GameHUDInitDone) {
			return;
		}
		s_GameHUDInitDone = true;
		
		EnableFPSPanel(false);
		ResetCamera();
	}
	
	void SetGUISize() {
		float dpi = 0;
		UIRoot root = gameObject.GetComponent<UIRoot>();
		// Despite its name, dpi holds the screen width in inches; when the platform reports a dpi
		// of 0, a base device DPI from CLevelInit is used.
		if (Screen.dpi == 0) {
			dpi = Screen.width / CLevelInit.GetBaseDeviceDPI();
		} else {
			dpi = Screen.width / Screen.dpi;
		}
		Debug.Log("Screen inches: " + dpi);
		// Maps 3 to 8 inches onto 650 to 750 without clamping: 5.5 inches gives 0.5 and a height
		// of 700, while 10 inches gives 1.4 and 790.
		float interp = (dpi - 3.0f) / (8.0f-3.0f);
		root.manualHeight = (int)(GUI_SIZE_MIN + (GUI_SIZE_MAX-GUI_SIZE_MIN) * interp);
	}
	
	public static void ToggleCamera(bool enabled) {
		s_Instance.m_GUICam.enabled = enabled;
    }

	public static bool CondListShown() {
		return s_Instance.m_DbgConditionsLbl.enabled;
	}

	public static void RefreshDbgCondList() {
	}

	public static void SetHUDButtonsClickable(bool state) {
		s_Instance.m_PortraitButton.GetComponent<Collider>().enabled = state;
		// Expects four basic buttons, each with a collider.
		for (int idx = 0; idx < 4; idx++) {
			s_Instance.m_BasicButtons[idx].GetComponent<Collider>().enabled = state;
			if (m_TeamButtons[idx] != null) {
				m_TeamButtons[idx].GetComponent<Collider>().enabled = state;
			}
		}
	}
	
	public static bool IsInventoryVisible() {
		return s_Instance.m_InventoryShown;
	}
	
	/// <summary>
	/// CONFIRM_SWITCH_BACK and unlisted types keep the label's previous text; the panel is shown or
	/// hidden for every type.
	/// </summary>
	public static void ToggleInfoText(bool show, EInfoTextType type = EInfoTextType.NONE) {
		if (show) {
			switch (type) {
			case EInfoTextType.CONFIRM_SWITCH_BACK:
				break;
			case EInfoTextType.RUN_STORED_CHAR_ACTIONS:
				s_Instance.m_StoringEventLabel.text = string.Format(CText.GetText("HUDMSGS_STORING_ACTIVE"),CCharacterManager.GetActiveCharNameColored());
				break;
			case EInfoTextType.SELECT_AMONG_CHARS:
				s_Instance.m_StoringEventLabel.text = CText.GetText("INGAME_HINT_CHAR_SELECT");
				break;
			case EInfoTextType.SETTING_GRENADE_TARGET:
				s_Instance.m_StoringEventLabel.text = CText.GetText("INGAME_HINT_GRENADE_THROW");
				break;
			default:
				break;
			}
		} 
		s_Instance.m_StoringEventGO.SetActive(show);
	}
	
	public static void SetInvItemBitmap(int item_idx, string bitmap_name) {
		CTools.ChangeButtonIconTexture(s_Instance.m_IntItemButtons[item_idx], bitmap_name);
	}
	
	public static void ResetCamera() {
		ToggleCamera(false);
		ToggleCamera(true);
	}

	/// <summary>
	/// Places the four crosshair sprites dist units up, right, down and left of the centre, so a
	/// larger dist spreads the cross.
	/// </summary>
	public static void SetFPSCrossDispersion(float dist) {
		s_Instance.m_FPSCross1.transform.localPosition = new Vector3(0, dist, 0);
		s_Instance.m_FPSCross2.transform.localPosition = new Vector3(dist, 0, 0);
		s_Instance.m_FPSCross3.transform.localPosition = new Vector3(0, -dist, 0);
		s_Instance.m_FPSCross4.transform.localPosition = new Vector3(-dist, 0, 0);
	}

	public static void SetFPSCrossColor(Color clr) {
		s_Instance.m_FPSCross1.color = clr;
		s_Instance.m_FPSCross2.color = clr;
		s_Instance.m_FPSCross3.color = clr;
		s_Instance.m_FPSCross4.color = clr;
	}
	
	public static void EnableFPSPanel(bool state) {
		s_Instance.m_FPSPanel.SetActive(state);
	}
		
	public static void ToggleCharModeButtons(bool show) {
	}

	
	public static bool IsGameGUIInited() {
		return s_GameGUIInitDone;
	}
	
	/// <summary>
	/// With hide false and no active character (index -1), the portrait keeps its current sprite.
	/// </summary>
	static void RefreshActiveCharPortrait(bool hide = false) {
		int activeCharIdx = CCharacterManager.GetActiveCharIdx();			
		if (hide) {
			CTools.ChangeSpriteTexture(s_Instance.m_CharPortrait, string.Empty);
		} else if (activeCharIdx != -1) {
			CTools.ChangeSpriteTexture(s_Instance.m_CharPortrait, CCharacterManager.GetPortraitBitmapNameForIdx(activeCharIdx));
		}
	}
	
	/// <summary>
	/// val is the sprite's fill amount, from 0 for empty to 1 for full.
	/// </summary>
	public static void AdjustDeathTile(bool enable, int tile_idx, float val) {
		s_Instance.m_TeamButtonsDeathTiles[tile_idx].enabled = enable;
		s_Instance.m_TeamButtonsDeathTiles[tile_idx].fillAmount = val;
	}
	
	public static void AdjustBloodTile(bool enable, int tile_idx, float val) {
		s_Instance.m_TeamButtonsBloodTiles[tile_idx].enabled = enable;
		s_Instance.m_TeamButtonsBloodTiles[tile_idx].fillAmount = val;			
	}
	
	public static void RefreshAmmoCount() {
		// Without an active character the label keeps its last text; otherwise it reads count/max,
		// such as 12/30.
		if (CCharacterManager.GetActiveChar() == null) {
			return;
		}
		CCharWeaponManager weapon = CCharacterManager.GetActiveChar().GetWeaponManagerComponent();
		s_Instance.m_AmmoCountText.text = string.Empty + weapon.GetAmmoCount() + "/" + weapon.GetAmmoMaxCount();
	}
	
	public static void ClearOperatorsStoredActionLabels() {
	}
	
	public static void ShowFPSButtons(bool show) {
		s_Instance.m_FireButton.SetActive(show); 
		s_Instance.m_ReloadButton.SetActive(show);
	}
	
	public static string GetBasicColorButtonName(int char_idx, bool is_active_char, bool has_stored_action) {
		string result = string.Empty;
		// Indices 0 to 3 map to red, green, blue and yellow, and any other index yields an empty
		// base. A stored action appends Action, so index 2 gives CharBlueAction.
		switch (char_idx) {
		case 0:
			result = "CharRed";
			break;
		case 1:
			result = "CharGreen";
			break;
		case 2:
			result = "CharBlue";
			break;
		case 3:
			result = "CharYellow";
			break;
		}
		if (has_stored_action) {
			result += "Action";
		}
		return result;
	}
	
	public static EGUIElement CheckElement(Vector2 pos, out string el_name) {
		el_name = string.Empty;
		if (UICamera.Raycast(pos, out m_Hit)) {
			el_name = m_Hit.collider.gameObject.name;
			// A hit on the collider named WeaponTrigger is reported as FallthroughButton, and any
			// other hit as Button, with the object's name in el_name.
			if (el_name == "WeaponTrigger") {
				return EGUIElement.FallthroughButton;
			}
			return EGUIElement.Button;
		}
		return EGUIElement.None;
	}
	
	public static void ToggleTypeOutLocationText(bool state, string text = "", bool fade_when_done = false, float show_time = 0.0f, float typing_delay = 0.0f) {
		if (state) {
			s_Instance.m_TypedOutLocationText.enabled = true;
			// CText takes over the typing, the optional fade and the display time once the label
			// is enabled.
			CText.SetTypedOutLabel(s_Instance.m_TypedOutLocationText, text, fade_when_done, show_time, typing_delay);
		} else {
			s_Instance.m_TypedOutLocationText.enabled = false;
		}
	}
}
