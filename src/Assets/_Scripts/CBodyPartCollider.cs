/*
 * Gives a body-part collider the damage rules for bullet hits and passes each hit to the character
 * that owns it, which Start locates higher in the transform hierarchy. A hit rolls damage from the
 * part's name, records terminal-hit info, then applies the damage.
 */
using System;
using UnityEngine;
public class CBodyPartCollider : MonoBehaviour
{
	private CCharacter m_ParentChar;
	public string m_BodyPartName = "noname";
	
	/// <summary>
	/// The search begins at this object's parent, not at this object, and climbs one level per loop
	/// until a CCharacter is found.
	/// </summary>
	private void Start()
	{
		GameObject gameObject = base.gameObject;
		while (true)
		{
			CCharacter component = ((Component)gameObject.transform.parent).gameObject.GetComponent<CCharacter>();
			if (component != null)
			{
				m_ParentChar = component;
				break;
			}
			gameObject = ((Component)gameObject.transform.parent).gameObject;
		}
	}
	
	public CCharacter GetParentChar()
	{
		return m_ParentChar;
	}
	
	public int GetHitDamage()
	{
		// Any name not listed below, including the default "noname", keeps this 20–34 range.
		int minValue = 20;
		int num = 35;
		string text = m_BodyPartName;
		if (text != null)
		{
			switch (text)
			{
			case "leftThigh":
			case "rightThigh":
			case "leftCalf":
			case "rightCalf":
				minValue = 15;
				num = 25;
				break;
			case "chest":
				minValue = 35;
				num = 55;
				break;
			case "leftArm":
			case "leftForeArm":
			case "rightArm":
			case "rightForeArm":
				minValue = 20;
				num = 35;
				break;
			case "head":
				minValue = 40;
				num = 60;
				break;
			}
		}
		// The integer Random.Range excludes its upper bound, so a "head" hit yields 40 to 59.
		return UnityEngine.Random.Range(minValue, num);
	}
	
	public void EvaluateBulletHit(RaycastHit rch, GameObject attacker, Vector3 direction)
	{
		int hitDamage = GetHitDamage();
		// The Rigidbody comes from the collider's parent object, and the direction is normalized
		// before being stored.
		m_ParentChar.SetTerminalHitInfo(((Component)base.transform.parent).gameObject.GetComponent<Rigidbody>(), direction.normalized, 1f);
		m_ParentChar.Hit(hitDamage, attacker, direction, false, EHitDamageType.NOT_DEF);
	}
}
