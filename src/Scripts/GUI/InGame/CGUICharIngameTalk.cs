/*
 * Shows in-game character dialogs as a timed sequence of subtitle nodes with portrait, speaker
 * name, voice-over and optional pictures, driven by one scene instance held in s_Instance.
 * PlayDialog either queues a dialog name when the turn state is not waiting for player action, or
 * finds the CIngameDialog and calls ShowCharTalk. ShowCharTalk resets state, hides other panels,
 * disables NGUI buttons and starts the ShowCurrentDialogNode coroutine. That coroutine walks the
 * nodes, holding each one for its audio length or a time based on text length unless
 * ForceNextDialogNode cuts it short, then restores controls through EnableControls and informs the
 * level logic. Awake must run before any static call, since every static member dereferences
 * s_Instance.
 */
using System.Collections;
using UnityEngine;
using System;

// ------------------------------------------------------------------------
public class CGUICharIngameTalk : MonoBehaviour
{
    //
    public UILabel                      m_Text = null;
    public UISprite                     m_Face = null;
    public UISprite                     m_Bcg = null;
    public UILabel                      m_CharName = null;
    public UITexture                    m_TalkTexture;

    //
    private static CGUICharIngameTalk   s_Instance;
    /// <summary>
    /// The dialog being played and its node count, cached in ShowCharTalk; m_CurrentDialogNodeIdx
    /// walks from 0 up to that count.
    /// </summary>
    private CIngameDialog               m_CurrentDialog;
    private int                         m_CurrentDialogNodeCount;
    private int                         m_CurrentDialogNodeIdx = 0;
    /// <summary>
    /// Set by ForceNextDialogNode to end the current node's wait early. It is cleared just before
    /// each node's wait, so a request made during a node's fade or event delay only skips that
    /// node's text fade-in.
    /// </summary>
    private bool                        m_ForceNextNode = false;
    /// <summary>
    /// Portrait of the previous node; the face fades in again only when the speaker sprite changes.
    /// </summary>
    private string                      m_LastSpeakerSpriteName = string.Empty;

    /// <summary>
    /// True while the node coroutine runs; IsActive reports it.
    /// </summary>
    private bool                        m_IngameTalkActive = false;
    /// <summary>
    /// Name and instigator of a dialog that PlayDialog deferred. The getters expose them, and a
    /// later immediate PlayDialog clears the name.
    /// </summary>
    private string                      m_DialogToBePlayed = string.Empty;
    private GameObject                  m_DialogToBePlayedInstigGO = null;
    private GameObject                  m_InstigatorGO = null;  // Will be used if character name is empty in the dialog text


    // ------------------------------------------------------------------------
    void Awake()
    {
        // Registers the single instance and hides the panel until a dialog is shown.
        s_Instance = this;
        gameObject.SetActive(false);
    }

    //--------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    // ------------------------------------------------------------------------
    public static void ShowCharTalk(CIngameDialog dialog, GameObject instigatorGO = null)
    {
        // The dialog must be non-null. The widgets stay hidden until the coroutine has waited for
        // the active character to stop moving.
        s_Instance.gameObject.SetActive(true);

        s_Instance.m_Text.enabled = false;
        s_Instance.m_Face.enabled = false;
        s_Instance.m_Bcg.enabled = false;
        s_Instance.m_CharName.enabled = false;

        // Stopping coroutines aborts any dialog already playing, including a pending
        // EnableControls, so a new dialog starts from node 0.
        s_Instance.StopAllCoroutines();

        s_Instance.m_IngameTalkActive = false;
        s_Instance.m_CurrentDialogNodeIdx = 0;
        s_Instance.m_CurrentDialog = dialog;
        s_Instance.m_ForceNextNode = false;
        s_Instance.m_DialogToBePlayed = string.Empty;
        s_Instance.m_LastSpeakerSpriteName = string.Empty;
        s_Instance.m_CurrentDialogNodeCount = dialog.GetDialogNodeCount();

        s_Instance.m_InstigatorGO = instigatorGO;

        s_Instance.StartCoroutine(s_Instance.ShowCurrentDialogNode());

        if (CCharDestGhost.GhostActive())
            CCharDestGhost.ShowGhost(false, Vector2.zero, false);

        if (CGUIEnemyPanel.IsPanelVisible())
            CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);

        if (CGUIActCharPanel.IsPanelVisible())
            CGUIActCharPanel.ToggleActiveCharPanel(false, 0);

        if (CLevelSpotSelection.IsActive())
        {
            CGUICtrlHints.HideCtrlHint();
            CLevelSpotSelection.Deactivate(false);
        }

        // Input switches from NGUI buttons to scene touch controls, and the menu button stays
        // hidden until EnableControls restores them.
        CInput.EnableNGUIButtons(false, false);
        CInput.EnableSceneTouchControls(true, false);
        CGUIIngameMenu.ShowInGameMenuButton(false);

        CCameraFade.FadeToBlack(1f, false, 0.35f, false);
    }

    // ------------------------------------------------------------------------
    public IEnumerator ShowCurrentDialogNode()
    {
        s_Instance.m_IngameTalkActive = true;

        // Waits in 0.25 s steps while the active character moves, so the dialog never appears
        // mid-walk.
        while (CCharacterManager.GetActiveCharMoveComp().IsMoving())
            yield return new WaitForSeconds(0.25f);

        m_Text.enabled = true;
        m_Face.enabled = true;
        m_Bcg.enabled = true;
        m_CharName.enabled = true;

        float hideTime = 0f;
        bool isTutorialText = false;
        bool fadeIn = false;
        float audioDuration = 0f;

        Debug.Log("CGUICharIngameTalk: BEFORE SIZE FIX m_Bcg.width: " + m_Bcg.width + ", Screen.width: " + Screen.width + ", m_Bcg.localSize: " + m_Bcg.localSize + ", transform.localScale: " + m_Bcg.transform.localScale);

        // force resize to fit the device
        transform.localScale = (CTools.PlayedOnComputer()) ? Vector3.one : Vector3.one * 1.5f;
        // The background becomes 90 percent of the screen width divided by
        // DeviceDisplay.scaleFactor; for example, 1920 pixels at scale factor 2 gives 1728 and
        // then 864. The text width is then derived from it in the text's local scale.
        m_Bcg.width = Mathf.RoundToInt(Screen.width * 0.9f);
        m_Bcg.width = Mathf.RoundToInt(m_Bcg.width / DeviceDisplay.scaleFactor);
        m_Text.width = (int)(m_Bcg.width / m_Text.transform.localScale.x - m_Text.transform.localPosition.x);
        m_Text.height = (int)((m_Bcg.height) * 1.1f);
        // The text sits 1.06 background heights below and shrinks to fit instead of overflowing.
        m_Text.transform.localPosition = new Vector3(m_Text.transform.localPosition.x, -m_Bcg.height * 1.06f, 0f);
        m_Text.overflowMethod = UILabel.Overflow.ShrinkContent;

        Debug.Log("CGUICharIngameTalk: AFTER HOTFIX  m_Bcg.width: " + m_Bcg.width + ", Screen.width: " + Screen.width + ", m_Bcg.localSize: " + m_Bcg.localSize + ", transform.localScale: " + m_Bcg.transform.localScale);

        while (m_CurrentDialogNodeIdx < m_CurrentDialogNodeCount)
        {
            fadeIn = false;
            m_TalkTexture.enabled = false;
            // A node counts as tutorial text when it has no speaker name and the level is the
            // basic bootcamp or its name contains Scene_2_2. Such nodes show no portrait or name
            // and wait until forced.
            isTutorialText = (string.IsNullOrEmpty(m_CurrentDialog.GetTextSpeakerName(m_CurrentDialogNodeIdx)) && (CLevelInit.IsLevelBasicBootcamp() || CLoaderScene.GetLoadedLevelName().Contains("Scene_2_2")));

            // On the configured fade node, the screen goes fully to black and pauses 2.5 s before
            // the node's content is set, then fades back in after the content is prepared.
            if (m_CurrentDialog.m_FadeInOutBeforeNode == m_CurrentDialogNodeIdx)
            {
                fadeIn = true;

                CCameraFade.FadeToBlack(1f, true, 1f, true);

                yield return new WaitForSeconds(2.5f);
            }

            if (m_CurrentDialog.m_GameEventToRun != EGameEvent.NONE  &&
                m_CurrentDialog.m_RunEventBeforeNodeIdx == m_CurrentDialogNodeIdx)
            {
                // The dialog's single game event runs before the node that matches
                // m_RunEventBeforeNodeIdx, optionally followed by a delay.
                CGameEvents.ProcessGameEvents(m_CurrentDialog.m_GameEventToRun, m_CurrentDialog.m_GameEventStringPar, m_CurrentDialog.m_GameEventGOPar);

                if (m_CurrentDialog.m_DelayNextNodeOnEvent > 0f)
                    yield return new WaitForSeconds(m_CurrentDialog.m_DelayNextNodeOnEvent);
            }

            string speakerName = string.Empty;
            // Instigator-spoken dialogs take the speaker from m_InstigatorGO and look up text and
            // voice with "_" plus the upper-case speaker name appended.
            if (m_CurrentDialog.m_SaidByEventInstigator)
            {
                speakerName = CCharacterManager.GetNameForGO(m_InstigatorGO, false);
                m_Face.spriteName = CCharacterManager.GetPortraitBitmapNameForSpeakerName(speakerName);
                m_Text.text = m_CurrentDialog.GetTextString(m_CurrentDialogNodeIdx, "_" + speakerName.ToUpper());
            }
            else
            {
                speakerName = m_CurrentDialog.GetTextSpeakerName(m_CurrentDialogNodeIdx);
                m_Text.text = m_CurrentDialog.GetTextString(m_CurrentDialogNodeIdx, string.Empty);

                if (isTutorialText ||
                    speakerName == null ||
                    speakerName == string.Empty)
                {
                    m_Face.enabled = false;
                }
                else
                {
                    m_Face.enabled = true;
                    m_Face.spriteName = CCharacterManager.GetPortraitBitmapNameForSpeakerName(speakerName);
                }
            }

            if (isTutorialText)
            {
                m_CharName.text = string.Empty;
            }
            else
            {
                // Play speech if we have it
                if (m_CurrentDialog.m_SaidByEventInstigator)
                {
                    // PlaySpeech's return value becomes the node's duration; a value of 0 or less
                    // falls back to a timer based on text length.
                    audioDuration = CSpeech.PlaySpeech(m_CurrentDialog.GetTextVOFileName(m_CurrentDialogNodeIdx) + "_" + speakerName.ToUpper(), null, 1f);
                }
                else
                {
                    audioDuration = CSpeech.PlaySpeech(m_CurrentDialog.GetTextVOFileName(m_CurrentDialogNodeIdx), null, 1f);
                }

                // Non-tutorial text is shifted to x 124, leaving room for the portrait.
                m_Text.transform.localPosition = new Vector3(124f, m_Text.transform.localPosition.y, m_Text.transform.localPosition.z);

                if (m_CurrentDialog.m_SaidByEventInstigator)
                {
                    m_CharName.text = CCharacterManager.GetOpSimpleNameForShortName(speakerName.ToUpper());
                }
                else
                {
                    // set the speaker name
                    m_CharName.text = CCharacterManager.GetOpSimpleNameForShortName(m_CurrentDialog.GetTextSpeakerName(m_CurrentDialogNodeIdx));
                }
            }
                        
            // Each entry of m_TalkImagesDialogNodeIdx pairs with the same index in
            // m_TalkImagesBitmapNames; when several entries match this node, the texture loaded
            // last is the one shown.
            for (int imgIdx = 0; imgIdx < m_CurrentDialog.m_TalkImagesDialogNodeIdx.Length; imgIdx++)
            {
                if (m_CurrentDialog.m_TalkImagesDialogNodeIdx[imgIdx] == m_CurrentDialogNodeIdx)
                {
                    // PS3, Xbox and the editor try a "_PS3" texture and fall back to the plain
                    // name. Computers load a "_PC" variant, except for Help_shooting. All others
                    // use the plain name.
                    if (Application.platform == RuntimePlatform.PS3 || CTools.IsDeviceXbox() || Application.isEditor)
                    {
                        m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[imgIdx] + "_PS3") as Texture2D;

                        if (m_TalkTexture.mainTexture == null)
                        {
                            m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[imgIdx]) as Texture2D;
                        }
                    }
                    else if (CTools.PlayedOnComputer() && m_CurrentDialog.m_TalkImagesBitmapNames[imgIdx] != "Help_shooting")
                    {
                        m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[imgIdx] + "_PC") as Texture2D;
                    }
                    else
                    {
                        m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[imgIdx]) as Texture2D;
                    }

                    m_TalkTexture.enabled = true;
                }
            }

            // The first node fades every widget in from transparent; later nodes fade in only the
            // text, plus the face when the speaker changes.
            if (m_CurrentDialogNodeIdx == 0)
            {
                m_Bcg.color = new Color(1f, 1f, 1f, 0f);
                m_Face.color = Color.clear;
                m_Text.color = Color.clear;
                m_CharName.color = Color.clear;

                TweenColor.Begin(m_Face.gameObject, 0.05f, Color.white);
                TweenColor.Begin(m_Bcg.gameObject, 0.25f, new Color(1f, 1f, 1f, 0.25f));
                TweenColor.Begin(m_Text.gameObject, 0.35f, new Color(1f, 1f, 1f, 0.85f));
                TweenColor.Begin(m_CharName.gameObject, 0.35f, new Color(1f, 1f, 1f, 0.45f));
            }
            else if (!m_ForceNextNode)
            {
                m_Text.color = Color.clear;

                if (m_LastSpeakerSpriteName != m_Face.spriteName)
                    TweenColor.Begin(m_Face.gameObject, 0.05f, Color.white);

                TweenColor.Begin(m_Text.gameObject, 0.35f, new Color(1f, 1f, 1f, 0.85f));
            }

            if (fadeIn)
            {
                CCameraFade.FadeFromBlack(1.5f, true, 0f);
                yield return new WaitForSeconds(0.5f);
            }

            m_LastSpeakerSpriteName = m_Face.spriteName;

            if (!isTutorialText)
            {
                // Hold the node for as long as the audio was playing?
                if (audioDuration > 0f)
                {
                    // Example: 3 s of audio holds the node 3.5 s; with no audio, a 90-character
                    // line holds 2 + 90/30 = 5 s.
                    hideTime = Time.time + audioDuration + 0.5f;
                }
                else
                {
                    // or for a while depending on the text length
                    hideTime = Time.time + (2.0f + (m_Text.text.Length / 30f));
                }
            }
            else
            {
                // Effectively unbounded, so tutorial nodes stay until ForceNextDialogNode is
                // called.
                hideTime = 9999999f;
            }

            // Hide
            m_ForceNextNode = false;
            // Polled every 0.25 s, so a skip takes effect within that interval.
            while (Time.time < hideTime && !m_ForceNextNode)
                yield return new WaitForSeconds(0.25f);

            // Only the last node fades the whole panel out; earlier nodes keep the background up
            // for the next one.
            if (m_CurrentDialogNodeIdx == m_CurrentDialogNodeCount - 1)
            {
                // last node -> don't switch just hide all
                TweenColor.Begin(m_Bcg.gameObject, 0.25f, new Color(1f, 1f, 1f, 0f));
                TweenColor.Begin(m_Face.gameObject, 0.5f, Color.clear);
                TweenColor.Begin(m_Text.gameObject, 0.25f, Color.clear);
                TweenColor.Begin(m_CharName.gameObject, 0.25f, Color.clear);

                yield return new WaitForSeconds(0.5f);
            }

            m_CurrentDialogNodeIdx++;
        }

        CSpeech.FadeCurrentAudio();

        s_Instance.m_IngameTalkActive = false;

        CCameraFade.FadeFromBlack(0.5f);

        // Controls return 0.5 s later through EnableControls, which also deactivates this object.
        StartCoroutine(EnableControls());

        CLevelSpecificLogic levelSpecificScript = CLevelSpecificLogic.Get();
        if (levelSpecificScript != null)
        {
            // Level-specific logic, when present, is told which dialog finished.
            levelSpecificScript.OnDialogEnd(m_CurrentDialog);
        }
    }

    // ------------------------------------------------------------------------
    private IEnumerator EnableControls()
    {
        yield return new WaitForSeconds(0.5f);
        
        CInput.EnableNGUIButtons(true, true);
        CGUIIngameMenu.ShowInGameMenuButton(true);

       gameObject.SetActive(false);
    }

    // ------------------------------------------------------------------------
    public static void PlayDialog(string internalName, GameObject instigatorGO = null, bool forcePlay = false)
    {
        // Outside WAITING_FOR_PLR_ACTION, unless forced, the request only overwrites the queued
        // name and instigator, so a second deferred request replaces the first.
        if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION && !forcePlay)
        {
            s_Instance.m_DialogToBePlayed = internalName;
            s_Instance.m_DialogToBePlayedInstigGO = instigatorGO;
            return;
        }

        s_Instance.m_DialogToBePlayed = string.Empty;

        // Searches the active CIngameDialog objects in the scene; the first with a matching
        // internal name plays, and an unknown name only clears the queue.
        CIngameDialog[] dialogObjects = FindObjectsOfType(typeof(CIngameDialog)) as CIngameDialog[];

        foreach (CIngameDialog dlg in dialogObjects)
        {
            if (dlg.m_InternalName == internalName)
            {
                ShowCharTalk(dlg, instigatorGO);
                return;
            }
        }
    }

    // ------------------------------------------------------------------------
    public static void PlayDialog(CIngameDialog dialog, GameObject instigatorGO = null)
    {
        // Plays the given dialog at once, without the turn-state check.
        ShowCharTalk(dialog, instigatorGO);
    }

    //--------------------------------------------------------------------
    public static void ForceNextDialogNode()
    {
        s_Instance.m_ForceNextNode = true;
    }

    //--------------------------------------------------------------------
    public static bool IsActive()
    {
        return s_Instance.m_IngameTalkActive;
    }

    // ------------------------------------------------------------------------
    public static string GetDialogWaitingToBePlayed()
    {
        return s_Instance.m_DialogToBePlayed;
    }

    // ------------------------------------------------------------------------
    public static GameObject GetDialogToBePlayedInstigGO()
    {
        return s_Instance.m_DialogToBePlayedInstigGO;
    }
}
