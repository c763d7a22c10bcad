/*
 * Keeps a map marker, an icon plus a text label, over a world position and moves it each camera
 * update. Set stores the position and text id, looks up the text, and adds the instance to a
 * shared static list. OnDestroy removes the instance from that list and ResetStaticVars empties
 * it. RefreshAllLabels uses the list to look up the text again for each registered marker. Start
 * registers with CCameraManager so that UpdateOnDemand runs after the camera and projects
 * m_WorldPosition through the map camera. Init grows the icon from zero scale, and Disable clears
 * the label and shrinks the icon back to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUIIntelPOI : MonoBehaviour, IOnDemandUpdate
{
	private string m_LabelText = "[FF0000]SOME PLACE[-]\nThe worldwide launch of Tekken Tag Tournament 2 is about a month away";
	private const float c_LabelWorldHeight = 0.0f;
	
	public Vector3 test;
	
	public Vector3 m_WorldPosition;
	
	public UISlicedSprite m_Icon;
	public UILabel m_Label;
	
	private string m_LabelTextId = null;
	
	private Transform m_Transform;
	
	public Camera othercam;
	
	/// <summary>
	/// Entries are added only by Set and removed only by OnDestroy or ResetStaticVars.
	/// </summary>
	static List<CGUIIntelPOI> s_CreatedIntelPOIs = new List<CGUIIntelPOI>();
	void Awake()
	{
		m_Transform = transform;
	}
	
	void Start ()
	{		
		CCameraManager.AddUpdateAfter(this);
	}
	
	public static void ResetStaticVars()
	{
		s_CreatedIntelPOIs.Clear();
	}

	public void Set(string textId, Vector3 world_pos)
	{
		m_WorldPosition = world_pos;
		m_LabelText = CText.GetText(textId);
		m_LabelTextId = textId;
		
		// The Contains check stops repeated Set calls from adding duplicates, so RefreshAllLabels
		// updates each marker once.
		if( !s_CreatedIntelPOIs.Contains(this) )
		{
			s_CreatedIntelPOIs.Add(this);
		}
	}
		
	void OnDestroy()
	{
		if( s_CreatedIntelPOIs.Contains(this) )
		{
			s_CreatedIntelPOIs.Remove(this);
		}
	}
	
	public void RefreshLabel(string text)
	{
		m_LabelText = CText.GetText(text);

		if(m_Label)
		{
			m_Label.text = m_LabelText;
		}		
	}
	
	public static void RefreshAllLabels()
	{
		foreach( CGUIIntelPOI poi in s_CreatedIntelPOIs )
		{
			// Markers that never went through Set have a null id and are skipped, so their current
			// text stays as it is.
			if( !string.IsNullOrEmpty(poi.m_LabelTextId) )
			{
				poi.RefreshLabel( poi.m_LabelTextId );				
			}
		}
	}

	public void Init()
	{
		transform.localScale = new Vector3(1.35f, 1.35f, 1.35f) * CTools.GetPopButtonSizeFactor();
		enabled = true;
		m_Label.text = string.Empty;
		m_Icon.enabled = true;
		m_Label.enabled = true;
		// The icon starts at zero scale so that the tween grows it to 25 by 35 over 0.25 seconds.
		m_Icon.gameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		TweenScale.Begin(m_Icon.gameObject, 0.25f, new Vector3(25.0f, 35.0f, 1.0f));
	}
	
	public void Disable()
	{
		m_Label.text = string.Empty;
		m_Label.enabled = false;
		TweenScale.Begin(m_Icon.gameObject, 0.25f, new Vector3(0.0f, 0.0f, 0.0f));
	}
	
	IEnumerator DelayedHide()
	{
		yield return new WaitForSeconds(0.35f);
		m_Icon.enabled = false;
		enabled = false;
	}
	
	
	public void UpdateOnDemand() 
	{
		if(CCameraManager.GetMapCamera() == null)
			return; // Panic.
		
		Camera camera = CCameraManager.GetMapCamera();
		
		Vector3 newPos = Vector3.zero;
		
		newPos = camera.WorldToScreenPoint(m_WorldPosition);
		// WorldToScreenPoint measures y up from the bottom of the screen; if
		// CTools.GetScreenHeight returns 768, a point at y 700 ends up at -68.
		newPos.y -= CTools.GetScreenHeight(camera);
	    m_Transform.localPosition = newPos;
		
		m_Label.text = m_LabelText;
			
	}

}
