/*
 * Runs the in-game pause menu through one scene instance that static methods reach, so Awake must
 * have stored that instance before they are called. Opening disables HUD buttons, pauses time,
 * fades the background sprite in to 75% white and focuses the continue button. Closing can restore
 * time and HUD state, then fades the background out and hides it 0.75 seconds later. Two flags,
 * active and closing, keep a request from running twice while a fade is pending.
 */
using UnityEngine;
using System.Collections;

public class CGUIIngameMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared by ResetStaticVars; most static methods dereference it without a
    /// check, so they throw while it is null.
    /// </summary>
    static CGUIIngameMenu s_Instance = null;

    bool m_MenuIsActive = false;

    public GameObject m_Panel = null;
    public GameObject m_MenuCloseButton = null;

    public GameObject m_DatapadButton = null;
    public GameObject m_MMButton = null;
    public GameObject m_DebugButton = null;
    public GameObject m_RestartButton = null;
    public GameObject m_OptionsButton = null;

    public GameObject m_GamePadControlsText = null;
    public GameObject m_ControlsButton = null;
    public GameObject m_SchemeContButton = null;
    public GameObject m_Bcg = null;

    public GameObject[] m_GamePadFeatures = null;

    /// <summary>
    /// True from a close until HideBcgDelayed finishes; while set, open and close requests return
    /// early.
    /// </summary>
    bool m_MenuIsClosing = false;

    public CGUIIngameMenu()
    {

    }


    // ON AWAKE /////////////////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        s_Instance = this;
    }

    void Start()
    {
        CText.RefreshLabelTexts();
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }


    // BGC COLOR ////////////////////////////////////////////////////////////////////////////////////
    void HideBcg()
    {
        StartCoroutine(HideBcgDelayed());
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so after a close that leaves Time.timeScale at 0 the
    /// background stays up until time resumes. OpenIngameMenu's StopAllCoroutines cancels this
    /// wait.
    /// </summary>
    IEnumerator HideBcgDelayed()
    {
        yield return new WaitForSeconds(0.75f);

        m_Bcg.SetActive(false);

        s_Instance.m_MenuIsClosing = false;
    }

    public static void EnableBcg(bool state)
    {
        s_Instance.m_Bcg.SetActive(state);
    }

    // FOCUS ON INIT BUTTON ///////
    public static void SetInitButtonFocus()
    {
        // Found by a path under this instance's transform; if that hierarchy changes, Find returns
        // null and the .gameObject access throws.
        UICamera.selectedObject = s_Instance.transform.Find("GUICamera/Anchor/Panel InGame Menu/ButtonContinue").gameObject;
    }


    // SET ACTIVE ///////////////////////////////////////////////////////////////////////////////////
    public static void ToggleInGameMenu()
    {
        // Chooses only by the active flag, and a close started here always returns to the game.
        if (IsInGameMenuActive())
        {
            CloseIngameMenu(true);
        }
        else
        {
            OpenIngameMenu();
        }
    }

    public static void CloseIngameMenu(bool returnsToGame = true)
    {
        if (!s_Instance.m_MenuIsActive)
        {
            return;
        }

        // Force to reopen when not closing completly
        if (!s_Instance.m_Panel.activeInHierarchy && s_Instance.m_MenuIsClosing)
        {
            s_Instance.m_MenuIsClosing = false;
        }

        // Already closing
        if (s_Instance.m_MenuIsClosing)
        {
            return;
        }

        // With false, time stays paused and the HUD buttons and touch controls stay disabled; only
        // the fade-out and the close event run.
        if (returnsToGame)
        {
            CGUIHUD.EnableHUDButtons(true);
            CInput.EnableSceneTouchControls(true, true);
            CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();
            CGUIHUD.RefreshHUDCam();
            CCharFloatName.RefreshCam();
            Time.timeScale = 1.0f;

            CCharacterManager.StoreTeamNames();
            CGUIHUD.RefreshOperatorButtons();
        }

        s_Instance.m_MenuIsClosing = true;
        s_Instance.m_MenuIsActive = false;
        s_Instance.m_MenuCloseButton.GetComponent<UIPlayAnimation>().Play(true);

        CControlEvents.ProcessControlEvents("CloseInGameMenu", -1, false, Vector3.zero, -1, string.Empty);

        TweenColor.Begin(s_Instance.m_Bcg.gameObject, 0.35f, Color.clear);
        s_Instance.HideBcg();
    }

    public static void OpenIngameMenu(bool forceOpen = false)
    {
        CLevelInit.RefreshTimePlayedStat();

        // Special Case: Datapad is open from main menu
        bool datapadActiveFromMM = false;
        // An active datapad with a hidden panel is treated as opened from the main menu: the panel
        // is shown and the active flag cleared so the guard below does not return.
        if (CGUIDatapad.IsDatapadActive() && !s_Instance.m_Panel.activeInHierarchy)
        {
            datapadActiveFromMM = true;
            s_Instance.m_Panel.SetActive(true);
            s_Instance.m_MenuIsActive = false;
        }

        if (s_Instance.m_MenuIsActive && !forceOpen)
        {
            return;
        }

        // Already closing
        if (s_Instance.m_MenuIsClosing)
        {
            return;
        }

        CGUIHUD.EnableHUDButtons(false);

        // In the datapad case Time.timeScale is left unchanged.
        if (!datapadActiveFromMM)
        {
            Time.timeScale = 0.0f;
        }


        s_Instance.m_SchemeContButton.SetActive(false);


        CGUIHUD.RefreshHUDCam();

        // Force to reopen when not closing completly
        if (!s_Instance.m_Panel.activeInHierarchy && s_Instance.m_MenuIsClosing)
        {
            s_Instance.m_MenuIsClosing = false;
            s_Instance.m_Panel.SetActive(true);
        }

        // Cancels a pending HideBcgDelayed so it cannot hide the background just reopened.
        s_Instance.StopAllCoroutines();

        s_Instance.m_MenuIsActive = true;

        s_Instance.m_Bcg.SetActive(true);
        // Starts transparent so the tween fades in from nothing; the datapad case jumps straight
        // to 75% alpha instead.
        s_Instance.m_Bcg.GetComponent<UISprite>().color = Color.clear;

        if (datapadActiveFromMM)
        {
            s_Instance.m_Bcg.gameObject.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
        }
        else
        {
            TweenColor.Begin(s_Instance.m_Bcg.gameObject, 0.35f, new Color(1.0f, 1.0f, 1.0f, 0.75f));
        }

        ShowInGameMenuButton(false);

        CControlEvents.ProcessControlEvents("ShowInGameMenu", -1, false, Vector3.zero, -1, string.Empty);

        SetInitButtonFocus();
    }

    public static void SetInGameMenuActive(bool active)
    {
        s_Instance.m_MenuIsActive = active;
    }

    public static bool IsInGameMenuActive()
    {
        return s_Instance.m_MenuIsActive;
    }


    // ENABLE-DISABLE OPEN MENU /////////////////////////////////////////////////////////////////////
    public static void EnableOpenIngameMenu(bool enable)
    {
    }


    // SHOWING THE MENU BUTTON //////////////////////////////////////////////////////////////////////
    public static void ShowInGameMenuButton(bool show)
    {
    }


    // BUTTON ENABLE-DISABLE ////////////////////////////////////////////////////////////////////////
    public static void DisableDatapadButton()
    {
    }

    public static void DisableMainMenuButton()
    {
    }

    public static void DisableDebugButton()
    {
        s_Instance.m_DebugButton.SetActive(false);
    }

    public static void DisableOptionsButton()
    {
    }

    /// <summary>
    /// Needs children named Background and Label; disabling the collider stops clicks and 0.3 alpha
    /// greys the button out. It does not use the instance, so it also works while none is stored.
    /// </summary>
    public static void DisableButton(GameObject button)
    {
        button.GetComponent<Collider>().enabled = false;
        button.transform.Find("Background").GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
        button.transform.Find("Label").GetComponent<UILabel>().color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
    }
}
