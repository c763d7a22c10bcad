/*
 * Routes game events to the mission, spawning, objective, dialog, condition, camera and tutorial
 * systems. Each event has an EGameEvent kind, an optional string and an optional GameObject. Most
 * kinds call one static service. SPECIFIC_EVENT switches again on the string to run per-level
 * scripted steps. Steps that must wait run as coroutines on the component stored in s_Instance by
 * Awake, so that component must have woken before such an event arrives. While a cutscene sequence
 * runs, the static s_ExtEventActive flag is set and on-screen buttons are disabled. Each sequence
 * that sets them clears them again at its end, either itself or through the sequence it hands over
 * to.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class CGameEvents : MonoBehaviour 
{
	/// <summary>
	/// Hosts the coroutines started from the static ProcessGameEvents. If several components exist,
	/// the last one to run Awake is used.
	/// </summary>
	public static CGameEvents s_Instance;
	
	void Awake()
	{
		s_Instance = this;
	}
	/// <summary>
	/// Dispatches one event. Depending on the kind, eventParam is a group name, objective name,
	/// dialog id, condition key, cutscene name, angle or scripted-event key. goParam is read only
	/// by the kinds that act on one object: dialog speaker, rotation, wake-up, XP spot and exit
	/// entries. A kind with no case, and LOAD_MAIN_MENU, does nothing beyond the log line.
	/// </summary>
	public static void ProcessGameEvents(EGameEvent eventType, string eventParam, GameObject goParam = null)
	{
		Debug.Log("Game event: " + eventType + " " + eventParam + " " + goParam);
		
		switch (eventType)
		{
		// The four win kinds differ only in the result recorded with CMissionState. Each of them
		// also shows the end-of-mission text.
		case EGameEvent.REACHED_EXITZONE_SAFELY:
			CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
			CGUIHUD.ShowEndMissionText(true);
			break;
			
		case EGameEvent.DEFUSED_ALL_EXPLOSIVES:
			CMissionState.MissionDone(EMissionDoneResult.WON_ALL_EXPLOSIVES_DEFUSED);
			CGUIHUD.ShowEndMissionText(true);
			break;
			
		case EGameEvent.KILLED_MAIN_TARGET:
			CMissionState.MissionDone(EMissionDoneResult.WON_MAIN_TARGET_KILLED);
			CGUIHUD.ShowEndMissionText(true);
			break;
			
		case EGameEvent.POSITION_HELD:
			CMissionState.MissionDone(EMissionDoneResult.WON_POSITION_HELD);
			CGUIHUD.ShowEndMissionText(true);
			break;
			
		case EGameEvent.SPAWN_GROUP:
			// The plain and delayed spawns differ only in the second argument, 0 versus 2. The
			// scripted M_2_1 case passes 5 and 8 for its two later waves.
			CCharacterSpawner.SpawnCharGroup(eventParam, 0);
			break;
			
		case EGameEvent.SPAWN_GROUP_DELAYED:
			CCharacterSpawner.SpawnCharGroup(eventParam, 2);
			break;
			
		case EGameEvent.OBJECTIVE_ACTIVATE:
			// ByName looks up the objective named by eventParam. The four objective kinds differ
			// only in which state method they then call.
			CMissionObjective.ByName(eventParam).Activate();
			break;
			
		case EGameEvent.OBJECTIVE_DEACTIVATE:
			CMissionObjective.ByName(eventParam).Deactivate();
			break;
			
		case EGameEvent.OBJECTIVE_COMPLETED:
			CMissionObjective.ByName(eventParam).MarkCompleted();
			break;
			
		case EGameEvent.OBJECTIVE_FAIL:
			CMissionObjective.ByName(eventParam).MarkFailed();
			break;
			
		case EGameEvent.SHOW_DIALOG:
			CGUICharIngameTalk.PlayDialog(eventParam, goParam, false);
			break;
			
		case EGameEvent.SET_CONDITION_TRUE:
			CConditions.Set(eventParam, true);
			break;
			
		case EGameEvent.SET_CONDITION_FALSE:
			CConditions.Set(eventParam, false);
			break;
			
		case EGameEvent.ROTATE_CHAR:
			// The turn is skipped if the character already knows of an enemy or is inactive in the
			// hierarchy. eventParam must parse as a float under the current culture, and 0.5 is
			// passed as the second argument.
			if (goParam.GetComponent<CCharacter>().IsAwareOfEnemy() == false && goParam.activeInHierarchy == true)
			{
				goParam.GetComponent<CCharMovement>().TurnChar(float.Parse(eventParam), 0.5f);
			}
			break;
			
		case EGameEvent.SPECIFIC_EVENT:
			// These are level-scripted steps keyed by eventParam. An unknown key matches no inner
			// case and does nothing.
			switch (eventParam)
			{
			case "M_0_2_SetupLevel":
				// Places operators 0 to 3 at fixed positions and yaw angles. The camera pivot is
				// then set to operator 0's position.
				CCharacterManager.SetOperatorLocation(0,new Vector3(35.7f, 0.0f, 25.3f), new Vector3(0.0f, 33.0f, 0.0f));
				CCharacterManager.SetOperatorLocation(1,new Vector3(33.0f, 0.0f, 21.2f), new Vector3(0.0f, -72.0f, 0.0f));
				CCharacterManager.SetOperatorLocation(2,new Vector3(36.0f, 0.0f, 21.1f), new Vector3(0.0f, 63.0f, 0.0f));
				CCharacterManager.SetOperatorLocation(3,new Vector3(35.7f, 0.0f, 24.0f), new Vector3(0.0f, 62.0f, 0.0f));
				CCameraManager.GetStrategyCamera().SetPivotPositionDirectly(new Vector3(35.7f, 0, 25.3f), false);
				CCameraManager.GetStrategyCamera().SetPivotRotationDirectly(155.0f);
				CCharacterSpawner.SpawnCharGroup("GatherXPSpawnGrp", 0);
				TrainingFlag.Instance().enabled = false;
				break;
				
			case "M_1_2_DerekNotDisabled":
				CCharacterManager.GetCharForIdx(3).GetMovementComponent().SetIsCharImpaired(false);
				break;
				
			case "M_2_1_SoldierFound":
				// The cutscene coroutine and both wave spawns are started in the same call. The
				// coroutine does not wait for the spawns.
				s_Instance.StartCoroutine(s_Instance.Event_SoldierFound());
				CCharacterSpawner.SpawnCharGroup("AttackWave2", 5);
				CCharacterSpawner.SpawnCharGroup("AttackWave3", 8);
				break;
				
			case "M_2_2_Alarm1_Disabled":
				s_Instance.StartCoroutine(s_Instance.AlarmDisabled(1));
				break;
				
			case "M_2_2_Alarm2_Disabled":
				s_Instance.StartCoroutine(s_Instance.AlarmDisabled(2));
				break;
				
			case "M_2_2_ShowSilencersHint":
				s_Instance.StartCoroutine(s_Instance.ShowSilencerHint());
				break;
				
			case "M_2_4_BeaconDestruction":
				s_Instance.StartCoroutine(s_Instance.Event_DestroyRadioBeacon());
				break;
				
			case "M_2_4_TieRope":
				s_Instance.StartCoroutine(s_Instance.Event_TieRope());
				break;
				
			case "M_2_4_Explosion":
				// Fires one explosion from the scene object, then enables mortar fire with -1 for
				// both numeric arguments. M_2_5_StartMortars passes 3 and 5 instead.
				GameObject.Find("_Gameplay/MortarExplosion").GetComponent<CMortarExplosion>().Explode(false,true);
				CMortarExplosion.EnableMortarFire(true, true, -1, -1);
				break;
				
			case "M_2_5_StartMortars":
				CMortarExplosion.EnableMortarFire(true, true, 3, 5);
				break;			
				
			// Each exit closes only on its second entry. On the first entry the exit just sets its
			// Char_Left_Via condition. On the second entry the exit is shut down and marked
			// filled, and if the other exit is already filled the mission is won and the method
			// returns before operator selection. On every other path the entering character is
			// hidden and put to sleep, and control passes to the next operator.
			case "M_2_2_CharEnteredExit1":
				goParam.GetComponent<CCharacter>().SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
				goParam.GetComponent<CCharacter>().GetStateManagerComponent().InitState(ECharStates.SLEEPING);
				
				if (CConditions.IsTrue("Cond_M_2_2_Char_Left_Via_Exit1") == true)
				{
					// The particle child is looked up before the zone object is deactivated.
					// GameObject.Find returns only active objects, so the child must be found
					// while its parent is still active.
					GameObject exitZoneTrigObj = GameObject.Find("_Gameplay/[zone trig] Exit Zone");
					if (exitZoneTrigObj) 
					{
						exitZoneTrigObj.GetComponent<CTriggerZone>().SetActiveState(false); // It should not appear in the console command list in the eneded state
						exitZoneTrigObj.GetComponent<Collider>().enabled = false;
					}
					
					GameObject exitZoneSphereObj = GameObject.Find("_Gameplay/[zone trig] Exit Zone/Target_Particle");
					if (exitZoneSphereObj) 
					{
						exitZoneSphereObj.GetComponent<ParticleSystem>().Stop();
						exitZoneSphereObj.SetActive(false);
					}
					
					GameObject exitZoneObj = GameObject.Find("_Gameplay/[zone trig] Exit Zone");
					if (exitZoneObj) 
					{
						exitZoneObj.SetActive(false);
					}
					
					CMissionObjective.SetObjectiveState("Obj_Enter_Dam", CMissionObjective.EMissionObjectiveState.COMPLETED); // This will make it disappear from the list
					
					// Exit1_Filled is read by the Exit2 case and Exit2_Filled is read here, so
					// whichever exit fills second ends the mission.
					CConditions.Set("Cond_M_2_2_Exit1_Filled", true);
					
					if (CConditions.IsTrue("Cond_M_2_2_Exit2_Filled") == true)
					{
						CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
						CGUIHUD.ShowEndMissionText(true);												
						return;
					}
				}
				else
				{
					CConditions.Set("Cond_M_2_2_Char_Left_Via_Exit1", true);
				}
				
				CControlEvents.ProcessControlEvents("SelectNextOperator",2,false,Vector3.zero,-1,string.Empty);
				break;
				
			// Mirrors the Exit1 case, using the Exit2 objects, objective and conditions.
			case "M_2_2_CharEnteredExit2":
				goParam.GetComponent<CCharacter>().SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
				goParam.GetComponent<CCharacter>().GetStateManagerComponent().InitState(ECharStates.SLEEPING);
				
				if (CConditions.IsTrue("Cond_M_2_2_Char_Left_Via_Exit2") == true)
				{
					GameObject exitZoneTrigObj = GameObject.Find("_Gameplay/[zone trig] Exit Zone2");
					if (exitZoneTrigObj) 
					{
						exitZoneTrigObj.GetComponent<CTriggerZone>().SetActiveState(false); // It should not appear in the console command list in the eneded state
						exitZoneTrigObj.GetComponent<Collider>().enabled = false;
					}
					
					GameObject exitZoneSphereObj = GameObject.Find("_Gameplay/[zone trig] Exit Zone2/Target_Particle");
					if (exitZoneSphereObj) 
					{
						exitZoneSphereObj.GetComponent<ParticleSystem>().Stop();
						exitZoneSphereObj.SetActive(false);
					}
					
					GameObject exitZoneObj = GameObject.Find("_Gameplay/[zone trig] Exit Zone2");
					if (exitZoneObj) 
					{
						exitZoneObj.SetActive(false);
					}
					
					CMissionObjective.SetObjectiveState("Obj_Enter_Dam2", CMissionObjective.EMissionObjectiveState.COMPLETED);
					
					CConditions.Set("Cond_M_2_2_Exit2_Filled", true);
					
					if (CConditions.IsTrue("Cond_M_2_2_Exit1_Filled") == true)
					{
						CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
						CGUIHUD.ShowEndMissionText(true);												
						return;
					}
				}
				else
				{
					CConditions.Set("Cond_M_2_2_Char_Left_Via_Exit2", true);
				}
				
				CControlEvents.ProcessControlEvents("SelectNextOperator",2,false,Vector3.zero,-1,string.Empty);
				break;
				
			case "M_2_3_PowerDown":
				s_Instance.StartCoroutine(s_Instance.Event_PowerDisabled());
				break;
			}
			break;
			
		case EGameEvent.UNLOCK_ACH_HOSTAGES_SAVED:
			CAchievements.AchievementEventActivated(CAchievements.EAchievement.HOSTAGES_SAVED_C1L5);
			break;
			
		case EGameEvent.UNLOCK_ACH_COMM_DESTROYED:
			CAchievements.AchievementEventActivated(CAchievements.EAchievement.COMM_DESTROYED_C1L3);
			break;
			
		case EGameEvent.FADE_OUT:
			CCameraFade.FadeToBlack(1.0f);
			break;
			
		case EGameEvent.START_CUTSCENE:
			CCutscenesManager.StartCutscene(eventParam);
			break;
			
		case EGameEvent.START_CUTSCENE_DELAYED:
			CCutscenesManager.StartCutsceneDelayed(eventParam);
			break;
			
		case EGameEvent.ACT_NEXT_TUT_STAGE:
			CTutorial.NextTutorialStep();
			break;
			
		case EGameEvent.ENABLE_TUTORIAL:
			CTutorial.EnableTutorial(true);
			break;
			
		case EGameEvent.DISABLE_TUTORIAL:
			CTutorial.EnableTutorial(false);
			break;
			
		case EGameEvent.WAKE_UP_CHAR:
			goParam.GetComponent<CCharacter>().WakeUpChar();
			break;	
			
		case EGameEvent.LOAD_MAIN_MENU:
			break;
			
		case EGameEvent.ACTIVATE_XP_GAIN_SPOT:
		{
			// The spot's current value is added as temporary level XP. If its decrease value is
			// positive, a fly-out text appears 1.5 units above the spot. For example, a decrease
			// of 10 shows "-10" followed by the localized abbreviation.
			int value = goParam.GetComponent<CValueStorage>().GetCurrentValue();
			int valdec = goParam.GetComponent<CValueStorage>().GetValueDecrease();
			CExperiencePoints.AddTempLevelXP(value);
			if (valdec > 0)
			{
				Vector3 pos = goParam.transform.position + Vector3.up * 1.5f;
				CGUIFlyOutText.CreateFlyOutText(pos, "-" + valdec + " " + CText.GetText("EXPERIENCE_POINTS_ABBREV"), 
					CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
			}
			break;
		}
		}
	}
	
	// Time and player dependent event functions
	
	private IEnumerator Event_PowerDisabled()
	{
		// The quarter-second wait comes first, then the active character reaches for the control
		// panel. The siren plays after the AI changes, and the dialog starts two seconds after the
		// siren.
		yield return new WaitForSeconds(0.25f);
		
		// Start to enter console animation
		TCharAction actionConsole = new TCharAction();
		actionConsole.Action = ECharActions.REACH_FOR_ITEM;			
		actionConsole.TargetObject = GameObject.Find("Level/controlPanelAX");				
		CCharacterManager.GetActiveCharActionManagerComp().InitAction(actionConsole);
		
		// Terrorists moving to console are special and behave aggresive if player  enter ConsoleTrigZone
		foreach (CCharacter chr in CCharacterManager.GetTerroristsList())
		{
			// Only terrorists whose special-behaviour destination is named ConsoleTargetZone
			// switch to attack-wave behaviour. A missing destination fails the null check and is
			// skipped.
			CSpecialBehaviourTarget specTargetDest = chr.GetAIComponent().m_SpecialBehaviourDestination;
			if (specTargetDest && specTargetDest.name == "ConsoleTargetZone")
			{
				chr.GetAIComponent().m_AIBehaviourSpecialType = EAIBehaviourSpecialType.ATTACK_WAVE;
			}
		}
		
		CSingleShotAudio.PlaySirenSound();
		yield return new WaitForSeconds(2.0f);
		
		CGUICharIngameTalk.PlayDialog("Dlg_PowerDisabled", null, false);
	}
	
	private IEnumerator ShowSilencerHint()
	{
		// A persistent registry counter limits the hint to two showings. With a stored 0 or 1, the
		// counter is incremented and saved before waiting. With 2 or more, the coroutine ends at
		// once.
		int showTimes = Registry.RestoreInt("DefaultPlayer_Silencer_Hint_Showed_Times", 0);
		if (showTimes >= 2)
			yield break;

		showTimes ++;
		Registry.StoreInt("DefaultPlayer_Silencer_Hint_Showed_Times", showTimes);

		// Waits frame by frame until any running talk ends, then a further 0.1 s, before starting
		// the hint dialog.
		while(CGUICharIngameTalk.IsActive())
			yield return 0;
			
		yield return new WaitForSeconds(0.1f);
		CGUICharIngameTalk.PlayDialog("Dlg_Silencer", null, false);
	}
	
	private IEnumerator AlarmDisabled(int alarmIdx)
	{
		// alarmIdx selects the scene object Level/alarm<idx> and also the objective and condition
		// keys. For example, 2 gives Obj_Destr_Alarm_2 and Cond_2_2_DisabledAlarmIdx2.
		TCharAction actionDisable = new TCharAction();
		actionDisable.Action = ECharActions.REACH_FOR_ITEM;			
		actionDisable.TargetObject = GameObject.Find("Level/alarm"+alarmIdx);				
		CCharacterManager.GetActiveCharActionManagerComp().InitAction(actionDisable);
		
		yield return new WaitForSeconds(2.0f);
		
		CMissionObjective.SetObjectiveState("Obj_Destr_Alarm_"+alarmIdx,CMissionObjective.EMissionObjectiveState.COMPLETED);
		CConditions.Set("Cond_2_2_DisabledAlarmIdx"+alarmIdx, true);
		// Cond_2_2_FirstAlarmDisabled is shared by both indices. Whichever alarm is disabled first
		// gets the first-alarm dialog, and the other gets the both-alarms dialog.
		if (CConditions.IsTrue("Cond_2_2_FirstAlarmDisabled") == true)
		{
			CGUICharIngameTalk.PlayDialog("Dlg_Disabled_BothAlarms", null, false);
		}
		else
		{
			CGUICharIngameTalk.PlayDialog("Dlg_Disabled_FirstAlarm", null, false);
			CConditions.Set("Cond_2_2_FirstAlarmDisabled", true);
		}
	}
	
	private IEnumerator Event_DestroyRadioBeacon()
	{
		// The shadow is hidden only if it was visible. blobShadowHidden records this, so that only
		// a shadow this coroutine hid is shown again afterwards.
		bool blobShadowHidden = false;
		GameObject blobShadowObj = CCharacterManager.GetActiveChar().GetBlobShadow();
		if (blobShadowObj && blobShadowObj.activeInHierarchy == true)
		{
			blobShadowHidden = true;
			blobShadowObj.SetActive(false);
		}
		
		CInput.EnableNGUIButtons(false, false); // Disable buttons on the screen, but allow to cancel with Esc key
		s_ExtEventActive = true;
		
		// The start cutscene runs alongside this coroutine and is not awaited. Later timing is
		// measured from startTimeCut.
		StartCoroutine(ExtEventCutsceneStart("_Gameplay/CameraDisableBeacon","_Gameplay/BeaconRadioAnimStartPos","F_destroy_nav_system"));

		float startTimeCut = Time.time;		
		
		yield return new WaitForSeconds(6.0f);
		
		CGUICharIngameTalk.PlayDialog("Dlg_BeaconLocked", null, true);
		
		GameObject skyObjectPart = GameObject.Find("Hit_Satelite");

		yield return new WaitForSeconds(12.1f);

		CSingleShotAudio.PlayDestroyBeaconSound();
		skyObjectPart.GetComponent<ParticleSystem>().Play();
		
		yield return new WaitForSeconds(0.6f);
		
		skyObjectPart.GetComponent<ParticleSystem>().Play();
		
		// Pads the sequence to 19 s from startTimeCut. After 6 + 12.1 + 0.6 = 18.7 s of waits,
		// roughly 0.3 s remains.
		yield return new WaitForSeconds(19.0f - (Time.time - startTimeCut));

		// The end cutscene is awaited here, so the shadow, dialog and input come back only after
		// the strategy camera is restored.
		yield return StartCoroutine(ExtEventCutsceneEnd("_Gameplay/CameraDisableBeacon"));
		
		if (blobShadowHidden == true && blobShadowObj)
		{
			blobShadowObj.SetActive(true);
		}
		
		CGUICharIngameTalk.PlayDialog("Dlg_BeaconBreaks", null, true);
		
		s_ExtEventActive = false;
		CInput.EnableNGUIButtons(true, true);
		
		// Once the dialog closes, control passes to the next operator only if the active character
		// has no AP left.
		while (CGUICharIngameTalk.IsActive() == true)
			yield return 0;
			
		if (CCharacterManager.GetActiveCharAP() == 0)
		{
			CControlEvents.ProcessControlEvents("SelectNextOperator",2,false,Vector3.zero,-1,string.Empty);
		}
	}
	
	private IEnumerator Event_SoldierFound()
	{
		CInput.EnableNGUIButtons(false, false); // Disable buttons on the screen, but allow to cancel with Esc key
		s_ExtEventActive = true;
		
		bool blobShadowHidden = false;
		GameObject blobShadowObj = CCharacterManager.GetActiveChar().GetBlobShadow();
		if (blobShadowObj && blobShadowObj.activeInHierarchy == true)
		{
			blobShadowHidden = true;
			blobShadowObj.SetActive(false);
		}
		
		StartCoroutine(ExtEventCutsceneStart("_Gameplay/DeadSoldierCam","_Gameplay/DeadSoldierCutStartPos","F_examine_corpse"));
		
		float startTimeCut = Time.time;
		
		// startTimeCut is taken just before this wait, so the wait is close to a plain 12 s.
		yield return new WaitForSeconds(12.0f - (Time.time - startTimeCut));
		
		if (blobShadowHidden == true && blobShadowObj)
		{
			blobShadowObj.SetActive(true);
		}

		yield return StartCoroutine(ExtEventCutsceneEnd("_Gameplay/DeadSoldierCam"));
		
		s_ExtEventActive = false;
		CInput.EnableNGUIButtons(true, true);
		
		CGUICharIngameTalk.PlayDialog("Dlg_DeadSoldierFound", null, true);
		
		while (CGUICharIngameTalk.IsActive() == true)
			yield return 0;
			
		if (CCharacterManager.GetActiveCharAP() == 0)
		{
			CControlEvents.ProcessControlEvents("SelectNextOperator",2,false,Vector3.zero,-1,string.Empty);
		}
	}
		
	/// <summary>
	/// dontFadeIn and fadeOutInst pass straight through as ExtEventCutsceneStart's noFadeIn and
	/// instFadeOut. Event_TieRope passes true for both, because its own cutscene ends still faded
	/// to black.
	/// </summary>
	private IEnumerator Event_GoDownTheRope(bool dontFadeIn = false, bool fadeOutInst = false)
	{
		CInput.EnableNGUIButtons(false, false); // Disable buttons on the screen, but allow to cancel with Esc key
		s_ExtEventActive = true;
		
		StartCoroutine(ExtEventCutsceneStart("_Gameplay/CameraGoingDown","_Gameplay/GoDownStartPos","F_dam_railing",dontFadeIn,fadeOutInst));
		
		GameObject hitparPart = GameObject.Find("_Gameplay/[zone trig] Move to Exit Zone/Target_Particle");
		if (hitparPart) hitparPart.GetComponent<ParticleSystem>().Stop();
		
		CCharacter charRope = CCharacterManager.GetActiveChar();
		charRope.GetWeaponManagerComponent().ShowWeapon(false);
		
		float startTimeCut = Time.time;

		yield return new WaitForSeconds(0.5f);

		GameObject.Find("_Gameplay/Rope_Anim/Rope_anim").GetComponent<Renderer>().enabled = true;
		GameObject.Find("_Gameplay/Rope_static").GetComponent<Renderer>().enabled = false;
		
		// The shot ends 6.5 s after startTimeCut. The end cutscene is not awaited. 0.5 s later the
		// rope animation is stopped and rewound, and the static rope is shown again.
		yield return new WaitForSeconds(6.5f - (Time.time - startTimeCut));
		
		StartCoroutine(ExtEventCutsceneEnd("_Gameplay/CameraGoingDown"));
		
		yield return new WaitForSeconds(0.5f);
		GameObject.Find("_Gameplay/Rope_Anim").GetComponent<Animation>().Stop("Rope_anim_2");
		GameObject.Find("_Gameplay/Rope_Anim").GetComponent<Animation>().Rewind("Rope_anim_2");
		GameObject.Find("_Gameplay/Rope_Anim/Rope_anim").GetComponent<Renderer>().enabled = false;
		GameObject.Find("_Gameplay/Rope_static").GetComponent<Renderer>().enabled = true;
		GameObject.Find("_Gameplay/Rope_Anim/Rope_ground").GetComponent<Renderer>().enabled = false;
		
		// Start to enter the exit zone
		charRope.SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
		charRope.GetStateManagerComponent().InitState(ECharStates.SLEEPING);
		
		if (hitparPart) hitparPart.GetComponent<ParticleSystem>().Play();
		
		GameObject.Find("_Gameplay/CameraGoingDown").GetComponent<Camera>().enabled = false;
		// Ensure that the default camera is activated
		CCameraManager.GetStrategyCamera().GetCameraComponent().enabled = true;
		s_ExtEventActive = false;
		CInput.EnableNGUIButtons(true, true);
		
		// With a zero count for the true filter, the exit counts as reached. Otherwise, if the
		// false-filter count is zero and an incapacitated operator exists, that operator gets a
		// DEAD action and the coroutine stops. In all other cases the turn passes to the next
		// operator with AP, or ends if none has any.
		if (CCharacterManager.GetActiveOperatorsCount(true) == 0) // Only defused operators
		{
			ProcessGameEvents(EGameEvent.REACHED_EXITZONE_SAFELY, string.Empty);
		}
		else
		{
			if (CCharacterManager.GetActiveOperatorsCount(false) == 0) // non defused operators
			{
				CCharacter charNotDef = CCharacterManager.GetAnyIncapOperator();
				if (charNotDef)
				{
					TCharAction actDeath = new TCharAction();
					actDeath.Action = ECharActions.DEAD;
					// Lets the death action replace whatever that operator is currently doing.
					actDeath.CanInterruptCurrAction = true;
					charNotDef.GetActionManagerComponent().InitAction(actDeath);
					yield break;
				}
			}

			if (CCharacterManager.GetOperatorsWithAPCount() > 0)
			{
				CControlEvents.ProcessControlEvents("SelectNextOperator",2,false,Vector3.zero,-1,string.Empty);
			}
			else
			{
				CControlEvents.ProcessControlEvents("EndPlayerTurn",2,false,Vector3.zero,-1,string.Empty);
			}
		}
	}
    
    /// <summary>
    /// Shared start of every cutscene. It optionally fades to black, hides floating names and
    /// rings, stops the character, swaps cameras, moves the character to the start marker and plays
    /// the animation, then fades in. An empty name skips the camera, position or animation step.
    /// With the defaults the start takes 0.25 + 0.75 + 0.5 = 1.5 s.
    /// </summary>
    private IEnumerator ExtEventCutsceneStart(string cameraName, string startPosName, string animName, bool noFadeIn = false, bool instFadeOut = false)
	{
		// The active character is read once, so every step acts on the character that was active
		// when the cutscene began.
		CCharacter charWithAnim = CCharacterManager.GetActiveChar();
		
		if (noFadeIn == false)
		{
			CCameraFade.FadeToBlack(0.25f);
			yield return new WaitForSeconds(0.25f);
		}
		
		CLevelInit.EnableSkybox(true);
		CCharFloatName.EnableFloatingItems(false);
		
		// Disable any visible expansion rings
		CCharWalkRange.Hide(charWithAnim); // Makes invisible also the ring, but without updating the state interally!
		// Hides the ring through CCharRing's own state. ExtEventCutsceneEnd resets it later with
		// Refresh.
		charWithAnim.GetCharRing().ForceRingType(CCharRing.ECharRingType.HIDDEN);
		charWithAnim.GetMovementComponent().StopChar(true);
		
		if (string.IsNullOrEmpty(cameraName) == false)
		{
			GameObject.Find(cameraName).GetComponent<Camera>().enabled = true;
			CCameraManager.GetStrategyCamera().GetCameraComponent().enabled = false;
		}
		
		if (string.IsNullOrEmpty(startPosName) == false)
		{
			// Move the character to the given start position
			GameObject startPosObj = GameObject.Find(startPosName);
			charWithAnim.GetMovementComponent().SetPos(startPosObj.transform.position, startPosObj.transform.rotation);
		}
		
		if (string.IsNullOrEmpty(animName) == false)
		{
			// Start the animation
			charWithAnim.GetComponent<Animation>().Play(animName);
			// Start animation of the rope if it's the corresponding cutscene
			if (animName == "F_dam_rope")
			{
				// The rope object is aligned to the character's transform so that both animations
				// play from the same spot.
				GameObject ropeAnimObj = GameObject.Find("_Gameplay/Rope_Anim");
				ropeAnimObj.transform.position = charWithAnim.GetTransform().position;
				ropeAnimObj.transform.rotation = charWithAnim.GetTransform().rotation;
				ropeAnimObj.GetComponent<Animation>().Play("Rope_anim_1");
			}
			else if (animName == "F_dam_railing")
			{
				GameObject ropeAnimObj = GameObject.Find("_Gameplay/Rope_Anim");
				ropeAnimObj.transform.position = charWithAnim.GetTransform().position;
				ropeAnimObj.transform.rotation = charWithAnim.GetTransform().rotation;
				// Rewinding first makes each descent start Rope_anim_2 from its beginning.
				ropeAnimObj.GetComponent<Animation>().Rewind("Rope_anim_2");
				ropeAnimObj.GetComponent<Animation>().Play("Rope_anim_2");					
			}
		}
		
		if (instFadeOut == true)
		{
			// With instFadeOut, the fade-in is requested with -1 and the coroutine ends without
			// waiting. Otherwise it waits 0.75 s, fades in over 0.5 s and waits that out.
			CCameraFade.FadeFromBlack(-1.0f);
		}
		else
		{
			yield return new WaitForSeconds(0.75f);
			
			CCameraFade.FadeFromBlack(0.5f);
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Reverses ExtEventCutsceneStart for cameraName, which must name an existing camera object. It
	/// returns the active character to IDLE and the turn to waiting for player action. With
	/// stayFaded it stops there, still black and with the skybox on, so that a following cutscene
	/// can fade in.
	/// </summary>
	private IEnumerator ExtEventCutsceneEnd(string cameraName, bool stayFaded = false, bool instant = false)
	{
		if (instant == true)
		{
			CCameraFade.FadeToBlack(-1.0f);
		}
		else
		{
			CCameraFade.FadeToBlack(0.25f);
			yield return new WaitForSeconds(0.25f);
		}
		
		CCharacter charWithAnim = CCharacterManager.GetActiveChar();	
			
		CCharFloatName.EnableFloatingItems(true);
		charWithAnim.GetCharRing().Refresh(true,true); // Enable again rings if it's needed
		
		GameObject.Find(cameraName).GetComponent<Camera>().enabled = false;
		CCameraManager.GetStrategyCamera().GetCameraComponent().enabled = true;
		
		charWithAnim.GetStateManagerComponent().InitState(ECharStates.IDLE);
		charWithAnim.GetIdleStateComponent().InitIdleState();
		CTurnManager.InitTurnState(ETurnState.WAITING_FOR_PLR_ACTION);

		if (stayFaded == true)
			yield break;

		yield return new WaitForSeconds(0.25f);
		
		CLevelInit.EnableSkybox(false);
		
		CCameraFade.FadeFromBlack(0.5f);
					
		// Move ghost cam to the ActiveChar, to prevent moving it to the last target position
		CCameraManager.GetStrategyCamera().RefreshGhostCam();
		// Refreshed once as the fade-in starts and again 0.5 s later, once it has finished.
		CCharFloatName.RefreshCam();
		
		yield return new WaitForSeconds(0.5f);
		CCharFloatName.RefreshCam();
	}
		
	private IEnumerator Event_TieRope()
	{
		// The first call ties the rope and then descends. Once M_2_4_RopeTied is set, any later
		// call goes straight to the descent with normal fades.
		if (CConditions.IsTrue("M_2_4_RopeTied") == true)
		{
			StartCoroutine(Event_GoDownTheRope(false, false));
			yield break;
		}
		
		CInput.EnableNGUIButtons(false, false); // Disable buttons on the screen, but allow to cancel with Esc key
		s_ExtEventActive = true;
		
		CConditions.Set("M_2_4_RopeTied", true);
		
		CCharacter charRope = CCharacterManager.GetActiveChar();
		
		StartCoroutine(ExtEventCutsceneStart("_Gameplay/CameraTying","_Gameplay/RopTieStartPos","F_dam_rope"));
		
		GameObject hitparPart = GameObject.Find("_Gameplay/[zone trig] Move to Exit Zone/Target_Particle");
		if (hitparPart) hitparPart.GetComponent<ParticleSystem>().Stop();
		
		yield return new WaitForSeconds(0.75f);
		
		CCameraFade.FadeFromBlack(0.5f);
		
		yield return new WaitForSeconds(1.5f);
		
		// The weapon is hidden 2.25 s after the coroutine starts and shown again at 9.75 s.
		charRope.GetWeaponManagerComponent().ShowWeapon(false);
		
		yield return new WaitForSeconds(7.5f);
		
		charRope.GetWeaponManagerComponent().ShowWeapon(true);
		
		// The tie cutscene ends still black, and the descent starts with no fade-in and an instant
		// fade-out, so the two shots join without a second fade.
		yield return StartCoroutine(ExtEventCutsceneEnd("_Gameplay/CameraTying", true));
		StartCoroutine(Event_GoDownTheRope(true, true));
	}
	
	/// <summary>
	/// Lets other code check whether a scripted cutscene sequence currently has control.
	/// </summary>
	public static bool IsExtEventActive()
	{
		return s_ExtEventActive;
	}
	
	public static bool s_ExtEventActive = false;
	
	/// <summary>
	/// Clears the static host and flag. After this, coroutine-based events need a new Awake before
	/// they can run.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_Instance = null;
		s_ExtEventActive = false;
	}
}
