using UnityEngine;

/// <summary>
/// Runs its game events once, when the enemies first detect the operators.
/// </summary>
public class CDetectedTrigger : MonoBehaviour
{
	public EGameEvent[]		m_RunEventsOnInit = new EGameEvent[0];
	public string[]			m_RunEventsOnInitPar = new string[0];	// optional, one per event

	private bool			m_IsActive = true;

	//-------------------------------------------------------------------------------------//
	public bool IsActive()
	{
		return m_IsActive;
	}

	/// <summary>
	/// Called when the team gets detected: every active trigger runs its events and goes inactive.
	/// </summary>
	public static void OperatorsDetected()
	{
		CDetectedTrigger[] triggers = FindObjectsOfType(typeof(CDetectedTrigger)) as CDetectedTrigger[];
		foreach (CDetectedTrigger trigger in triggers)
		{
			if (!trigger.m_IsActive)
			{
				continue;
			}

			trigger.m_IsActive = false;

			for (int i = 0; i < trigger.m_RunEventsOnInit.Length; i++)
			{
				if (trigger.m_RunEventsOnInit[i] != EGameEvent.NONE)
				{
					string par = i < trigger.m_RunEventsOnInitPar.Length ? trigger.m_RunEventsOnInitPar[i] : string.Empty;
					CGameEvents.ProcessGameEvents(trigger.m_RunEventsOnInit[i], par, trigger.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Sets a trigger's state as read from the saved game.
	/// </summary>
	public static void ForceSetTrigg(string trigger_name, bool is_active)
	{
		CDetectedTrigger[] triggers = FindObjectsOfType(typeof(CDetectedTrigger)) as CDetectedTrigger[];
		foreach (CDetectedTrigger trigger in triggers)
		{
			if (trigger.name == trigger_name)
			{
				trigger.m_IsActive = is_active;
			}
		}
	}
}
