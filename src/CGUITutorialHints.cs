/*
 * Shows a multi-page tutorial hint panel through one static instance set in Awake.
 * ShowTutorialHint stores the text key and page count, shows page 1 and plays the enter animation.
 * Each ButtonPressed then shows the next page, or on the last page plays the leave animation and
 * deactivates the panel a second later. m_IsVisible is set whenever a page is shown and is cleared
 * only when that delayed hide finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUITutorialHints : MonoBehaviour
{
	//-------------------------------------------------------------------------------
	public GameObject			m_TutorialPanel;
	public UISprite				m_GamepadButton;
	public UILabel				m_TapHint;
	public UILabel				m_TutorialText;
	public UILabel				m_TutorialTapToContText;


	//-------------------------------------------------------------------------------
	private static CGUITutorialHints s_Instance;
	private int                      m_TotalTextsToShow;
	private int                      m_CurrTextShownNum = 1;
	private string                   m_CurrText;
	private bool                     m_IsVisible;

	/// <summary>
	/// Holds the keys already shown with showOnce. Only showOnce calls consult this list, and it is
	/// never cleared.
	/// </summary>
	private List<string>             m_TextsToIgnore = new List<string>();

	//-------------------------------------------------------------------------------
	void Awake()
	{
		s_Instance = this;
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	public static void ShowTutorialHint(string xmlText, int textsToShow = 0, bool showOnce = false)
	{
		if (!CLevelInit.CanShowTutorialHints())
		{
			return;
		}

		if (showOnce)
		{
			if (s_Instance.m_TextsToIgnore.Contains(xmlText))
			{
				return;
			}
			else
			{
				s_Instance.m_TextsToIgnore.Add(xmlText);
			}
		}

		s_Instance.m_CurrTextShownNum = 1;
		s_Instance.m_TotalTextsToShow = textsToShow;
		s_Instance.m_CurrText         = xmlText;

		_ShowTutorialHint(s_Instance.m_CurrTextShownNum);
		s_Instance.m_TutorialPanel.GetComponent<Animation>().Play("TutHintEnter");
	}

	public static void _ShowTutorialHint(int textToShowNum = 1)
	{

		// With textsToShow 3, pages 1 and 2 offer to continue and page 3 offers to hide. The
		// default of 0 makes page 1 the last page.
		if (s_Instance.m_TotalTextsToShow > textToShowNum)
		{
			s_Instance.m_TutorialTapToContText.text = "TAP TO CONTINUE";
		}
		else
		{
			s_Instance.m_TutorialTapToContText.text = "TAP TO HIDE";
		}
		
		s_Instance.m_CurrTextShownNum = textToShowNum;

		s_Instance.m_TutorialPanel.SetActive(true);

		//TextsIfMoreThan1 will have the _2 , _3 , _N in it 
		if (textToShowNum == 1)
		{
			// Page 1 reads the key itself, so a key K with 3 pages reads K, then K_2, then K_3.
			s_Instance.m_TutorialText.text = CText.GetText(s_Instance.m_CurrText);
		}
		else
		{
			s_Instance.m_TutorialText.text = CText.GetText(s_Instance.m_CurrText + "_" + textToShowNum);
		} 

		s_Instance.m_TutorialText.color = new Color(1,1,1,0);
		
		//Fade into the new text
		TweenColor.Begin(s_Instance.m_TutorialText.gameObject, 1.0f, Color.white);

		s_Instance.m_IsVisible = true;
	}

	
	public static void HideTutorialHint()
	{
		s_Instance.m_TutorialPanel.GetComponent<Animation>().Play("TutHintLeave");
		s_Instance.HideDelayed(1);
	}

	public static void ButtonPressed()
	{		
		if (s_Instance.m_CurrTextShownNum >= s_Instance.m_TotalTextsToShow)
		{
			HideTutorialHint();	
		}
		else
		{
			_ShowTutorialHint(s_Instance.m_CurrTextShownNum + 1);
		}

	}

	public static bool IsVisible()
	{
		// This check is also false when the instance has been destroyed, through Unity's object
		// comparison.
		if (!s_Instance)
		{
			return false;
		}

		return s_Instance.m_IsVisible;
	}

	void HideDelayed(float delay)
	{
		// StartCoroutine cannot run on an inactive object, so in that case nothing is scheduled
		// and both the panel and m_IsVisible stay as they are.
		if ( !gameObject.activeInHierarchy) 
		{
			return;
		}		
		
		StartCoroutine(HideDelayedCor(delay));
	}

	IEnumerator HideDelayedCor(float delay)
	{
		yield return new WaitForSeconds(delay);
		m_TutorialPanel.SetActive(false);
		s_Instance.m_IsVisible = false;
	}
	public static void ToggleGamePadHints(bool enable)
	{
		if (!s_Instance)
		{
			return;
		}
		
		s_Instance.m_GamepadButton.gameObject.SetActive(false);
		s_Instance.m_TapHint.gameObject.SetActive(false);	
	}
}
