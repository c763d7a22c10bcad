/*
 * Holds a mission objective's type, active flag and state. Start decides after 0.5 s whether the
 * objective stays active. An inactive objective with prerequisites then polls every second until
 * all of them are COMPLETED. State changes made through the private static SetObjectiveState show
 * the HUD update label, deactivate trigger zones tied to a failed objective and pay credits for
 * completed secondary objectives. ForceState and SetIsActive skip these effects and are used when
 * restoring saved data. Static helpers scan every objective in the scene to find one by name,
 * build the formatted HUD list and total credits for completed secondary objectives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CMissionObjective : MonoBehaviour
{
	public enum EMissionObjectiveType
	{
		PRIMARY,
		SECONDARY,
		NOTDEF
	}

	public enum EMissionObjectiveState
	{
		PENDING,
		COMPLETED,
		FAILED,
		NOTDEF
	}

	public bool m_Active = false;
	public string m_ObjectiveNameTextId;
	public string m_ObjectiveDescTextId;
	public string m_ObjectiveInternalName;
	public EMissionObjectiveType m_ObjectiveType;
	public string m_InitActiveOnCond = string.Empty;
	public CMissionObjective[] m_ActiveOnObjectivesCompleted;
	public int m_XP = 0;
	public CTransLevelData.ELevelMode m_InitActiveOnMode;

	private EMissionObjectiveState m_ObjectiveState = EMissionObjectiveState.PENDING;
	private static float s_ObjUpdatedTextShownTime;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.5f);
		// The condition and mode checks can only clear an m_Active that was already true; they
		// never switch an inactive objective on.
		if (m_Active && !string.IsNullOrEmpty(m_InitActiveOnCond))
		{
			m_Active = CConditions.IsTrue(m_InitActiveOnCond);
		}
		if (m_Active && (m_InitActiveOnMode != CTransLevelData.ELevelMode.NOT_DEF))
		{
			m_Active = (m_InitActiveOnMode == CTransLevelData.GetLevelMode());
		}
		// Prerequisite polling starts only for objectives still inactive after the checks above.
		if (!m_Active && m_ActiveOnObjectivesCompleted.Length > 0)
		{
			StartCoroutine(CheckForInitLoop());
		}
	}
	IEnumerator CheckForInitLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(1.0f);
			// Stops for good once the objective was activated elsewhere or has left PENDING.
			if (m_Active || m_ObjectiveState != EMissionObjectiveState.PENDING)
			{
				yield break;
			}
			bool activate = true;
			// Every prerequisite must be COMPLETED. A null entry logs an error and ends polling
			// permanently. Activation here sets the flag directly, without the HUD label that
			// Activate shows.
			foreach (CMissionObjective objective in m_ActiveOnObjectivesCompleted)
			{
				if (!objective)
				{
					Debug.LogError("Invalid objective in m_ActiveOnObjectivesCompleted in " + gameObject.name);
					yield break;
				}
				if (objective.GetObjectiveState() != EMissionObjectiveState.COMPLETED)
				{
					activate = false;
				}
			}
			if (activate)
			{
				m_Active = true;
				yield break;
			}
		}
	}
	#region Setters and Getters
	public string GetObjectiveName()
	{
		if (string.IsNullOrEmpty(m_ObjectiveNameTextId))
		{
			// With no text id, the name falls back to the literal "NONE", while the description
			// falls back to an empty string.
			return "NONE";
		}
		return CText.GetText(m_ObjectiveNameTextId);
	}
	public string GetObjectiveNameTextId()
	{
		return m_ObjectiveNameTextId;
	}

	public string GetObjectiveDesc()
	{
		if (string.IsNullOrEmpty(m_ObjectiveDescTextId))
		{
			return string.Empty;
		}
		return CText.GetText(m_ObjectiveDescTextId);
	}

	public EMissionObjectiveType GetObjectiveType()
	{
		return m_ObjectiveType;
	}

	public EMissionObjectiveState GetObjectiveState()
	{
		return m_ObjectiveState;
	}
	#endregion

	/// <summary>
	/// Tries the GameObject name first, then the internal name of every objective, returning the
	/// first match. On failure it logs, shows an error on screen and returns null, so callers must
	/// handle null.
	/// </summary>
	public static CMissionObjective ByName(string name)
	{
		GameObject target = GameObject.Find(name);
		// first search by object name
		if (target != null)
		{
			CMissionObjective obj = target.GetComponent<CMissionObjective>();
			if (obj)
			{
				return obj;
			}
		}
		// if not found search by objective name
		CMissionObjective[] objectives = FindObjectsOfType<CMissionObjective>();
		foreach (CMissionObjective o in objectives)
		{
			if (o.m_ObjectiveInternalName == name)
			{
				return o;
			}
		}
		Debug.LogError("CMissionObjective: can't find objective '" + name + "'");
		GameShouter.SayError(CText.GetText("ERROR") + " (ERR_MISSING_OBJECTIVE)");
		return null;
	}

	/// <summary>
	/// A previously completed or failed objective is reset to PENDING before being made active.
	/// </summary>
	public void Activate()
	{
		if (m_Active)
		{
			return;
		}
		SetObjectiveState(this, EMissionObjectiveState.PENDING);
		m_Active = true;
		ShowObjectivesUpdated();
	}

	public void Deactivate()
	{
		if (!m_Active)
		{
			return;
		}
		m_Active = false;
		ShowObjectivesUpdated();
	}

	/// <summary>
	/// Analytics are logged even when the state was already COMPLETED, because only
	/// SetObjectiveState returns early.
	/// </summary>
	public void MarkCompleted()
	{
		SetObjectiveState(this, EMissionObjectiveState.COMPLETED);
		CAnalytics.LogEvent_ObjectiveCompleted(CLevelInit.GetCurrCampaignIdx(), CLevelInit.GetCurrLevelIdx(), CLevelInit.IsGeneratedMission(), m_ObjectiveInternalName);
	}

	public void MarkFailed()
	{
		SetObjectiveState(this, EMissionObjectiveState.FAILED);
		CAnalytics.LogEvent_ObjectiveFailed(CLevelInit.GetCurrCampaignIdx(), CLevelInit.GetCurrLevelIdx(), CLevelInit.IsGeneratedMission(), m_ObjectiveInternalName);
	}

	/// <summary>
	/// Returning early on an unchanged state makes repeated calls no-ops, so credits are not paid
	/// twice. On failure, only each trigger zone's first tied objective is compared.
	/// </summary>
	private static void SetObjectiveState(CMissionObjective objective, EMissionObjectiveState state)
	{
		if (objective.m_ObjectiveState == state)
		{
			return;
		}
		objective.m_ObjectiveState = state;
		ShowObjectivesUpdated();
		if (state == EMissionObjectiveState.FAILED)
		{
			CTriggerZone[] triggers = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
			foreach(CTriggerZone trg in triggers)
			{
				if (trg.m_TiedToObjective.Length > 0)
				{
					if (trg.m_TiedToObjective[0] == objective)
					{
						trg.ForceSetZoneActive (false);
					}
				}
			}
		}
		if ((objective.GetObjectiveType() == EMissionObjectiveType.SECONDARY) && (state == EMissionObjectiveState.COMPLETED))
		{
			CCredits.Add(CCredits.GetCreditsValForComplOptObj());
		}
	}

	public static void ShowObjectivesUpdated()
	{
		CGUIHUD.DisplayObjectiveLabel(CText.GetText("OBJ_UPDATED"));
	}

	/// <summary>
	/// Applies the state to every objective with this internal name, not just the first one found.
	/// </summary>
	public static void SetObjectiveState(string internalName, EMissionObjectiveState state)
	{
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach (CMissionObjective objective in objectives)
		{
			if (objective.m_ObjectiveInternalName == internalName)
			{
				SetObjectiveState(objective, state);
			}
		}
	}

	/// <summary>
	/// NOTDEF for type or state matches anything, and only active objectives are listed. Pending
	/// ones come first, with a green name and an optional description. The rest follow in grey,
	/// with failed ones marked " [x]". For example, one pending primary and one failed secondary
	/// give the pending entry, then "name [x]". An empty result is replaced with the OBJ_NONE text.
	/// </summary>
	public static string GetFormatedObjectivesList(EMissionObjectiveType objType, EMissionObjectiveState state)
	{
		List<CMissionObjective> uncompletedObjs = new List<CMissionObjective>();
		List<CMissionObjective> completedObjs = new List<CMissionObjective>();
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach (CMissionObjective objective in objectives)
		{
			if (objType == EMissionObjectiveType.NOTDEF || objType == objective.GetObjectiveType())
			{
				if (state == EMissionObjectiveState.NOTDEF || state == objective.GetObjectiveState())
				{
					if (objective.IsActive())
					{
						if (objective.m_ObjectiveState == EMissionObjectiveState.PENDING)
						{
							uncompletedObjs.Add(objective);
						}
						else
						{
							completedObjs.Add(objective);
						}
					}
				}
			}
		}
		
		string list = string.Empty;
		foreach (CMissionObjective objective in uncompletedObjs)
		{
			list += "[a9dda9]" + objective.GetObjectiveName() + "[-]";
			if (!string.IsNullOrEmpty(objective.GetObjectiveDesc()))
			{
				list += "\n" + "[dddddd]" + objective.GetObjectiveDesc() + "[-]";
			}
			list += "\n\n";
		}
		
		foreach (CMissionObjective objective in completedObjs)
		{
			if (objective.GetObjectiveState() == EMissionObjectiveState.COMPLETED)
			{
				list += "[dddddd]" + objective.GetObjectiveName() + "[-]";
			}
			else
			{
				list += "[dddddd]" + objective.GetObjectiveName() + " [x][-]";
			}
			list += "\n\n";
		}
		
		if (string.IsNullOrEmpty(list))
		{
			list = "[cccccc]" + CText.GetText("OBJ_NONE") + "[-]";
		}
		return list;
	}

	#region Setters and Getters
	public bool IsActive()
	{
		return m_Active;
	}

	public void SetIsActive(bool state)
	{
		m_Active = state;
	}

	public void ForceState(EMissionObjectiveState state)
	{
		m_ObjectiveState = state;
	}

	public int GetXP()
	{
		return m_XP;
	}
	#endregion

	/// <summary>
	/// "ACTIVE" is restored as PENDING, and an unrecognised state string leaves the state
	/// unchanged. The objective is active only for the exact string "true". ForceState means no
	/// label, credits or zone changes.
	/// </summary>
	public static void RestoreObjFromString(string objName, string objState, string isActive)
	{
		GameObject source = GameObject.Find("_Gameplay/" + objName);
		CMissionObjective obj = source.GetComponent<CMissionObjective>();
		switch (objState)
		{
			case "ACTIVE":
			case "PENDING": obj.ForceState(EMissionObjectiveState.PENDING); break;
			case "COMPLETED": obj.ForceState(EMissionObjectiveState.COMPLETED); break;
			case "FAILED": obj.ForceState(EMissionObjectiveState.FAILED); break;
			case "NOTDEF": obj.ForceState(EMissionObjectiveState.NOTDEF); break;
		}
		obj.SetIsActive(isActive == "true");		
	}
	/// <summary>
	/// Writes the field directly, so no HUD label is shown.
	/// </summary>
	public static void DeactivateAllMissionObjectives()
	{
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach (CMissionObjective objective in objectives)
		{
			objective.m_Active = false;
		}
	}

	public static int GetCompletedOptObjCount()
	{
		int cnt = 0;
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach (CMissionObjective objective in objectives)
		{
			if ((objective.m_ObjectiveType == CMissionObjective.EMissionObjectiveType.SECONDARY)
		    	&& (objective.m_ObjectiveState == CMissionObjective.EMissionObjectiveState.COMPLETED))
			{
				cnt += 1;
			}
		}
		return cnt;
	}

	public static void AddCreditsForMainObjCompl()
	{
		CStats.AdjValue(EStats.CREDITS_FOUND, CCredits.GetCreditsValForComplMainObj(), 0,
			string.Empty, false, true);
		CCredits.Add(CCredits.GetCreditsValForComplMainObj());
	}
	
	/// <summary>
	/// Only the credits stat is adjusted here; the credits themselves were added one at a time as
	/// each secondary objective reached COMPLETED in SetObjectiveState. For example, 3 completed
	/// objectives record 3 times the per-objective value.
	/// </summary>
	public static void AddCreditsForOptObjCompl()
	{
		int cnt = GetCompletedOptObjCount();
		if (cnt > 0)
		{
			CStats.AdjValue(EStats.CREDITS_FOUND, CCredits.GetCreditsValForComplOptObj() * cnt, 0,
				string.Empty, false, true);
		}
	}
}
