/*
 * Fires one configured game event once, when the turn number and turn phase both match, with the
 * object named m_CharacterName under "_Characters" as instigator.
 */
using UnityEngine;

public class CTurnBasedEvent : MonoBehaviour
{
	public int					m_InitAtTurnNumber = -1;
	public ETurnProgressTime	m_InitMoment;
	public EGameEvent			m_EventType;
	public string				m_EventStringPar;
	public string				m_CharacterName;
	
	private bool				m_Done = false;
	
	private void RunEvent()
	{
		GameObject character;

		m_Done = true;
		
		character = GameObject.Find("_Characters/" + m_CharacterName);
		CGameEvents.ProcessGameEvents(m_EventType, m_EventStringPar, character);
	}
	
	/// <summary>
	/// Called on turn progress; it scans every instance each time, and m_Done keeps each one from
	/// firing twice.
	/// </summary>
	public static void ActivateTurnBasedInit(int currTurn, ETurnProgressTime turnProggress)
	{
		CTurnBasedEvent[]	scripts = FindObjectsOfType(typeof(CTurnBasedEvent)) as CTurnBasedEvent[];
		
		foreach (CTurnBasedEvent currScript in scripts)
		{
			if (currScript.m_InitAtTurnNumber == currTurn
				&& currScript.m_InitMoment == turnProggress
				&& !currScript.m_Done)
				currScript.RunEvent();
		}
	}
}
