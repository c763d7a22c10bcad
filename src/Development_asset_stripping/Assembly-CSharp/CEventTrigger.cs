/*
 * Fires scripted level reactions when named conditions reach a required state, optionally only
 * after shooting was heard nearby. Either the turn manager is handed the trigger for operator turn
 * end, or a coroutine polls CheckTriggerState. That method calls InitTrigger when conditions go
 * from unmet to met. InitTrigger notifies the level script, may start a cutscene, writes
 * conditions and dispatches game events. Gunfire marks triggers through
 * InitShootingAwareEvenTriggers, and SetFromSave restores the triggered and heard flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CEventTrigger : MonoBehaviour
{
	private bool m_HasBeenTriggered;

	private bool m_HeardShooting;

	public bool m_UseOnce = true;

	public bool m_InitedOnShotHeard;

	public float m_HearDistance = 10f;

	public string[] m_ConditionsToBeFalse;

	public string[] m_ConditionsToBeTrue;

	public EGameEvent[] m_RunEventsOnInit;

	public string[] m_RunEventsOnInitPar;

	public bool m_RunAtPlayersTurnEnd;

	private bool m_CondWereMetOnLastCheck;

	private float m_CheckTime = 1f;

	public string m_CutsceneName;

	public string[] m_ConditionsToSetFalse;

	public string[] m_ConditionsToSetTrue;

	public bool m_QuickStateRefresh;

	private bool m_CenterInEditorWindow;

	public bool HasBeenTriggered
	{
		get
		{
			return this.m_HasBeenTriggered;
		}
	}

	public bool HeardShooting
	{
		get
		{
			return this.m_HeardShooting;
		}
	}

	public bool InitedOnShotHeard
	{
		get
		{
			return this.m_InitedOnShotHeard;
		}
	}

	private void Awake()
	{
		// Every listed condition starts false, including those required to be true.
		this.InitConditions();
	}

	private void Start()
	{
		if (this.m_RunAtPlayersTurnEnd)
		{
			CTurnManager.SetEventTrigToRunAtOpTurnEnd(this);
		}
		else
		{
			// With no conditions and no hearing requirement nothing polls, so the trigger runs
			// only through direct calls.
			if (this.m_InitedOnShotHeard || this.m_ConditionsToBeFalse.Length > 0 || this.m_ConditionsToBeTrue.Length > 0)
			{
				base.StartCoroutine(this.MainCheckLoop());
			}
			// These assignments come after StartCoroutine, so the first wait still uses the
			// initial 1 second.
			if (this.m_QuickStateRefresh)
			{
				this.m_CheckTime = 0.1f;
			}
			else
			{
				this.m_CheckTime = 0.2f;
			}
		}
	}

	private IEnumerator MainCheckLoop()
	{
		while (!this.m_HasBeenTriggered || !this.m_UseOnce)
		{
			this.CheckTriggerState(false);
			// Adds up to 10% jitter, e.g. 0.2 + Range(0, 0.02) waits 0.2 to 0.22 seconds.
			yield return new WaitForSeconds(this.m_CheckTime + UnityEngine.Random.Range(0f, this.m_CheckTime * 0.1f));
		}
		yield break;
	}

	public bool CheckTriggerState(bool forceTriggerRun = false)
	{
		bool conditionsBlocked = false;
		bool triggerRan = false;
		foreach (string condName in this.m_ConditionsToBeFalse)
		{
			if (CConditions.IsTrue(condName))
			{
				conditionsBlocked = true;
				break;
			}
		}
		if (!conditionsBlocked)
		{
			foreach (string condName2 in this.m_ConditionsToBeTrue)
			{
				if (!CConditions.IsTrue(condName2))
				{
					conditionsBlocked = true;
					break;
				}
			}
		}
		if (!conditionsBlocked)
		{
			// Runs only on the unmet-to-met edge unless forced.
			if (forceTriggerRun || !this.m_CondWereMetOnLastCheck)
			{
				if ((this.m_InitedOnShotHeard && this.m_HeardShooting) || !this.m_InitedOnShotHeard)
				{
					this.InitTrigger();
					triggerRan = true;
				}
				// A heard shot is consumed whether or not the trigger ran.
				this.m_HeardShooting = false;
				this.m_CondWereMetOnLastCheck = true;
			}
		}
		// For the object with this exact name, a check that does not run the trigger counts as
		// unmet, so a later passing check can run it.
		if (base.name == "[event trig] Detected at turn end" && !triggerRan)
		{
			conditionsBlocked = true;
		}
		// A shot-gated trigger that has not run stays unmet, so it keeps retrying until it hears
		// shooting while conditions pass.
		this.m_CondWereMetOnLastCheck = !conditionsBlocked && (triggerRan || !this.m_InitedOnShotHeard);
		return triggerRan;
	}

	public void InitTrigger()
	{
		if (this.m_HasBeenTriggered && this.m_UseOnce)
		{
			return;
		}
		// Set before the side effects, so a use-once trigger reached again from its own events
		// returns early.
		this.m_HasBeenTriggered = true;
		CLevelSpecificLogic scriptForCurrentLevel = CLevelSpecificLogic.GetScriptForCurrentLevel();
		if (scriptForCurrentLevel != null)
		{
			scriptForCurrentLevel.OnTrigger(this);
		}
		if (!string.IsNullOrEmpty(this.m_CutsceneName))
		{
			CControlEvents.ProcessControlEvents("StartCutscene", -1, false, Vector3.zero, -1, this.m_CutsceneName);
		}
		// False is written before true, so a name in both lists ends true.
		this.SetConditionsFalse();
		this.SetConditionsTrue();
		this.RunEvents();
	}

	public void InitHearEvent()
	{
		this.m_HeardShooting = true;
	}

	private void InitConditions()
	{
		foreach (string cond in this.m_ConditionsToBeFalse)
		{
			CConditions.Set(cond, false);
		}
		foreach (string cond2 in this.m_ConditionsToBeTrue)
		{
			CConditions.Set(cond2, false);
		}
		foreach (string cond3 in this.m_ConditionsToSetTrue)
		{
			CConditions.Set(cond3, false);
		}
		foreach (string cond4 in this.m_ConditionsToSetFalse)
		{
			CConditions.Set(cond4, false);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (this.m_InitedOnShotHeard)
		{
			Gizmos.color = new Color(1f, 0.3f, 1f, 0.3f);
			Gizmos.DrawSphere(base.transform.position, this.m_HearDistance);
		}
	}

	public static void InitShootingAwareEvenTriggers(Vector3 audio_trigger_pos)
	{
		CEventTrigger[] triggers = UnityEngine.Object.FindObjectsOfType(typeof(CEventTrigger)) as CEventTrigger[];
		foreach (CEventTrigger cEventTrigger in triggers)
		{
			// Inclusive test against each trigger's own radius: with radius 10, a shot 10 units
			// away counts.
			if (Vector3.Distance(audio_trigger_pos, cEventTrigger.gameObject.transform.position) <= cEventTrigger.m_HearDistance)
			{
				cEventTrigger.InitHearEvent();
			}
		}
	}

	private void SetConditionsFalse()
	{
		for (int i = 0; i < this.m_ConditionsToSetFalse.Length; i++)
		{
			CConditions.Set(this.m_ConditionsToSetFalse[i], false);
		}
	}

	private void SetConditionsTrue()
	{
		for (int i = 0; i < this.m_ConditionsToSetTrue.Length; i++)
		{
			CConditions.Set(this.m_ConditionsToSetTrue[i], true);
		}
	}

	public void CenterInEditorWindow()
	{
		this.m_CenterInEditorWindow = true;
	}

	private void RunEvents()
	{
		for (int i = 0; i < this.m_RunEventsOnInit.Length; i++)
		{
			if (this.m_RunEventsOnInit[i] != EGameEvent.EMPTY)
			{
				string par = string.Empty;
				// A missing parameter becomes an empty string.
				if (i < this.m_RunEventsOnInitPar.Length)
				{
					par = this.m_RunEventsOnInitPar[i];
				}
				CGameEvents.ProcessGameEvents(this.m_RunEventsOnInit[i], par, null);
			}
		}
	}

	public static void SetFromSave(string eventTriggerName, bool hasBeenTriggered, bool heardShooting)
	{
		// Looks the trigger up by path under _Gameplay; if the object or component is missing,
		// nothing is applied.
		GameObject gameObject = GameObject.Find("_Gameplay/" + eventTriggerName);
		if (gameObject)
		{
			CEventTrigger component = gameObject.GetComponent<CEventTrigger>();
			if (component)
			{
				component.m_HasBeenTriggered = hasBeenTriggered;
				component.m_HeardShooting = heardShooting;
			}
		}
	}

	private void OnDrawGizmos()
	{
		// One-shot editor helper: it moves the trigger to where a ray through the view centre hits
		// a collider, and clears the flag even on a miss.
		if (this.m_CenterInEditorWindow && Camera.current != null)
		{
			this.m_CenterInEditorWindow = false;
			Ray ray = Camera.current.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit))
			{
				base.gameObject.transform.position = raycastHit.point;
			}
		}
	}
}
