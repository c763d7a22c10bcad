/*
 * Waits m_DelayTime seconds after Start, then plays the clip named m_AnimName on this object's
 * Animation component.
 */
using UnityEngine;
using System.Collections;

public class CActivateAnimDelayed : MonoBehaviour
{
	public float m_DelayTime;
	public string m_AnimName;
	
	IEnumerator Start()
	{
		yield return new WaitForSeconds(m_DelayTime);
		GetComponent<Animation>().Play(m_AnimName);
	}
}
