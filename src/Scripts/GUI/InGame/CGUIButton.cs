/*
 * Turns an NGUI widget into a game button that converts clicks, presses, holds and checkbox
 * toggles into named control events sent through CControlEvents.ProcessControlEvents. Awake caches
 * the child widgets and sets up the AP cost pips. Start then either seeds a UIToggle from the
 * registry or subscribes Clicked, Pressed and Hover to the UIEventListener. A press arms the
 * CheckHoldTime coroutine: if the button is still down after m_TimeToConsiderHold, ButtonHeld
 * marks it held, shows the hint and fires the held event, and the later release fires the
 * held-release event. Every path uses m_LastTimeEventFired as a debounce, and a shown hint
 * suppresses the click that ends a hold.
 */
using System.Collections;
using UnityEngine;

// ------------------------------------------------------------------------
public class CGUIButton : MonoBehaviour
{
    /// <summary>
    /// When true, Pressed, Clicked, ButtonHeld and CheckBoxClickedNew return before firing
    /// anything; it does not change the collider or the colors.
    /// </summary>
    public bool                 m_Disabled = false;
    public bool                 m_LogMyEvents = false;
    /// <summary>
    /// Condition name that IsButtonValid checks through CConditions.IsTrue; null or empty means
    /// there is no condition.
    /// </summary>
    public string               m_ValidCondition = null;
    /// <summary>
    /// Checked in Awake: in a non-debug build the whole GameObject is deactivated before anything
    /// else is set up.
    /// </summary>
    public bool                 m_OnlyInDebug = false;
    public string               m_ClickEvent;                   // will fire an event name if set (optional)
    public string               m_PressEvent;                   // will fire an event name if set (optional)
    public string               m_HeldEvent;                    // will fire an event name if set (optional)
    public string               m_HeldReleaseEvent;             // will fire an event name if set (optional)
    public string               m_HintText;                     // hint text shown when held (optional)
    /// <summary>
    /// Index passed with ShowButtonHint and HideButtonHint, so the hint is shown and hidden on the
    /// same display.
    /// </summary>
    public int                  m_HintTextTypeIdx = 0;
    /// <summary>
    /// Set when a hint is shown by a hold or a right click, and cleared on the next press-down;
    /// while it is true, Clicked does not fire m_ClickEvent.
    /// </summary>
    private bool                m_HintShown = false;
    /// <summary>
    /// Index passed with every fired event; Clicked overwrites it with m_APCost when that cost is
    /// positive.
    /// </summary>
    public int                  m_EventIdx;
    public string               m_InitBasedOnRegistry;          // Grabs this registry value and uses it to set checkbox initial value (if empty - check is not needed)
    public bool                 m_InitBasedOnRegistryDefault = false;
    private UILabel             m_Label = null;
    /// <summary>
    /// True until Start finishes; Pressed, Clicked and CheckBoxClickedNew fire nothing while it is
    /// set.
    /// </summary>
    private bool                m_IsInitFrame = true;
    /// <summary>
    /// Tracks whether the button is currently down; CheckHoldTime reads it after its delay to
    /// decide whether the press became a hold.
    /// </summary>
    private bool                m_IsPressed = false;
    /// <summary>
    /// Set by ButtonHeld; on release, Pressed hides the hint and fires m_HeldReleaseEvent only when
    /// this is set.
    /// </summary>
    private bool                m_IsHeld = false;
    /// <summary>
    /// Seconds a press must last before CheckHoldTime calls ButtonHeld.
    /// </summary>
    private float               m_TimeToConsiderHold = 0.3f;
    private float               m_MinClickDelay = 0.25f;    // we can't click the same button this often
    public int                  m_APCost = 0;
    public int                  m_ButtonGroupIdx = 0;       // use this to create different button groups and display only the one we require
    public int                  m_ButtonSortIndex = 0;
    private UILabel             m_InfoText = null;
    /// <summary>
    /// Realtime of the last fired event, shared as a debounce by Pressed (0.5 s, press-down only)
    /// and by Clicked, ButtonHeld and CheckBoxClickedNew (m_MinClickDelay).
    /// </summary>
    private float               m_LastTimeEventFired = 0f;
    /// <summary>
    /// When not NONE and no inventory item is tied, RefreshInfoText shows this ability's success
    /// chance.
    /// </summary>
    public EAbilities           m_InitAbility = EAbilities.NONE;
    public string               m_TiedToInvItemName;
    /// <summary>
    /// When set, RefreshInfoText shows the active character's count of this item, and IsButtonValid
    /// requires at least one.
    /// </summary>
    public CInvItemDef          m_TiedToInvItem = null;
    /// <summary>
    /// Cost pips: the first is shown for a cost of 1 or more, and both for a cost of 2 or more.
    /// </summary>
    private UISprite            m_APCost1 = null;
    private UISprite            m_APCost2 = null;


    // ------------------------------------------------------------------------
    private void Awake()
    {
        if (m_OnlyInDebug && !Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
            return;
        }

        // The label child is optional; without it m_Label stays null and the label calls below do
        // nothing.
        Transform child = transform.Find("Label");
        if (child != null)
            m_Label = child.gameObject.GetComponent<UILabel>();

        // APCost1 marks the whole cost layout: whenever it exists, APCost2 and InfoText are
        // expected to exist as well, since they are looked up without checks.
        if (transform.Find("APCost1"))
        {
            m_APCost1 = transform.Find("APCost1").gameObject.GetComponent<UISprite>();
            m_APCost1.enabled = false;
            m_APCost2 = transform.Find("APCost2").gameObject.GetComponent<UISprite>();
            m_APCost2.enabled = false;
            m_APCost1.depth = 14;
            m_APCost2.depth = 14;
            m_APCost1.color = new Color(1f, 1f, 1f, 0.6f);
            m_APCost2.color = new Color(1f, 1f, 1f, 0.6f);

            // Example: m_APCost 1 enables only APCost1, while m_APCost 3 enables both, so any cost
            // above 2 still shows two pips.
            if (m_APCost > 0)
                m_APCost1.enabled = true;
            if (m_APCost > 1)
                m_APCost2.enabled = true;
            // The info text starts hidden; it becomes visible only through RefreshInfoText.
            m_InfoText = transform.Find("InfoText").gameObject.GetComponent<UILabel>();
            if (m_InfoText)
            {
                m_InfoText.enabled = false;
                m_InfoText.color = Color.white;
            }
        }
    }

    // ------------------------------------------------------------------------
    private void Start()
    {
        // Buttons with a UIToggle skip all the listener subscriptions, so their events arrive only
        // through CheckBoxClicked.
        UIToggle toggle = gameObject.GetComponent<UIToggle>();
        if (toggle)
        {
            if (!string.IsNullOrEmpty(m_InitBasedOnRegistry))
            {
                // Restores the saved checkbox state from the key "DefaultPlayer_" plus
                // m_InitBasedOnRegistry, falling back to m_InitBasedOnRegistryDefault.
                toggle.value = Registry.RestoreBool(m_InitBasedOnRegistry == null ? null : "DefaultPlayer_" + m_InitBasedOnRegistry, m_InitBasedOnRegistryDefault);
            }
        }
        else
        {
            if (m_ClickEvent != string.Empty)
                UIEventListener.Get(gameObject).onClick += Clicked;

            // Press events, hold events and hint text all need the press handler, because a hold
            // is detected from press-down and release.
            if (m_PressEvent != string.Empty ||
                m_HeldEvent != string.Empty ||
                m_HintText != string.Empty)
            {
                UIEventListener.Get(gameObject).onPress += Pressed;
            }

            // Hover is subscribed only on desktop players and the Windows editor.
            if (Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (m_HeldEvent != string.Empty ||
                    m_HintText != string.Empty)
                {
                    UIEventListener.Get(gameObject).onHover += Hover;
                }
            }
        }

        // Clearing this flag last enables firing from the handlers subscribed above.
        m_IsInitFrame = false;
    }

    // ------------------------------------------------------------------------
    public void RefreshInfoText()
    {
        // Does nothing for buttons without an InfoText child. An inventory-tied button shows its
        // item count and returns, so an ability on the same button never shows its probability.
        if (m_InfoText)
        {
            if (m_TiedToInvItem)
            {
                int invItemCount = CCharacterManager.GetActiveChar().GetInventoryComponent().GetItemCount(m_TiedToInvItem);
                if (invItemCount > 0)
                {
                    m_InfoText.color = new Color(1f, 1f, 1f, 0.6f);
                    m_InfoText.effectStyle = UILabel.Effect.Shadow;
                    // Example: 3 items shows "3"; at 0 items the label is hidden rather than
                    // showing 0.
                    m_InfoText.text = string.Empty + invItemCount;
                    m_InfoText.enabled = true;
                }
                else
                {
                    m_InfoText.enabled = false;
                }

                return;
            }

            if (m_InitAbility != EAbilities.NONE)
            {
                // The probability, in the range 0 to 1, becomes a rounded percentage: 0.734 shows
                // as 73%.
                float clampedProb = CCombatMath.GetAbilityProb(m_InitAbility, CCharacterManager.GetActiveChar(), CCharacterManager.GetSelectedEnemy());
                m_InfoText.text = string.Empty + Mathf.RoundToInt(clampedProb * 100) + "%";
                m_InfoText.enabled = true;
            }
        }
    }

    // ------------------------------------------------------------------------
    private void Hover(GameObject sender, bool state)
    {
    }

    // ------------------------------------------------------------------------
    private void Pressed(GameObject sender, bool state)
    {
        if (!CInput.NGUIButtonsEnabled())
            return;

        if (m_Disabled)
            return;

        // The idle timer is reset before the debounce check, so even a press that the 0.5 s
        // debounce ignores still counts as user input.
        CControls.ResetLastUserInputTime();

        //--------------------------------------------------------------------
        if (state && Time.realtimeSinceStartup - m_LastTimeEventFired < 0.5f)
            return;

        //--------------------------------------------------------------------
        if (!m_IsInitFrame)
        {
            if (state)
            {
                // we are pressed, start the hold timer (if needed)
                m_HintShown = false;
                m_IsPressed = true;

                if (m_PressEvent != string.Empty)
                {
                    m_LastTimeEventFired = Time.realtimeSinceStartup;
                    CControlEvents.ProcessControlEvents(m_PressEvent, m_EventIdx, state, Vector3.zero, CCharacterManager.GetActiveCharIdx());
                }

                if (m_HeldEvent != string.Empty ||
                    m_HintText != string.Empty)
                {
                    // Stopping earlier coroutines cancels a pending hold check from a previous
                    // press, so only the latest press can become a hold.
                    StopAllCoroutines();
                    StartCoroutine(CheckHoldTime(m_TimeToConsiderHold, sender)); // start the timer to check whether we were held or not
                }
            }
            else
            {
                // Clearing this before the hold delay ends makes CheckHoldTime skip ButtonHeld, so
                // a short press stays a plain click.
                m_IsPressed = false;

                // we are not pressed, are we in "held" state?
                if (m_IsHeld)
                {
                    m_IsHeld = false;
                    
                    if (m_HintText != string.Empty)
                    {
                        // On release of a hold, the hint is hidden using the same type index it
                        // was shown with.
                        CControlEvents.ProcessControlEvents("HideButtonHint", m_HintTextTypeIdx, true, Vector3.zero, -1);
                    }
                    
                    if (m_HeldReleaseEvent != string.Empty)
                    {
                        Debug.Log("CGUIButton: button '" + name + "' triggering event '" + m_HeldReleaseEvent + "' (eventIdx=" + m_EventIdx + ")");
                        m_LastTimeEventFired = Time.realtimeSinceStartup;
                        // state is false in this branch, so the release event receives false.
                        CControlEvents.ProcessControlEvents(m_HeldReleaseEvent, m_EventIdx, state, Vector3.zero, CCharacterManager.GetActiveCharIdx());
                    }
                }
            }
        }
    }

    // ------------------------------------------------------------------------
    private void Clicked(GameObject sender)
    {
        // While NGUI buttons are globally disabled, a click is still accepted if the datapad is
        // active, and it re-enables the buttons first.
        if (!CInput.NGUIButtonsEnabled())
        {
            if (CGUIDatapad.IsDatapadActive())
            {
                CInput.EnableNGUIButtons(true, true);
            }
            else return;
        }

        if (m_Disabled)
            return;

        // Every click first hides the instant hints at indexes 0 and 1.
        CControlEvents.ProcessControlEvents("HideButtonHintInst", 0, true, Vector3.zero, -1);
        CControlEvents.ProcessControlEvents("HideButtonHintInst", 1, true, Vector3.zero, -1);

        // right click shows the hint, if one is defined
        if (UICamera.currentTouchID == -2)
        {
            // A right click only shows the hint; it never fires the click event and skips both the
            // input-time reset and the debounce.
            if (m_HintText != string.Empty)
            {
                CControlEvents.ProcessControlEvents("ShowButtonHint", m_HintTextTypeIdx, true, Vector3.zero, -1, CText.GetText(m_HintText));
                m_HintShown = true;
            }
            return;
        }

        CControls.ResetLastUserInputTime();

        //--------------------------------------------------------------------
        if (Time.realtimeSinceStartup - m_LastTimeEventFired < m_MinClickDelay)
            return;

        //--------------------------------------------------------------------
        // will fire this event only if we are NOT in "hold" state
        if (!m_IsInitFrame && !m_HintShown)
        {
            // Example: a cost of 2 when the active character has 1 AP shows a warning and returns
            // without firing. With no active character, the cost check is skipped.
            if (CCharacterManager.GetActiveChar() && m_APCost > CCharacterManager.GetActiveCharAP() && m_APCost > 0)
            {
                CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("CHAR_NOT_ENOUGH_AP"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1f);
                Debug.LogWarning("CGUIButton: cannot trigger action, not enough AP (need " + m_APCost + ", have " + CCharacterManager.GetActiveCharAP() + " CHAR_NOT_ENOUGH_AP");
                return;
            }
            else
            {
                // if we had an AP cost, pass it to the event for checking (Otherwise event idx would be used)
                if (m_APCost > 0)
                    m_EventIdx = m_APCost;
            }

            // The index assignment above persists, so later clicks keep passing the AP cost; click
            // events always pass false as the state.
            m_LastTimeEventFired = Time.realtimeSinceStartup;
            CControlEvents.ProcessControlEvents(m_ClickEvent, m_EventIdx, false, Vector3.zero, CCharacterManager.GetActiveCharIdx());
        }
    }

    // ------------------------------------------------------------------------
    private void ButtonHeld(GameObject sender)
    {
        // Reached from CheckHoldTime. Example: a press event fired at time t and the hold check
        // runs at t + 0.3; because 0.3 is at least 0.25, the hold proceeds.
        if (!CInput.NGUIButtonsEnabled())
            return;

        if (m_Disabled)
            return;

        CControls.ResetLastUserInputTime();

        //--------------------------------------------------------------------
        if (Time.realtimeSinceStartup - m_LastTimeEventFired < m_MinClickDelay)
            return;

        //--------------------------------------------------------------------
        // will trigger a "hold" event ONLY after the "hold" waiting timer runs out
        m_IsHeld = true;

        // Marking the hint as shown makes Clicked ignore the click that NGUI sends when this hold
        // is released.
        if (m_HintText != string.Empty)
        {
            CControlEvents.ProcessControlEvents("ShowButtonHint", m_HintTextTypeIdx, true, Vector3.zero, -1, CText.GetText(m_HintText));
            m_HintShown = true;
        }

        if (m_HeldEvent != string.Empty)
        {
            m_LastTimeEventFired = Time.realtimeSinceStartup;
            // The held event always passes true as the state.
            CControlEvents.ProcessControlEvents(m_HeldEvent, m_EventIdx, true, Vector3.zero, CCharacterManager.GetActiveCharIdx());
        }
    }

    // ------------------------------------------------------------------------
    public void CheckBoxClicked()
    {
        // UIToggle.current is the NGUI toggle currently raising its change notification, so this
        // must be invoked from inside that notification.
        CheckBoxClickedNew(UIToggle.current.value);
    }

    // ------------------------------------------------------------------------
    private void CheckBoxClickedNew(bool curr_state)
    {
        // Same gates and debounce as Clicked, but without AP, datapad or hint handling; the
        // toggle's new checked state becomes the event state.
        if (m_Disabled)
            return;

        if (!CInput.NGUIButtonsEnabled())
            return;

        if (Time.realtimeSinceStartup - m_LastTimeEventFired < m_MinClickDelay)
            return;

        if (!m_IsInitFrame)
        {
            if (m_LogMyEvents && Debug.isDebugBuild)
                Debug.Log("CheckBoxClicked, fires event: " + m_ClickEvent);

            m_LastTimeEventFired = Time.realtimeSinceStartup;
            CControlEvents.ProcessControlEvents(m_ClickEvent, m_EventIdx, curr_state, Vector3.zero, CCharacterManager.GetActiveCharIdx());
        }
    }

    // ------------------------------------------------------------------------
    private IEnumerator CheckHoldTime(float time, GameObject sender)
    {
        // WaitForSeconds runs on scaled game time, unlike the realtime debounce used elsewhere.
        yield return new WaitForSeconds(time); // Wait X seconds

        // If the release arrived during the wait, m_IsPressed is false and nothing happens.
        if (m_IsPressed)
            ButtonHeld(sender);
    }

    // ------------------------------------------------------------------------
    private IEnumerator CheckHoverTime(float time, GameObject sender)
    {
        yield return new WaitForSeconds(time); // Wait X seconds
    }

    // ------------------------------------------------------------------------
    public void EnableButton(bool enabled, bool fade = false)
    {
        // The collider switch alone decides whether NGUI delivers input. Colors change only when
        // fade is true, tweening over 0.3 s to white, or to 20 percent alpha when disabling.
        Color clr = Color.white;

        gameObject.GetComponent<Collider>().enabled = enabled;

        if (fade)
        {
            if (!enabled)
                clr = new Color(1f, 1f, 1f, 0.2f);

            TweenColor.Begin(gameObject, 0.3f, clr);

            if (m_Label != null)
                TweenColor.Begin(m_Label.gameObject, 0.3f, clr);
        }
    }

    // ------------------------------------------------------------------------
    public void EnableButtonColor(bool enabled, Color color, bool fade = false)
    {
        // Like EnableButton, but tweens to the given color whatever the enabled flag is.
        Color clr = color;

        gameObject.GetComponent<Collider>().enabled = enabled;

        if (fade)
        {
            TweenColor.Begin(gameObject, 0.3f, clr);

            if (m_Label != null)
                TweenColor.Begin(m_Label.gameObject, 0.3f, clr);
        }
    }

    // ------------------------------------------------------------------------
    public void SetLabelText(string text)
    {
        if (m_Label != null)
            m_Label.text = text;
    }

    // ------------------------------------------------------------------------
    /*
     * Returns whether this button is usable based one the info the player has and AP in combat
     */
    public bool IsButtonValid(int buttonGrpIdx = 0)
    {
        // Checks run in the order AP, tied item, button group, condition, and the first failure
        // returns false. Example: a cost of 2 with 2 AP passes, but buttonGrpIdx 1 against group 0
        // fails regardless of AP.
        if (m_APCost > 0 && m_APCost > CCharacterManager.GetActiveCharAP())
            return false;

        if (m_TiedToInvItem != null && CCharacterManager.GetActiveChar().GetInventoryComponent().GetItemCount(m_TiedToInvItem) < 1)
            return false;

        if (buttonGrpIdx != m_ButtonGroupIdx)
            return false;

        if (!string.IsNullOrEmpty(m_ValidCondition) &&
            !CConditions.IsTrue(m_ValidCondition))
        {
            return false;
        }

        return true;
    }

    // ------------------------------------------------------------------------
}
