/*
 * Runs the in-game HUD as a scene-wide singleton: Awake stores the instance, and most static entry
 * points work through it, so they need this component to have woken first. Operator buttons are
 * collected, sorted by character index and, in some levels, reordered before each refresh so a
 * sleeping character moves toward the end. The class also fades the rotate-camera buttons,
 * rescales floating name tags and icons by camera distance, and drives the mission briefing and
 * mission-end panels. The end panel decides which scene Continue will load and rewires gamepad
 * navigation to match. Screen density decides whether the larger button layout is used.
 */
using UnityEngine;
using System;
using System.Collections;

public class CGUIHUD : MonoBehaviour
{
    /// <summary>
    /// Toggled off and on in Start to refresh its internal state.
    /// </summary>
    public Camera m_HUDCamera = null;
    public GameObject m_RotateCamButtL = null;
    public GameObject m_RotateCamButtR = null;
    /// <summary>
    /// True while the rotate-camera buttons are at full opacity; FadeRotateCamButtonsPub checks it
    /// so a call asking for the state they already hold starts no tween.
    /// </summary>
    bool m_RotateCamButtsVisible = false;
    public GameObject m_ActiveCharHUD = null;
    public UILabel m_DbgConditionsLbl = null;

    /// <summary>
    /// Not serialized, so no inspector value is kept; Awake replaces the array with whatever
    /// CGUIOperatorButton children it finds, and the four-element default only remains if Awake
    /// never runs.
    /// </summary>
    [NonSerialized]
    public CGUIOperatorButton[] m_OperatorButtons = new CGUIOperatorButton[4];
    public GameObject m_NextCharButton = null;

    public GameObject m_MissionTextParent = null;
    public UILabel m_MissionTextLabel = null;
    public GameObject m_MenuButton = null;
    /// <summary>
    /// Set by ShowMissionText and read through IsMissionTextVisible.
    /// </summary>
    bool m_MissionTextVisible = false;
    public GameObject m_ExitHeadCamModeButton = null;

    public GameObject m_DemoBuyButton = null;

    /// <summary>
    /// Set by ShowEndMissionText and read through IsMissionEndTextVisible.
    /// </summary>
    public bool m_MissionEndVisible = false;
    public GameObject m_MissionEndParent = null;
    public UILabel m_MissionEndLabel = null;
    public UILabel m_MissionEndLabel2 = null;
    public UILabel m_MissionEndNoteText = null;
    public UISprite m_MissionEndDebriefTick = null;
    public UISprite m_MissionEndStatsTick = null;

    public UISprite m_LoaderBcg = null;

    /// <summary>
    /// Filled by CacheFloatingObjectsLocal with scene-wide searches; null until
    /// CacheFloatingObjects has run.
    /// </summary>
    CCharFloatName[] m_CachedFloatTexts = null;
    CGUISpecStateIcon[] m_CachedFloatIcons = null;
    CItemScreenText[] m_CachedFloastItemTexts = null;
       
    /// <summary>
    /// Assigned in Awake and cleared by ResetStaticVars; static methods that do not test it first
    /// throw if called while it is null.
    /// </summary>
    static CGUIHUD s_Instance = null;


    public CGUIHUD()
    {

    }

    // ON AWAKE /////////////////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        s_Instance = this;

        // The true argument includes inactive children, so hidden buttons are collected too.
        m_OperatorButtons = GetComponentsInChildren<CGUIOperatorButton>(true);
        // Sorting by character index makes array position follow character order, which the fixed
        // slots in AdjustGUISize and the indexing in ShowOperatorButtonHitEffect rely on.
        Array.Sort(m_OperatorButtons, (a, b) => a.GetCharIdx().CompareTo(b.GetCharIdx()));
        AdjustGUISize();

        if (!CLevelInit.IsPlayableLvl())
        {
            // Show and hide again to have it loaded in memory
            ShowLoaderBcg(false);
        }
          
        // For ScreenToWorldPoint (used in DrawFloatCloseToChar) to work, same orthographics size for camera is needed
        GameObject GuiCam = transform.Find("GUICamera").gameObject;
        GuiCam.GetComponent<Camera>().orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();
    }

    void AdjustGUISize()
    {
        // On the large layout the first four buttons get full scale and fixed x positions about
        // 228 units apart (110, 339, 567, 795); otherwise the scene's own scale and positions
        // stay. At least four buttons must exist.
        if (LargeGUINeeded())
        {
            // Buttons
            m_OperatorButtons[0].transform.localScale = Vector3.one;
            m_OperatorButtons[0].transform.localPosition = new Vector3(110.0f, 0.0f, 0.0f);
            m_OperatorButtons[1].transform.localScale = Vector3.one;
            m_OperatorButtons[1].transform.localPosition = new Vector3(339.0f, 0.0f, 0.0f);
            m_OperatorButtons[2].transform.localScale = Vector3.one;
            m_OperatorButtons[2].transform.localPosition = new Vector3(567.0f, 0.0f, 0.0f);
            m_OperatorButtons[3].transform.localScale = Vector3.one;
            m_OperatorButtons[3].transform.localPosition = new Vector3(795.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Drops the singleton so a stale instance from an earlier scene is not used.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    IEnumerator Start()
    {       
        // Disabling and enabling the script to refresh internal cameras
        m_HUDCamera.enabled = false;
        m_HUDCamera.enabled = true;


        // Polls once per fixed step until an active character exists; the coroutine then ends.
        while (CCharacterManager.GetActiveChar() == null)
        {
            yield return new WaitForFixedUpdate();
        }
    }


    // REFRESH HUD CAM //////////////////////////////////////////////////////////////////////////////
    public static void RefreshHUDCam()
    {
        // Finds the GUICamera child on each call; turning the camera off and on refreshes it the
        // same way Start does for m_HUDCamera.
        GameObject obj = s_Instance.gameObject.transform.Find("GUICamera").gameObject;

        Camera cam = obj.GetComponent<Camera>();
        cam.enabled = false;
        cam.enabled = true;
    }


    // UPDATE CHAR HUDS /////////////////////////////////////////////////////////////////////////////
    public static void RefreshOperatorButtons()
    {
        // Only the layout step tests the instance; in playable levels the overload below uses
        // s_Instance without a check.
        if (s_Instance)
        {
            s_Instance.AdjustGUISize();
        }

        if (CLevelInit.IsPlayableLvl())
        {
            // Through the chain below this ends with forceFade false and dontActivate true, so
            // RefreshButton receives false for activation.
            RefreshOperatorButtons(false);
        }
    }

    public static void RefreshOperatorButtons(bool forceFade)
    {
        RefreshOperatorButtons(forceFade, true);
    }

    /// <summary>
    /// dontActivate is inverted before being passed, so RefreshButton receives an activate flag.
    /// CheckButtonOrder runs first so every button refreshes with its final character index.
    /// </summary>
    public static void RefreshOperatorButtons(bool forceFade, bool dontActivate)
    {
        CheckButtonOrder();

        foreach (CGUIOperatorButton button in s_Instance.m_OperatorButtons)
	    {
            button.RefreshButton(forceFade, !dontActivate);
        }
    }

    static void CheckButtonOrder()
    {
        // Campaign 2
        if (!CLoaderScene.GetLoadedLevelName().Contains("2_"))
        {
            return;
        }

        int[] order = new int[s_Instance.m_OperatorButtons.Length];

        for (int i = 0; i < s_Instance.m_OperatorButtons.Length; i++)
        {
            order[i] = s_Instance.m_OperatorButtons[i].GetCharIdx();
        }

        // One pass, each sleeping character swapped with the next slot; the moved character is
        // tested again at the next step, so it travels to the end. Example: 0,1,2,3 with 0
        // sleeping gives 1,0,2,3, then 1,2,0,3, then 1,2,3,0. With 0 and 1 both sleeping the
        // result is also 1,2,3,0, because only the carried character moves on.
        for (int i = 0; i < s_Instance.m_OperatorButtons.Length - 1; i++)
        {
            // First one
            if (CCharacterManager.GetCharForIdx(order[i]).GetCharState() == ECharStates.SLEEPING)
            {
                // Chage with next
                int temp = order[i+1];
                order[i+1] = order[i];
                order[i] = temp;
            }
        }

        // Writes back both the character index and the CGUIButton event index, so a click raises
        // the event for the character the button now shows.
        for (int i = 0; i < s_Instance.m_OperatorButtons.Length; i++)
        {
            s_Instance.m_OperatorButtons[i].SetCharIdx(order[i]);
            s_Instance.m_OperatorButtons[i].GetComponent<CGUIButton>().m_EventIdx = order[i];
        }
    }

    /// <summary>
    /// operatorIdx is a position in the button array and is not range-checked.
    /// </summary>
    public static void ShowOperatorButtonHitEffect(int operatorIdx)
    {
        s_Instance.m_OperatorButtons[operatorIdx].ShowHitEffect();
    }

    public static void ShowMenuIcon(bool show)
    {
        if (s_Instance)
        {
            s_Instance.m_MenuButton.SetActive(show);
        }
    }

    public static void ShowOperatorButtons(bool show)
    {
        // Hiding deactivates the buttons directly; showing goes through a refresh with forceFade
        // true and activation requested, so buttons return in the current order and state.
        if (!show)
        {
            foreach (CGUIOperatorButton button in s_Instance.m_OperatorButtons)
            {
                button.gameObject.SetActive(show);
            }
        }
        else
        {
            RefreshOperatorButtons(true, false);
        }
    }

    public static void SetActive(bool active)
    {
        // Activating also shows the end-turn button unless an enemy action is underway;
        // deactivating leaves that button as it is.
        s_Instance.gameObject.SetActive(active);

        if (active && CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY)
        {
            CGUIEndTurn.ShowEndTurnButton(true);
        }
    }

    public static void FadeRotateCamButtonsDelayed(bool fade_in, float time)
    {
        s_Instance.FadeRotateCamButtonsDelayedPub(fade_in, time);
    }

    /// <summary>
    /// Any pending delayed fade-out is cancelled first, so a call with fade_in true only cancels
    /// and does not fade in. The coroutine is started by name so that StopCoroutine with the same
    /// name can stop it.
    /// </summary>
    void FadeRotateCamButtonsDelayedPub(bool fade_in, float time)
    {
        StopCoroutine("FadeOutRotateCamButtonsCor");

        if (!fade_in)
        {
            StartCoroutine("FadeOutRotateCamButtonsCor", time);
        }
    }

    private IEnumerator FadeOutRotateCamButtonsCor(float time)
    {
        // WaitForSeconds counts scaled time, so while Time.timeScale is 0 this wait does not
        // finish.
        yield return new WaitForSeconds(time);

        FadeRotateCamButtonsPub(false);
    }

    public static void FadeRotateCamButtons(bool fade_in)
    {
        s_Instance.FadeRotateCamButtonsPub(fade_in);
    }

    void FadeRotateCamButtonsPub(bool fade_in)
    {
        // Also cancels a pending delayed fade-out. Fading in goes to opaque white over 0.5 s;
        // fading out goes to 30% alpha over 2 s; a request matching the current state changes
        // nothing.
        StopCoroutine("FadeOutRotateCamButtonsCor");

        if (fade_in && !m_RotateCamButtsVisible)
        {
            m_RotateCamButtsVisible = true;

            TweenColor.Begin(m_RotateCamButtL, 0.5f, Color.white);
            TweenColor.Begin(m_RotateCamButtR, 0.5f, Color.white);
            return;
        }
        else if (!fade_in && m_RotateCamButtsVisible)
        {


            TweenColor.Begin(m_RotateCamButtL, 2, new Color(1, 1, 1, 0.3f));
            TweenColor.Begin(m_RotateCamButtR, 2, new Color(1, 1, 1, 0.3f));

            m_RotateCamButtsVisible = false;
        }
    }

    // DEBUGGING CONTIDTION LIST ////////////////////////////////////////////////////////////////////
    public static void EnableConditionsList(bool state)
    {
        // The label can only be turned on in debug builds; elsewhere an enable request leaves it
        // off.
        if (state && Debug.isDebugBuild)
        {
            s_Instance.m_DbgConditionsLbl.enabled = true;
            RefreshDbgCondList();
        }
        else
        {
            s_Instance.m_DbgConditionsLbl.enabled = false;
        }

        // Stores the resulting enabled state, not the requested one.
        Registry.StoreBool("DefaultPlayer_Prefs_DbgCondsShown", s_Instance.m_DbgConditionsLbl.enabled);
    }

    public static bool CondListShown()
    {
        return s_Instance.m_DbgConditionsLbl.enabled;
    }

    public static void RefreshDbgCondList()
    {
        s_Instance.m_DbgConditionsLbl.text = CConditions.GetFormatedCondList();
    }


    // ROTATE CAMERA BUTTONS ////////////////////////////////////////////////////////////////////////
    public static void EnableRotateCamButtons(bool state)
    {
        s_Instance.m_RotateCamButtL.SetActive(state);
        s_Instance.m_RotateCamButtR.SetActive(state);
    }


    // Enable/Disable HUD ///////////////////////////////////////////////////////////////////////////
    public static void EnableHUDButtons(bool state)
    {
        // Shows or hides every HUD control group together, as used when a menu or the mission-end
        // panel takes over the screen.
        CGUIHUDInvItems.Show(state);
        s_Instance.m_MenuButton.SetActive(state);
        EnableRotateCamButtons(state);
        CGUIIngameMenu.EnableOpenIngameMenu(state);
        ShowOperatorButtons(state);
        CGUIEndTurn.ShowEndTurnButton(state);
    }


    // CHAR FLOAT AND HEALTH BAR ////////////////////////////////////////////////////////////////////
    public static bool UpdateFloatingHUDSize()
    {
        // Returns false and leaves every scale unchanged when there is no strategy camera or no
        // active character.
        if (!CCameraManager.GetStrategyCamera() || !CCharacterManager.GetActiveCharGO())
        {
            return false;
        }

        // One scale for every floating item, taken from the active character's distance rather
        // than each item's own.
        float newScale = GetFloatingHUDScaleFactor(CCharacterManager.GetActiveCharGO().transform.position);

        // The cached arrays must have been filled by CacheFloatingObjects before this runs.
        foreach (CCharFloatName floatName in s_Instance.m_CachedFloatTexts)
        {
            floatName.AddjustScaleAndPos(newScale);
        }

        foreach (CGUISpecStateIcon floatIcon in s_Instance.m_CachedFloatIcons)
        {
            floatIcon.AddjustScaleAndPos(newScale);
        }

        CGUIPlacementGhostLabel.AddjustScaleAndPos(newScale);

        foreach (CItemScreenText floatText in s_Instance.m_CachedFloastItemTexts)
        {
            floatText.AddjustScaleAndPos(newScale);
        }

        return true;
    }

    /// <summary>
    /// The search is scene-wide and done once, so floating objects created later are only included
    /// after another call.
    /// </summary>
    public static void CacheFloatingObjects()
    {
        s_Instance.CacheFloatingObjectsLocal();
    }

    void CacheFloatingObjectsLocal()
    {
        // The only way to cache these objects in an object local way instead of globally is
        // to relocate them as they were HUD children. Doing them as global instead
        m_CachedFloatTexts = FindObjectsOfType(typeof(CCharFloatName)) as CCharFloatName[];

        m_CachedFloatIcons = FindObjectsOfType(typeof(CGUISpecStateIcon)) as CGUISpecStateIcon[];

        m_CachedFloastItemTexts = FindObjectsOfType(typeof(CItemScreenText)) as CItemScreenText[];
    }

    public static float GetFloatingHUDScaleFactor(Vector3 pos)
    {
        float nameScale = 10.0f;
        float distCamObject = Vector3.Distance(CCameraManager.GetStrategyCamera().GetCameraComponent().transform.position, pos);
        // Ten divided by the camera distance: 20 units gives 0.5, 5 units gives 2; a zero distance
        // gives float infinity.
        return nameScale / distCamObject;
    }


    // NEXT CHAR BUTTON /////////////////////////////////////////////////////////////////////////////
    // NOT BEING USED FOR NOW !!!
    public static void RefreshNextCharButtVisibility()
    {
    }

    /// <summary>
    /// False during an enemy action, outside turn mode or without an active character; otherwise
    /// true when another operator can be selected.
    /// </summary>
    static bool ShouldShowNextCharButt()
    {
        // Check if button should be shown
        if (CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY || !CTurnManager.IsTurnModeActive())
        {
            return false;
        }

        if (!CCharacterManager.GetActiveChar())
        {
            return false;
        }

        // The manager reports -1 when there is no next operator.
        return CCharacterManager.GetNextActiveOperatorIdx(true, false) != -1;
    }



    // OBJECTIVE MESSAGE LABEL //////////////////////////////////////////////////////////////////////
    public static void DisplayObjectiveLabel(string text)
    {
        GameShouter.Say(text);
    }


    // GUI SIZE DECISION ////////////////////////////////////////////////////////////////////////////
    public static bool LargeGUINeeded()
    {
        // If there are dpi info
        if (Screen.dpi == 0.0f || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return false;
        }

        // Ratio of dpi to pixel width: 326 dpi at 1136 px gives about 0.29, so large; 96 dpi at
        // 1920 px gives 0.05, so small.
        return Screen.dpi / Screen.width > 0.2f;
    }

    // MISSION TEXT /////////////////////////////////////////////////////////////////////////////////
    public static void ShowMissionText(bool show)
    {
        int nCurrCampaignIdx = CLevelInit.GetCurrCampaignIdx();
        int nCurrLevelIdx = CLevelInit.GetCurrLevelIdx();

        // The visibility flag follows the request whether showing or hiding.
        s_Instance.m_MissionTextParent.SetActive(show);

        s_Instance.m_MissionTextVisible = show;

        if (show)
        {
            if (CGamepadControls.IsGamepadConnected())
            {
                // With a gamepad, focus goes to the Continue button found by its full hierarchy
                // path.
                UICamera.selectedObject = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionTextPanel/ButtonContinue");
            }

            if (CLevelInit.IsLevelExtendedBootcamp())
            {
                s_Instance.m_MissionTextLabel.text = CText.GetText("MISSION_BACKGROUND_0_2");
            }
            else if (CLevelInit.IsGeneratedMission())
            {
                s_Instance.m_MissionTextLabel.text = CGUIDatapad.GetGeneratedMissionObjText();
            }
            else
            {
                // The key is built from the indices, e.g. campaign 1, level 3 gives
                // "MISSION_BACKGROUND_1_3".
                s_Instance.m_MissionTextLabel.text = CText.GetText("MISSION_BACKGROUND_" + nCurrCampaignIdx + "_" + nCurrLevelIdx);
            }
        }

        // Runs on hiding as well as showing.
        CText.RefreshLabelTexts();
    }

    public static bool IsMissionTextVisible()
    {
        if (s_Instance == null)
        {
            return false;
        }

        return s_Instance.m_MissionTextVisible;
    }


    // IS MISSION END TEXT VISIBLE
    public static bool IsMissionEndTextVisible()
    {
        if (s_Instance == null)
        {
            return false;
        }

        return s_Instance.m_MissionEndVisible;
    }


    // SHOW MISSION END TEXT
    public static void ShowEndMissionText(bool show = true)
    {
        // HUD buttons are disabled even when show is false.
        CGUIHUD.EnableHUDButtons(false);

        s_Instance.m_MissionEndParent.SetActive(show);
        // Always resets to the debrief view, so the panel opens on the debrief rather than the
        // stats.
        s_Instance.EndMissionTextShowDebrief();

        s_Instance.m_MissionEndVisible = show;

        CText.RefreshLabelTexts();


        CGUIIngameMenu.EnableBcg(show);

        // The buy button is hidden first and only shown again for a demo played on a computer;
        // that branch also links the debrief button's up-navigation to it.
        if (s_Instance.m_DemoBuyButton)
        {
            s_Instance.m_DemoBuyButton.SetActive(false);
        }

        if (CTools.IsDemo() && CTools.PlayedOnComputer())
        {
            s_Instance.m_DemoBuyButton.SetActive(true);
            GameObject debriefButton = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndPanel/ButtonDebfrief");
            debriefButton.GetComponent<UIButtonKeys>().selectOnUp = s_Instance.m_DemoBuyButton.GetComponent<UIButtonKeys>();
        }

        if (show)
        {
            UICamera.selectedObject = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndPanel/ButtonDebfrief");

            // The note text is cleared each time the panel opens.
            s_Instance.m_MissionEndNoteText.text = string.Empty;

            s_Instance.EnableEndMissionContinueButton();
        }
    }

    void EndMissionTextShowStats()
    {
        m_MissionEndDebriefTick.enabled = false;
        m_MissionEndStatsTick.enabled = true;

        // Left column holds the names and right column the values; the [000000]...[-] markup
        // colours the header. The value label opens with two line breaks so each value sits on the
        // same row as its name: XP, credits, then the stat rows.
        m_MissionEndLabel.text = "[000000]" + CText.GetText("DATAPAD_STATS") + "[-]" + "\n\n" +
                                 CText.GetText("MISSION_STATS_XP") + "\n" +
                                 CText.GetText("MISSION_STATS_CREDITS") + "\n\n" +
                                 CStats.GetFormatedStatNameColumn(EGameStatType.LEVEL);

        m_MissionEndLabel2.text = "\n\n" + CStats.GetXPAcquiredInLvl() + "\n" 
                                         + CStats.GetCreditsAcquiredInLvl() + "\n\n" 
                                         + CStats.GetFormatedStatValColumn(EGameStatType.LEVEL);
    }

    void EnableEndMissionContinueButton()
    {
        GameObject continueButton = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndPanel/ButtonContinue");

        GameObject statsButton = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndPanel/ButtonStats");
        GameObject restartButton = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndPanel/ButtonRestart");
        bool bNextMissionValid = false;

        int campaignIdx = -1;
        int levelIdx = -1;

        // A failed or generated mission has no next mission, so SetNextScene later receives -1,
        // -1.
        if (CMissionState.s_MissionFailed || CLevelInit.IsGeneratedMission())
        {
            bNextMissionValid = false;
        }
        else
        {
            // In the demo, the scene whose name contains "Scene_2_4" has no continuation; any
            // other demo scene continues to campaign 2, level 4.
            if (CTools.IsDemo() && CLoaderScene.GetLoadedLevelName().Contains("Scene_2_4"))
            {
                bNextMissionValid = false;
            }
            else if (CTools.IsDemo())
            {
                bNextMissionValid = true;
                campaignIdx = 2;
                levelIdx = 4;
            }
            else if (CLevelInit.GetCurrCampaignIdx() == 0 && CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL)
            {
                bNextMissionValid = true;
                campaignIdx = 101;
                levelIdx = 1;
            }
            else if (CLevelInit.GetCurrCampaignIdx() > 0 && CLevelInit.GetCurrLevelIdx() < 5)
            {
                bNextMissionValid = true;
                campaignIdx = CLevelInit.GetCurrCampaignIdx();
                levelIdx = CLevelInit.GetCurrLevelIdx() + 1;
            }
        }

        // Recorded even when no next mission exists, storing -1, -1.
        CLevelInit.SetNextScene(campaignIdx, levelIdx);

        if (continueButton)
        {
            if (!bNextMissionValid)
            {
                // An invalid Continue button is moved far off screen as well as deactivated.
                continueButton.transform.localPosition = new Vector3(99999.0f, 9999999.0f, 999999.0f);
            }

            continueButton.SetActive(bNextMissionValid);
        }

        // With Continue, navigation runs stats, continue, restart; without it, stats and restart
        // link directly.
        if (bNextMissionValid)
        {
            if (continueButton)
            {
                continueButton.GetComponent<UIButtonKeys>().selectOnUp = statsButton.GetComponent<UIButtonKeys>();
                continueButton.GetComponent<UIButtonKeys>().selectOnDown = restartButton.GetComponent<UIButtonKeys>();
                statsButton.GetComponent<UIButtonKeys>().selectOnDown = continueButton.GetComponent<UIButtonKeys>();
                restartButton.GetComponent<UIButtonKeys>().selectOnUp = continueButton.GetComponent<UIButtonKeys>();
            }
        }
        else
        {
            statsButton.GetComponent<UIButtonKeys>().selectOnDown = restartButton.GetComponent<UIButtonKeys>();
            restartButton.GetComponent<UIButtonKeys>().selectOnUp = statsButton.GetComponent<UIButtonKeys>();
        }
    }

    /// <summary>
    /// Loads the scene recorded by EnableEndMissionContinueButton through the loader scene; does
    /// nothing when either stored index is -1.
    /// </summary>
    private void ContinueToNextLevel()
    {
        int nextCampaignIdx = CLevelInit.GetNextSceneCampIdx();
        int nextLevelIdx = CLevelInit.GetNextSceneIdx();

        if (nextCampaignIdx != -1 && nextLevelIdx != -1)
        {
            CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);
            CTransLevelData.SetLevelToLoadIdx(nextCampaignIdx, nextLevelIdx);
            CLoaderScene.LoadLevel("Scene_Loader");
        }
    }

    /// <summary>
    /// Swaps the ticks to mark the debrief tab and clears the second label, which only holds the
    /// stats value column.
    /// </summary>
    void EndMissionTextShowDebrief()
    {
        m_MissionEndDebriefTick.enabled = true;
        m_MissionEndStatsTick.enabled = false;

        m_MissionEndLabel.text = CMissionState.GetMissionResultText();
        m_MissionEndLabel2.text = string.Empty;
    }


    // LOADER ///////////////////////////////////////////////////////////////////////////
    public static void ShowLoaderBcg(bool show)
    {
        // Called once with false in Awake outside playable levels, so s_Instance must already be
        // set there.
        s_Instance.m_LoaderBcg.gameObject.SetActive(show);
    }

    /// <summary>
    /// Opens a store page chosen by platform: one for computer builds, one for iPhone and one for
    /// every other platform.
    /// </summary>
    private void BuyGame()
    {
        if (CTools.PlayedOnComputer())
        {
            Application.OpenURL("http://store.example/app/000000/");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://apps.example/app/game/id000000000");
        }
        else
        {
            Application.OpenURL("https://play.example/store/apps/details?id=com.example.game"); 
        }
    }
}
