using UnityEngine;
using System.Collections;

/// <summary>
/// The HUD's end-turn button (with the gamepad button image on it, and its blinking) and the text
/// that announces whose turn begins. Static facade over the one instance in the HUD.
/// </summary>
public class CGUIEndTurn : MonoBehaviour
{
    public GameObject   m_EndTurnButton = null;         // its CGUIButton fires "EndPlayerTurn"
    public UISprite     m_EndTurnButtonBcg = null;      // greyed while the button is disabled, blinks when asked to
    public UISprite     m_GamepadButtImg = null;        // gamepad button to press, shown while a gamepad is connected
    public UILabel      m_TurnAnnouncementLabel = null;

    static CGUIEndTurn  s_Instance = null;

    bool                m_ButtonShown = false;
    bool                m_ButtonEnabled = true;         // false while an action or the enemy turn is underway

    static readonly Color c_DisabledColor = new Color(1.0f, 1.0f, 1.0f, 0.35f);


    void Awake()
    {
        s_Instance = this;

        m_TurnAnnouncementLabel.text = string.Empty;
        m_GamepadButtImg.enabled = CGamepadControls.IsGamepadConnected();
        m_EndTurnButton.SetActive(false);
    }

    // extremely important reset function, required for reset game to work properly
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    //----------------------------------------------------------------------------------------------
    // END TURN BUTTON

    public static void ShowEndTurnButton(bool show)
    {
        if (!s_Instance)
            return;

        s_Instance.m_ButtonShown = show;
        s_Instance.m_EndTurnButton.SetActive(show);
        if (show)
            CText.RefreshLabelTexts();  // its caption: the button was hidden at the HUD's last refresh

        if (!show)
            ToggleEndTurnButtBlinking(false);
    }

    // Enables (the player may end the turn) or disables (greys out) the button
    public static void ToggleNextTurnButton(bool enable, bool instant)
    {
        if (!s_Instance)
            return;

        s_Instance.m_ButtonEnabled = enable;
        s_Instance.StopAllCoroutines();

        Color color = enable ? Color.white : c_DisabledColor;

        if (instant || !s_Instance.m_ButtonShown)
            s_Instance.m_EndTurnButtonBcg.color = color;
        else
            TweenColor.Begin(s_Instance.m_EndTurnButtonBcg.gameObject, 0.25f, color);
    }

    // Blinking draws the player's eye to the button (e.g. nothing more can be done this turn)
    public static void ToggleEndTurnButtBlinking(bool blink)
    {
        if (!s_Instance)
            return;

        s_Instance.StopAllCoroutines();
        s_Instance.m_EndTurnButtonBcg.color = s_Instance.m_ButtonEnabled ? Color.white : c_DisabledColor;

        if (blink && s_Instance.m_ButtonShown && s_Instance.m_ButtonEnabled)
            s_Instance.StartCoroutine(s_Instance.BlinkCor());
    }

    IEnumerator BlinkCor()
    {
        while (true)
        {
            TweenColor.Begin(m_EndTurnButtonBcg.gameObject, 0.5f, c_DisabledColor);
            yield return new WaitForSeconds(0.5f);
            TweenColor.Begin(m_EndTurnButtonBcg.gameObject, 0.5f, Color.white);
            yield return new WaitForSeconds(0.5f);
        }
    }

    public static void ShowGamepadButtImg(bool show)
    {
        if (!s_Instance)
            return;

        s_Instance.m_GamepadButtImg.enabled = show;
    }

    //----------------------------------------------------------------------------------------------
    // TURN ANNOUNCEMENT

    // Announces the turn that begins: the player's (true) or the enemy's (false)
    public static void ShowTurnAnnouncement(bool playerTurn)
    {
        SetTurnAnnouncementText(CText.GetText(playerTurn ? "PLAYER_TURN" : "ENEMY_TURN"));
    }

    public static void HideTurnAnnouncement()
    {
        SetTurnAnnouncementText(string.Empty);
    }

    public static void SetTurnAnnouncementText(string text)
    {
        if (!s_Instance)
            return;

        s_Instance.m_TurnAnnouncementLabel.text = text;
        s_Instance.m_TurnAnnouncementLabel.enabled = !string.IsNullOrEmpty(text);
    }
}
