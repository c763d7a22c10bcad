/*
 * Runs the turn cycle between the player's operators and the computer-controlled terrorists. One
 * scene instance, stored in a static field by Awake, owns the coroutines, while the turn number,
 * turn state and flags are static and reached through static methods, so those methods need an
 * instance to exist. EndTurn guards against re-entry and starts EndTurnCor. That coroutine either
 * opens a new operator turn, or plays out the enemy turn through CComputerBrain and then calls
 * EndTurn again to hand control back. Interrupt mode pauses the acting character and locks the
 * action camera for a short time after it ends.
 */
using UnityEngine;
using System.Collections;

public class CTurnManager : MonoBehaviour
{
    /// <summary>
    /// Set only by EnableInterruptMode and read through IsTurnInterrupted.
    /// </summary>
    private       bool           m_TurnInterrupted                      = false;
    /// <summary>
    /// Raised by InterruptActionCameraTimeout; cleared when that timeout runs out or when a pass of
    /// EndTurnCor completes.
    /// </summary>
    private       bool           m_InterruptActionCameraLock            = false;

    /// <summary>
    /// Event trigger checked when the operator turn ends, kept until its check succeeds.
    /// </summary>
    private       CEventTrigger  m_EventTrigToBeRunAtOpTurnEnd          = null;

    private const bool           c_VisibleEnemyEnablesTurnMode          = false;
    private static CTurnManager  s_Instance                             = null;

    /// <summary>
    /// When false, EndTurnCor skips the turn cycle and just returns to waiting for the player.
    /// </summary>
    private static bool          s_TurnModeActive                       = true;
    
    /// <summary>
    /// Static like the other turn state; InitTurnState is the usual way to change it, because it
    /// also updates the next-turn button.
    /// </summary>
    private static ETurnState    m_CurrentTurnState                     = ETurnState.ENM_ACTION_UNDERWAY;
    private static int           s_CurrentTurn                          = 0;
    /// <summary>
    /// Blocks a second EndTurn while a pass of EndTurnCor is running.
    /// </summary>
    private static bool          s_TurnEndInProgress                    = false;
    /// <summary>
    /// Lets the first operator turn skip the save and the turn announcement.
    /// </summary>
    private static bool          s_FirstPlayerTurnInited                = false;


    private void  Awake ()
    {
        s_Instance = this;
    }


    /// <summary>
    /// Turn mode and the current turn state keep their values across this reset.
    /// </summary>
    public static void  ResetStatVars ()
    {
        s_CurrentTurn           = 0;
        s_Instance              = null;
        s_TurnEndInProgress     = false;
        s_FirstPlayerTurnInited = false;
    }
    
    
    /// <summary>
    /// Updates the UI for the state being entered and then stores it; the next-turn button is
    /// switched on only for WAITING_FOR_PLR_ACTION.
    /// </summary>
    public static void  InitTurnState (ETurnState new_state)
    {
        switch (new_state)
        {
            case ETurnState.ENM_ACTION_UNDERWAY:

                CCharacterManager.HideUnseenEnemyGhostOverlays ();

                CGUIEndTurn.ToggleNextTurnButton (false, true);
                break;

            case ETurnState.PLR_ACTION_UNDERWAY:

                CGUIEndTurn.ToggleNextTurnButton (false, true);
                break;

            case ETurnState.WAITING_FOR_PLR_ACTION:
                
                CGUIEndTurn.ToggleNextTurnButton (true, true);
                break;
        }

        m_CurrentTurnState = new_state;
    }

    public static ETurnState  GetCurrState ()    
    {
        return m_CurrentTurnState;
    }
        

    /// <summary>
    /// Does nothing while an in-game talk or a cutscene is playing or while another turn end is
    /// running.
    /// </summary>
    public static void  EndTurn (bool force_plr_turn = false, float delay = 0)
    {
        if (CGUICharIngameTalk.IsActive ())
            return;

        if (s_TurnEndInProgress)
            return;

        if (CCutscenesManager.IsCutsceneModeActive ())
            return;

        // The operator-turn-end events fire before the flag is raised.
        CTurnBasedEvent.ActivateTurnBasedInit (s_CurrentTurn, ETurnProgressTime.OPERATOR_TURN_END);

        s_TurnEndInProgress = true;

        s_Instance.EndTurnLoc (force_plr_turn, delay);
    }


    private void  EndTurnLoc (bool force_plr_turn, float delay)
    {
        // Stopping every coroutine on this instance first means a new turn end replaces any pass
        // still waiting, and it also stops a running interrupt camera timeout.
        StopAllCoroutines ();
        StartCoroutine (EndTurnCor (force_plr_turn, delay));
    }


    private IEnumerator  EndTurnCor (bool force_plr_turn, float delay)
    {
        // there are no operators left
        if (CCharacterManager.GetActiveOperatorsCount () == 0 || CLevelInit.GetMissionDoneState () != EMissionDoneResult.IN_PROGRESS)
            yield break;

        CLevelInit.RefreshTimePlayedStat ();

        if (delay > 0)
        {
            // A positive delay postpones everything after the stat refresh; CGrenade passes one
            // second through CheckForTurnAutoEnd.
            yield return new WaitForSeconds (delay);
        }


        CGUIEndTurn.ToggleEndTurnButtBlinking (false);

        if (CGUIActCharPanel.IsPanelVisible ())
            CGUIActCharPanel.ToggleActiveCharPanel (false, 0);

        if (CCharacterManager.GetSelectedEnemy ())
        {
            CCharacterManager.SetSelectedEnemy (null);
        }

        if (s_TurnModeActive)
        {
            // A new operator turn starts when the tutorial is active below stage 4, when the
            // caller forces it, when the enemy has just acted, or when the state is DUMMY;
            // otherwise the operators' turn is ending and the enemy turn runs.
            if (  (CTutorial.IsActive () && CTutorial.GetCurrTutorialStage () < 4) || 
                  force_plr_turn                               ||
                  m_CurrentTurnState == ETurnState.ENM_ACTION_UNDERWAY       ||
                  m_CurrentTurnState == ETurnState.DUMMY                        )
            {
                CCharacterManager.ResetSpecialStates (ECharType.OPERATOR);

                CCharacterManager.CheckSpawnEnts();

                CCharacterManager.DecreaseIsShakenCounters();

                // The turn number increases only here, when an operator turn begins.
                s_CurrentTurn ++;

                CTurnBasedEvent.ActivateTurnBasedInit (s_CurrentTurn, ETurnProgressTime.OPERATOR_TURN_START);

                CValueStorage.Adjust();

                CStats.AdjValue (EStats.TURNS_PLAYED, s_CurrentTurn, 0.0f, string.Empty, false);

                m_CurrentTurnState = ETurnState.CHANGING_STATES;

                InitTurnState (ETurnState.WAITING_FOR_PLR_ACTION);

                ResetAPs ();

                // From the second operator turn on, the game is saved and the turn announcement is
                // shown for 1.5 s.
                if (s_FirstPlayerTurnInited)
                {
                    CSaveGame.Save ();

                    CGUIEndTurn.ShowTurnAnnouncement (true);

                    yield return new WaitForSeconds (1.5f);
                }

                else
                {
                    s_FirstPlayerTurnInited = true;
                }

                // A character whose death countdown has run out ends this pass early: the camera
                // pans to it, waits 1.5 s, starts its death action and clears the flags, skipping
                // operator selection and the UI refresh below.
                CCharacter dyingChar = CCharacterManager.CheckDeathCountdowns ();

                if (dyingChar)
                {
                    CCameraManager.GetStrategyCamera ().Move (dyingChar.gameObject.transform.position);

                    while (CCameraManager.GetStrategyCamera ().IsMoving ())
                    {
                        yield return null;
                    }

                    yield return new WaitForSeconds (1.5f);

                    dyingChar.GetActionManagerComponent ().CreateAndInitAction (ECharActions.DEAD);

                    s_Instance.m_InterruptActionCameraLock = false;
                    s_TurnEndInProgress = false;

                    yield break;
                }


                CCharacterManager.SelectOperatorForNextTurn ();

                CGUIEnemyButton.ShowTargetButtons (true);

                CGUIEnemyButton.RefreshVisibleEnemiesInfoDelayed (0.5f);

                CCharacterManager.RefreshAllOperatorRings ();

                CCharWalkRange.Show (CCharacterManager.GetActiveChar ());

                CCharFloatName.RefreshLabels();
                
                CGUIEndTurn    .ShowEndTurnButton (true);

                CCameraManager.GetStrategyCamera ().CenterTo (CCharacterManager.GetActiveCharGO ().transform.position);

                CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar ();

                CGUIHUD.RefreshOperatorButtons ();

                CMortarExplosion.EvaluateMortarExplosions ();

                CLevelBoundingBox.Update ();

                // is any new player level specific logic to be inited
                CLevelSpecificLogic levelSpecificScript = CLevelSpecificLogic.GetScriptForCurrentLevel();
                
                if (levelSpecificScript != null) {
                    levelSpecificScript.OnPlayerTurnEnd();
               }

                // are there any interrupted dialogs to be shown / continued ?
                string dialog = CGUICharIngameTalk.GetDialogWaitingToBePlayed ();
                      
                // A dialog interrupted earlier resumes together with the game object that started
                // it.
                if (!string.IsNullOrEmpty (dialog))
                {
                    CGUICharIngameTalk.PlayDialog (dialog, CGUICharIngameTalk.GetDialogToBePlayedInstigGO());
                }

            }
            else
            {
                // The trigger is kept for the next turn end unless its check returns true; the
                // trigger with that exact name is checked with true as its argument.
                if (m_EventTrigToBeRunAtOpTurnEnd != null)
                {
                    if (m_EventTrigToBeRunAtOpTurnEnd.name == "[event trig] Detected at turn end")
                    {
                        if (m_EventTrigToBeRunAtOpTurnEnd.CheckTriggerState (true))
                        {
                            m_EventTrigToBeRunAtOpTurnEnd = null;
                        }
                    }

                    else
                    {
                        if (m_EventTrigToBeRunAtOpTurnEnd.CheckTriggerState ())
                        {
                            m_EventTrigToBeRunAtOpTurnEnd = null;
                        }
                    }


                    // One frame passes so that a dialog started by the trigger can become active
                    // before the wait below.
                    yield return null;


                    if (CGUICharIngameTalk.IsActive ())
                    {
                        while (CGUICharIngameTalk.IsActive ())
                        {
                            yield return null;
                        }

                        yield return new WaitForSeconds (1.5f);
                    }
                }
                
                CGUIHUD.ShowMenuIcon (false);

                CGUIEnemyButton.ShowTargetButtons (false);
                
                CCharWalkRange. Hide (CCharacterManager.GetActiveChar ());

                CTurnBasedEvent.ActivateTurnBasedInit (s_CurrentTurn, ETurnProgressTime.TERRORIST_TURN_START);

                CCharacterManager.CheckSpawnEnts();

                CCharToCharInteraction.HideAllInteractionIcons ();

                // Operators still holding action points switch to overwatch before the enemy acts.
                CCharacterManager          .PutOperatorsWithAPToOverwatchState();
             
                CCharacterManager          .ResetSpecialStates (ECharType.TERRORIST);

                CGUIPlacementGhostLabel    .EnablePlacementGhostLabel (false);

                CCharacterManager          .SetSelectedEnemy (null);

                CCharacterManager          .DeselectActiveChar ();

                // CHANGING_STATES during the 0.5 s pause stops CheckForTurnAutoEnd from ending the
                // turn a second time.
                m_CurrentTurnState = ETurnState.CHANGING_STATES;

                float anouncementShotTime = Time.time;

                CGUIEndTurn.ShowTurnAnnouncement (false);

                yield return new WaitForSeconds (0.5f);

                CGUIEndTurn.ShowEndTurnButton (false);

                InitTurnState (ETurnState.ENM_ACTION_UNDERWAY);

                CGUIEnmTurnIndicator.ShowIndicator ();

                // refresh operator loyal/active rings
                CCharacterManager.GetActiveChar ().GetCharRing ().Refresh (false, false);

                // The enemy turn lasts as long as CComputerBrain.ProcessTurn runs.
                yield return StartCoroutine (CComputerBrain.ProcessTurn());

                // The announcement stays up for at least 2 s from when it was shown. Example: if
                // the brain finishes 1.2 s after the announcement, the code waits another 0.8 s.
                if (Time.time - anouncementShotTime < 2.0f)
                {
                    yield return new WaitForSeconds (2.0f - (Time.time - anouncementShotTime));
                }

                CGUIEndTurn.HideTurnAnnouncement ();

                yield return new WaitForSeconds (1.0f);

                // The flag is cleared before EndTurn so that the call below is not rejected as a
                // second turn end.
                s_TurnEndInProgress = false;

                CCharacter.ResetAllForcedVisModes ();

                CTurnBasedEvent.ActivateTurnBasedInit (s_CurrentTurn, ETurnProgressTime.TERRORIST_TURN_END);

                CGUIEnmTurnIndicator.HideIndicator ();

                CGUIHUD.ShowMenuIcon (true);

                CLevelBoundingBox.Update ();

                // The state is now ENM_ACTION_UNDERWAY, so this call starts a new pass that opens
                // the next operator turn.
                EndTurn (false);

                // If that new pass is still running, this pass stops here so it does not clear the
                // lock and the flag the new pass still holds.
                if (s_TurnEndInProgress)
                    yield break;
            }
        }

        else
        {
            // Outside turn mode the player may act freely and the end-turn button stays hidden.
            InitTurnState (ETurnState.WAITING_FOR_PLR_ACTION);

            CGUIEndTurn.ShowEndTurnButton (false);
        }

        Debug.Log ("Action camera unlocked!");
        s_Instance.m_InterruptActionCameraLock = false;


        s_TurnEndInProgress = false;
    }
          

    public static void  ResetAPs ()
    {
        foreach (CCharData data in FindObjectsOfType(typeof(CCharData)) as CCharData[])
        {
            data.ResetAP ();
        }

        // The operator button refresh is skipped during the first 3 s of a level.
        if (CLevelInit.GetLevelRunTime () > 3.0f)
            CGUIHUD.RefreshOperatorButtons ();
    }


    public static void  EnableTurnMode (bool enable, bool waitForCamFocusingEnd = false)
    {
        s_Instance.IniEnableTurnModeCor (enable, waitForCamFocusingEnd);
    }

    private void  IniEnableTurnModeCor (bool enable, bool waitForCamFocusingEnd = false)
    {
        StartCoroutine (EnableTurnModeCor (enable, waitForCamFocusingEnd));
    }

    /// <summary>
    /// Waits until the camera stops focusing, then applies the mode and forces a new operator turn
    /// through EndTurn(true).
    /// </summary>
    private IEnumerator  EnableTurnModeCor (bool enable, bool waitForCamFocusingEnd)
    {
        while (CCameraManager.IsCameraFocusing ())
        {
            yield return 0;
        }

        s_TurnModeActive = enable;

        EndTurn(true);
    }

    public static bool  IsTurnModeActive ()
    {
        return s_TurnModeActive;
    }

    public static int  GetCurrentTurn ()
    {
        return s_CurrentTurn;
    }

    public static void SetCurrentTurn (int turn)
    {
        s_CurrentTurn = turn;
    }

    public static bool  VisibleEnemiesEnableTurnMode ()
    {
        return c_VisibleEnemyEnablesTurnMode;
    }


    /// <summary>
    /// Ends the turn only when no operator has action points left and the game is waiting for
    /// player input.
    /// </summary>
    public static void  CheckForTurnAutoEnd (float delay = 0)
    {
        if (!CCharData.HasAnyOperatorSpareAP () && (GetCurrState () == ETurnState.WAITING_FOR_PLR_ACTION))
        {
            EndTurn (false, delay);
        }
    }
 
    
    public static void  EnableInterruptMode (bool enable)
    {
        // A request to enable interrupt mode is ignored while the game waits for the player's
        // action.
        if (enable == true && GetCurrState () == ETurnState.WAITING_FOR_PLR_ACTION)
            return;

        s_Instance.m_TurnInterrupted = enable;

        if (enable == true && CCameraManager.IsInActionCamera())
        {
            CCameraManager.SwitchBackFromActionCamera();
        }

        // Enemy detection stays off for as long as the interrupt lasts.
        CCharSenses.SetEnemyDetectionActive (!enable);

        // The interrupt flag goes to whichever character is acting: the active operator during a
        // player action, or the last character CComputerBrain processed during an enemy action.
        if (GetCurrState () == ETurnState.PLR_ACTION_UNDERWAY)
        {
            CCharacterManager.GetActiveChar().SetCharActionInterrupted(enable);
        }

        else if (GetCurrState () == ETurnState.ENM_ACTION_UNDERWAY && CComputerBrain.GetLastProcessedCharacter())
        {
            CComputerBrain.GetLastProcessedCharacter ().SetCharActionInterrupted (enable);
        }

        if (enable == false)
        {
            // Any running timeout is stopped first so that only one timer holds the lock; each end
            // of an interrupt restarts the full 3 s.
            if (s_Instance.m_coroutineIterruptActionCameraTimeout != null)
            {
                s_Instance.StopCoroutine(s_Instance.m_coroutineIterruptActionCameraTimeout);
                s_Instance.m_coroutineIterruptActionCameraTimeout = null;
            }

            s_Instance.m_coroutineIterruptActionCameraTimeout = s_Instance.InterruptActionCameraTimeout(3.0f);
            s_Instance.StartCoroutine(s_Instance.m_coroutineIterruptActionCameraTimeout);
        }
    }


    public static bool  IsTurnInterrupted ()
    {
        return s_Instance.m_TurnInterrupted;
    }

    /// <summary>
    /// Handle of the running camera-lock timeout, kept so that a later call can stop it.
    /// </summary>
    private IEnumerator  m_coroutineIterruptActionCameraTimeout = null;

    private IEnumerator  InterruptActionCameraTimeout (float time)
    {
        Debug.Log ("Action camera locked for "+ time +" seconds!");

        s_Instance.m_InterruptActionCameraLock = true;

        yield return new WaitForSeconds (time);

        Debug.Log ("Action camera unlocked!");
        m_InterruptActionCameraLock = false;
        m_coroutineIterruptActionCameraTimeout = null;
    }


    public static bool  IsActionCameraLockedByInterrupt ()
    {
        return s_Instance.m_InterruptActionCameraLock;
    }


    public static void  SetEventTrigToRunAtOpTurnEnd (CEventTrigger trigger)
    {
        s_Instance.m_EventTrigToBeRunAtOpTurnEnd = trigger;
    }
};
