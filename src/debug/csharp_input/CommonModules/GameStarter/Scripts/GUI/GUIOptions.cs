/*
 * Builds and runs the options panel as a singleton reached through static members. Awake
 * instantiates the panel content prefab under this object and caches its value labels. It adapts
 * layout and controller navigation links (UIButtonKeys) to the platform and to whether the main
 * menu scene is loaded, then hides itself. OpenOptions, CloseOptions and Close show and hide the
 * panel, refresh the value labels from game settings, and on close save the options and apply a
 * staged resolution. Checkbox setters push settings made elsewhere into UIToggle values, and
 * NextResolution stages a screen size that ApplyResolution only uses once s_ResolutionChanged is
 * set; several static members use s_Instance without checking it, so Awake must have run first.
 */
using UnityEngine;
using System;

/*******************************************************************************
    Class that manages the Options
*******************************************************************************/
public class CGUIOptions : MonoBehaviour, IGUIPanel
{
    // Internal vars
    static CGUIOptions s_Instance; // Game manager singleton
    /// <summary>
    /// Value labels beside the option buttons; RefreshLabels rewrites them from the current
    /// settings.
    /// </summary>
    UILabel m_CurrGFXDesc;
    UILabel m_CurrDiffDesc;
    UILabel m_CurrLanguage;
    UILabel m_CurrResolution;
    UILabel m_CurrActCamSetting;
    /// <summary>
    /// Set to this panel's own GameObject in Awake; OpenOptions shows it and GetOptionsPanel
    /// returns it.
    /// </summary>
    GameObject      m_OptionsPanel;

    /// <summary>
    /// Open/closed flag kept apart from the GameObject's active state; OpenOptions and CloseOptions
    /// set it and Close checks it first.
    /// </summary>
    bool m_IsActive;

    public GameObject ContPanel;

    /// <summary>
    /// Gives controller focus to the content's back button; needs s_Instance, so it only works
    /// after Awake.
    /// </summary>
    public static void SetInitButtonFocus()
    {
        UICamera.selectedObject = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonBack").gameObject;
    }

    /// <summary>
    /// After this, IsActive, RefreshLabels, EnableOrDisableResolution and the checkbox setters
    /// return without effect, while members that use s_Instance directly need a new instance first.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    void Awake()
    {
        m_OptionsPanel = gameObject;

        // Registered before the rest of setup so static helpers called later in Awake, such as
        // SetGamepadEnabledCheckBox, find this instance.
        s_Instance = this;
       
        // The content comes from a Resources prefab and is renamed so that every later Find path,
        // all starting with "OptionsContent", resolves.
        GameObject optionsMenu = Instantiate(Resources.Load("Prefabs/GUI/GUIOptionsPanelContent")) as GameObject;
        optionsMenu.name = "OptionsContent";
        optionsMenu.transform.parent = gameObject.transform;

        // Sometimes level has not been initialized
        if (CLevelInit.IsPlayableLvl()) {
            // Done after parenting, so the recursive layer change also covers the newly added
            // content.
            CTools.SetLayerRecursively(gameObject, LayerMask.NameToLayer("GUIDatapad")); }

        // Kept so the in-level layout can show it and the PS3 branch can link navigation to it.
        GameObject optionsExitButton = optionsMenu.transform.Find("BasicOptions/ButtonBack").gameObject;

        m_CurrGFXDesc = transform.Find("OptionsContent/BasicOptions/GFXText").gameObject.GetComponent<UILabel>();
        m_CurrDiffDesc = transform.Find("OptionsContent/BasicOptions/DiffText").gameObject.GetComponent<UILabel>();
        m_CurrLanguage = transform.Find("OptionsContent/BasicOptions/ButtonLanguage/Label").gameObject.GetComponent<UILabel>();
        m_CurrResolution = transform.Find("OptionsContent/BasicOptions/ButtonResolution/Label").gameObject.GetComponent<UILabel>();
        m_CurrActCamSetting = transform.Find("OptionsContent/BasicOptions/ButtonActionCam/Label").gameObject.GetComponent<UILabel>();

        // Repeated in Start, which runs later, once the panel is first activated.
        SetGamepadEnabledCheckBox(CGamepadControls.s_GamepadAllowed);

        // On PS3 several option rows are hidden and the UIButtonKeys links are rewired so
        // controller navigation skips them, moving between language, action camera, audio and back
        // or credits.
        if (Application.platform == RuntimePlatform.PS3)
        {
            transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = transform.Find("OptionsContent/BasicOptions/ButtonBack").GetComponent<UIButtonKeys>();

            transform.Find("OptionsContent/BasicOptions/FowBcg").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/FoWText").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/Links").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/GFXBcgW").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/GFXText").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/ButtonGfx").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/DiffText").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/DiffBcgW").gameObject.SetActive(false);

            transform.Find("OptionsContent/BasicOptions/ButtonFOW").gameObject.SetActive(false);
            transform.Find("OptionsContent/BasicOptions/ButtonGamepad").gameObject.SetActive(false);

            transform.Find("OptionsContent/BasicOptions/ButtonLanguage").GetComponent<UIButtonKeys>().selectOnRight = null;
            transform.Find("OptionsContent/BasicOptions/ButtonActionCam").GetComponent<UIButtonKeys>().selectOnRight = null;
            transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnRight = null;

            transform.Find("OptionsContent/BasicOptions/ButtonFOW").GetComponent<UIButtonKeys>().selectOnUp = transform.Find("OptionsContent/BasicOptions/ButtonLanguage").GetComponent<UIButtonKeys>();

            // Outside playable levels the audio button leads down to the inspector-assigned
            // credits button; in playable levels it leads to the content's own back button.
            if (!CLevelInit.IsPlayableLvl()) {
                transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = m_OptionsCreditsButton.GetComponent<UIButtonKeys>();
                m_OptionsCreditsButton.GetComponent<UIButtonKeys>().selectOnUp = transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>(); }
            else {
                optionsExitButton.GetComponent<UIButtonKeys>().selectOnUp = transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>();
                transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = optionsExitButton.GetComponent<UIButtonKeys>();
            }
                
        }

        UIButtonKeys exitButton;
        // Main menu layout: content shifted left and scaled to 0.65, its own back button hidden,
        // and navigation tied to a back button found by absolute scene path, which must exist in
        // that scene.
        if (CLoaderScene.GetLoadedLevelName().Contains("Scene_Starter")) { //we in mainmenu?
            optionsMenu.transform.localPosition = new Vector3(-444.0f, 0.0f, 0.0f);
            optionsMenu.transform.localScale = new Vector3(0.65f,0.65f,1.0f);
            optionsExitButton.SetActive(false);
            exitButton = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack").GetComponent<UIButtonKeys>();

            if (Application.platform == RuntimePlatform.PS3) {
                exitButton.selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>();

                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown =
                    m_OptionsCreditsButton.GetComponent<UIButtonKeys>(); }
            else {
                exitButton.selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>();
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>().selectOnDown = exitButton; }
        }
        else {
            // In-level layout, with the content's own back button visible.
            optionsMenu.transform.localPosition = new Vector3(-87.0f, 0.0f, -3.2f);
            optionsMenu.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            optionsExitButton.SetActive(true);
        }            

        // Hidden once set up; because the object is now inactive, Unity defers Start until the
        // panel is first activated, so Start's layout work happens at first opening.
        gameObject.SetActive(false); //Hide after setup

        Transform comingSoonLabel = transform.Find("OptionsContent/BasicOptions/ButtonLanguage/ComingSoonLabel");
        if (!comingSoonLabel) return;
    }

    /// <summary>
    /// Aspect ratios other than 4:3 and 3:2 keep the prefab's position and scale, and playable
    /// levels keep them for every aspect.
    /// </summary>
    void Start()
    {
        SetGamepadEnabledCheckBox(CGamepadControls.s_GamepadAllowed);

        if (!CLevelInit.IsPlayableLvl()) {
            if (CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_4_3) {
                transform.localPosition = new Vector3(356.0f, -4.0f , transform.localPosition.z);
                transform.localScale = Vector3.one * 0.87f;
            }
            else if (CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_3_2) {
                transform.localPosition = new Vector3(396.0f, -4.0f , transform.localPosition.z);
                transform.localScale = Vector3.one * 0.97f;
            }
        }

        // Order matters: this and EnableOrDisableResolution both rewrite the links from
        // ButtonDifficulty, ButtonGamepad and ButtonBack, so when the resolution button is shown
        // its links, set last, win.
        SetCloudEnabledCheckBox(CGameServicesAbstraction.s_CloudEnabled);

        EnableOrDisableResolution();
    }

    /// <summary>
    /// Uses s_Instance without a check, so an instance must exist.
    /// </summary>
    public static void SetIsActive(bool isActive)
    {
        s_Instance.m_IsActive = isActive;
    }

    /// <summary>
    /// Returns false when no instance exists.
    /// </summary>
    public static bool IsActive()
    {
        if (!s_Instance) return false;
        return s_Instance.m_IsActive;
    }

    /// <summary>
    /// Staged resolution, shown in the label and applied on close; static so it outlives a panel
    /// instance.
    /// </summary>
    private static Resolution s_Resolution;
    /// <summary>
    /// Set by NextResolution; while false, the staged value follows Screen.currentResolution on
    /// each refresh.
    /// </summary>
    private static bool s_ResolutionChanged = false;

    public static void RefreshLabels()
    {
        if (!s_Instance) return;

        // A language not listed here keeps the label's previous text; the action-camera switch
        // below behaves the same way for unlisted values.
        switch (CLevelInit.GameCurrGameLanguage())
        {
            case EGameLanguage.ENGLISH: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_ENG"); break;
            case EGameLanguage.GERMAN: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_GER"); break;
            case EGameLanguage.CZECH: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_CZE"); break;
            case EGameLanguage.FRENCH: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_FR"); break;
            case EGameLanguage.ITALIAN: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_ITA"); break;
            case EGameLanguage.RUSSIAN: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_RUS"); break;
            case EGameLanguage.SPANISH: s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_SPA"); break;
        }

        switch (CCameraManager.GetActionCamProb())
        {
            case CCameraManager.EActionCamProb.HIGH: s_Instance.m_CurrActCamSetting.text = CText.GetText("OPTMENU_ACT_CAM_HIGH"); break;
            case CCameraManager.EActionCamProb.LOW: s_Instance.m_CurrActCamSetting.text = CText.GetText("OPTMENU_ACT_CAM_LOW"); break;
            case CCameraManager.EActionCamProb.NEVER: s_Instance.m_CurrActCamSetting.text = CText.GetText("OPTMENU_ACT_CAM_NEVER"); break;
        }

        if (CLevelInit.IsVeteranModeEnabled()) {
            s_Instance.m_CurrDiffDesc.text = CText.GetText("OPTMENU_DIFF_DESC_HARD"); }
        else {
            s_Instance.m_CurrDiffDesc.text = CText.GetText("OPTMENU_DIFF_DESC_EASY");
        }

        if (CLevelInit.IsEnhGFXModeEnabled()) {
            s_Instance.m_CurrGFXDesc.text = CText.GetText("OPTMENU_GFX_DESC_HIGH"); }
        else {
            s_Instance.m_CurrGFXDesc.text = CText.GetText("OPTMENU_GFX_DESC_LOW");
        }

        if (!s_ResolutionChanged)
        {
            s_Resolution = Screen.currentResolution;
        }

        s_Instance.m_CurrResolution.text = s_Resolution.ToString();



        // If text overflows, shorten it
        CText.FixTextOverflow(s_Instance.m_CurrGFXDesc);
        CText.FixTextOverflow(s_Instance.m_CurrActCamSetting);
        CText.FixTextOverflow(s_Instance.m_CurrDiffDesc);
        CText.FixTextOverflow(s_Instance.m_CurrLanguage);
        CText.FixTextOverflow(s_Instance.m_CurrResolution);

        // Also refreshes the armory filter label so it follows a language change made here.
        CGUIArmory.RefreshFilterLabel();
    }

    /// <summary>
    /// These setters only push a value into the toggle and do nothing when no instance exists.
    /// </summary>
    public static void SetVeteranDiffCheckBox(bool isChecked)
    {
        if (s_Instance) {
            s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").gameObject.GetComponent<UIToggle>().value = isChecked;
        }        
    }

    public static void SetHightGFXCheckBox(bool isChecked)
    {
        if (s_Instance) {
            s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGfx").gameObject.GetComponent<UIToggle>().value = isChecked;
        }
    }

    public static void SetSFXEnabledCheckBox(bool isChecked)
    {
        if (s_Instance) {
            s_Instance.transform.Find("OptionsContent/AudioOptions/ButtonSound").gameObject.GetComponent<UIToggle>().value = isChecked;
        }
    }

    public static void SetMusicEnabledCheckBox(bool isChecked)
    {
        if (s_Instance) {
            s_Instance.transform.Find("OptionsContent/AudioOptions/ButtonMusic").gameObject.GetComponent<UIToggle>().value = isChecked;
        }
    }

    public static void SetGamepadEnabledCheckBox(bool isChecked)
    {
        // On Xbox devices the gamepad toggle is never touched.
        if (CTools.IsDeviceXbox()) { return; }

        if (s_Instance) {
            s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGamepad").gameObject.GetComponent<UIToggle>().value = isChecked;
        }
    }

    /// <summary>
    /// The cloud button is shown only on Android with a signed-in game services account; otherwise
    /// it is hidden and navigation runs straight from difficulty to back.
    /// </summary>
    public static void SetCloudEnabledCheckBox(bool isChecked)
    {
        if (s_Instance)
        {
            Transform transfCloudBtn = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonCloud");
            if (transfCloudBtn)
            {
                if (Application.platform == RuntimePlatform.Android && CGameServicesAbstraction.IsLoggedIn())
                {                    
                    if (!transfCloudBtn.gameObject.activeSelf) { transfCloudBtn.gameObject.SetActive(true); }
                    transfCloudBtn.gameObject.GetComponent<UIToggle>().value = isChecked;

                    s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>().selectOnDown = transfCloudBtn.GetComponent<UIButtonKeys>();
                    s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGamepad").GetComponent<UIButtonKeys>().selectOnRight = transfCloudBtn.GetComponent<UIButtonKeys>();
                    s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonBack").GetComponent<UIButtonKeys>().selectOnUp = transfCloudBtn.GetComponent<UIButtonKeys>();
                    // A ButtonBack directly under this panel, apart from the content's own, exists
                    // in some layouts and is linked the same way.
                    if (s_Instance.transform.Find("ButtonBack")) {
                        s_Instance.transform.Find("ButtonBack").GetComponent<UIButtonKeys>().selectOnUp = transfCloudBtn.GetComponent<UIButtonKeys>();
                        transfCloudBtn.GetComponent<UIButtonKeys>().selectOnDown = s_Instance.transform.Find("ButtonBack").GetComponent<UIButtonKeys>();
                    }
                }
                else {
                    if (transfCloudBtn.gameObject.activeSelf) { transfCloudBtn.gameObject.SetActive(false); }
                    
                    s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>().selectOnDown = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonBack").GetComponent<UIButtonKeys>();
                    s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGamepad").GetComponent<UIButtonKeys>().selectOnRight = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>();
                    s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonBack").GetComponent<UIButtonKeys>().selectOnUp = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>();
                    if (s_Instance.transform.Find("ButtonBack")) {
                        // Overrides the link set at the start of this branch, so with the outer
                        // back button present, difficulty leads down to it instead of to the
                        // content's back button.
                        s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>().selectOnDown = s_Instance.transform.Find("ButtonBack").GetComponent<UIButtonKeys>();
                        s_Instance.transform.Find("ButtonBack").GetComponent<UIButtonKeys>().selectOnUp = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>();
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// The resolution button is hidden on mobile, console and Windows Store players, where its
    /// links are left as they are; elsewhere it is shown and placed between difficulty and back in
    /// the navigation.
    /// </summary>
    public static void EnableOrDisableResolution()
    {
        if (!s_Instance) return;

        Transform transfResolutionBtn = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonResolution");
        if (transfResolutionBtn)
        {
            if (Application.isMobilePlatform || Application.isConsolePlatform || Application.platform == RuntimePlatform.MetroPlayerARM || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerX86)
            {
                if (transfResolutionBtn.gameObject.activeSelf) { transfResolutionBtn.gameObject.SetActive(false); }
            }
            else
            {
                if (!transfResolutionBtn.gameObject.activeSelf) { transfResolutionBtn.gameObject.SetActive(true); }

                s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>().selectOnDown = transfResolutionBtn.GetComponent<UIButtonKeys>();
                s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGamepad").GetComponent<UIButtonKeys>().selectOnRight = transfResolutionBtn.GetComponent<UIButtonKeys>();
                s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonBack").GetComponent<UIButtonKeys>().selectOnUp = transfResolutionBtn.GetComponent<UIButtonKeys>();
                if (s_Instance.transform.Find("ButtonBack")) {
                    s_Instance.transform.Find("ButtonBack").GetComponent<UIButtonKeys>().selectOnUp = transfResolutionBtn.GetComponent<UIButtonKeys>();
                    transfResolutionBtn.GetComponent<UIButtonKeys>().selectOnDown = s_Instance.transform.Find("ButtonBack").GetComponent<UIButtonKeys>();
                }
            }
        }
    }

    /// <summary>
    /// Needs s_Instance. Sequence: mark closed and hide, restore the datapad objectives text in
    /// playable levels, save all options, then apply any staged resolution.
    /// </summary>
    public static void CloseOptions()
    {
        SetIsActive(false);
        s_Instance.gameObject.SetActive(false);

        if (CLevelInit.IsPlayableLvl()) {  
            CGUIDatapad.SetObjectivesText(0); // restore datapad text
        }

        CLevelInit.SavePS3WiiURegistry(); // Save all options in file

        ApplyResolution();
    }

    /// <summary>
    /// Marks the panel open, shows it and focuses the back button, then refreshes the value labels
    /// and all localized texts.
    /// </summary>
    public static void OpenOptions()
    {
        SetIsActive(true);
        s_Instance.m_OptionsPanel.SetActive(true);
        SetInitButtonFocus();

        CGUIOptions.RefreshLabels();
        CText.RefreshLabelTexts();
    }

    public static GameObject GetOptionsPanel()
    {
        return s_Instance.m_OptionsPanel;
    }

    /// <summary>
    /// When true, Close steps back from the audio sub-page rather than closing the whole panel;
    /// reads and writes go through s_Instance.
    /// </summary>
    public static bool audioControlsShown //whenever audiocontrols are shown 
    {
        get { return s_Instance.m_AudioOptionsShown; }
        set { s_Instance.m_AudioOptionsShown = value; }
    }

    bool m_AudioOptionsShown = false;

    public GameObject m_OptionsBackButton;
    public GameObject m_OptionsCreditsButton;

    /// <summary>
    /// Shows or hides both inspector-assigned bottom buttons together.
    /// </summary>
    public static void EnableBottomOptionsButtons(bool enable)
    {
        s_Instance.m_OptionsBackButton.SetActive(enable);
        s_Instance.m_OptionsCreditsButton.SetActive(enable);
    }

    public static CGUIOptions GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Returns if the panel is not open. With the audio sub-page shown, it clicks that page's back
    /// button through SendMessage and leaves the options open; that button is only looked up in
    /// playable levels, so elsewhere this step does nothing. Otherwise the panel closes, and if the
    /// datapad is active its options view is hidden too.
    /// </summary>
    public void Close()
    {
        if (!IsActive())
            return;

        if (audioControlsShown)
        {
            GameObject audioBackButton=null;
            if (CLevelInit.IsPlayableLvl())
            {
                audioBackButton = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/AudioOptions/ButtonBack");
            }

            // The audioBack button may not exist in the scene while we are closing the options
            if (audioBackButton != null)
                audioBackButton.SendMessage("OnClick"); //go back to options

            return;
        }

        CloseOptions();

        if (CGUIDatapad.IsDatapadActive())
            CGUIDatapad.ShowOptions(false);
    }

    /// <summary>
    /// Finds the staged resolution in Screen.resolutions by exact width, height and refresh rate
    /// and stages the next entry. The last entry, or a staged value not in the list, wraps to index
    /// 0: with [1280x720, 1920x1080] and 1920x1080 staged, the result is 1280x720.
    /// </summary>
    public static void NextResolution()
    {
        int index = 0;

        for (int i = 0; i < Screen.resolutions.Length; i++) 
        {
            var resolution = Screen.resolutions[i];

            if (resolution.height == s_Resolution.height && resolution.width == s_Resolution.width && resolution.refreshRate == s_Resolution.refreshRate)
            {
                if (i < (Screen.resolutions.Length - 1))
                {
                    index = (i + 1);
                }
                break;
            }
        }

        s_Resolution = Screen.resolutions[index];
        // Marks the choice as explicit, so RefreshLabels stops replacing it and ApplyResolution
        // acts on it.
        s_ResolutionChanged = true;
    }

    /// <summary>
    /// Keeps the current fullscreen mode. The flag is not cleared here, so every later CloseOptions
    /// applies the same staged size again.
    /// </summary>
    public static void ApplyResolution()
    {
        if (!s_ResolutionChanged)
            return;

        Screen.SetResolution(s_Resolution.width, s_Resolution.height, Screen.fullScreen);
    }
}
