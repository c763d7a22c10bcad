/*
 * Draws two flat lines that mark the edges of a character's field of view while that character is
 * the selected enemy. Init caches the character, its head bone and half the FOV spot angle, then
 * creates two LineRenderers. Update repositions the lines every frame. Once another enemy is
 * selected, it destroys both lines and this component.
 */
using UnityEngine;

public class CCharVisionVisual : MonoBehaviour 
{
	private CCharacter m_ThisChar = null;
	private Transform m_HeadBoneTransform = null;
	private float m_Angle;
	private LineRenderer m_LRenderer1;
	private LineRenderer m_LRenderer2;

	public void Init()
	{
		m_ThisChar = this.gameObject.GetComponent<CCharacter>();
		m_HeadBoneTransform = m_ThisChar.GetHeadBone().transform;
		// Each line sits half the spot angle to one side of forward; a 90 degree spot gives lines
		// at -45 and +45 degrees.
		m_Angle = m_ThisChar.GetSensesComponent().GetFOVSpotAngle() * 0.5f;
		ShowCharVision( true );
	}

	private void ShowCharVision( bool state )
	{
		if( state ) {
			GameObject line1 = new GameObject();
			m_LRenderer1 = line1.AddComponent<LineRenderer>();
			line1.GetComponent<Renderer>().material = Resources.Load( "Materials/VisionLine" ,typeof(Material)) as Material;
			GameObject line2 = new GameObject();
			m_LRenderer2 = line2.AddComponent<LineRenderer>();
			line2.GetComponent<Renderer>().material = Resources.Load( "Materials/VisionLine" ,typeof(Material)) as Material;
			
			float lineWidth = 0.02f;
			m_LRenderer1.SetVertexCount( 2 ); 
			m_LRenderer1.SetWidth( lineWidth, lineWidth );
			m_LRenderer2.SetVertexCount( 2 ); 
			m_LRenderer2.SetWidth( lineWidth, lineWidth );
			}
		else {
			Destroy( m_LRenderer1.gameObject );
			Destroy( m_LRenderer2.gameObject );
			// The component removes itself, so the lines do not come back unless a new component
			// is added and initialised.
			Destroy( this );
			}
	}
	
	void Update ()
	{
		if( CCharacterManager.GetSelectedEnemy() != m_ThisChar ) {
			ShowCharVision(false);
			return;
			}

		if(m_LRenderer1) {
			// The lines start 0.1 units above the head bone and 0.05 units ahead of it.
			Vector3 start = m_HeadBoneTransform.position + new Vector3(0,0.1f,0.0f) + m_HeadBoneTransform.forward * 0.05f;
			Vector3 forw;
			
			// Dropping y keeps the lines horizontal. forw is not normalised, so a tilted head
			// shortens the 0.15 to 3 unit span.
			forw = new Vector3(m_HeadBoneTransform.forward.x,0.0f,m_HeadBoneTransform.forward.z);
			
			m_LRenderer1.SetPosition( 0, start + Quaternion.AngleAxis(-m_Angle, transform.up) * forw * 0.15f );
			m_LRenderer1.SetPosition( 1, start + Quaternion.AngleAxis(-m_Angle, transform.up) * forw * 3f);
			m_LRenderer2.SetPosition( 0, start + Quaternion.AngleAxis(m_Angle, transform.up)* forw * 0.15f );
			m_LRenderer2.SetPosition( 1, start + Quaternion.AngleAxis(m_Angle, transform.up) * forw * 3f);
			}
		}
}
