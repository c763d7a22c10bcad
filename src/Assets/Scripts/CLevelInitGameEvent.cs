/*
 * After 0.2 s, fires one configured game event, but only if the optional condition is true and the
 * current level mode equals the configured mode. An empty condition always passes.
 */
using System.Collections;
using UnityEngine;

public class CLevelInitGameEvent : MonoBehaviour
{
	public string m_RunIfTrueCondition;
	public CTransLevelData.ELevelMode m_RunInLeveMode;
	public EGameEvent m_Event;
	public string m_EventParameter;
	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.2f);
		if (!string.IsNullOrEmpty(m_RunIfTrueCondition))
		{
			if (!CConditions.IsTrue(m_RunIfTrueCondition))
			{
				yield break;
			}
		}
		if (CTransLevelData.GetLevelMode() != m_RunInLeveMode)
		{
			yield break;
		}
		CGameEvents.ProcessGameEvents(m_Event, m_EventParameter, null);
	}
}
