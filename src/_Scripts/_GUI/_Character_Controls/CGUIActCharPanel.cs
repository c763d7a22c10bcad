using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

// ACT CHAR
public partial class CGUIActCharPanel : MonoBehaviour, IOnDemandUpdate {
  /// <summary>
  /// Set in Awake and cleared by ResetStaticVars. The static toggles dereference it without a
  /// check, so they need the panel to exist.
  /// </summary>
  private static CGUIActCharPanel s_Instance;

  private CCharacter m_ActiveChar;
  private Transform m_ActiveCharTransform;
  private Transform m_Transform;
  public UILabel m_MajorInfoLabel;
  public UILabel m_MinorInfoLabel;

  /// <summary>
  /// Captured in Awake, before Start overwrites the scale with the pop-button factor, so this keeps
  /// the authored scale.
  /// </summary>
  private Vector3 m_InitScale = Vector3.zero;
  private UIPanel m_PanelComp;
  private bool m_PanelVisible;
  private List<CGUIButton> m_VisibleButtons = new List<CGUIButton>();
  public CGUIButton[] m_Buttons;
  public Camera m_Camera;

  private Vector3 m_ButtonInitScale;

  private Vector3 m_BcgInitPos;
  private Vector3 m_BcgInitScale;

  private int m_LastPanelButtonGrp;

  // ButtonsHint LOC
  private bool m_HintVisible;
  public UILabel m_ButtonHintHeader;
  public UILabel m_ButtonHintText;
  public UISprite m_ButtonHintBcg;

  private void Awake() {
    s_Instance = this;
    m_InitScale = transform.localScale;
  }

  // Use this for initialization
  private void Start() {
    m_PanelComp = gameObject.GetComponent<UIPanel>();
    m_PanelComp.enabled = false;

    m_Transform = transform;

    m_ButtonInitScale = m_Buttons[0].gameObject.transform.localScale;

    float adjScale = CTools.GetPopButtonSizeFactor();
    m_PanelComp.transform.localScale = new Vector3(adjScale, adjScale, 1.0f);

    Camera camComp = transform.parent.transform.parent.GetComponent<Camera>();
    // Same disable/enable toggle as when showing the panel, applied after the panel scale has
    // changed.
    camComp.enabled = false;
    camComp.enabled = true;
  }

  public static void ResetStaticVars()
  {
    s_Instance = null;
  }

  public void UpdateOnDemand() {
    if(m_ActiveChar == null) {
      return;
    }

    Camera camComp = CCameraManager.GetStrategyCamera().GetCameraComponent();

    Vector3 posInScreen = Vector3.zero;
    Vector3 wpOffset = m_ActiveCharTransform.position;
    posInScreen = camComp.WorldToScreenPoint(wpOffset);
    // WorldToScreenPoint measures y up from the bottom edge. Subtracting the screen height gives a
    // negative offset from the top, then the panel drops 55 more units. For height 1080 and screen
    // y 600: 600 - 1080 = -480, then -535.
    posInScreen.y = -CTools.GetScreenHeight(camComp) + posInScreen.y;
    posInScreen.y = posInScreen.y - 55.0f;

    m_Transform.localPosition = new Vector3(posInScreen.x, posInScreen.y, posInScreen.z);
  }

  // Update is called once per frame
  void Update() {
    if(m_ActiveChar == null) {
      return;
    }

    // Cleared every frame while a char is set, so any text written elsewhere lasts at most one
    // frame.
    m_MinorInfoLabel.text = string.Empty;
  }

  public static void ToggleActiveCharPanel(int buttonGrpIdx = 0) {
    ToggleActiveCharPanel(!s_Instance.m_PanelVisible, buttonGrpIdx);
  }

  public static void ToggleActiveCharPanel(bool show, int buttonGrpIdx = 0) {
    // avoid multiple identical enable / disables OR same btn grp
    if(show == IsPanelVisible()
      && s_Instance.m_LastPanelButtonGrp == buttonGrpIdx) {
      return;
    }

    // Disable the Unit Selected area panel
    CGUIEnemyPanel.ToggleEnemyCharPanel(false
      , null
      , true);

    CCharacter charComp = CCharacterManager.GetActiveChar();
    // Check the action point limit for the activeChar
    if(show && CCharacterManager.GetActiveCharAP() == 0) {
      // popup show - not enough ap
      CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveCharGO().transform.position + Vector3.up * 1.8f
        , CText.GetText("CHAR_NOT_ENOUGH_AP")
        , CGUIFlyOutText.EFlyOutTextType.INFO_TEXT
        , 1.0f);

      Debug.Log("CGUIActCharPanel: CCharacterManager.GetActiveCharAP(): " + CCharacterManager.GetActiveCharAP() + " CHAR_NOT_ENOUGH_AP");
      return;
    }

    if(show) {
      // Don't open up the control panel for dead and incapacitated chars
      if(charComp.GetCurrState() == ECharStates.DEAD
        || charComp.GetCurrState() == ECharStates.INCAPACITATED) {
        return;
      }
    }

    // only in turn mode
    if(show && !CTurnManager.IsTurnModeActive()) {
      return;
    }

    // The level spot selection and the control hint are dropped whenever the panel is asked to
    // show, even if a later check stops it from opening.
    if(show && CLevelSpotSelection.IsActive()) {
      // ... hide the hide state hint when the act char panel is shown, as they somehow conflict
      //  ...also the panel controls are more important at that time
      CGUICtrlHints.HideCtrlHint();
      // ... deactivates the level spot selection
      CLevelSpotSelection.Deactivate(false);
    }

    if(show) {
      // avoid show if some button grp is still shown
      if(!s_Instance.m_PanelVisible
          || buttonGrpIdx != s_Instance.m_LastPanelButtonGrp) {
        if(CTools.PlayedOnComputer()) {
          // Only on computer is the scale overridden, to 1.1 times the authored scale.
          s_Instance.m_Transform.localScale = s_Instance.m_InitScale * 1.1f;
        }

        if(CCharDestGhost.GhostActive()) {
          CCharDestGhost.ShowGhost(false, Vector2.zero, false); // ignore mouse distance - force to hide the ghost
        }

        s_Instance.gameObject.SetActive(true);

        // Disable the enemy select char panel - show one at the time
        if(CGUIEnemyPanel.IsPanelVisible()) {
          CGUIEnemyPanel.ToggleEnemyCharPanel(false
            , null
            , true);
        }

        // store the button grp currently shown
        s_Instance.m_LastPanelButtonGrp = buttonGrpIdx;

        // LOC Disable all visible buttons
        HideAllVisibleButtons();

        // Set the ActCharHasUsableItemInInv condition for custom condition of interaction Check
        CConditions.Set("ActCharHasUsableItemInInv", CCharacterManager.GetActiveChar().GetInventoryComponent().HasUsableItems());

        // check if the remote mine is laid 
        bool remoteMineLaid = CCharacterManager.GetActiveChar().GetCharDataComponent().GetRemoveMineLayed() != null ? true : false;

        // set conditions in weapon manager comp
        CCharacterManager.GetActiveChar().GetWeaponManagerComponent().SetWeaponConditions();

        // Set the ActCharLaidRemoteMine condition for custom condition of remote mine detonation
        CConditions.Set("ActCharLaidRemoteMine", remoteMineLaid);

        // Set the ActCharNotLaidRemoteMine condition for custom condition of laying remote mine
        CConditions.Set("ActCharNotLaidRemoteMine", !remoteMineLaid);

        CConditions.Set("ActCharNotInCoverState", !(CCharacterManager.GetActiveChar().GetStateManagerComponent().GetCurrentSpecialState()
          == ESpecialStates.EXTRA_COVER)
        );
        
        // Evaluate char to char interactions available
        CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().position
          , CCharacterManager.GetActiveChar()
          , true
          , true
        );

        int activeButtons = StoreValidButtonsToList(buttonGrpIdx);

        // if there are no visible buttons - exit panel and omit any processing
        if(activeButtons == 0) {
          // show is always true here. m_LastPanelButtonGrp already equals buttonGrpIdx, so if the
          // panel was hidden the recursive call returns at its first check. If a different group
          // was visible, it runs the hide animation. Either way the trailing selection and hint
          // steps are skipped.
          if(show) {
            ToggleActiveCharPanel(false, buttonGrpIdx);
          }
          return;
        }

        PositionVisibleButtons();

        // force camera recalc for correct pos
        s_Instance.m_Camera.enabled = false;
        s_Instance.m_Camera.enabled = true;

        // add this as updated last
        CCameraManager.AddUpdateAfter(s_Instance);

        // UpdateOnDemand does nothing until m_ActiveChar is set, so the position update registered
        // above starts working only from here.
        s_Instance.m_ActiveChar = charComp;
        s_Instance.m_ActiveCharTransform = s_Instance.m_ActiveChar.transform;

        s_Instance.m_PanelVisible = true;
        s_Instance.InitPanelAnim();

        s_Instance.m_PanelComp.enabled = true;
      }
    } else {
      if(!show && s_Instance.m_PanelVisible) {
        s_Instance.HidePanelAnim();
      }
    }

    if(show) {
      // Showing the panel cancels any enemy selection and interaction icons. Hiding it
      // re-evaluates nearby interactions, but only while an active char exists.
      CCharacterManager.SetSelectedEnemy(null, false); // cancel char select
      CCharToCharInteraction.HideAllInteractionIcons();
    } else {
      // stop showinfg every button as selected
      UICamera.selectedObject = null;
      if(CCharacterManager.GetActiveChar()) // avoid crash
        CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().position, CCharacterManager.GetActiveChar(), false, true);
    }

    // always hide button hint
    CControlEvents.ProcessControlEvents("HideButtonHintInst");
  }

  public static bool IsPanelVisible() {
    if(!s_Instance) {
      return false;
    }

    return s_Instance.m_PanelVisible;
  }

  // ACTIVE CHAR PANEL ANIM
  private void InitPanelAnim() {
    StartCoroutine(InitPanelAnimCor());
  }

  private IEnumerator InitPanelAnimCor() {
    // hide bcg
    m_ButtonHintBcg.color = Color.clear;

    // Calculate the width of the BCG based on the # of visible buttons
    Vector2 bcg_pos = Vector2.zero;
    m_BcgInitScale = GetBcgSizePos(m_VisibleButtons.Count, out bcg_pos);
    m_BcgInitPos = bcg_pos;

    m_ButtonHintBcg.gameObject.transform.localScale = m_BcgInitScale;
    m_ButtonHintBcg.gameObject.transform.localPosition = m_BcgInitPos;

    if(m_VisibleButtons.Count == 1) {
      m_BcgInitPos = bcg_pos;
    }

    // show the CONTROLS HINT BCG
    TweenColor.Begin(m_ButtonHintBcg.gameObject, 0.05f, new Color(1.0f, 1.0f, 1.0f, 0.8f));

    // fix/add keys if necessary
    for(int i = 0; i < m_VisibleButtons.Count; ++i) {
      // enable when they are mapped - show the proper btn
      m_VisibleButtons[i].gameObject.SetActive(true);

      // add default keys if the btn has none
      if(!m_VisibleButtons[i].gameObject.GetComponent<UIButtonKeys>()) {
        m_VisibleButtons[i].gameObject.AddComponent<UIButtonKeys>();          
      }

			// LOC alpha the background of the buttons down, so the external icons 
			//  are more prominent and easier to spot by the player.
			Transform buttonBcgTr = m_VisibleButtons[i].transform.Find("Background");
			if(buttonBcgTr) {
				if(CGamepadControls.IsGamepadConnected()) {
					// With a gamepad the button backgrounds are made translucent. Otherwise they
					// are reset to opaque white, so a previous gamepad tint does not persist.
					buttonBcgTr.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.47058824f);
				} else {
					buttonBcgTr.GetComponent<UISprite>().color = Color.white;
				}
			}

      // LOC alt colors for Move-Hide btn
      if(s_Instance.m_LastPanelButtonGrp == 1) {
        UISprite icon = m_VisibleButtons[i].transform.Find("Icon").GetComponent<UISprite>();
        icon.MakePixelPerfect();
        icon.depth = 16;
        icon.transform.localScale *= 1.0f;
        icon.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
      }
    }

    for(int i = 0; i < m_VisibleButtons.Count; ++i) {
      m_VisibleButtons[i].gameObject.SetActive(true);

      UIButtonKeys keys = m_VisibleButtons[i].gameObject.GetComponent<UIButtonKeys>();

			// set the button label 
			if(m_VisibleButtons[i].m_TiedToInvItem) { // update the very first time
        m_VisibleButtons[i].RefreshInfoText();
      }

      // select the first button if the gamepad is connected
      if(i == 0 && CGamepadControls.IsGamepadConnected()) {
        keys.startsSelected = true;  
      } else {
        keys.startsSelected = false; 
      }

      // left
      if(i > 0) {
        keys.selectOnLeft = m_VisibleButtons[i - 1].gameObject.GetComponent<UIButtonKeys>();
      } else {
        keys.selectOnLeft = m_VisibleButtons[m_VisibleButtons.Count - 1].gameObject.GetComponent<UIButtonKeys>();
      }

      if(i < m_VisibleButtons.Count - 1) {
        keys.selectOnRight = m_VisibleButtons[i + 1].gameObject.GetComponent<UIButtonKeys>();
      } else if(i == m_VisibleButtons.Count - 1) {
        keys.selectOnRight = m_VisibleButtons[0].gameObject.GetComponent<UIButtonKeys>();
      }

			// no gamepad only
			Transform iconTr = m_VisibleButtons[i].transform.Find("Icon");
      // Without a gamepad, the icon is tinted and its hover colour tweens are disabled.
      // clr.enabled is always false in this branch.
      if(iconTr && !CGamepadControls.IsGamepadConnected()) {
        iconTr.GetComponent<UISprite>().color = new Color(0.3f, 0.3f, 1.0f, 1.0f);

        // disable hover
        UIButtonColor[] UIClrs = m_VisibleButtons[i].GetComponents<UIButtonColor>();
        foreach(UIButtonColor clr in UIClrs) {
          if(clr.tweenTarget == iconTr.gameObject) {
            clr.enabled = CGamepadControls.IsGamepadConnected();
          }
        }
      }

      m_VisibleButtons[i].gameObject.transform.localScale = m_ButtonInitScale; // ... back to the original scale
    }

    // select the first visible button
    if(m_VisibleButtons[0]) {
      UICamera.selectedObject = m_VisibleButtons[0].gameObject;
    }

    yield break;
  }

  private void HidePanelAnim() {
    StartCoroutine(HidePanelAnimCor());
  }

  /// <summary>
  /// The buttons are deactivated before the list is cleared, otherwise they would stay visible and
  /// untracked. Deactivating the GameObject comes last because it stops coroutines running on this
  /// object.
  /// </summary>
  private IEnumerator HidePanelAnimCor() {
    for(int i = 0; i < m_VisibleButtons.Count; ++i) {
      m_VisibleButtons[i].gameObject.SetActive(false);
    }

    // stop updating position
    CCameraManager.RemoveUpdateAfter(s_Instance);

    m_PanelVisible = false;

    s_Instance.m_PanelComp.enabled = false;

    // clear the visible buttons
    s_Instance.m_VisibleButtons.Clear();

    s_Instance.gameObject.SetActive(false);

    yield break;
  }

  // BUTTON HINT TOGGLE
  public static void ToggleButtonHint(bool show, string hint_text, bool inst = false) {
    if(!s_Instance) {
      return;
    }

    // The instant path only disables the labels. m_HintVisible, the background size and
    // useController keep their current values.
    if(inst) {
      s_Instance.m_ButtonHintHeader.enabled = false;
      s_Instance.m_ButtonHintText.enabled = false;
    } else {
      s_Instance.ToggleButtonHintLoc(show, hint_text);
    }
  }

  private void ToggleButtonHintLoc(bool show, string hint_text) {
    StartCoroutine(ToggleButtonHintCor(show, hint_text));
  }

  private IEnumerator ToggleButtonHintCor(bool show, string hint_text) {
    Vector2 adj_hint_bcg_pos = GetHintBcgPos(m_VisibleButtons.Count);

    if(show) {
      // Controller navigation stays off while the hint is shown. It is only restored after the
      // full fade-out and resize, about 0.22 s later.
      GameObject GUIHudCamGO = GameObject.Find("_GUIHUD/GUICamera");
      GUIHudCamGO.GetComponent<UICamera>().useController = false;

      m_HintVisible = true;

      // pos and size - custom below *LOC
      m_ButtonHintText.text = string.Empty;
      m_ButtonHintHeader.text = hint_text;
      m_ButtonHintHeader.enabled = true;
      m_ButtonHintText.enabled = true;

      m_ButtonHintHeader.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
      m_ButtonHintText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
      m_ButtonHintHeader.transform.localPosition = new Vector3(adj_hint_bcg_pos.x + 35.0f, 85.0f, -11.5f);

      // scale bcg
      TweenScale.Begin(m_ButtonHintBcg.gameObject, 0.05f, new Vector3(310.0f, 136.0f, 1.0f));
      // The x nudge shrinks by 5 per visible button. For 3 buttons the background moves 22 - 15 =
      // 7 units left of its initial position.
      TweenPosition.Begin(m_ButtonHintBcg.gameObject, 0.05f, new Vector3(m_BcgInitPos.x - (22 - m_VisibleButtons.Count * 5), m_BcgInitPos.y - 5.0f, 1.0f));
      yield return new WaitForSeconds(0.1f);

      // show
      TweenColor.Begin(m_ButtonHintHeader.gameObject, 0.3f, Color.white);
      TweenColor.Begin(m_ButtonHintText.gameObject, 0.3f, Color.white);
      yield return new WaitForSeconds(0.1f);
    } else {
      // fadeout
      TweenColor.Begin(m_ButtonHintHeader.gameObject, 0.02f, new Color(1.0f, 1.0f, 1.0f, 0.0f));
      TweenColor.Begin(m_ButtonHintText.gameObject, 0.02f, new Color(1.0f, 1.0f, 1.0f, 0.0f));
      yield return new WaitForSeconds(0.02f);

      // resize
      TweenScale.Begin(m_ButtonHintBcg.gameObject, 0.2f, m_BcgInitScale);
      TweenPosition.Begin(m_ButtonHintBcg.gameObject, 0.2f, m_BcgInitPos);
      yield return new WaitForSeconds(0.2f);

      m_ButtonHintHeader.enabled = false;
      m_ButtonHintText.enabled = false;

      m_HintVisible = false;

      GameObject GUIHudCamGO = GameObject.Find("_GUIHUD/GUICamera");
      GUIHudCamGO.GetComponent<UICamera>().useController = true;
    }
  }

  /// <summary>
  /// Unlike IsPanelVisible, this requires the instance to exist.
  /// </summary>
  public static bool IsHintVisible() {
    return s_Instance.m_HintVisible;
  }

  private static Vector2 GetButtonPos(int butt_idx, int butt_count) {
		int offset = 28;
    // Centres the row on x = 0 with 56 units between buttons. For 3 buttons, indices 0, 1 and 2
    // give x = -56, 0 and 56.
    return new Vector2(offset * (2 * butt_idx - (butt_count - 1)), 0.0f);
  }

  private static Vector2 GetHintBcgPos(int butt_count) {
    Vector2 bcg_pos = Vector2.zero;

		int adj_c = butt_count;
    // Each extra button moves the hint background about 35 units left. Any count outside 1..5
    // falls through and returns (0, 0).
    switch(adj_c) {
      case 1:
        bcg_pos = new Vector2(-58, -47);
        break;
      case 2:
        bcg_pos = new Vector2(-92, -47);
        break;
      case 3:
        bcg_pos = new Vector2(-127, -47);
        break;
      case 4:
        bcg_pos = new Vector2(-162, -47);
        break;
      case 5:
        bcg_pos = new Vector2(-197, -47);
        break;
    }

    return bcg_pos;
  }

  private static void HideAllVisibleButtons() {
    foreach(var butt in s_Instance.m_VisibleButtons) {
      butt.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// The list is rebuilt from scratch for each group, then ordered by m_ButtonSortIndex. List.Sort
  /// is not stable, so buttons with equal sort indices may come out in either order.
  /// </summary>
  private static int StoreValidButtonsToList(int buttonGrpIdx) {
    s_Instance.m_VisibleButtons.Clear();
    for(int i = 0; i < s_Instance.m_Buttons.Length; ++i) {
      if(s_Instance.m_Buttons[i].IsButtonValid(buttonGrpIdx)) {
        s_Instance.m_VisibleButtons.Add(s_Instance.m_Buttons[i]);
      }
    }

    s_Instance.m_VisibleButtons.Sort(delegate (CGUIButton but1
        , CGUIButton but2) {
      return but1.m_ButtonSortIndex.CompareTo(but2.m_ButtonSortIndex);
    }
    );

    return s_Instance.m_VisibleButtons.Count;
  }

  private static void PositionVisibleButtons() {
    for(int i = 0; i < s_Instance.m_VisibleButtons.Count; ++i) {
      s_Instance.m_VisibleButtons[i].transform.localPosition = GetButtonPos(i, s_Instance.m_VisibleButtons.Count);
    }
  }

  // LOC Set the Button connection on a Save-Load
  public static void CorrectButtonPrefabLinks(GameObject go) {
    if(!s_Instance) {
      return;
    }

    // Buttons with no item name are skipped. Every button whose item name matches the object's
    // name is relinked to its CInvItemDef.
    foreach(CGUIButton btn in s_Instance.m_Buttons) {
      if(!string.IsNullOrEmpty(btn.m_TiedToInvItemName)
        && btn.m_TiedToInvItemName == go.name) {
        btn.m_TiedToInvItem = go.GetComponent<CInvItemDef>();

      }
    }
  }
}
