/*
 * Runs the in-game datapad as a single scene instance reached through the static s_Instance, which
 * most static methods dereference, so Awake must run before them. Opening goes OpenDatapad →
 * EnableDatapad → ToggleGUI → ToggleMap. That path hides HUD elements and characters and swaps the
 * strategy camera for a map camera with POIs and character dots. One frame later a coroutine
 * selects the Exit button and pauses time. Sub-panels (options, controls, basic controls pages,
 * gamepad and keyboard layouts) are toggled by their own Show methods, which also move UI focus.
 * Close dismisses the first open sub-panel before the datapad itself, which it closes through
 * ExitIntel and EnableDatapad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake overwrites s_Instance, so if a second copy exists in the scene, the last one to wake
/// receives every static call.
/// </summary>
public class CGUIDatapad : MonoBehaviour, IGUIPanel
{
    // Objects
    public Camera m_DatapadGUICamera;
    public GameObject m_BlackTile;

    // Buttons
    public GameObject m_ButtonExit;
    public GameObject m_ButtonRestart;
    public GameObject m_ButtonMainMenu;
    public GameObject m_ButtonOptions;
    public GameObject m_ButtonControls;

    // Basic controls panel
    public UILabel m_BasicControlsLabel;
    public UILabel m_BasicControlsLargeLabel;
    public UILabel m_BasicControlsHeaderLabel;
    public UILabel m_BasicControlsHeaderLabelLarge;
    public UISprite m_BasicControlsLabelBcg;
    public UISprite m_BasicControlsLabelHeaderBcg;
    public UISprite m_BasicControlsLabelBcgLarge;
    public UISprite m_BasicControlsLabelHeaderBcgLarge;
    public UITexture m_BasicControlsTexture;

    public GameObject m_OptionsPanel;
    public GameObject m_ControlsPanel;
    public GameObject m_ControlsBasicPanel;
    /// <summary>
    /// Page index for the basic controls panel. RefreshBasicControlsContent stores it and the
    /// next/previous handlers step it by one; out-of-range values send the panel back to page 0.
    /// </summary>
    private int m_ControlsBasicCurrPageIdx = 0;
    public GameObject m_ControlsBasicNextPageButt;
    public GameObject m_ControlsBasicPrevPageButt;

    //Gamepad Controls
    public GameObject m_GamepadControlsParentXbox;
    public GameObject m_GamepadControlsParentMogaPro;
    public GameObject m_GamepadControlsParentMogaPocket;
    public GameObject m_GamepadControlsParentShield;
    public GameObject m_GamepadControlsParentPS3;
    public GameObject m_GamepadControlsParentWiiU;
    public GameObject m_GamepadControlsParentAmazon;
    public GameObject m_GamepadControlsParent;
    public GameObject m_KeyboardSchemeButton;
    public GameObject m_KeyboardControlsParent;
    public GameObject m_ExitControlsButton;
    public GameObject m_GamepadButton;
    /// <summary>
    /// Set by ShowGamePadControlsScheme and read by Close when choosing which back button to press.
    /// </summary>
    private bool m_GamePadControlsVisible = false;
    public GameObject m_GamepadControlsContButt;
    public GameObject m_KeyboardControlsContButt;


    // Intel Objectives
    public GameObject m_IntelObjectivesParent; //both (opt and obl)
    public UILabel m_IntelObjectivesText;
    public UILabel m_IntelObjectivesOptText;


    public static CGUIDatapad s_Instance = null;

    /// <summary>
    /// True while the datapad is open. EnableDatapad, ToggleGUI and HideAll write it; IsActive and
    /// IsDatapadActive read it, so a duplicate open is rejected and Close does nothing when it is
    /// false.
    /// </summary>
    private bool m_DatapadIsActive = false;
    private bool m_ActivatedAtLvlStart = false;
    private bool m_ActivatedAtMissionEnd = false;
    private const float c_BcgFadeAlpha = 0.25f;

    // Tutorial button lock
    private bool m_ButtonLockActive = false;
    /// <summary>
    /// Real-time stamp of the last InitButtonLock call. Update measures 0.6 seconds from it, so the
    /// lock still expires while Time.timeScale is 0.
    /// </summary>
    private float m_ButtonLockTime = 0.0f;

    // Another datapad activation control
    private bool m_StartedFromHUD;

    // Panel visibility
    private bool m_ControlsPanelActive;
    private bool m_BasicControlsPanelActive;
    private bool KeyboardControlsVisible;

    private void Awake()
    {
        // Assigned before ToggleGUI because ToggleGUI reaches the component through s_Instance.
        s_Instance = this;
        // Starts hidden: ToggleGUI(false) turns off the blinking zones and deactivates this
        // GameObject.
        ToggleGUI(false);

        // On non-computer platforms, the gamepad button and the controls-exit button are linked so
        // down/up navigation moves between them.
        if (!CTools.PlayedOnComputer())
        {
            m_GamepadButton.GetComponent<UIButtonKeys>().selectOnDown = m_ExitControlsButton.GetComponent<UIButtonKeys>();
            m_ExitControlsButton.GetComponent<UIButtonKeys>().selectOnUp = m_GamepadButton.GetComponent<UIButtonKeys>();
        }

        // Sets the child camera's orthographic size from CTools for the current platform and
        // aspect.
        transform.Find("Camera").GetComponent<Camera>().orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();
    }

    // Optimalization: only runs when we need it
    void Update()
    {
        // Uses real time rather than scaled time because the datapad sets Time.timeScale to 0.
        // After 0.6 s, InitButtonLock(false) clears the lock and disables this component, so
        // Update stops running until the component is enabled again.
        if (Time.realtimeSinceStartup - m_ButtonLockTime > 0.6f)
        {
            InitButtonLock(false);
        }
    }

    public static void SetObjectivesText(int special_objectives_idx = 0)
    {
        // Primary objectives go to the main label and secondary ones to the optional label, both
        // queried with state NOTDEF.
        SetIntelObjectiveText(CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF));
        SetIntelObjectiveOptText(CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.SECONDARY, CMissionObjective.EMissionObjectiveState.NOTDEF));
    }

    /// <summary>
    /// Maps the generated mission type to a text key and returns the localized text. For example,
    /// HOLD_POSITION looks up MISSION_BACKGROUND_HOLDPOS.
    /// </summary>
    public static string GetGeneratedMissionObjText()
    {
        string szText = string.Empty;

        switch (CLevelInit.GetGeneratedMissionType())
        {
            case EGeneratedMissionType.ESCAPE_AND_EVASION:
                szText = "MISSION_BACKGROUND_ESCAPE";
                break;
            case EGeneratedMissionType.HOLD_POSITION:
                szText = "MISSION_BACKGROUND_HOLDPOS";
                break;
            case EGeneratedMissionType.SEARCH_AND_DESTROY:
                szText = "MISSION_BACKGROUND_SEARCHDESTROY";
                break;

            case EGeneratedMissionType.MOVE_THROUGH:
                szText = "MISSION_BACKGROUND_MOVETHROUGH";
                break;

        }

        return CText.GetText(szText);
    }

    // Main opening - from Lvl start or from HUD
    public enum OpeningContext
    {
        Unknown = 0,
        AtLevelStart,
        FromGame,
    };

    public static void OpenDatapad(OpeningContext why)
    {
        // Opening is dropped when CControls reports that screen touches can't be processed;
        // otherwise the context is passed on so the close path can depend on it.
        if (!CControls.CanProcessScreenTouches())
        {
            return;
        }

        EnableDatapad(true, why);
    }

    public static void CloseDatapad()
    {
        // Closes with context Unknown, so the close path relies on the flags stored when the
        // datapad was opened.
        EnableDatapad(false, OpeningContext.Unknown);
    }

    // Main enabling/disabling method for whole datapad
    private static void EnableDatapad(bool state, OpeningContext why)
    {
        // Both directions share the tail of this method: the active flag, HUD visibility,
        // ToggleGUI and focus handling are all driven by state. That is why the open branch
        // returns early when it must cancel, rather than skipping only some steps.
        if (state)
        {
            // If not enough time has passed since the game was loaded (it is loading time), cancel datapad opening
            if (!CLevelInit.IsLevelReadyToRun()) { return; }

            // No opening while the enemy action is under way.
            if(CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY)
            {
                return;
            }

            // Datapad activation control
            s_Instance.m_StartedFromHUD = (why == OpeningContext.FromGame);

            if (s_Instance.m_DatapadIsActive)
            {
                return;
            }

            CGUIHUD.EnableRotateCamButtons(false);

            CGUIEndTurn.SetTurnAnnouncementText("");

            s_Instance.gameObject.SetActive(true);

            CGUIIngameMenu.ShowInGameMenuButton(false);

            // Stores whether this opening came at level start; the close path reads it together
            // with m_StartedFromHUD.
            SetIsActivatedAtLvlStart(why == OpeningContext.AtLevelStart);

            s_Instance.m_IntelObjectivesParent.SetActive(true);

            // Background is enabled here only when the in-game menu is not active. ToggleMap,
            // reached through ToggleGUI below, turns it off again while the map is shown.
            if (!CGUIIngameMenu.IsInGameMenuActive()) { CGUIIngameMenu.EnableBcg(true); }

            CLevelInit.RefreshTimePlayedStat();
        }
        else
        {
            CGUIHUD.EnableRotateCamButtons(true);

            if (!s_Instance.m_StartedFromHUD)
            {
                CGUIIngameMenu.ShowInGameMenuButton(true);
            }
        }

        // Set for both directions before ToggleGUI; ToggleGUI(true) sets it again.
        s_Instance.m_DatapadIsActive = state;

        // Opening hides map-ignored objects, the operator, menu, target and end-turn buttons, and
        // the characters; closing shows them again.
        CCameraManager.HideMapCamIgnoredObjects(state);
        CGUIHUD.ShowOperatorButtons(!state);
        CGUIHUD.ShowMenuIcon(!state);
        CGUIEnemyButton.ShowTargetButtons(!state);
        CGUIEndTurn.ShowEndTurnButton(!state);
        CCharacterManager.ToggleCharactersVis(!state);

        // On open this activates the datapad object and builds the map view through ToggleMap.
        ToggleGUI(state);

        if (!state)
        {
            // NOT activated at the beginning of the level
            if (!s_Instance.m_ActivatedAtLvlStart && !s_Instance.m_StartedFromHUD)
            {
                UICamera.selectedObject = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel InGame Menu/ButtonContinue");
            }
            else
            {
                Time.timeScale = 1.0f;

                CGUIIngameMenu.EnableBcg(false);

                CGUIEnemyButton.ShowTargetButtons(true);
                CGUIEnemyButton.RefreshVisibleEnemiesInfo();
            }

            // Cleared only after the checks above have read it.
            s_Instance.m_StartedFromHUD = false;
        }
        else
        {
            // ToggleGUI has just selected the Exit button; the selection is cleared here and
            // restored by the coroutine a frame later.
            UICamera.selectedObject = null;

            // Started after ToggleGUI has activated the object, because Unity cannot start a
            // coroutine on an inactive GameObject.
            s_Instance.StartCoroutine(s_Instance.HiliteExitButtonDelayed());
        }
    }

    private System.Collections.IEnumerator HiliteExitButtonDelayed()
    {
        // Waits one frame before choosing focus and pausing.
        yield return 0;

        // With a gamepad connected, the UI input scheme is switched to Controller before the Exit
        // button is selected.
        if (CGamepadControls.IsGamepadConnected())
        {
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
        }
        UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");

        // Pauses scaled game time while the datapad is open; the real-time button lock in Update
        // is not affected.
        Time.timeScale = 0.0f;
    }

    public static void ToggleGUI(bool show)
    {
        // Hiding only switches off the blinking zones and the object. The map, cameras and POIs
        // built by ToggleMap are torn down separately by ExitIntel.
        CGUIDatapadBlinkingZone.ToggleZones(show);

        s_Instance.gameObject.SetActive(show);

        if (show)
        {
            s_Instance.m_ActivatedAtMissionEnd = false;

            // The map camera's AudioListener is enabled only when CTools finds no active listener.
            if (!CTools.ActiveListenerExists())
            {
                CCameraMap.GetCamera().GetComponent<AudioListener>().enabled = true;
            }

            CText.RefreshLabelTexts();

            SetObjectivesText();

            UICamera.selectedObject = s_Instance.m_ButtonExit;

            // Set in datapad state
            s_Instance.m_DatapadIsActive = true;

            // show is always true here, so the map view is rebuilt every time the GUI is shown.
            ToggleMap(show);
        }
    }


    /// <summary>
    /// Acts on every active CGUIIntelPOI returned by FindObjectsOfType, calling Init when showing
    /// and Disable when hiding.
    /// </summary>
    public static void TogglePOIs(bool show)
    {
        // Toggle POIs
        CGUIIntelPOI[] _poiArray = FindObjectsOfType(typeof(CGUIIntelPOI)) as CGUIIntelPOI[];

        foreach (CGUIIntelPOI _poi in _poiArray)
        {
            if (show)
            {
                _poi.Init();
            }
            else
            {
                _poi.Disable();
            }
        }
    }

    /// <summary>
    /// Quick hide: removes character dots, clears the active flag and deactivates the GUI. It skips
    /// the HUD restoration and time reset done by EnableDatapad(false).
    /// </summary>
    public static void HideAll()
    {
        CGUIDatapadCharDot.RemoveDots();
        s_Instance.m_DatapadIsActive = false;
        ToggleGUI(false);
    }

    // Switcher from intel list to intel map, turns also GrayMask camera on/off
    public static void ToggleMap(bool show)
    {
        // Only the show case does anything; switching back is ExitIntel's job. The map camera is
        // created before it is activated, and the character dots and contrast fade run once it is
        // active.
        if (show)
        {
            RenderSettings.fog = false;

            // Clears Exit's up-navigation target while the map is shown.
            s_Instance.m_ButtonExit.GetComponent<UIButtonKeys>().selectOnUp = null;

            CInput.EnableSceneTouchControls(true, true);

            CText.RefreshLabelTexts();

            CGUIPOITree.CreatPOIs();
            CGUIIngameMenu.EnableBcg(false);

            CShadows.EnableShadows(false);

            // The strategy camera is deactivated rather than destroyed, so ExitIntel can simply
            // reactivate it.
            CCameraManager.GetStrategyCamera().GetCameraComponent().gameObject.SetActive(false);

            CCameraManager.CreateMapCamera();

            CCameraManager.SetMapCameraActive(true);
            CGUIDatapadCharDot.ShowCharDots();

            CCameraMap.FadeCameraContrastStat(true);

            CGUIPOITree.EnableCamera(true);

            UICamera.selectedObject = s_Instance.m_ButtonExit;

            // CGUIPOITree creates the POIs first, then TogglePOIs initialises every active
            // CGUIIntelPOI.
            TogglePOIs(true);
        }
    }

    /// <summary>
    /// Switcher from intel map to intel list, hides also GrayMask camera
    /// </summary>
    public static void ExitIntel()
    {
        // Reverses ToggleMap: fog, background, cameras, shadows, POIs and dots are restored or
        // removed. The map camera is deactivated through CCameraManager before CCameraMap destroys
        // it.
        RenderSettings.fog = true;

        s_Instance.m_IntelObjectivesParent.SetActive(false);
        // Disables scene touch controls; Close turns them back on after the datapad has closed.
        CInput.EnableSceneTouchControls(false, true);

        CGUIIngameMenu.EnableBcg(true);

        CCameraManager.SetMapCameraActive(false);

        CCameraMap.DestroyCam();

        CCameraManager.GetStrategyCamera().GetCameraComponent().gameObject.SetActive(true);
        CShadows.EnableShadows(true);

        CGUIPOITree.RemovePOIs();
        CGUIPOITree.EnableCamera(false);

        CGUIDatapadCharDot.RemoveDots();
        // Once the strategy camera is active again, the ghost camera and floating name labels are
        // refreshed against it.
        CCameraManager.GetStrategyCamera().RefreshGhostCam();
        CCharFloatName.RefreshCam();

        // Any CGUIIntelPOI still active after RemovePOIs gets Disable called.
        TogglePOIs(false);
    }


    public static void SetIntelObjectiveText(string text)
    {
        s_Instance.m_IntelObjectivesText.text = text;
    }

    public static void SetIntelObjectiveOptText(string text)
    {
        s_Instance.m_IntelObjectivesOptText.text = text;
    }

    /// <summary>
    /// Returns false when s_Instance is null; IsActive below performs the same check.
    /// </summary>
    public static bool IsDatapadActive()
    {
        if (s_Instance == null)
        {
            return false;
        }

        return s_Instance.m_DatapadIsActive;
    }

    /// <summary>
    /// These accessors dereference s_Instance without a null check, so they require Awake to have
    /// run.
    /// </summary>
    public static void SetIsActivatedAtLvlStart(bool val)
    {
        s_Instance.m_ActivatedAtLvlStart = val;
    }

    public static bool GetIsActivatedAtMissionEnd()
    {
        return s_Instance.m_ActivatedAtMissionEnd;
    }

    public static bool GetIsActivatedAtLvlStart()
    {
        return s_Instance.m_ActivatedAtLvlStart;
    }

    /// <summary>
    /// Sets the lock flag and the component's enabled state together and stamps the current real
    /// time. With enable false, Update no longer runs.
    /// </summary>
    static void InitButtonLock(bool enable)
    {
        s_Instance.m_ButtonLockActive = enable;
        s_Instance.enabled = enable;
        s_Instance.m_ButtonLockTime = Time.realtimeSinceStartup;
    }
    public static bool GetButtonLockActive()
    {
        return s_Instance.m_ButtonLockActive;
    }
    public static bool GetWasRunFromHUD()
    {
        return s_Instance.m_StartedFromHUD;
    }

    /// <summary>
    /// Shows or hides the five main buttons and the objectives block together; ShowOptions hides
    /// them while the options panel is up.
    /// </summary>
    public static void EnableDatapadFeatures(bool show)
    {
        s_Instance.m_ButtonRestart.SetActive(show);
        s_Instance.m_ButtonMainMenu.SetActive(show);
        s_Instance.m_ButtonOptions.SetActive(show);
        s_Instance.m_ButtonControls.SetActive(show);
        s_Instance.m_ButtonExit.SetActive(show);

        s_Instance.m_IntelObjectivesParent.SetActive(show);
    }

    public static void ShowGamePadControlsScheme(bool show)
    {
        s_Instance.m_GamepadControlsParent.SetActive(show);
        // Recorded for Close. When a gamepad is connected, focus first goes to the layout's
        // continue button. Hiding then moves focus to Exit and turns off the Xbox, Moga Pro, Moga
        // Pocket and Shield layouts; PS3 and Amazon layouts are not touched there.
        s_Instance.m_GamePadControlsVisible = show;

        if (CGamepadControls.IsGamepadConnected())
        { // Datapad opened without gamepad plugged in gets focus stuck on Activate axis...
            UICamera.selectedObject = s_Instance.m_GamepadControlsContButt;
        }

        if (!show)
        {
            UICamera.selectedObject = s_Instance.m_ButtonExit;
            s_Instance.m_GamepadControlsParentXbox.SetActive(false);
            s_Instance.m_GamepadControlsParentMogaPro.SetActive(false);
            s_Instance.m_GamepadControlsParentMogaPocket.SetActive(false);
            s_Instance.m_GamepadControlsParentShield.SetActive(false);
        }
        else
        {
            // Picks one layout by priority: Amazon device, then an active Moga (Pocket or Pro),
            // PS3, Shield, an Xbox device, and finally the Xbox layout with the generic texture.
            // For example, a Shield with an active Moga shows a Moga layout because that check
            // comes first. Each branch loads a texture from Resources into the chosen layout's
            // ControllerTexture child.
            if (CTools.IsAmazonDevice())
            {
                s_Instance.m_GamepadControlsParentAmazon.SetActive(true);
                s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Amazon/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Help_amazon") as Texture2D;
            }
            else if (CGamepadControls.s_MogaActive)
            {
                if (CGamepadControls.s_MogaIsPocketVersion)
                {
                    s_Instance.m_GamepadControlsParentMogaPocket.SetActive(true);
                    s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/MogaPocket/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Help_Moga_Pocket_Layout") as Texture2D;
                }
                else
                {
                    s_Instance.m_GamepadControlsParentMogaPro.SetActive(true);
                    s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/MogaPro/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Help_Moga_Pro_Layout") as Texture2D;
                }
            }
            else if (Application.platform == RuntimePlatform.PS3)
            {
                s_Instance.m_GamepadControlsParentPS3.SetActive(true);
                s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/PS3/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Help_PS3") as Texture2D;
            }
            else if (CTools.IsDeviceShield())
            {
                s_Instance.m_GamepadControlsParentShield.SetActive(true);
                s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Shield/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/GUIGamePadLayout") as Texture2D;
            }
            else if (CTools.IsDeviceXbox())
            {
                s_Instance.m_GamepadControlsParentXbox.SetActive(true);

                // The Xbox device branch also resets the texture's scale and places it at local
                // position (0, 30, -4).
                Transform XboxControllerTexture = s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Xbox/ControllerTexture");

                XboxControllerTexture.GetComponent<UITexture>().mainTexture = Resources.Load("Textures/GUIGamePadLayout_XboxOne") as Texture2D;
                XboxControllerTexture.localScale = Vector3.one;
                XboxControllerTexture.localPosition = new Vector3(0f, 30f, -4f);

            }
            else
            {
                s_Instance.m_GamepadControlsParentXbox.SetActive(true);
                s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Xbox/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/GUIGamePadLayout") as Texture2D;
            }



            CText.RefreshLabelTexts();
        }
    }

    public static void ShowKeyboardControlsScheme(bool show)
    {
        // Same focus pattern as the gamepad scheme. Hiding switches off the same four gamepad
        // layouts, and showing loads the PC keyboard texture into the keyboard panel.
        s_Instance.m_KeyboardControlsParent.SetActive(show);
        s_Instance.KeyboardControlsVisible = show;

        if (CGamepadControls.IsGamepadConnected())
        { // Datapad opened without gamepad plugged in gets focus stuck on Activate axis...
            UICamera.selectedObject = s_Instance.m_KeyboardControlsContButt;
        }

        if (!show)
        {
            UICamera.selectedObject = s_Instance.m_ButtonExit;
            s_Instance.m_GamepadControlsParentXbox.SetActive(false);
            s_Instance.m_GamepadControlsParentMogaPro.SetActive(false);
            s_Instance.m_GamepadControlsParentMogaPocket.SetActive(false);
            s_Instance.m_GamepadControlsParentShield.SetActive(false);
        }
        else
        {
            s_Instance.transform.Find("Camera/AnchorCenter/KeyboardControlsParent/ControllerTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Help_keyboard_PC") as Texture2D;
            CText.RefreshLabelTexts();
        }
    }

    public static void ShowControlsPanel(bool show, bool keepBcg = false)
    {
        // Returns early when activeInHierarchy already equals show, which is also true for show
        // false under an inactive parent.
        if (s_Instance.m_ControlsPanel.activeInHierarchy == show)
        {
            return;
        }

        s_Instance.m_ControlsPanelActive = show;

        // The black tile is shown with the panel and hidden with it unless keepBcg is set. For
        // example, show false with keepBcg true leaves the tile on.
        if (show || (!show && !keepBcg))
        {
            s_Instance.m_BlackTile.SetActive(show);
        }
        s_Instance.m_ControlsPanel.SetActive(show);
        CText.RefreshLabelTexts();

        // GameObject.Find only returns active objects, so these labels are found once the panel is
        // active; when hiding, missing labels are skipped by the checks below.
        GameObject basicButtonLabel = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonBasics/Label");
        GameObject gamepadButtonLabel = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonGamepad/Label");
        if (basicButtonLabel)
        {
            basicButtonLabel.GetComponent<UILabel>().text = CText.GetText("GAME_BASIC_BUTTON");
        }

        if (gamepadButtonLabel)
        {
            gamepadButtonLabel.GetComponent<UILabel>().text = CText.GetText("GAME_GAMEPAD_BUTTON");
        }
        if (show)
        {
            UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit");

            // On PS3 and Xbox devices, the Gamepad and Exit buttons are linked for down/up
            // navigation and the Keyboard button is hidden.
            if (Application.platform == RuntimePlatform.PS3 || CTools.IsDeviceXbox())
            {
                GameObject temp = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonGamepad");
                if (temp) temp.GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit").GetComponent<UIButtonKeys>();
                GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit").GetComponent<UIButtonKeys>().selectOnUp = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonGamepad").GetComponent<UIButtonKeys>();
                GameObject keyboardButton = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonKeyboard");
                if (keyboardButton) keyboardButton.SetActive(false);
            }
        }
    }

    public static bool IsControlsPanelVisible()
    {
        return s_Instance.m_ControlsPanelActive;
    }

    public static void ShowBasicControls(bool show)
    {
        // Showing always starts at page 0 and moves focus to this panel's Exit button.
        s_Instance.m_ControlsBasicPanel.SetActive(show);

        if (show)
        {
            s_Instance.RefreshBasicControlsContent(0);
            UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Basics/ButtonExit");
        }

        s_Instance.m_BasicControlsPanelActive = show;
    }

    public static bool IsBasicControlsPanelVisible()
    {
        return s_Instance.m_BasicControlsPanelActive;
    }

    public static void ShowOptions(bool show)
    {
        // Main buttons and objectives are hidden while options are shown and restored when options
        // close. CGUIOptions is notified after the panel's active state changes.
        s_Instance.m_BlackTile.SetActive(show);
        EnableDatapadFeatures(!show);
        s_Instance.m_OptionsPanel.SetActive(show);
        if (!show)
        {
            UICamera.selectedObject = s_Instance.m_ButtonExit;

        }
        if (show)
        {
            CGUIOptions.OpenOptions();
        }
        else
        {
            CGUIOptions.CloseOptions();
        }
    }

    public static bool IsOptionsPanelVisible()
    {
        // Null-safe, and reads activeInHierarchy directly rather than a stored flag.
        if (!s_Instance)
        {
            return false;
        }

        return s_Instance.m_OptionsPanel.activeInHierarchy;
    }

    public static bool AreGamePadControlsVisible()
    {
        return s_Instance.m_GamePadControlsVisible;
    }

    public static bool AreKeyboardControlsVisible()
    {
        return s_Instance.KeyboardControlsVisible;
    }

    private void ShowBasicControlsNextPage()
    {
        // From page 6 this asks for page 7, which RefreshBasicControlsContent turns into page 0,
        // so the pages wrap around.
        RefreshBasicControlsContent(m_ControlsBasicCurrPageIdx + 1);
    }

    private void ShowBasicControlsPrevPage()
    {
        // From page 0 this asks for page -1, which also falls back to page 0.
        RefreshBasicControlsContent(m_ControlsBasicCurrPageIdx - 1);
    }

    // Refreshes content of basic Controls panel's label to reflect pageIdx. Unsupported pages fall back to the first page
    private void RefreshBasicControlsContent(int pageIdx)
    {
        // Stored first; for an unsupported index, the recursive call in the default case
        // overwrites it with 0.
        m_ControlsBasicCurrPageIdx = pageIdx;

        // Every call starts from the small layout: small label, header, texture and backgrounds
        // on, large ones off, previous-page button hidden and next-page button shown.
        m_BasicControlsLargeLabel.enabled = false;
        m_BasicControlsLabel.enabled = true;
        m_BasicControlsHeaderLabel.enabled = true;
        m_BasicControlsTexture.enabled = true;
        m_ControlsBasicPrevPageButt.SetActive(false);
        m_ControlsBasicNextPageButt.SetActive(true);
        m_BasicControlsLabelBcgLarge.enabled = false;
        m_BasicControlsLabelHeaderBcgLarge.enabled = false;
        m_BasicControlsLargeLabel.enabled = false;
        m_BasicControlsHeaderLabelLarge.enabled = false;
        m_BasicControlsLabelBcg.enabled = true;
        m_BasicControlsLabelHeaderBcg.enabled = true;

        // Pages 5 and up use the large text layout without the picture. An unsupported index such
        // as 7 passes through here and is then reset to the small layout by the recursive call.
        if (pageIdx >= 5)
        {
            m_BasicControlsLabelBcgLarge.enabled = true;
            m_BasicControlsLabelHeaderBcgLarge.enabled = true;
            m_BasicControlsLargeLabel.enabled = true;
            m_BasicControlsTexture.enabled = false;
            m_BasicControlsLabel.enabled = false;
            m_BasicControlsHeaderLabel.enabled = false;
            m_BasicControlsLabelBcg.enabled = false;
            m_BasicControlsLabelHeaderBcg.enabled = false;
            m_BasicControlsHeaderLabelLarge.enabled = true;
        }

        switch (pageIdx)
        {
            case 0:
                // Pages 0 to 2 choose a texture by platform: PS3 or Xbox first, then computer,
                // then the default art. Pages 1 and 2 share the healing textures and differ only
                // in text.
                if (Application.platform == RuntimePlatform.PS3 || CTools.IsDeviceXbox())
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_Movement_PS3") as Texture2D;
                }
                else if (CTools.PlayedOnComputer())
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_movement_PC") as Texture2D;
                }
                else
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_movement") as Texture2D;
                }

                m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_1");
                m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_1_HEADER");

                break;
            case 1:
                if (Application.platform == RuntimePlatform.PS3 || CTools.IsDeviceXbox())
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_Healing_PS3") as Texture2D;
                }
                else if (CTools.PlayedOnComputer())
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_healing_PC") as Texture2D;
                }
                else
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_healing") as Texture2D;
                }

                m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_2");
                m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_2_HEADER");

                break;
            case 2:
                if (Application.platform == RuntimePlatform.PS3 || CTools.IsDeviceXbox())
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_Healing_PS3") as Texture2D;
                }
                else if (CTools.PlayedOnComputer())
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_healing_PC") as Texture2D;
                }
                else
                {
                    m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_healing") as Texture2D;
                }

                m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_2B");
                m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_2B_HEADER");

                break;
            case 3:
                // Pages 3 and 4 use the same shooting texture on every platform.
                m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_shooting") as Texture2D;
                m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_3");
                m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_3_HEADER");

                break;
            case 4:
                m_BasicControlsTexture.mainTexture = Resources.Load("Textures/Help_shooting") as Texture2D;
                m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_3B");
                m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_3B_HEADER");

                break;
            case 5:
                // Tip pages join three localized tips into the large label, separated by blank
                // lines.
                m_BasicControlsHeaderLabelLarge.text = CText.GetText("GAME_BASIC_TEXT_TIPS_HEADER");
                m_BasicControlsLargeLabel.text = CText.GetText("GAME_BASIC_TEXT_TIP_4") + "\n\n" +
                                                 CText.GetText("GAME_BASIC_TEXT_TIP_1") + "\n\n" +
                                                 CText.GetText("GAME_BASIC_TEXT_TIP_2");

                break;
            case 6:
                m_BasicControlsHeaderLabelLarge.text = CText.GetText("GAME_BASIC_TEXT_TIPS_HEADER_2");
                m_BasicControlsLargeLabel.text = CText.GetText("GAME_BASIC_TEXT_TIP_3") + "\n\n" +
                                                 CText.GetText("GAME_BASIC_TEXT_TIP_5") + "\n\n" +
                                                 CText.GetText("GAME_BASIC_TEXT_TIP_6");

                break;
            default:
                // The recursive call handles page 0 completely, including the label refresh, so
                // this case returns instead of reaching the refresh below.
                RefreshBasicControlsContent(0);
                return;
        }

        // Refreshes labels after the new texts have been set.
        CText.RefreshLabelTexts();
    }

    public static CGUIDatapad GetInstance()
    {
        return s_Instance;
    }

    public static bool IsActive()
    {
        if (s_Instance == null)
        {
            return false;
        }

        return s_Instance.m_DatapadIsActive;
    }

    //IGUIPanel OVERRIDES
    public void Close()
    {
        // Handles a back request. Nothing happens unless the datapad is open, and an open options
        // panel is closed first. Otherwise the first open sub-panel, checked in the order
        // controls, basic controls, gamepad layout, keyboard layout, has its own back button
        // clicked. With no sub-panel open, the whole datapad closes.
        if (!IsActive())
        {
            return;
        }

        if (IsOptionsPanelVisible())
        {
            ShowOptions(false);
            return;
        }

        string backButtonPath = string.Empty;

        if (IsControlsPanelVisible())
        {
            backButtonPath = "_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit";
        }
        else if (IsBasicControlsPanelVisible())
        {
            backButtonPath = "_GUIDatapad/Camera/AnchorCenter/Panel Basics/ButtonExit";
        }
        else if (AreGamePadControlsVisible())
        {
            backButtonPath = "_GUIDatapad/Camera/AnchorCenter/GamePadControlsParent/ButtonExit";
        }
        else if (AreKeyboardControlsVisible())
        {
            backButtonPath = "_GUIDatapad/Camera/AnchorCenter/KeyboardControlsParent/ButtonExit";
        }
        else if(IsOptionsPanelVisible())
        {
            backButtonPath = "_GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonBack";
        }

        // Simulate button click
        if (backButtonPath != string.Empty)
        {
            GameObject backButton = GameObject.Find(backButtonPath);
            if (backButton != null)
            {
                backButton.SendMessage("OnClick");
            }
        }
        else
        {
            // ExitIntel tears down the map view first, then EnableDatapad closes the GUI using the
            // opening flags. ExitIntel disabled scene touch controls, so they are re-enabled here,
            // and the in-game menu button is shown regardless of the opening context.
            ExitIntel();
            EnableDatapad(false, OpeningContext.Unknown);
            CInput.EnableSceneTouchControls(true, true);
            CGUIIngameMenu.ShowInGameMenuButton(true);
        }
    }
}
