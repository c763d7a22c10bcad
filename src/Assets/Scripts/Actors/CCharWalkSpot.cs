/*
 * Scene marker for a place where an enemy can start. It holds the enemy type, AI behaviour and
 * weapon group to create there, and draws a gizmo when selected in the editor.
 */
using UnityEngine;

public class CCharWalkSpot : MonoBehaviour 
{
    public EAIBehaviourType m_CreatedEnemyIQ;
	[HideInInspector]
	public bool m_HasBeenUsedAsStartPosition = false;
	public bool m_DontUseAsTerroristRandStartSpot = false;
	public EWeaponGroup m_UseWithWeapon = EWeaponGroup.TERRORIST_REGULAR;
	
	public enum ECreatedEnemyType {
		ARAB_MERCENARY = 0,
		AFRICAN_MILITIA = 1,
		};
		
	public ECreatedEnemyType m_CreatedEnemyType = ECreatedEnemyType.AFRICAN_MILITIA;
		
	void OnDrawGizmosSelected(){
		Gizmos.color = new Color(0,1, 0, 0.5F);
		Gizmos.DrawSphere(transform.position, 0.25f );
		// The vertical line, the yellow sphere and the magenta ray show the spot's height and
		// facing.
		Gizmos.DrawLine(transform.position,transform.position + new Vector3(0,1.2f,0));
		Gizmos.color = new Color(1, 1, 0, 0.8F);
		Gizmos.DrawSphere(transform.position + Vector3.up*1.2f, 0.15f );
		Gizmos.color = Color.magenta;
		Gizmos.DrawRay(transform.position + Vector3.up*1.2f,transform.forward*0.5f);
		}
	
	/// <summary>
	/// The y rotation is returned in degrees, in the range 0 to 360.
	/// </summary>
	public float GetSpotRotation(){  return this.transform.eulerAngles.y; }
	public ECreatedEnemyType GetCreatedEnemyType(){ return m_CreatedEnemyType; }
	public EAIBehaviourType GetCreatedEnemyIQ(){ return m_CreatedEnemyIQ; }
}
