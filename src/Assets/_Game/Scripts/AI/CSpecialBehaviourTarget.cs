/*
 * Marks a point with radius m_Radius and, while the object is selected in the editor, draws that
 * radius as a translucent yellow sphere at its position.
 */
using UnityEngine;


public class CSpecialBehaviourTarget : MonoBehaviour
{
	//----------------------------------------------------------------------------
	// Members
	//----------------------------------------------------------------------------
	public float m_Radius = 0f;
	
	private Color m_Color = new Color(1f, 1f, 0f, 0.5f); 


	//----------------------------------------------------------------------------
	// Unity Methods
	//----------------------------------------------------------------------------
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = m_Color;
		Gizmos.DrawSphere(transform.position, m_Radius);
	}
}
