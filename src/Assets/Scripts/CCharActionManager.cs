/*
 * Runs one gameplay action for the character it sits on, such as moving, shooting, healing, laying
 * a mine, being incapacitated or dying, as a coroutine that plays the animations, timing and side
 * effects of each kind of action. InitAction checks a TCharAction through CheckActionPossibility
 * and then starts PerformAction. PerformAction clears the HUD and the enemy selection, may move
 * the camera, then branches on the action kind, sometimes waiting on coroutines from the shoot,
 * grenade, knife and reload components. On the normal completion path it then removes used items,
 * hands any follow-up action to the active character's manager, restores idle and turn state,
 * charges AP and puts back the camera, selection and HUD. m_WaitingForActionStart stops a new
 * action from overlapping one still underway, and m_ActionRuns tells callers that an action is in
 * progress.
 */
using UnityEngine;
using System.Collections;

public class CCharActionManager : MonoBehaviour 
{
    private ECharActions m_CurrentAction = ECharActions.IDLE;
    /// <summary>
    /// Set to true in the first step of PerformAction, before it first yields. It is reset to false
    /// only late on the normal completion path, after the camera has returned and any turning has
    /// finished. The early yield break exits leave it as it was set.
    /// </summary>
    private bool m_ActionRuns = false;

    /// <summary>
    /// True from just before the first yield of PerformAction until its action body finishes. While
    /// it is true, InitAction refuses actions that cannot interrupt, and in real-time mode it stops
    /// the running coroutines before starting the new action.
    /// </summary>
    private bool m_WaitingForActionStart = false;
    /// <summary>
    /// Written from outside through SetHasTurnedAwayFromEnvDefRot. When it is true at the end of an
    /// action, the idle component's ignore-cover-facing flag is cleared. Nothing here resets this
    /// field.
    /// </summary>
    private bool m_HasTurnedFromEnvDefRotation = false;
    /// <summary>
    /// Reset to 0 when each PerformAction starts. Other code can set it through
    /// SetCurrActionEndDelay while the action runs. If it is positive after AP has been charged,
    /// completion waits that many seconds before the camera interpolates back.
    /// </summary>
    private float m_CurrentActionEndDelay = 0.0f;

    //cache components
    private CCharacter m_CCharacter;
    private CCharMovement m_CCharMoveComp;
    private CCharAnimation m_CCharAnimComp;
    private CCharStateManager m_CCharStateManager;
    private CCharActionThrowGrenade m_CCharActionThrowGrenade;
    private CCharActionShoot m_CCharActionShoot;
    private CCharActionReload m_CCharActionReload;
    private CCharActionKnifeAttack m_CCharActionKnifeAttack;
    private CCharData m_CCharDataComp;
    /// <summary>
    /// Read again from the character at the start of each PerformAction and used for the operator
    /// and terrorist branches that follow.
    /// </summary>
    ECharType m_CharType;

    /// <summary>
    /// Caches the sibling components on this GameObject once. GetComponent gives null for a missing
    /// component, and later code dereferences these fields without checks, so every listed
    /// component must be present on the character.
    /// </summary>
    void Awake()
    {
        m_CCharacter = gameObject.GetComponent<CCharacter>();
        m_CCharMoveComp = gameObject.GetComponent<CCharMovement>();
        m_CCharAnimComp = gameObject.GetComponent<CCharAnimation>();
        m_CCharDataComp = gameObject.GetComponent<CCharData>();
        m_CCharActionThrowGrenade = gameObject.GetComponent<CCharActionThrowGrenade>();
        m_CCharActionShoot = gameObject.GetComponent<CCharActionShoot>();
        m_CCharActionKnifeAttack = gameObject.GetComponent<CCharActionKnifeAttack>();
        m_CCharActionReload = gameObject.GetComponent<CCharActionReload>();
        m_CCharStateManager = gameObject.GetComponent<CCharStateManager>();
    }

    /// <summary>
    /// Returns true once PerformAction has been started, and false when the checks fail or a
    /// non-interrupting action meets one still underway. In turn mode an interrupting action does
    /// not stop the previous PerformAction, so both coroutines keep running.
    /// </summary>
    public bool InitAction(TCharAction action)
    {
        // Rejects the request before any state is touched: dead characters, impossible AP costs,
        // missing AP, no ammo or no line of sight, and weapons that cannot take a silencer.
        if (!CheckActionPossibility(action)) return false;

        //another action can be inited only if the interrupt property of the current action is set to yes
        if (!action.CanInterruptCurrAction && m_WaitingForActionStart)
        {
            // Only reached when the request cannot interrupt and an earlier action is still
            // between its start and the end of its body.
            Debug.LogWarning("CCharActionManager: cannot start new action, another is in progress (requested " + action.Action + ")");
            return false; //do no interrupt current action
        }

        if (m_WaitingForActionStart && !CTurnManager.IsTurnModeActive())
        {
            //handle RT-mode separately
            m_WaitingForActionStart = false;
            // Real-time mode only. PerformAction and the sub-action coroutines it awaits are
            // started through this manager's StartCoroutine, so this call ends the previous action
            // along with its shoot, grenade, knife or reload steps. The three calls below stop
            // only coroutines that those components started themselves.
            StopAllCoroutines();
            m_CCharActionShoot.StopAllCoroutines();
            m_CCharActionReload.StopAllCoroutines();
            m_CCharActionThrowGrenade.StopAllCoroutines();
        }

        // Unity runs the coroutine at once up to its first yield, so m_ActionRuns and
        // m_WaitingForActionStart are already true by the time this method returns.
        StartCoroutine(PerformAction(action));

        return true;
    }

    /// <summary>
    /// Checks run in order and the first failure returns false. Only the AP, ammo and silencer
    /// failures show a fly-out warning; death, an over-limit cost and an unseen target fail without
    /// one.
    /// </summary>
    private bool CheckActionPossibility(TCharAction action)
    {
        if (m_CCharacter.GetCharState() == ECharStates.DEAD)
        {
            return false;
        }
        // Any cost above 2 is rejected for every character, with an error log.
        if (action.APCost > 2)
        {
            Debug.LogError("CCharActionManager: AP cost for action is set to " + action.APCost + " which is never satisfied");
            return false;
        }

        if (m_CCharacter.IsOperator())
        {
            // The AP compared is the active character's, not necessarily this one's. With 1 AP and
            // a cost of 2, 1 < 2 fails. With 0 AP even a zero-cost action fails, because of the <=
            // 0 clause.
            if (CCharacterManager.GetActiveCharAP() < action.APCost || CCharacterManager.GetActiveCharAP() <= 0)
            {
                CGUIFlyOutText.CreateFlyOutText(gameObject.GetComponent<CCharacter>(), CText.GetText("CHAR_NOT_ENOUGH_AP"), CGUIFlyOutText.EFlyOutTextType.WARNING, 2.5f);
                Debug.Log("CCharActionManager: CheckActionPossibility: " + m_CCharacter + " does not have enough AP for " + action + " (has " + CCharacterManager.GetActiveCharAP() + "/" + action.APCost + ") CHAR_NOT_ENOUGH_AP");
                return false;
            }
        }

        if (action.Action == ECharActions.SHOOT)
        {
            // Only an ammo count of exactly 0 blocks a shot.
            if (m_CCharacter.GetWeaponManagerComponent().GetAmmoCount() == 0) 
            {
                CGUIFlyOutText.CreateFlyOutText(gameObject.GetComponent<CCharacter>(), CText.GetText("ACTION_OUT_OF_AMMO"), CGUIFlyOutText.EFlyOutTextType.WARNING, 2.5f);
                return false;
            }

            // Every shooter, operators included, needs an AI component, because its senses decide
            // whether the target can be seen.
            CCharSenses senses = m_CCharacter.GetAIComponent().GetSenses();
            if (!senses.CanSeeEnemy(action.TargetCharacter))
            {
                return false;
            }
        }

        if (action.Action == ECharActions.ATTACH_SILENCER)
        {
            if (CCharWeaponManager.IsWeaponSilencerCompatible(m_CCharacter.GetWeaponManagerComponent().GetWeaponType()) == false)
            {
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_IMPOSSIBLE"), CGUIFlyOutText.EFlyOutTextType.WARNING, 2.5f);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each step below either yields or changes global game state, so the order matters. The action
    /// body sits in the switch. The code after the switch is the completion path, which the
    /// follow-up action, the external-event exit, the mission-fail exit and the default exit all
    /// leave early.
    /// </summary>
    private IEnumerator PerformAction(TCharAction new_action)
    {
        m_ActionRuns = true;

        // A zero Destination counts as unset when a follow-up is chained, and is replaced with the
        // current position so the camera check below has a point to test. As a result, a real
        // destination at the world origin is handled the same as an unset one.
        if (new_action.FollowingAction != ECharActions.NOTDEF && new_action.Destination == Vector3.zero)
        {
            new_action.Destination = gameObject.transform.position;
        }

        // The developer console is cleared and the action logged only when this character is the
        // active one.
        if (CCharacterManager.GetActiveCharGO() == gameObject)
        {
            Debug.ClearDeveloperConsole();
            Debug.Log("PerformAction (" + CCharacterManager.GetActiveCharGO() + ") " + new_action.Action + " " + Time.time);
        }

        m_CharType = m_CCharacter.GetCharType();

        //show redish selection ring around enemy when any action is performed
        if (m_CharType == ECharType.TERRORIST)
        {
            // While any terrorist acts, the enemy selection ring is shown. Completion turns it off
            // again for terrorists.
            CCharacterManager.EnableEnemySelRing(true, m_CCharacter); 
        }

        if (m_CharType == ECharType.OPERATOR)
        {
            // During an interrupt, an operator's walk range is hidden. The end-turn button is
            // hidden for every operator action and shown again after the action body.
            if (CTurnManager.IsTurnInterrupted())
            {
                CCharWalkRange.Hide(m_CCharacter);
            }
            CGUIEndTurn.ShowEndTurnButton(false);
        }

        // Cleared here so a delay set during an earlier action does not carry over.
        m_CurrentActionEndDelay = 0.0f;

        // Captured before any yield, so the AP charge at the end follows the turn mode that was
        // active when the action began, even if the mode changes partway through.
        bool started_in_turn_mode = CTurnManager.IsTurnModeActive();
        // Only THROW_GRENADE clears this, which skips the automatic end-of-turn check.
        bool can_autoend_turn_when_done = true;
        float anim_len = 0.0f;
        float speedMultip = 1.0f;
        // Taken before the camera focus wait and the interrupt pause, and the later "Time.time -
        // animStartTime" loops measure from here. For example, with a 1.5 s interrupt pause and
        // anim_len 4, the LAY_MINE loop ends 3.5 s after this point, which is only 2.0 s into the
        // animation.
        float animStartTime = Time.time;
        // Remembers an enemy the player had selected before the action, so it can be selected
        // again at the end.
        CCharacter enemySelectedPreAction = null;
        // Read before the action runs, so INCAPACITATED can choose its fall side from the cover
        // the character was in when hit.
        CCoverEnvelope currCoverEnv = m_CCharMoveComp.GetCurrCoverEnv();
        CCharacter selected_enemy = new_action.TargetCharacter;
        TCharAction action = new_action;

        // Set before the first yield, so an InitAction call made while the camera is still moving
        // already sees this action as underway.
        m_WaitingForActionStart = true;

        CCameraStrategy cam = CCameraManager.GetStrategyCamera();

        if (CGUIActCharPanel.IsPanelVisible())
        {
            CGUIActCharPanel.ToggleActiveCharPanel(false);
        }

        // The selection is cleared for the length of the action. The condition near the end
        // decides whether it is restored.
        if (CCharacterManager.GetSelectedEnemy())
        {
            enemySelectedPreAction = CCharacterManager.GetSelectedEnemy();
            CCharacterManager.SetSelectedEnemy(null, true);
        }

        // Ends any special state, such as overwatch, when a new action starts. OVERWATCH sets it
        // again in its own case.
        m_CCharStateManager.SetCurrentSpecialState(ESpecialStates.NONE);

        // While an enemy action is underway, the turn state is left alone. Otherwise an operator's
        // action marks the player action as underway.
        if (m_CCharacter.IsOperator() && (CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY))
        {
            CTurnManager.InitTurnState(ETurnState.PLR_ACTION_UNDERWAY); 
        }

        //focus camera on char if it's not within viewport or camera is not close to character
        if (action.FocusCameraFirst && m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE && action.Action != ECharActions.WAIT)
        {
            // The focus block runs only when FocusCameraFirst is set, the character is not
            // invisible and the action is not WAIT.
            Vector3 charPos = transform.position;
            bool doFocus = false;

            // During an interrupt, the camera moves only when the character is off-screen.
            // Otherwise it also moves when the destination is away from the screen center or
            // CTools.CharacterInView fails.
            if (CTurnManager.IsTurnInterrupted())
            {
                doFocus = (cam.IsPointInViewport(charPos, false) == false);
            }
            else
            {
                doFocus = (cam.IsPointInViewport(charPos, false) == false) || (cam.IsPointNearScreenCenter(action.Destination) == false) || (CTools.CharacterInView(m_CCharacter) == false);
            }

            if (doFocus)
            {
                cam.Move(charPos, true);
            }

            // The wait also covers a camera that was already moving when no focus was requested.
            while (cam.IsMoving())
            {
                yield return 0;
            }

            // The pivot follows the character only after a focus move that left the character in
            // view.
            if (doFocus && CTools.CharacterInView(m_CCharacter))
            {
                cam.LinkPivotTo(gameObject.GetComponent<CCharacter>().gameObject);
            }
        }

        m_CCharacter.GetIdleStateComponent().DisableIdleState();

        // Every interrupted action except DEAD shows the interrupt text and pauses 1.5 s before
        // its body runs.
        if (CTurnManager.IsTurnInterrupted() && action.Action != ECharActions.DEAD)
        {
            CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_INTERRUPT"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT);
            yield return new WaitForSeconds(1.5f);
        }

        switch (action.Action)
        {
            case ECharActions.WAIT:
                break;
            // The action camera runs only when all of these hold: an operator is moving, it is the
            // last operator with AP, the move costs 2 AP, the action camera probability is not
            // NEVER, no interrupt has locked the camera, and the game runs on a computer or in
            // enhanced graphics mode. Its coroutine is started but not awaited.
            case ECharActions.MOVE:
                //is action camera anim possible
                bool doActionCam = (m_CCharacter.GetCharType() == ECharType.OPERATOR && CCharacterManager.IsLastOperatorWithActionPoints(m_CCharacter) && action.APCost == 2 && CCameraManager.GetActionCamProb() != CCameraManager.EActionCamProb.NEVER && CTurnManager.IsActionCameraLockedByInterrupt() == false && (CTools.PlayedOnComputer() || CLevelInit.IsEnhGFXModeEnabled()));
                if (doActionCam)
                {
                    StartCoroutine(CCameraManager.SwitchToActionCameraWithWait(m_CCharacter, EActionCameraType.RUN, Vector3.zero, string.Empty, 0.3f));
                }

                m_CCharacter.ResetForcedVisMode();

                // The old cover is released before the destination cover is claimed, so a
                // character moving within the same cover envelope gives it up first and then takes
                // it again.
                if (m_CCharMoveComp.GetCurrCoverEnv())
                {
                    m_CCharMoveComp.GetCurrCoverEnv().UnoccupyByCharacter(m_CCharacter);
                }
                if (action.DestCoverEnv)
                {
                    action.DestCoverEnv.OccupyByCharacter(m_CCharacter, action.DestCoverEnvPos);
                }

                m_CCharacter.GetIdleStateComponent().SetIgnoreCurrCoverEnvFacing(false);
                m_CCharStateManager.InitState(ECharStates.MOVING_TO_DEST);
                m_CCharMoveComp.MoveTo(action.Destination, action.DestCoverEnv, action.DestinationDist);
                // Movement is polled once per physics step until it stops, then again while the
                // optional final turn runs.
                while (m_CCharMoveComp.IsMoving())
                {
                    yield return new WaitForFixedUpdate();
                }
                if (action.TurnAfterMove)
                {
                    m_CCharMoveComp.TurnChar(action.DestinationRotation, 0.2f);
                    while (m_CCharMoveComp.IsCharTurning())
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
                // After an interrupted move, DestCoverEnv is cleared, so the action camera lingers
                // 0.7 s instead of the 0.3 s used for a move into cover.
                if (m_CCharMoveComp.CurrentMoveWasInterrupted())
                {
                    action.DestCoverEnv = null;
                }
                cam.LinkPivotTo(null);

                if (doActionCam)
                {
                    CMoveSmoother smoother = CCameraManager.GetLastActionCameraSmoother();
                    if (smoother != null)
                    {
                        smoother.SetUpdateRotation(false);
                    }

                    float waitTime = 0.7f;
                    if (action.DestCoverEnv != null)
                    {
                        waitTime = 0.3f;
                    }

                    yield return new WaitForSeconds(waitTime);
                    CCameraManager.SwitchBackFromActionCamera();
                }

                break;

            // Timeline from the crossfade: the weapon is hidden at 0.5 s and the mine drops at
            // 1.95 s. The code then waits until anim_len - 0.5 has passed since animStartTime,
            // shows the weapon and pauses 0.5 s. Only LAY_MINE marks an inventory item for
            // removal; LAY_REMOTE_MINE removes none.
            case ECharActions.LAY_MINE:
            case ECharActions.LAY_REMOTE_MINE:

                string layMineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.LAY_MINE);
                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[layMineAnim].length;
                gameObject.GetComponent<Animation>().CrossFade(layMineAnim, 0.3f);

                yield return new WaitForSeconds(0.5f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);

                yield return new WaitForSeconds(1.45f);

                // The drop receives an extra damage radius derived from the character's explosives
                // skill.
                float dmgRadiusExt = CCharSkills.GetExplosivesSkillDistanceAdd(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.EXPLOSIVES));

                if (action.Action == ECharActions.LAY_MINE)
                {
                    CMine.DropMine(m_CCharacter, false, dmgRadiusExt);
                    action.ItemToRemoveFromInv = "ProximityMine";
                }
                else //LAY_REMOTE_MINE
                {
                    CMine.DropMine(m_CCharacter, true, dmgRadiusExt);
                }

                while (Time.time - animStartTime < (anim_len - 0.5f))
                {
                    yield return null;
                }

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);

                yield return new WaitForSeconds(0.5f);

                break;

            // Looting takes place 2 s into the animation. The credits are shown and added to the
            // stats, the rest of the animation runs, then the achievement fires and a 1 s pause
            // follows, about anim_len + 1 s in total.
            case ECharActions.LOOT_OBJECT:
                string lootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.LOOT);
                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[lootAnim].length;
                gameObject.GetComponent<Animation>().CrossFade(lootAnim, 0.3f);

                yield return new WaitForSeconds(2.0f);

                // TargetObject must carry a CLootBox. The credit amount it returns is used for
                // both the fly-out text and the stats.
                int credits = action.TargetObject.GetComponent<CLootBox>().LootBox(m_CCharacter);
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("CREDITS_LOOTED") + credits, CGUIFlyOutText.EFlyOutTextType.LOOT_TEXT, 3.0f);

                CStats.AdjValue(EStats.CREDITS_FOUND, credits);

                yield return new WaitForSeconds(anim_len - 2.0f);

                CAchievements.AchievementEventActivated(CAchievements.EAchievement.LOOTER);

                yield return new WaitForSeconds(1.0f);

                break;

            // The character faces the target and hides the weapon after 1 s. After another 1 s,
            // the alarm check runs for terrorists, and after a further anim_len - 5 s the weapon
            // comes back. With anim_len 7, the weapon reappears about 4 s after the crossfade, not
            // counting the siren branch.
            case ECharActions.REACH_FOR_ITEM:
                string reachAnim = CCharAnimDefs.GetAnimName(ECharAnimations.REACH_IN_FRONT);

                m_CCharMoveComp.FaceTarget(action.TargetObject.transform.position, false);
                
                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[reachAnim].length;
                gameObject.GetComponent<Animation>().CrossFade(reachAnim, 0.3f);

                yield return new WaitForSeconds(1.0f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);

                yield return new WaitForSeconds(1.0f);

                if (m_CharType == ECharType.TERRORIST)
                {
                    // Only targets named "alarm1" or "alarm2" count. The siren plays when the
                    // condition flag paired with that name is not true.
                    if (action.TargetObject.name == "alarm1" || action.TargetObject.name == "alarm2")
                    {
                        if (((action.TargetObject.name == "alarm1") && CConditions.IsTrue("Cond_2_2_DisabledAlarmIdx1") == false) ||
                            ((action.TargetObject.name == "alarm2") && CConditions.IsTrue("Cond_2_2_DisabledAlarmIdx2") == false))
                        {
                            CSingleShotAudio.PlaySirenSound();

                            //deactivated for custom 8-mission tutorial
                            if (CLevelInit.IsGeneratedMission() == false)
                            {
                                // Only outside generated missions: after 2 more seconds the
                                // mission ends as OBJECTIVE_FAILED and the end text is shown. The
                                // coroutine then carries on with the rest of the case.
                                yield return new WaitForSeconds(2.0f);
                                CMissionState.MissionDone(EMissionDoneResult.OBJECTIVE_FAILED);
                                CGUIHUD.ShowEndMissionText(true);
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(anim_len-5.0f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);

                break;

            case ECharActions.HEAL:
                string healAnim = string.Empty;
                float showWeaponDelay = 5.5f;

                // The animation is chosen by who is healed: self, an incapacitated target, or a
                // standing target. For a standing target the crouch heal is used and the weapon
                // stays hidden for 4 s instead of 5.5 s.
                if (action.TargetCharacter == m_CCharacter)
                {
                    healAnim = CCharAnimDefs.GetAnimName(ECharAnimations.HEAL_SELF);
                }
                else if (action.TargetCharacter.GetCharState() == ECharStates.INCAPACITATED)
                {
                    healAnim = CCharAnimDefs.GetAnimName(ECharAnimations.HEAL);
                }
                else
                {
                    healAnim = CCharAnimDefs.GetAnimName(ECharAnimations.HEAL_CROUCH);
                    showWeaponDelay = 4.0f;
                }
                
                if (action.TargetCharacter != m_CCharacter)
                {
                    m_CCharMoveComp.FaceTarget(action.TargetCharacter.GetChestPos(), false);
                }

                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[healAnim].length;
                gameObject.GetComponent<Animation>().CrossFade(healAnim, 0.3f);

                // The medkit is removed only on the completion path after the switch, so a
                // coroutine stopped or exited before then keeps the item.
                action.ItemToRemoveFromInv = "Medkit";

                // Healing another character: after 2 s the weapon is hidden for showWeaponDelay
                // seconds, then the code waits until anim_len - 0.5 has passed since
                // animStartTime. Healing oneself waits the full anim_len.
                if (action.TargetCharacter != m_CCharacter)
                {
                    yield return new WaitForSeconds(2.0f);

                    m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);

                    yield return new WaitForSeconds(showWeaponDelay);

                    m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);

                    while (Time.time - animStartTime < (anim_len-0.5f))
                    {
                        yield return null;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(anim_len);
                }

                // Health is applied only after the animation waits, using the healer's medical
                // skill, not the target's.
                action.TargetCharacter.HealOperator((int)CCharSkills.GetHealAmount(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL)), false);
                // The chance that this action costs no AP, rolled on the completion path.
                action.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL), CCharSkills.ECharSkills.MEDICAL);

                if (m_CCharacter.GetCharType() == ECharType.OPERATOR)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.MEDIC);
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.MASTER_MEDIC);
                }

                if (m_CCharacter != action.TargetCharacter)
                {
                    yield return new WaitForSeconds(1.0f);
                }

                break;

            // TargetCharacter must be set even when the character uses morphine on itself, because
            // FaceTarget reads its chest position.
            case ECharActions.USE_MORPHINE:
                string morphineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.MORPHIN);

                if (m_CCharacter.GetMovementComponent().IsStanding())
                {
                    morphineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.MORPHIN);
                }
                else
                {
                    morphineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.MORPHIN_CROUCH);
                }

                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[morphineAnim].length;

                m_CCharMoveComp.FaceTarget(action.TargetCharacter.GetChestPos(), false);

                gameObject.GetComponent<Animation>().CrossFade(morphineAnim, 0.3f);

                // Same medical-skill free-action chance as HEAL. The item is removed on
                // completion.
                action.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL), CCharSkills.ECharSkills.MEDICAL);
                action.ItemToRemoveFromInv = "Morphine";

                // The weapon is hidden from 2 s to 7 s into the animation. The code then waits
                // until anim_len - 0.5 since animStartTime, heals, and pauses 1 s.
                yield return new WaitForSeconds(2.0f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);

                yield return new WaitForSeconds(5.0f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);

                while (Time.time - animStartTime < (anim_len - 0.5f))
                {
                    yield return null;
                }

                action.TargetCharacter.HealOperator((int)CCharSkills.GetHealAmount(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL)), true);

                yield return new WaitForSeconds(1.0f);

                break;

            // An operator under fire gets its ring forced. The matching Refresh after the shot
            // restores it.
            case ECharActions.SHOOT:
                if (selected_enemy.GetCharType() == ECharType.OPERATOR)
                {
                    selected_enemy.GetCharRing().ForceRingType(CCharRing.ECharRingType.OPERATOR_UNDER_FIRE);
                }
                // Outside interrupts, enemy detection is switched off while the shot plays and
                // switched back on afterwards. During interrupts, detection is left as it is and
                // the shooter's ring is forced to its active type instead.
                if (CTurnManager.IsTurnInterrupted() == false)
                {
                    CCharSenses.SetEnemyDetectionActive(false);
                }

				if (CTurnManager.IsTurnInterrupted())
                {
                    if (m_CCharacter.IsOperator())
                    {
                        m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.OPERATOR_ACTIVE);
                    }
                    else
                    {
                        m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.ENEMY_ACTIVE);
                    }
				}                

                // Started through this manager rather than the shoot component, so the
                // StopAllCoroutines in InitAction also ends it.
                Coroutine shootCor = StartCoroutine(m_CCharActionShoot.PeformAction(m_CCharacter, m_CCharMoveComp.GetCurrCoverEnv(), action, selected_enemy));
                yield return shootCor;
                
                // After an interrupt shot, a terrorist target's selection revealer is turned off
                // and the shooter's ring is refreshed.
                if (CTurnManager.IsTurnInterrupted())
                {
					if (selected_enemy.IsTerrorist())
					{
						selected_enemy.GetSelectionRevealer().isActive = false;
					}
                    m_CCharacter.GetCharRing().Refresh(false, false);
                }

                if (CTurnManager.IsTurnInterrupted() == false)
                {
                    CCharSenses.SetEnemyDetectionActive(true);
                }

                if (selected_enemy.IsOperator())
                {
                    selected_enemy.GetCharRing().Refresh(true, false);
                }

                break;

            // A grenade throw turns off the automatic end-of-turn check, even when it leaves the
            // operator with 0 AP.
            case ECharActions.THROW_GRENADE:
                Coroutine throwGrenadeCor = StartCoroutine(m_CCharActionThrowGrenade.PeformAction(m_CCharacter, m_CCharMoveComp.GetCurrCoverEnv(), action));
                yield return throwGrenadeCor;
                
                if (m_CCharacter.GetCharType() == ECharType.OPERATOR)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.GRENADE_LOVER);
                }

                can_autoend_turn_when_done = false;

                break;

            // The silencer cases finish without yielding, so their completion path runs in the
            // same frame.
            case ECharActions.ATTACH_SILENCER:
                m_CCharacter.GetWeaponManagerComponent().AttachSilencer(true);
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_SILENCER_ON"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT);
                break;
            case ECharActions.DETACH_SILENCER:
                m_CCharacter.GetWeaponManagerComponent().AttachSilencer(false);
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_SILENCER_OFF"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT);
                break;

            // The stealth target is set only for operators, but it is cleared for every character
            // once the knife attack coroutine ends.
            case ECharActions.KNIFE_ATTACK:
                if (m_CharType == ECharType.OPERATOR)
                {
                    CCharacterManager.SetActCharStealthTargetChar(action.TargetCharacter);
                }
                Coroutine knifeAttackCor = StartCoroutine(m_CCharActionKnifeAttack.PeformAction(m_CCharacter, action.TargetCharacter, action.FixedProbability));
                yield return knifeAttackCor;
                CCharacterManager.SetActCharStealthTargetChar(null);
                break;

            case ECharActions.RELOAD:
                // The reload audio runs on the weapon manager, outside this manager's coroutines,
                // so the StopAllCoroutines calls in InitAction do not stop it.
                m_CCharacter.GetWeaponManagerComponent().StartCoroutine(m_CCharacter.GetWeaponManagerComponent().InitReloadAudio());
                Coroutine reloadCor = StartCoroutine(m_CCharActionReload.PeformAction(m_CCharacter, m_CCharMoveComp.GetCurrCoverEnv()));
                yield return reloadCor;

                // After the reload, the current level's script, if it has one, is notified.
                CLevelSpecificLogic levelSpecificLogic = CLevelSpecificLogic.GetScriptForCurrentLevel();

                if (levelSpecificLogic != null)
                {
                    levelSpecificLogic.OnCharacterReloadsWeapon(m_CCharacter);
                }

                break;

            // The animation is chosen by stance, and the coroutine waits for its full length.
            case ECharActions.COVERING_FROM_GRENADE:

                string coverAnim = string.Empty;
                
                if (m_CCharMoveComp.IsStanding())
                {
                    coverAnim = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_COVER_STAND);
                }
                else
                {
                    coverAnim = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_COVER_CROUCH);
                }

                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[coverAnim].length;

                gameObject.GetComponent<Animation>().CrossFade(coverAnim, 0.3f);

                yield return new WaitForSeconds(anim_len);

                break;

            case ECharActions.INCAPACITATED:
                string incapAnim = string.Empty;
                string incapAnimLoop = string.Empty;
                string incapAnimReturn = string.Empty;
                // True when the character is being put into this state during a game load. In that
                // case the turns-till-death countdown is not reset.
                bool isSettingAtGameLoad = (m_CCharacter.GetForcedInitState() == ECharStates.INCAPACITATED);
                
                // The character is stopped and switched into the incapacitated state before any
                // animation, so the HUD refreshes below see the new state.
                m_CCharMoveComp.StopChar(true);
                m_CCharStateManager.InitState(ECharStates.INCAPACITATED);

                if (m_CharType == ECharType.OPERATOR)
                {
                    CGUIHUD.RefreshNextCharButtVisibility();
                    if (CCharacterManager.GetActiveCharGO() == gameObject)
                    {
                        CCharWalkRange.Hide(m_CCharacter);
                    }
                }

                // A standing character uses the stand set. A crouching one falls right or left,
                // chosen at random with even odds from Random.value, unless a left corner duck
                // cover forces left or a right corner duck cover forces right.
                if (m_CCharMoveComp.IsStanding())
                {
                    incapAnim = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_STAND_ENTER);
                    incapAnimLoop = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_STAND_LOOP);
                    incapAnimReturn = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_STAND_RETURN);
                }
                else
                {
                    bool fallRight = (Random.value >= 0.5f) ? true : false;
                    if (currCoverEnv)
                    {
                        ECoverEnvelopeType envType = currCoverEnv.GetEnvelopeType();
                        if (envType == ECoverEnvelopeType.CET_LEFTCORNER_DUCK)
                        {
                            fallRight = false;
                        }
                        else if (envType == ECoverEnvelopeType.CET_RIGHTCORNER_DUCK)
                        {
                            fallRight = true;
                        }
                    }

                    if (fallRight)
                    {
                        incapAnim = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_RIGHT_ENTER);
                        incapAnimLoop = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_RIGHT_LOOP);
                        incapAnimReturn = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_RIGHT_RETURN);
                    }
                    else
                    {
                        incapAnim = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_LEFT_ENTER);
                        incapAnimLoop = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_LEFT_LOOP);
                        incapAnimReturn = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_LEFT_RETURN);
                    }
                }

                // The return animation is stored so RETURN_FROM_INCAPACITATED can play the one
                // that matches this fall.
                m_CCharAnimComp.SetReturnFromIncapAnim(incapAnimReturn);
                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[incapAnim].length;

                speedMultip = 0.8f;
                // The enter animation plays at 0.8 speed, so its real duration is anim_len / 0.8.
                m_CCharAnimComp.gameObject.GetComponent<Animation>()[incapAnim].speed = speedMultip;
                gameObject.GetComponent<Animation>().CrossFade(incapAnim, 0.3f);

                // An incapacitation during the player's turn puts the turn back to waiting, and
                // the next operator is selected if this one was active.
                if ((CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION) || 
                    (CTurnManager.GetCurrState() == ETurnState.PLR_ACTION_UNDERWAY))
                {
                    //in case the last operator decides to commit suicide
                    CTurnManager.InitTurnState(ETurnState.WAITING_FOR_PLR_ACTION);

                    if (CCharacterManager.GetActiveCharGO() == gameObject)
                    {
                        CCharacterManager.SelectNextOperator(1.0f);
                    }
                }

                // Starts the countdown from the difficulty setting and shows it.
                if (isSettingAtGameLoad == false)
                {
                    int turnsTillDeath = CDifficultySettings.GetTurnsTillDeath();
                    m_CCharDataComp.SetTurnsBeforeDies(turnsTillDeath);
                    CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("TURNS_BEFORE_DEATH") + " " + turnsTillDeath, CGUIFlyOutText.EFlyOutTextType.WARNING, 3.0f);
                }

                CGUIHUD.RefreshOperatorButtons();

                // The wait ends 0.3 s before the slowed enter animation finishes, letting the loop
                // crossfade overlap it. With anim_len 2.4 the wait is 2.4 / 0.8 - 0.3 = 2.7 s.
                yield return new WaitForSeconds(((1.0f*anim_len) / speedMultip) + -0.3f) ;

                // The loop animation also plays at 0.8 speed.
                speedMultip = 0.8f;
                m_CCharAnimComp.gameObject.GetComponent<Animation>()[incapAnimLoop].speed = speedMultip;
                gameObject.GetComponent<Animation>().CrossFade(incapAnimLoop, 0.3f);

                gameObject.GetComponent<CCharRing>().Refresh(false, false);
                
                //if no operator is left able to act
                if (CCharacterManager.GetActiveOperatorsCount() == 0 && CLevelInit.GetMissionDoneState() == EMissionDoneResult.NONE)
                {
                    // When no operator can act and no mission result has been set yet, the mission
                    // fails here. The yield break skips every completion step after the switch,
                    // including clearing m_WaitingForActionStart.
                    CMissionState.MissionDone(EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED);
                    CGUIHUD.ShowEndMissionText();
                    yield break;
                }

                break;

            case ECharActions.RETURN_FROM_INCAPACITATED:
                // The character returns to idle with 0 AP and the death countdown cleared to -1.
                // For operators, the incapacitation count in the stats goes up by one.
                m_CCharStateManager.InitState(ECharStates.IDLE);
                if (m_CharType == ECharType.OPERATOR)
                {
                    CGUIHUD.RefreshNextCharButtVisibility();
                    CStats.AdjValue(EStats.OPERATORS_TIMES_INCAPACITATED, 1);
                }

                m_CCharDataComp.SetAP(0); //remove all ap after incapacitation
                // Uses the animation name stored by the last INCAPACITATED action, so that action
                // must have run on this character first.
                string returnAnim = m_CCharAnimComp.GetReturnFromIncapAnim();

                m_CCharDataComp.SetTurnsBeforeDies(-1);
                
                anim_len = m_CCharAnimComp.gameObject.GetComponent<Animation>()[returnAnim].length;

                speedMultip = 2.0f;
                m_CCharAnimComp.gameObject.GetComponent<Animation>()[returnAnim].speed = speedMultip;
                gameObject.GetComponent<Animation>().CrossFade(returnAnim, 0.3f);

                // The return animation plays at double speed, so with anim_len 3 the wait is 3 / 2
                // + 0.2 = 1.7 s.
                yield return new WaitForSeconds(((1.0f*anim_len) / speedMultip) + 0.2f);

                gameObject.GetComponent<CCharRing>().Refresh(true, false);
                gameObject.GetComponent<CCharRing>().RefreshAPRing();

                // The speech key is built from the character's name as given by CCharacterManager.
                CSpeech.PlaySpeech("ingame_talk_revived_" + CCharacterManager.GetNameForGO(gameObject, true));

                break;

            case ECharActions.DEAD:
                // Set only when this death is the first operator death. It delays the end-mission
                // text until input has been re-enabled.
                bool toggleMissionEndMenu = false;
                
                m_CCharMoveComp.StopChar(true);
                m_CCharStateManager.InitState(ECharStates.DEAD);

                if (m_CharType == ECharType.OPERATOR)
                {
                    // Only the first operator to die fails the mission, disables input and centers
                    // the camera on the active character. Later operator deaths skip this block.
                    if (CCharacterManager.GetFirstDeadOperator() == null)
                    {
                        CCharacterManager.SetFirstDeadOperator(m_CCharacter);
                        CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);
                        CMissionState.MissionDone(EMissionDoneResult.FAIL_OPERATOR_KILLED);
                        CInput.EnableNGUIButtons(false);
                        CInput.EnableSceneTouchControls(false);
                        toggleMissionEndMenu = true;
                    }
                    
                    CGUIHUD.RefreshNextCharButtVisibility();

                    // With no operators left, the team-killed hint is shown. Otherwise the
                    // man-down speech plays, but only if some operator is still not incapacitated.
                    int operatorsLeft = CCharacterManager.GetLivingCharsCount(ECharType.OPERATOR);

                    if (operatorsLeft == 0)
                    {
                        CGUITutorialHints.ShowTutorialHint("TEAM_KILLED");
                    }
                    else
                    {
                        CCharacter tmpChar = CCharacterManager.GetNonIncapacitatedOperatorChar();
                        if (tmpChar)
                        {
                            CSpeech.PlaySpeech("ingame_talk_man_down_" + CCharacterManager.GetNameForGO(gameObject.gameObject, true));
                        }
                    }
                }
                else
                {
                    //enemy killed
                    CCharacterManager.RemoveTerroristFromGlobVis(m_CCharacter);
                    // Enemy deaths remove the terrorist from global visibility and count toward
                    // the kill stats.
                    CStats.AdjValue(EStats.OPERATORS_ENEMIES_KILLED_TOTAL, 1);
                }
                
                // Visual and movement cleanup before the ragdoll: no blob shadow, normal visual
                // mode, idle and shoot coroutines stopped, movement halted.
                m_CCharacter.DestroyBlobShadow();

                //eliminate rendering of char model if char was invisible
                if (m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.NORMAL)
                {
                    m_CCharacter.SetCharacterVisualMode(ECharVisualMode.NORMAL);
                }

                m_CCharacter.GetIdleStateComponent().StopAllCoroutines();
                m_CCharacter.GetCharActionShootComponent().StopAllCoroutines();
                m_CCharMoveComp.StopChar(true);

                // Flags the character for its death ragdoll. This flag is the only signal this
                // code gives for it.
                m_CCharacter.m_deathRagdollPending = true;

                // The cover is released so other characters can occupy it.
                CCoverEnvelope cover_env = m_CCharacter.GetMovementComponent().GetCurrCoverEnv();
                if (cover_env != null)
                {
                    cover_env.UnoccupyByCharacter(m_CCharacter);
                }

                CKillTrigger.CheckCharKillAll(m_CCharacter);
                
                gameObject.GetComponent<Collider>().enabled = false;
                
                // After the first operator death, input stays off for 4 s, then comes back and the
                // end-mission text is shown.
                if (toggleMissionEndMenu)
                {
                    yield return new WaitForSeconds(4.0f);
                    CInput.EnableNGUIButtons(true);
                    CInput.EnableSceneTouchControls(true);
                    CGUIHUD.ShowEndMissionText();
                }
                m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.HIDDEN);

                // In the active basic bootcamp tutorial, the death of the object named
                // "Terrorist3" advances the tutorial.
                if ((CLevelInit.IsLevelBasicBootcamp() && CTutorial.IsActive()) && (gameObject.name == "Terrorist3"))
                {
                    CTutorial.NextTutorialStep();
                }

                // When a terrorist dies and the active character has exactly 1 AP left, the camera
                // re-centers on the active character after 1 s.
                if ((m_CharType == ECharType.TERRORIST) && (CCharacterManager.GetActiveCharAP() == 1))
                {
                    yield return new WaitForSeconds(1.0f);
                    CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);
                }

                break;

            case ECharActions.IDLE:
                 break;

            case ECharActions.OVERWATCH:
                 // Overwatch spends whatever AP is left by adjusting by the negative of the
                 // current amount. The action's own APCost is still charged on completion in turn
                 // mode.
                 m_CCharDataComp.AdjustCurrAP(-m_CCharDataComp.GetCurrAP());
                 m_CCharStateManager.SetCurrentSpecialState(ESpecialStates.OVERWATCH);
                 break;

            default:
                // Kinds not listed end the coroutine here. None of the completion steps below run
                // for them, including clearing m_WaitingForActionStart and m_ActionRuns.
                yield break;
        }

        // From here on, InitAction accepts a new non-interrupting action. This is also what lets
        // the follow-up action below pass that guard.
        m_WaitingForActionStart = false;

        // Items marked during the action body, the proximity mine, medkit and morphine, are
        // removed only here.
        if (!string.IsNullOrEmpty(action.ItemToRemoveFromInv))
        {
            m_CCharacter.GetInventoryComponent().DestroyItem(action.ItemToRemoveFromInv);
        }

        // Shown again for every character type, although it was hidden only for operators.
        CGUIEndTurn.ShowEndTurnButton(true);

        // The follow-up copies only the kind, APCost, TargetCharacter and TargetObject, so
        // Destination and similar fields start at their defaults. It goes to the active
        // character's manager, which may belong to a different character. Because of the yield
        // break, this action's AP charge, idle restore and turn-state reset are skipped, so a 2-AP
        // MOVE followed by SHOOT is charged 2 AP once, when the shoot completes.
        if (action.FollowingAction != ECharActions.NOTDEF)
        {
            TCharAction following_action = new TCharAction();
            following_action.Action = action.FollowingAction;
            following_action.FollowingAction = ECharActions.NOTDEF;
            following_action.APCost = action.APCost;
            following_action.TargetCharacter = action.TargetCharacter;
            following_action.TargetObject = action.TargetObject;

            CCharacterManager.GetActiveCharActionManagerComp().InitAction(following_action);
            yield break;
        }

        if (CGameEvents.IsExtEventActive())
        {
            //do not finalize the action directly if an event is happening at the moment,
            //because this can interfere with the current event action
            yield break;
        }

        // Clears the ignore-cover-facing flag that was set elsewhere while the character was
        // turned away.
        if (m_HasTurnedFromEnvDefRotation)
        {
            m_CCharacter.GetIdleStateComponent().SetIgnoreCurrCoverEnvFacing(false);
        }

        // Dead and incapacitated characters keep their state. Everyone else goes back to idle.
        if ((m_CCharStateManager.GetCharState() != ECharStates.DEAD) && (m_CCharStateManager.GetCharState() != ECharStates.INCAPACITATED))
        {
            m_CCharStateManager.InitState(ECharStates.IDLE);
            m_CCharacter.GetIdleStateComponent().InitIdleState();
        }

        // Mirrors the transition made at the start of the action, unless an enemy action is
        // underway.
        if (m_CCharacter.IsOperator() && (CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY))
        {
            CTurnManager.InitTurnState(ETurnState.WAITING_FOR_PLR_ACTION); 
        }

        // For example, with ZeroAPCostProb 0.25, Random.value falls below it about a quarter of
        // the time, and then APCost becomes 0 so no AP is charged.
        if (action.ZeroAPCostProb > 0.0f && Random.value < action.ZeroAPCostProb)
        {
            action.APCost = 0;
            CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("AP_FREE_ACTION"), CGUIFlyOutText.EFlyOutTextType.WARNING, 3.0f);
        }

        // True when an operator acts during an interrupt while the turn state still shows a player
        // action underway. AP is not charged in that case.
        bool operatorInterruptsInHisTurn = CTurnManager.IsTurnInterrupted() && m_CCharacter.GetCharType() == ECharType.OPERATOR && CTurnManager.GetCurrState() == ETurnState.PLR_ACTION_UNDERWAY;
        
        //the AP cost of the action is subtracted at the end of the action
        if (started_in_turn_mode == true)
        {
            // AP is charged only for actions that began in turn mode, have a non-zero cost and are
            // not such an operator interrupt.
            if (action.APCost != 0 && !operatorInterruptsInHisTurn)
            {
                m_CCharDataComp.AdjustCurrAP(-action.APCost, true);
            }
        }
        m_CCharacter.RefreshCharConditions();

        // Honors the delay set during the action before the camera returns.
        if (m_CurrentActionEndDelay > 0.0f)
        {
            yield return new WaitForSeconds(m_CurrentActionEndDelay);
        }

        // Waits until the camera has finished interpolating back from any action camera.
        Coroutine interpCamRetCor = StartCoroutine(CCameraManager.InterpolateBackFromActionCamera());
        yield return interpCamRetCor;

        CCharacterManager.SetActCharStealthTargetChar(null);

        // After a non-grenade action, an operator left with 0 AP gets the automatic end-of-turn
        // check after a 1 s pause.
        if (can_autoend_turn_when_done)
        {
            if ((m_CCharacter.GetCharType() == ECharType.OPERATOR) && (m_CCharDataComp.GetCurrAP() == 0))
            {
                yield return new WaitForSeconds(1.0f);
                CTurnManager.CheckForTurnAutoEnd(0);
            }
        }

        if (m_CharType == ECharType.TERRORIST)
        {
            CCharacterManager.EnableEnemySelRing(false);
        }

        // Waits for any turn still running before marking the action finished.
        while (m_CCharMoveComp.IsCharTurning())
        {
            yield return new WaitForFixedUpdate();
        }

        CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();

        // Cleared before the interrupt wait and the UI steps below, so ActionRuns reports false
        // while those still run.
        m_ActionRuns = false;

        bool wasInterrupted = false;
        if (CTurnManager.IsTurnInterrupted())
        {
            wasInterrupted = true;
            // The wait below is capped at 100 steps of 0.1 s, about 10 s, in case the strategy
            // camera keeps moving.
            int loopCounter = 0;

            //if the yield time for WaitForSeconds below is too low (i.e. 0.05) 
            //the yield is skipped for one frame, and the EnableInterruptMode called directly afterwards
            //eradicates the action camera
            do
            {
                yield return new WaitForSeconds(0.1f);
                loopCounter++;
            }
            while (CCameraManager.GetStrategyCamera().IsMoving() && loopCounter < 100);

            // Interrupt mode is switched off only after the camera wait.
            CTurnManager.EnableInterruptMode(false);
        }

        // Terrorists pause 0.5 s. A terrorist death then fires the enemy-removed evaluation.
        if (m_CCharacter.IsTerrorist())
        {
            yield return new WaitForSeconds(0.5f);

            if (action.Action == ECharActions.DEAD)
            {
                CEnemyRemovedEvent.Evaluate();
            }
        }

        // The walk range is shown again only for a living, non-incapacitated operator, outside
        // interrupts and cutscenes.
        if (m_CharType == ECharType.OPERATOR && !wasInterrupted
            && m_CCharacter.GetCharState() != ECharStates.DEAD && m_CCharacter.GetCharState() != ECharStates.INCAPACITATED
            && !CCutscenesManager.IsCutsceneModeActive())
        {
            CCharWalkRange.Show(m_CCharacter);
        }

        // A dialog queued while the action ran plays now, with its stored instigator.
        string dialog = CGUICharIngameTalk.GetDialogWaitingToBePlayed();

        if (!string.IsNullOrEmpty(dialog))
        {
            CGUICharIngameTalk.PlayDialog(dialog, CGUICharIngameTalk.GetDialogToBePlayedInstigGO());
        }

        // The pre-action enemy selection comes back only for the active operator, when it still
        // has AP and the enemy is not dead.
        if ((m_CharType == ECharType.OPERATOR) && enemySelectedPreAction && (CCharacterManager.GetActiveCharGO() == gameObject) && (CCharacterManager.GetActiveCharAP() > 0) && (enemySelectedPreAction.GetCharState() != ECharStates.DEAD))
        {
            CCharacterManager.SetSelectedEnemy(enemySelectedPreAction, false);
        }

		// Turns off the target's selection revealer for every action that had a target.
		if (selected_enemy)
        {
            selected_enemy.GetSelectionRevealer().isActive = false;
        }

		// The visible-enemy buttons are rebuilt last, after deaths, selection changes and
		// visibility changes have all been applied.
		CGUIEnemyButton.RefreshVisibleEnemiesInfo();
    }

    public ECharActions GetCurrentAction() { return m_CurrentAction; }

    /// <summary>
    /// True from the first step of PerformAction until late in its completion path. See
    /// m_ActionRuns for the exits that leave it set.
    /// </summary>
    public bool ActionRuns() { return m_ActionRuns; }

    /// <summary>
    /// Read at the end of each action to decide whether the idle ignore-cover-facing flag must be
    /// cleared.
    /// </summary>
    public void SetHasTurnedAwayFromEnvDefRot(bool hasTurned) { m_HasTurnedFromEnvDefRotation = hasTurned; }

    public bool GetHasTurnedAwayFromEnvDefRot() { return m_HasTurnedFromEnvDefRotation; }

    /// <summary>
    /// Intended to be called while an action runs. The next PerformAction resets it to 0.
    /// </summary>
    public void SetCurrActionEndDelay(float delay) { m_CurrentActionEndDelay = delay; }

    /// <summary>
    /// Builds a TCharAction from the arguments, with no follow-up, zero AP, no target and a zero
    /// destination by default. A zero destination combined with a follow-up is replaced by the
    /// current position. The bool from InitAction is discarded, so callers cannot tell whether the
    /// action was refused.
    /// </summary>
    public void CreateAndInitAction(ECharActions action, ECharActions followUpAction = ECharActions.NOTDEF, int APcost = 0, CCharacter targetChar = null, Vector3 destination = default(Vector3), float destinationDist = 0.0f)
    {
        TCharAction tAction = new TCharAction();
        tAction.Action = action;
        tAction.FollowingAction = followUpAction;
        tAction.APCost = APcost;
        tAction.TargetCharacter = targetChar;
        tAction.Destination = destination;
        tAction.DestinationDist = destinationDist;

        InitAction(tAction);
    }
}
