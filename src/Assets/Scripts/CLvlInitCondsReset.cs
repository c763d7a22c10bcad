/*
 * In Awake, sets each named condition in the first array to true and each in the second array to
 * false, skipping empty names. A name listed in both arrays ends up false because the false pass
 * runs second.
 */
using UnityEngine;

public class CLvlInitCondsReset : MonoBehaviour 
{
	public string[] m_ConditionsSetTrue;
	public string[] m_ConditionsSetFalse;

	void Awake () 
	{
		for (int condIndex = 0; condIndex < m_ConditionsSetTrue.Length; ++condIndex)
		{
			if (!string.IsNullOrEmpty(m_ConditionsSetTrue[condIndex]))
			{
				CConditions.Set(m_ConditionsSetTrue[condIndex], true);
			}
		}

		for (int condIndex = 0; condIndex < m_ConditionsSetFalse.Length; ++condIndex)
		{
			if (!string.IsNullOrEmpty(m_ConditionsSetFalse[condIndex]))
			{
				CConditions.Set(m_ConditionsSetFalse[condIndex], false);
			}
		}
	}
}
