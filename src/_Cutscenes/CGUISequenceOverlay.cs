using UnityEngine;
using System.Collections;

/// <summary>
/// Overlay over the cutscenes (the SequenceGUIOverlay object CCutscenesManager creates): time stamp texts
/// in three slots, subtitles, the hint how to skip, and a camera that draws a solid background.
/// </summary>
public class CGUISequenceOverlay : MonoBehaviour
{
    public Camera       m_Camera = null;
    public Camera       m_SolidBcgCamera = null;
    public UILabel[]    m_TimeStampLabels = new UILabel[3];
    public UILabel      m_SubtitleLabel = null;
    public UILabel      m_SkipHintLabel = null;

    const float         c_FadeTime = 0.5f;
    const float         c_SkipHintTime = 3.0f;

    static CGUISequenceOverlay s_Instance = null;


    void Awake()
    {
        s_Instance = this;

        EnableSolidBcgCamera(false);
        HideAllTextsInstantly();
    }

    void OnDestroy()
    {
        if (s_Instance == this)
            s_Instance = null;
    }

    // Disabling and enabling the camera refreshes it after another camera took over
    public static void RefreshCam()
    {
        s_Instance.m_Camera.enabled = false;
        s_Instance.m_Camera.enabled = true;
    }

    public static void EnableSolidBcgCamera(bool enable)
    {
        s_Instance.m_SolidBcgCamera.enabled = enable;
    }

    //----------------------------------------------------------------------------------------------
    // TEXTS

    public static void ShowTimeStampText(string textId, int slot)
    {
        ShowLabel(s_Instance.m_TimeStampLabels[slot], CText.GetText(textId));
    }

    public static void HideTimeStampText(int slot)
    {
        HideLabel(s_Instance.m_TimeStampLabels[slot], true);
    }

    public static void ShowSubtitle(string textId)
    {
        ShowLabel(s_Instance.m_SubtitleLabel, CText.GetText(textId));
    }

    public static void HideSubtitle(bool fade)
    {
        HideLabel(s_Instance.m_SubtitleLabel, fade);
    }

    // First key press during a skippable cutscene: tells that the next one skips it
    public static void ShowSkipHint()
    {
        s_Instance.StopAllCoroutines();
        ShowLabel(s_Instance.m_SkipHintLabel, CText.GetText("CUTSCENE_SKIP_HINT"));
        s_Instance.StartCoroutine(s_Instance.HideSkipHintCor());
    }

    IEnumerator HideSkipHintCor()
    {
        yield return new WaitForSeconds(c_SkipHintTime);
        HideLabel(m_SkipHintLabel, true);
    }

    public static void HideAllTextsInstantly()
    {
        s_Instance.StopAllCoroutines();

        foreach (UILabel label in s_Instance.m_TimeStampLabels)
        {
            HideLabel(label, false);
        }
        HideLabel(s_Instance.m_SubtitleLabel, false);
        HideLabel(s_Instance.m_SkipHintLabel, false);
    }

    // Back to the game: nothing of the overlay stays on screen
    public static void CutsceneEnded()
    {
        HideAllTextsInstantly();
        EnableSolidBcgCamera(false);
    }

    static void ShowLabel(UILabel label, string text)
    {
        label.text = text;
        label.enabled = true;
        label.color = Color.clear;
        TweenColor.Begin(label.gameObject, c_FadeTime, Color.white);
    }

    static void HideLabel(UILabel label, bool fade)
    {
        if (fade)
        {
            TweenColor.Begin(label.gameObject, c_FadeTime, Color.clear);
        }
        else
        {
            label.color = Color.clear;
            label.text = string.Empty;
        }
    }
}
