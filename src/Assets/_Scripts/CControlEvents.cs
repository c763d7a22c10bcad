/*
 * Turns named UI and gameplay events into game actions through one static dispatcher,
 * ProcessControlEvents, which looks up the operator's state and data components when an index is
 * given and then switches on the event name. Cases open or close menus, datapad panels, the equip
 * screen and options, or build a TCharAction and pass it to the active character's action manager
 * through InitAction. Some flows span two events and share state held elsewhere: the grenade
 * target cases store an AP cost in the active character's data that ThrowGrenade reads back, and
 * multi-target healing opens an interaction selection that a later SetActiveChar confirms.
 * Unmatched names fall through the switch with no effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CControlEvents : MonoBehaviour
{
  /// <summary>
  /// Debug logging of each event name happens only when this flag and Debug.isDebugBuild are both
  /// true.
  /// </summary>
  static bool s_DebugMe = false;

  /// <summary>
  /// The meaning of event_idx depends on the case: it can be an AP cost, a character index, a
  /// grenade type, a list index, a panel selector (0 or not) or a time-scale percentage. state
  /// carries toggle values, pos the grenade destination, char_idx the operator whose components are
  /// needed, and event_string a cutscene name, hint text or tool filter.
  /// </summary>
  public static void ProcessControlEvents (string event_name, int event_idx = 0, bool state = false, Vector3 pos = default(Vector3), int char_idx = -1, string event_string = "")
  {
    CCharStateManager state_manager = null;
    CCharData char_data = null;
    // With the default char_idx of -1, state_manager and char_data stay null, so the cases that
    // use them (ExplodeRemoteMine, DropMine, DropRemoteMine, ActivateCharCover) depend on the
    // caller passing an operator index.
    if (char_idx != -1)
    {
      state_manager = CCharacterManager.GetOperatorForIdx(char_idx).GetStateManagerComponent();
      char_data = CCharacterManager.GetOperatorForIdx(char_idx).GetCharDataComponent();
    }

    if (Debug.isDebugBuild && s_DebugMe) Debug.Log("CControlEvents::ProcessGUISentEvents: " + event_name);

    // This gate runs after the component lookups above, so while button controls are disabled
    // every event is dropped without any effect.
    if (!CControls.s_ButtonControlsEnabled)
    {
      return;
    }

    switch (event_name)
    {
      case "HideInGameMenu":
        CGUIIngameMenu.ShowInGameMenuButton(true);
        // The menu button is shown first, so even when the map camera is active and the toggle is
        // skipped, the button is visible again.
        if (CCameraManager.IsMapCameraActive()) return;
        CGUIIngameMenu.ToggleInGameMenu();
        break;

      case "ShowInGameMenu":
        // Opening the menu is refused while the datapad, a cutscene or in-game character talk is
        // active.
        if (CGUIDatapad.IsDatapadActive()) return;
        if (CCutscenesManager.IsCutsceneModeActive()) return;
        if (CGUICharIngameTalk.IsActive()) return;
        CGUIIngameMenu.OpenIngameMenu(false);
        break;

      case "CloseDebugPanel":
        CGUIIngameMenu.SetInGameMenuActive(false);
        break;

      case "OpenDebugMenu":
        CGUIDebugMenu.ShowDebugMenu();
        break;

      case "ShowGamepadScheme":
        {
          // Runs only when the datapad is open and the gamepad scheme isn't already showing, so
          // repeating the event has no effect.
          if (CGUIDatapad.IsDatapadActive() && !CGUIDatapad.AreGamePadControlsVisible())
          {
            CGUIDatapad.ShowControlsPanel(false, true);
            CGUIDatapad.ShowGamePadControlsScheme(true);
          }
        }
        break;

      case "ShowKeyboardScheme":
        {
          if (CGUIDatapad.IsDatapadActive() && !CGUIDatapad.AreKeyboardControlsVisible())
          {
            CGUIDatapad.ShowControlsPanel(false, true);
            CGUIDatapad.ShowKeyboardControlsScheme(true);
          }
        }
        break;

      case "ShowControlsPanel":
        {
          // While the controls panel is open the other datapad features are disabled;
          // CloseControlsPanel re-enables them in the reverse order.
          CGUIDatapad.ShowControlsPanel(true, false);
          CGUIDatapad.EnableDatapadFeatures(false);
        }
        break;

      case "CloseControlsPanel":
        {
          CGUIDatapad.EnableDatapadFeatures(true);
          CGUIDatapad.ShowControlsPanel(false, false);
          // GameObject.Find returns null when that hierarchy path isn't present, which would leave
          // the UI with no selected object.
          UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
        }
        break;

      case "ShowBasicControls":
        {
          CGUIDatapad.ShowBasicControls(true);
          CGUIDatapad.ShowControlsPanel(false, true);
        }
        break;

      case "CloseBasicControls":
        {
          CGUIDatapad.ShowBasicControls(false);
          CGUIDatapad.ShowControlsPanel(true, false);
        }
        break;

      case "HideKeyboardScheme":
        {
          // Mirror of ShowKeyboardScheme: hides the scheme only if it is visible, then shows the
          // controls panel again.
          if (CGUIDatapad.IsDatapadActive() && CGUIDatapad.AreKeyboardControlsVisible())
          {
            CGUIDatapad.ShowKeyboardControlsScheme(false);
            CGUIDatapad.ShowControlsPanel(true, false);
          }
        }
        break;

      case "HideGamepadScheme":
        {
          if (CGUIDatapad.IsDatapadActive() && CGUIDatapad.AreGamePadControlsVisible())
          {
            CGUIDatapad.ShowGamePadControlsScheme(false);
            CGUIDatapad.ShowControlsPanel(true, false);
          }
        }
        break;

      case "ToggleConditions":
        // Flips the conditions list by reading its current visibility and passing the opposite.
        CGUIHUD.EnableConditionsList(!CGUIHUD.CondListShown());
        break;

      case "ToggleUseDblTapToMove":
      case "ToggleCameraIgnoresObjs":
        {
        }
        break;

      case "ToggleTempCamVertRotEnabled":
        {
          CCameraManager.ToggleTempCamVertRotEnabled();
        }
        break;

      case "ToggleCamVertRotEnabled":
        {
          CCameraManager.ToggleCamVertRotEnabled();
        }
        break;

      case "FPSLimit":
        // Passes true when vSyncCount is 0, i.e. when vertical sync is off.
        CCameraManager.SetFPSLimit((QualitySettings.vSyncCount == 0) ? true : false);
        break;

      case "ToggleCoverEnvVis":
        {
          // The requested visibility comes from state; if it already matches, nothing is called.
          if (state == CCoverEnvelope.EnvelopesShown()) return;
          CCoverEnvelope.ShowEnvelopes(state);
        }
        break;

      case "ShowItems":
        break;

      case "UseActiveItem":
        if (IsDeadOrIncapacitated()) return;
        break;

      case "DoInteraction":
        {
          if (IsDeadOrIncapacitated()) return;
        }
        break;

      case "SetActiveChar":
        {
          // Guards are checked in order: dead or incapacitated, asleep, no AP left, turn
          // interrupted, and not in the player-action phase; any one of them ignores the request.
          if (IsDeadOrIncapacitated(event_idx) || IsSleeping(event_idx)) return;
          if (CCharacterManager.GetCharForIdx(event_idx).GetCharDataComponent().GetCurrAP() == 0) return;
          if (CTurnManager.IsTurnInterrupted()) return;
          if (IsSleeping(event_idx)) return;
          if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) return;

          // During a character interaction selection a tap on a listed candidate confirms it as
          // the target (for example the heal target chosen in HealNearChar) and the active
          // character stays the same; a tap on any other character ends the selection and then
          // switches to that character.
          if (CharacterInteractSelection.IsActive())
          {
            if (CharacterInteractSelection.IsCharInCurrSelectionList(CCharacterManager.GetCharForIdx(event_idx)))
            {
              CharacterInteractSelection.ConfirmSelection(CCharacterManager.GetCharForIdx(event_idx));
              return;
            }
            else
            {
              CharacterInteractSelection.EndSelection();
            }
          }

          CCharacterManager.SetActiveChar(event_idx);
        }
        break;

      case "LoadMainMenu":
        CLevelInit.LoadMainMenu();
        break;

      case "Reload":
        break;

      case "ReloadLevel":
        // Reloads the current level by passing the current campaign and level indices back to the
        // scene loader.
        CLevelInit.LoadScene(CLevelInit.GetCurrCampaignIdx(), CLevelInit.GetCurrLevelIdx());
        break;

      case "\t":
        CLevelInit.LoadMainMenu();
        break;

      case "ShowFullStats":
        {
          // A time scale of 0 pauses scaled game time while the datapad shows the stats after a
          // fade from black over 1.0.
          Time.timeScale = 0.0f;
          CGUIDatapad.ToggleGUI(true);
          CCameraFade.FadeFromBlack(1.0f, true);
          CGUIGame.ToggleMissionEndPanel(false);
        }
        break;

      case "LayMine":
        {
          TCharAction act_struct = new TCharAction();
          act_struct.Action = ECharActions.LAY_MINE;
          act_struct.APCost = event_idx;
          // The chance that laying the mine costs no AP comes from the active character's
          // EXPLOSIVES skill.
          act_struct.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.EXPLOSIVES), CCharSkills.ECharSkills.EXPLOSIVES);
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(act_struct);
          act_struct.ItemToRemoveFromInv = "ProximityMine";
          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);
        }
        break;

      case "LayRemoteMine":
        {
          TCharAction act_struct = new TCharAction();
          act_struct.Action = ECharActions.LAY_REMOTE_MINE;
          act_struct.APCost = event_idx;
          act_struct.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.EXPLOSIVES), CCharSkills.ECharSkills.EXPLOSIVES);
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(act_struct);
          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);
        }
        break;

      case "ExplodeRemoteMine":
        {
          // Detonates the mine stored in the given operator's data, clears that reference, then
          // removes the remote control item from the active character's inventory.
          if (char_data.GetRemoveMineLayed() != null)
          {
            char_data.GetRemoveMineLayed().Detonate();
            char_data.StoreRemoteMine(null);
            CCharacterManager.GetActiveChar().GetInventoryComponent().DestroyItem("RemoteCtrlExplosives");
          }
        }
        break;

      case "DropMine":
        {
          if (IsDeadOrIncapacitated()) return;
          // state_manager comes from char_idx, so the mine placement sound plays on that
          // operator's object.
          CGameSounds.PlayGameSound(EGameSounds.CHAR_PLACES_MINE, state_manager.gameObject);
        }
        break;


      case "DropRemoteMine":
        {
          if (IsDeadOrIncapacitated()) return;
          CGameSounds.PlayGameSound(EGameSounds.CHAR_PLACES_MINE, state_manager.gameObject);
        }
        break;

      case "KnifeAttackSelEnemy":
        {
          // The enemy panel is closed before the action is built; the hit probability is computed
          // now and fixed in the action instead of being left to the action itself.
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
          TCharAction act = new TCharAction();
          act.Action = ECharActions.KNIFE_ATTACK;
          act.Ability = EAbilities.KNIFE_ATTACK;
          act.APCost = event_idx;
          act.TargetCharacter = CCharacterManager.GetSelectedEnemy();
          act.FixedProbability = CCombatMath.GetAbilityProb(EAbilities.KNIFE_ATTACK, CCharacterManager.GetActiveChar(), CCharacterManager.GetSelectedEnemy());
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(act);
        }
        break;

      case "HealCharDirect":
        {

          // Without an operator index there is no one to heal, so the case does nothing.
          if (char_idx == -1) break;

          // Builds a MOVE to the target's chest position followed by HEAL, stopping at distance
          // 1.25, with a fixed AP cost of 1 rather than event_idx.
          CCharacter char_to_heal = CCharacterManager.GetOperatorForIdx(char_idx);
          TCharAction goto_act_struct = new TCharAction();
          goto_act_struct.Action = ECharActions.MOVE;
          goto_act_struct.FollowingAction = ECharActions.HEAL;
          goto_act_struct.APCost = 1;
          goto_act_struct.DestinationDist = 1.25f;
          goto_act_struct.TargetCharacter = char_to_heal;
          goto_act_struct.Destination = char_to_heal.GetChestPos();

          CCharacterManager.GetActiveCharActionManagerComp().InitAction(goto_act_struct);
        }
        break;

      case "UseMorphine":
      case "HealNearChar":
        {
          // Only HealNearChar checks the InjuredCharNearActChar condition; when it fails a fly-out
          // message is shown on the active character and nothing else happens. UseMorphine skips
          // this check.
          if (event_name == "HealNearChar" && !CConditions.IsTrue("InjuredCharNearActChar"))
          {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("NO_INJURED_CHAR_NEAR"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
            return;
          }

          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);

          // HealNearChar gathers nearby injured characters, UseMorphine nearby incapacitated ones,
          // both searched around the active character's current position.
          List<CCharacter> chars_to_heal;
          if (event_name == "HealNearChar")
          {
            chars_to_heal = CCharToCharInteraction.GetNearInjuredChars(CCharacterManager.GetActiveChar(), CCharacterManager.GetActiveCharTransform().position);
          }
          else
          {
            chars_to_heal = CCharToCharInteraction.GetNearIncapChars(CCharacterManager.GetActiveChar(), CCharacterManager.GetActiveCharTransform().position);
          }

          // The active character panel is already closed by this point, so an empty list leaves
          // the panel hidden with no action started.
          if (chars_to_heal.Count == 0) return;

          TCharAction goto_act_struct = new TCharAction();
          goto_act_struct.Action = ECharActions.MOVE;
          if (event_name == "HealNearChar")
          {
            goto_act_struct.FollowingAction = ECharActions.HEAL;
          }
          else
          {
            goto_act_struct.FollowingAction = ECharActions.USE_MORPHINE;
          }
          goto_act_struct.APCost = event_idx;
          goto_act_struct.DestinationDist = 1.25f;

          // With one candidate the action starts at once; if that candidate is the active
          // character the MOVE is replaced by an immediate HEAL with no following action and no
          // destination. With two or more, the prepared action is handed to the interaction
          // selection for the player to pick a target.
          if (chars_to_heal.Count == 1)
          {
            goto_act_struct.TargetCharacter = chars_to_heal[0];
            if (chars_to_heal[0] == CCharacterManager.GetActiveChar())
            {
              goto_act_struct.Action = ECharActions.HEAL;
              goto_act_struct.FollowingAction = ECharActions.NOTDEF;
            }
            else
            {
              goto_act_struct.Destination = chars_to_heal[0].GetChestPos();
            }

            CCharacterManager.GetActiveCharActionManagerComp().InitAction(goto_act_struct);
          }
          else
          {
            CharacterInteractSelection.InitSelection(chars_to_heal, goto_act_struct);
          }
        }
        break;

      case "LootNearObj":
        {
          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);

          List<CLootBox> loot_boxes = CCharToCharInteraction.GetNearLootableBoxes(CCharacterManager.GetActiveChar(), CCharacterManager.GetActiveCharTransform().position);

          // Only the first box in the returned list is used; the character moves to within 1.0 of
          // its position and then loots it.
          if (loot_boxes.Count == 0) return;

          TCharAction goto_act_struct = new TCharAction();
          goto_act_struct.Action = ECharActions.MOVE;
          goto_act_struct.FollowingAction = ECharActions.LOOT_OBJECT;
          goto_act_struct.APCost = event_idx;
          goto_act_struct.DestinationDist = 1.0f;
          goto_act_struct.TargetObject = loot_boxes[0].gameObject;
          goto_act_struct.Destination = loot_boxes[0].transform.position;

          CCharacterManager.GetActiveCharActionManagerComp().InitAction(goto_act_struct);
        }
        break;

      case "ReviveWithMorphine":
        break;

      case "DetonateRemote":
        {
          if (IsDeadOrIncapacitated()) return;
        }
        break;

      case "SetGrenadeTarget":
        {
          // Unlike the other guards this checks only DEAD, so an incapacitated active character
          // can still toggle grenade targeting.
          if (CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.DEAD) return;

          // Acts as a toggle: entering spot mode stores event_idx as the pending AP cost and shows
          // the targeting text; calling again while active hides the text and leaves spot mode.
          if (!CLevelTapSolver.GettingSpotActive())
          {
            CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost(event_idx);
            CGUIGame.ToggleInfoText(true, EInfoTextType.SETTING_GRENADE_TARGET);
            CLevelTapSolver.ToggleGetSpotMode(true, ESelectSpotMode.GRENADE);
          }
          else
          {
            CGUIGame.ToggleInfoText(false, EInfoTextType.NONE);
            CLevelTapSolver.ToggleGetSpotMode(false, ESelectSpotMode.GRENADE);
          }
        }
        break;

      case "DoStealthKill":
        {
        }
        break;

      case "SwitchQualityMode":
        {
          // Any level other than High becomes High, and High becomes Low.
          if (QualitySettings.GetQualityLevel() == (int) EGameQuality.High)
          {
            QualitySettings.SetQualityLevel((int) EGameQuality.Low);
          }
          else
          {
            QualitySettings.SetQualityLevel((int) EGameQuality.High);
          }

          CQualityDependantAsset.RefreshQualityDepAssets();

          // The stored flag is read back from QualitySettings after the switch, so it matches the
          // level actually set.
          Registry.StoreBool("DefaultPlayer_Prefs_UseHightVisQuality", QualitySettings.GetQualityLevel() == (int) EGameQuality.High ? true : false);
        }
        break;

      case "Fire":
        {

        }
        break;

      case "EndZoneReached":
        CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
        CGUIHUD.ShowEndMissionText(true);
        break;

      case "CloseMap":
        // Closing the map routes to the equip screen at level start or a level reload at mission
        // end by calling this dispatcher again, so those calls pass the same controls-enabled
        // gate; otherwise it leaves intel, closes the datapad and restores scene touch controls
        // and the menu button.
        if (CGUIDatapad.GetIsActivatedAtLvlStart())
        {
          ProcessControlEvents("ShowEquipScreen", -1, false, Vector3.zero, -1, string.Empty);
        }
        else if (CGUIDatapad.GetIsActivatedAtMissionEnd())
        {
          ProcessControlEvents("ReloadLevel", 0, false, Vector3.zero, -1, string.Empty);
        }
        else
        {
          CGUIDatapad.ExitIntel();
          CGUIDatapad.GetInstance().Close();
          CInput.EnableSceneTouchControls(true, true);
          CGUIIngameMenu.ShowInGameMenuButton(true);
        }
        break;

      case "EquippingClickedListItem":
        {
          CGUIEquipScreen.SelectItem(event_idx);
        }
        break;

      case "SelectOperator":
        {
          if (CTurnManager.IsTurnInterrupted()) return;
          CCharacter selected_char = CCharacterManager.GetCharForIdx(event_idx);
          // Same guards as SetActiveChar but without the sleep check and without any interaction
          // selection handling.
          if (selected_char.GetCurrState() == ECharStates.INCAPACITATED || selected_char.GetCurrState() == ECharStates.DEAD) return;
          if (selected_char.GetCharDataComponent().GetCurrAP() == 0) return;
          if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) return;

          CCharacterManager.SetActiveChar(event_idx);
        }
        break;

      case "EnableDatapad":
        CGUIDatapad.OpenDatapad(CGUIDatapad.OpeningContext.Unknown);
        break;

      case "RemoveEqItem":
        CGUIEquipScreen.RemoveEquipItem(event_idx);
        break;

      case "EquipSelectNextChar":
        CGUIEquipScreen.SelectNextChar();
        break;

      case "EquipSelectPrevChar":
        CGUIEquipScreen.SelectPrevChar();
        break;

      case "ShowEquipScreen":
        CGUIHUD.ShowMissionText(false);
        CGUIEquipScreen.Show(true);
        break;

      case "CloseEquipScreen":
        CGUIEquipScreen.PressedExit();
        break;

      case "ShowMap":
        {
          // The map opens only when no menu, options, datapad or character talk is showing and the
          // turn is waiting for a player action.
          if (CGUIIngameMenu.IsInGameMenuActive() ||
            CGUIOptions.IsActive() ||
            CGUIDatapad.IsDatapadActive() ||
            CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION ||
            CGUICharIngameTalk.IsActive())
          {
            return;
          }

          if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) return;
          if (CTurnManager.IsTurnInterrupted()) return;

          // Input is ignored for 1.0 after the player got control; for example with controls given
          // at 9.8 and Time.time at 10.4 the difference 0.6 is under 1.0, so the map stays closed.
          if (Time.time - CLevelInit.GetTimePlayerGotControls() < 1.0f) return;

          CGUIDatapad.OpenDatapad(CGUIDatapad.OpeningContext.FromGame);
        }
        break;

      case "ShowMapPanel":
        {
          if (CGUIDatapad.GetButtonLockActive()) return;
          CGUIDatapad.ToggleMap(true);
        }
        break;

      case "EquipCurrItem":
        CGUIEquipScreen.EquipCurrentSelItem();
        break;

      case "RemoveCurrItem":
        CGUIEquipScreen.RemoveCurrentSelItem();
        break;

      case "EquipAutomatic":
        CGUIEquipScreen.AutoEquip();
        break;

      case "EquipReset":
        CGUIEquipScreen.Reset();
        break;

      case "EquipSelectedChar":
        CGUIEquipScreen.SelectNextChar();
        break;

      case "EquipShowPrevItem":
        CGUIEquipScreen.ShowPrevPoolItem();
        break;

      case "EquipShowNextItem":
        CGUIEquipScreen.ShowNextPoolItem();
        break;

      case "SelectEnemy":
        {
          if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) return;
          if (CTurnManager.IsTurnInterrupted()) return;
          // event_idx is the enemy's position in the on-screen list.
          CCharacterManager.SelectEnemyFromScreenList(event_idx);
        }
        break;

      case "OperatorKilled":
        CCharacterManager.OperatorKilled();
        break;

      case "ToggleMapCamera":
        CGUIDatapad.OpenDatapad(CGUIDatapad.OpeningContext.FromGame);
        break;

      case "OperatorsReachedExitZone":
        // Ends the mission with the same result as EndZoneReached but without showing the
        // end-mission text.
        CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
        break;

      case "LoadNextLevel":
        CLevelInit.LoadNextLevel();
        break;

      case "QuitGame":
        Application.Quit();
        break;

      case "ShowOptionsMenu":
        CGUIDatapad.ShowOptions(true);
        break;

      case "CloseOptionsMenu":
        CGUIDatapad.ShowOptions(false);
        break;

      case "CloseInGameMenu":
        break;

      case "CloseIngameOptionsMenu":
        CGUIOptions.CloseOptions();
        CGUIDatapad.ShowOptions(false);
        break;

      case "OptionsToggleDiff":
        CDifficultySettings.SetDiffChangedDuringMission(true);
        // Marks that difficulty changed during the mission before flipping veteran mode, then
        // refreshes option labels to show the new value.
        CLevelInit.EnableVeteranMode(!CLevelInit.IsVeteranModeEnabled());
        CGUIOptions.RefreshLabels();
        break;

      case "OptionsToggleFOW":
        FOWSystem.ToggleEnabledByOptions();
        // Stores the value read back after toggling, so the saved preference matches the current
        // state.
        Registry.StoreBool("DefaultPlayer_Prefs_FOWEnabled", FOWSystem.GetEnabledByOptions());
        CGUIOptions.RefreshLabels();
        break;

      case "OptionsToggleCloud":
        // Flips the static cloud flag and saves it at once as 1 or 0 under at_cloud_save_enabled.
        CGameServicesAbstraction.s_CloudEnabled = !CGameServicesAbstraction.s_CloudEnabled;
        PlayerPrefs.SetInt("at_cloud_save_enabled", CGameServicesAbstraction.s_CloudEnabled ? 1 : 0);
        PlayerPrefs.Save();
        break;

      case "OptionsToggleGFX":
        CLevelInit.EnableEnhGFXMode(!CLevelInit.IsEnhGFXModeEnabled());
        CGUIOptions.RefreshLabels();
        CGUIMainMenu.ToggleEnhMenuCamera();
        break;

      case "OptionsChangeLanguage":
        CLevelInit.ToggleGameLanguage();
        CGUIOptions.RefreshLabels();
        break;

      case "OptionsChangeResolution":
        CGUIOptions.NextResolution();
        CGUIOptions.RefreshLabels();
        break;

      case "OptionsChangeActionCamProb":
        CCameraManager.ChangeActionCamProb();
        CGUIOptions.RefreshLabels();
        break;

      case "RotateCamLeft":
        {
          if (CTurnManager.IsTurnInterrupted()) return;
          // -1 rotates one way and 1 the other; the rotate buttons fade in now and are scheduled
          // to fade out after 2.0.
          CCameraManager.RotateStrategyCamera(-1);
          CGUIHUD.FadeRotateCamButtons(true);
          CGUIHUD.FadeRotateCamButtonsDelayed(false, 2.0f);

          // Both the spot selection and the destination ghost are told to reset their virtual
          // touch on their next position update after the camera turns.
          CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
          CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
        }
        break;

      case "RotateCamRight":
        {
          if (CTurnManager.IsTurnInterrupted()) return;
          CCameraManager.RotateStrategyCamera(1);
          CGUIHUD.FadeRotateCamButtons(true);
          CGUIHUD.FadeRotateCamButtonsDelayed(false, 2.0f);

          CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
          CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
        }
        break;

      case "OptionsToggleSFX":
        CGameSounds.ToggleSounds();
        break;

      case "OptionsToggleRadio":
        {
        }
        break;

      case "OptionsToggleMusic":
        // The new music state comes from the state argument rather than from flipping the current
        // one.
        CMusic.SetMusicState(state);
        break;

      case "StartCutscene":
        CCutscenesManager.StartCutscene(event_string);
        break;

      case "EndPlayerTurn":
        {
          // Same 1.0 grace period after getting control as in ShowMap, so an early end-turn press
          // is ignored.
          if (Time.time - CLevelInit.GetTimePlayerGotControls() < 1.0f) return;
          CTurnManager.EndTurn();
        }
        break;

      case "FireAtSelectedEnemy":
        {
          TCharAction act = new TCharAction();
          act.Action = ECharActions.SHOOT;
          act.APCost = event_idx;
          // BASIC_SHOT here versus AIMED_SHOT in FireAtSelectedEnemyPrecise; both target the
          // currently selected enemy and close the enemy panel after starting the action.
          act.Ability = EAbilities.BASIC_SHOT;
          act.TargetCharacter = CCharacterManager.GetSelectedEnemy();
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(act);
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
          break;
        }

      case "FireAtSelectedEnemyPrecise":
        {
          TCharAction act = new TCharAction();
          act.Action = ECharActions.SHOOT;
          act.APCost = event_idx;
          act.Ability = EAbilities.AIMED_SHOT;
          act.TargetCharacter = CCharacterManager.GetSelectedEnemy();
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(act);
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
          break;
        }

      case "ActCharReload":
        {
          TCharAction reload_act = new TCharAction();
          reload_act.Action = ECharActions.RELOAD;
          reload_act.APCost = event_idx;
          // The chance of a free reload comes from the skill that matches the current weapon's
          // skill type.
          CCharSkills.ECharSkills wpn_skill_type = CCharacterManager.GetActiveChar().GetWeaponManagerComponent().GetCurrWeaponSkillType();
          reload_act.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(wpn_skill_type), wpn_skill_type);
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(reload_act);
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
          break;
        }

      case "ThrowGrenade":
        {
          TCharAction throw_grenade_act = new TCharAction();
          throw_grenade_act.Action = ECharActions.THROW_GRENADE;
          throw_grenade_act.Destination = pos;
          // Any event_idx that is neither FRAGMENTATION nor FLASH_BANG takes the else branch and
          // removes a SmokeGrenade.
          throw_grenade_act.Parameter = event_idx;	// Store selected grenade type, either GRENADE | FLASHBANG | SMOKEGRENADE

          if (event_idx == (int)EGrenades.FRAGMENTATION)
          {
            throw_grenade_act.ItemToRemoveFromInv = "FragGrenade";
          }
          else if (event_idx == (int)EGrenades.FLASH_BANG)
          {
            throw_grenade_act.ItemToRemoveFromInv = "FlashBang";
          }
          else
          {
            throw_grenade_act.ItemToRemoveFromInv = "SmokeGrenade";
          }

          throw_grenade_act.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.GRENADE), CCharSkills.ECharSkills.GRENADE);
          // The AP cost isn't taken from event_idx but read back from what SetGrenadeTarget or the
          // Select*Target cases stored in the character's data earlier.
          throw_grenade_act.APCost = CCharacterManager.GetActiveChar().GetCharDataComponent().GetCurrentActionAPCost(true);
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(throw_grenade_act);
          CLevelSpotSelection.Deactivate(false);
          break;
        }

      case "EquipSilencer":
        {
          TCharAction attach_silencer_act = new TCharAction();
          attach_silencer_act.Action = ECharActions.ATTACH_SILENCER;
          attach_silencer_act.APCost = event_idx;
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(attach_silencer_act);
          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);
          // The break sits inside the block, so this case ends here like the others.
          break;
        }

      case "UnEquipSilencer":
        {
          TCharAction detach_silencer_act = new TCharAction();
          detach_silencer_act.Action = ECharActions.DETACH_SILENCER;
          detach_silencer_act.APCost = event_idx;
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(detach_silencer_act);
          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);
          break;
        }

      case "SelectGrenadeTarget":
      case "SelectFlashBangTarget":
      case "SelectSmokeGrenadeTarget":
        {
          // The hint text depends on whether the gamepad has been used.
          if (CControls.HasUsedGamePad())
          {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_GAMEPAD_THROWING_GRENADE");
          }
          else
          {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_THROWING_GRENADE");
          }

          // Maps the event name to a grenade type; any name other than the first two gives
          // SMOKE_GRENADE.
          int grenade_type = 0;
          if (event_name == "SelectGrenadeTarget")
          {
            grenade_type = (int)EGrenades.FRAGMENTATION;
          }
          else if (event_name == "SelectFlashBangTarget")
          {
            grenade_type = (int)EGrenades.FLASH_BANG;
          }
          else
          {
            grenade_type = (int)EGrenades.SMOKE_GRENADE;
          }

          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);
          // Stores event_idx as the pending AP cost, which ThrowGrenade later reads back with
          // GetCurrentActionAPCost(true).
          CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost(event_idx);
          CLevelSpotSelection.Activate(CLevelSpotSelection.ESpotSelType.GRENADE_THROW, grenade_type);
          break;
        }

      case "ShowDebugKeyboard":
        CDebugKeyboard.ShowKeyboard();
        break;

      case "dis":
        // event_idx and event_string are passed straight through to CTools.
        CTools.ToggleGOsContStr(event_idx, event_string);
        break;

      case "rend":
        CTools.ToggleGORendererContStr(event_idx, event_string);
        break;

      case "mat":
        CTools.ToggleGORendererWMat(event_idx, event_string);
        break;

      case "xgsp":
        // event_idx is a percentage of normal speed: 50 gives 0.5, 100 gives 1.0 and 0 pauses
        // scaled time.
        Time.timeScale = event_idx / 100.0f;
        break;

      case "DbgResetRegistry":
        // Deletes every PlayerPrefs key, including the cloud flag saved by OptionsToggleCloud.
        PlayerPrefs.DeleteAll();
        break;

      case "SelectPrevVisibleEnemy":
        {
          if (CGUIDatapad.IsDatapadActive()) return;
          CCharacterManager.SelectPrevEnemySeenThisTurn();
        }
        break;

      case "SelectNextVisibleEnemy":
        {
          if (CGUIDatapad.IsDatapadActive()) return;
          CCharacterManager.SelectNextEnemySeenThisTurn();
        }
        break;

      case "SelectNextOperator":
        {
          if (CGUIDatapad.IsDatapadActive()) return;
          CCharacterManager.SelectNextOperator();
        }
        break;

      case "SelectPrevOperator":
        {
          if (CGUIDatapad.IsDatapadActive()) return;
          // Moves to the previous operator by calling SelectNextOperator with 0.0f and true.
          CCharacterManager.SelectNextOperator(0.0f, true);
        }
        break;

      case "HideButtonHint":
        // An event_idx of 0 targets the active character panel and any other value the enemy
        // panel; the third argument is false here and true in HideButtonHintInst.
        if (event_idx == 0)
        {
          CGUIActCharPanel.ToggleButtonHint(false, string.Empty, false);
        }
        else
        {
          CGUIEnemyPanel.ToggleButtonHint(false, string.Empty, false);
        }
        break;

      case "HideButtonHintInst":
        if (event_idx == 0)
        {
          CGUIActCharPanel.ToggleButtonHint(false, string.Empty, true);
        }
        else
        {
          CGUIEnemyPanel.ToggleButtonHint(false, string.Empty, true);
        }
        break;

      case "ShowButtonHint":
        if (event_idx == 0)
        {
          // The hint text comes from event_string.
          CGUIActCharPanel.ToggleButtonHint(true, event_string, false);
        }
        else
        {
          CGUIEnemyPanel.ToggleButtonHint(true, event_string, false);
        }
        break;

      case "HideGameInfoPanel":
        UnityEngine.Debug.Log("HideGameInfoPanel() called");
        CGUIGameInfo.ShowGameInfoPanel(false);
        break;

      case "TutorialHintPressed":
        CGUITutorialHints.ButtonPressed();
        break;

      case "OpenCharInv":
        {
          CGUIActCharPanel.ToggleActiveCharPanel(true, 1);
        }
        break;

      case "ActivateCharCover":
        {
          // Subtracts event_idx from the operator's AP; for example 4 AP with an event_idx of 2
          // leaves 2. The extra cover state is then set on the same operator.
          char_data.AdjustCurrAP( -event_idx );
          state_manager.SetCurrentSpecialState(ESpecialStates.EXTRA_COVER);
          CGUIActCharPanel.ToggleActiveCharPanel(false, 1);
        }
        break;

      case "EndTurnMode":
        if (CTurnManager.IsTurnModeActive())
        {
          CTurnManager.EnableTurnMode(false);
        }
        break;

      case "StartTurnMode":
        // Runs only when turn mode is off: it switches the music style, wakes every operator and
        // then enables turn mode.
        if (!CTurnManager.IsTurnModeActive())
        {
          CMusic.SwitchToActionStyle();
          CCharacterManager.WakeUpAllChars(ECharType.OPERATOR);
          CTurnManager.EnableTurnMode(true, true);
        }
        break;

      case "CenterOnActChar":
        CCameraManager.MoveStrategyCamera(CCharacterManager.GetActiveCharGO().transform.position);
        // Moves the camera to the active character and opens its panel only if it is hidden, so
        // repeated presses don't toggle it.
        if (!CGUIActCharPanel.IsPanelVisible())
        {
          CGUIActCharPanel.ToggleActiveCharPanel(true);
        }
        break;

      case "ToggleLevelRoofs":
        CLevelRoof.ToggleLevelRoofs();
        break;

      case "BoughtGrenadeEnhancer":
        {
          Registry.StoreBool("DefaultPlayer_Inv_GrenadeEnhancementBought", true);
        }
        break;

      case "BoughtTraining":
        {
          // Adds a fixed 100 experience points.
          CExperiencePoints.Add(100);
        }
        break;
    }
  }

  /// <summary>
  /// An index of -1 checks the active character; any other value looks up the operator with that
  /// index. Returns true for DEAD or INCAPACITATED.
  /// </summary>
  static bool IsDeadOrIncapacitated(int char_idx = -1)
  {
    if (char_idx == -1)
    {
      return (CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.DEAD || CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.INCAPACITATED);
    }
    return (CCharacterManager.GetOperatorForIdx(char_idx).GetCurrState() == ECharStates.DEAD || CCharacterManager.GetOperatorForIdx(char_idx).GetCurrState() == ECharStates.INCAPACITATED);
  }

  /// <summary>
  /// Uses the same -1 convention as IsDeadOrIncapacitated and returns true only for the SLEEPING
  /// state.
  /// </summary>
  static bool IsSleeping(int char_idx = -1)
  {
    if (char_idx == -1)
    {
      return (CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.SLEEPING);
    }
    return (CCharacterManager.GetOperatorForIdx(char_idx).GetCurrState() == ECharStates.SLEEPING);
  }
}
