/*
 * Drives a fading progress bar through one static instance that Start registers and then hides.
 * Showing the bar activates the object and runs EnableBar, which clears the slider and makes all
 * three widgets transparent, then fades them in after a second. Hiding it runs DisableBar, which
 * fades the widgets out and then deactivates the object. The static methods dereference s_Instance
 * directly, so Start must have run before any of them is called.
 */
using UnityEngine;
using System.Collections;


public class CGUITurnProgressBar : MonoBehaviour
{
	//-------------------------------------------------------------------------------
	private static CGUITurnProgressBar     s_Instance;
	//-------------------------------------------------------------------------------
	private UISlider				m_Slider;

	public UISlicedSprite		m_Foreground;
	public UISlicedSprite    	m_Background;
	public UILabel				m_Text;


	//-------------------------------------------------------------------------------
	void  Start()
	{ 
		s_Instance = this;

		m_Slider = this.gameObject.GetComponent<UISlider>();

		this.gameObject.SetActive(false);

	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	public static void ShowTurnProgressBar(bool show)
	{
		if ( show )
		{
			s_Instance.gameObject.SetActive(true);

			s_Instance.StartCoroutine( s_Instance.EnableBar() );

			// EnableBar runs synchronously up to its first yield before this line executes, so its
			// reset to 0 is overwritten and the bar starts at 0.01.
			SetProgressBarValue(0.01f);
		}
		else
		{
			s_Instance.StartCoroutine( s_Instance.DisableBar() );
		}
	}

	public static void         SetProgressBarValue(float val)
	{
		s_Instance.m_Slider.value = val;

		//Refresh the Progress Bar to show the value
		s_Instance.m_Foreground.enabled = false;
		s_Instance.m_Foreground.enabled = true;
		s_Instance.enabled = false;
		s_Instance.enabled = true;

		
	
	}
	IEnumerator  EnableBar()
	{
		s_Instance.m_Slider.value = 0.0f;

		gameObject.SetActive(true);
		
		s_Instance.m_Foreground.color = new Color(1,1,1,0);
		s_Instance.m_Background.color = new Color(1,1,1,0);
		s_Instance.m_Text.color       = new Color(1,1,1,0);

		yield return new WaitForSeconds(1);

		//Fade in
		TweenColor.Begin(s_Instance.m_Foreground.gameObject, 1.5f, Color.red);
		TweenColor.Begin(s_Instance.m_Background.gameObject, 1.5f, Color.white);
		TweenColor.Begin(s_Instance.m_Text.gameObject, 1.5f, Color.white);
	}

	IEnumerator DisableBar()
	{
		//Fade into transparency
		TweenColor.Begin(s_Instance.m_Foreground.gameObject, 0.6f, new Color(1,0,0,0));
		TweenColor.Begin(s_Instance.m_Background.gameObject, 0.3f, new Color(1,1,1,0));
		TweenColor.Begin(s_Instance.m_Text.gameObject, 0.3f,       new Color(1,1,1,0));

		// This wait matches the longest fade, the 0.6 s foreground one, so the object is
		// deactivated only once all three widgets are transparent.
		yield return new WaitForSeconds(0.6f);
		
		gameObject.SetActive(false);
	}

}
