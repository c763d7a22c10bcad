/*
 * Runs one-shot scripted reactions once no terrorist is left active. Evaluate first checks that
 * every terrorist is dead or sleeping. It then scans every active CEnemyRemovedEvent in the scene.
 * Each one whose listed objectives are all COMPLETED runs its game events, deactivates its objects
 * and marks itself inactive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CEnemyRemovedEvent : MonoBehaviour
{
	public CMissionObjective[] m_RunIfObjectivesDone;

	public EGameEvent[] m_RunEventsOnInit;

	public GameObject[] m_GOsToDeactivate;

	public string[] m_RunEventsOnInitPar;

	public bool m_IsActive;

	public static void Evaluate()
	{
		List<CCharacter> terroristsList = CCharacterManager.GetTerroristsList();
		using (List<CCharacter>.Enumerator enumerator = terroristsList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CCharacter terrorist = enumerator.Current;
				// Any terrorist in another state ends the evaluation at once; an empty list counts
				// as all removed.
				if (terrorist.GetCharState() != ECharStates.DEAD && terrorist.GetCharState() != ECharStates.SLEEPING)
				{
					return;
				}
			}
		}
		bool objectivesDone = true;
		CEnemyRemovedEvent[] removedEvents = UnityEngine.Object.FindObjectsOfType(typeof(CEnemyRemovedEvent)) as CEnemyRemovedEvent[];
		foreach (CEnemyRemovedEvent cEnemyRemovedEvent in removedEvents)
		{
			if (cEnemyRemovedEvent.m_IsActive)
			{
				// Reset for each instance so one event's unmet objective does not block the next;
				// an empty objective array leaves it true.
				objectivesDone = true;
				CMissionObjective[] runIfObjectivesDone = cEnemyRemovedEvent.m_RunIfObjectivesDone;
				for (int j = 0; j < runIfObjectivesDone.Length; j++)
				{
					CMissionObjective cMissionObjective = runIfObjectivesDone[j];
					if (cMissionObjective.GetObjectiveState() != CMissionObjective.EMissionObjectiveState.COMPLETED)
					{
						objectivesDone = false;
					}
				}
				if (objectivesDone)
				{
					for (int k = 0; k < cEnemyRemovedEvent.m_RunEventsOnInit.Length; k++)
					{
						CGameEvents.ProcessGameEvents(cEnemyRemovedEvent.m_RunEventsOnInit[k], cEnemyRemovedEvent.m_RunEventsOnInitPar[k], null);
					}
					GameObject[] gOsToDeactivate = cEnemyRemovedEvent.m_GOsToDeactivate;
					foreach (GameObject gameObject in gOsToDeactivate)
					{
						gameObject.SetActive(false);
					}
					// Cleared so later calls to Evaluate skip this event.
					cEnemyRemovedEvent.m_IsActive = false;
				}
			}
		}
	}
}
