/*
 * Spins a preview item by real time rather than scaled game time, after giving every child
 * renderer an unlit texture shader; the ShowItem coroutine grows it from zero to its stored size.
 */
using UnityEngine;
using System.Collections;

public class CGUIEqPreviewItem : MonoBehaviour
{
	/// <summary>
	/// Only the x component is kept, and ShowItem applies it to all three axes.
	/// </summary>
	private float m_InitScale;
	
	private Transform m_Transform;
	
	// used for time ellapsed sync
	private float m_LastTimeChecked;
	
	private void Awake()
	{
		m_Transform = gameObject.transform;
		
		// store initial scale
		m_InitScale = gameObject.transform.localScale.x;
		
		// face towards preview cam
		m_Transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );
		
		m_LastTimeChecked = Time.realtimeSinceStartup;
		
		// change to appropriate shader
		Shader shader = Shader.Find( "Unlit/Texture" );
		
		Renderer[] renderers = gameObject.GetComponentsInChildren< Renderer >();
		
		foreach( Renderer rend in renderers )
		{
			rend.material.shader = shader;
		}
	}

	private void Update()
	{
		// At 50 degrees per real second, a 0.02 s frame turns the item 1 degree.
		transform.Rotate( Vector3.up * ( Time.realtimeSinceStartup - m_LastTimeChecked ) * 50.0f );
		
		m_LastTimeChecked = Time.realtimeSinceStartup;
	}
	
	private IEnumerator ShowItem()
	{
		// set the scale to 0
		float scale = 0.0f;
		
		m_Transform.localScale = Vector3.zero;
		
		for( float i=0.0f; i<1.0f; )
		{
			scale = Mathf.Lerp( 0.0f, m_InitScale, i );
			
			m_Transform.localScale = new Vector3( scale, scale, scale );
			
			yield return null;
			
			// Update resets m_LastTimeChecked every frame, so each step is about one frame's time
			// times 1500; at 0.016 s that adds 24, so the loop usually ends after its first pass.
			i += ( Time.realtimeSinceStartup - m_LastTimeChecked ) * 1500.0f;
		}
	}
}
