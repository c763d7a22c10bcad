/*
 * Shows or hides an on-screen control hint, an optional sprite plus a label whose text comes from
 * CText.GetText, through static calls routed to the instance that last ran Awake.
 */
using UnityEngine;

public class CGUICtrlHints : MonoBehaviour
{
	public UISprite		m_HintImage;
	public UILabel		m_HintText;

	private static CGUICtrlHints s_Instance = null;



	private void Awake()
	{
		s_Instance = this;
		this.ToggleComponents(false);
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	public static void ShowCtrlHint(string imgName, string text)
	{
		s_Instance.ToggleComponents(true);
		s_Instance.m_HintText.text = CText.GetText(text);
		// A null or empty image name keeps the label visible but hides the sprite.
		if (string.IsNullOrEmpty (imgName))
		{
			s_Instance.m_HintImage.enabled = false;
		}else{
			s_Instance.m_HintImage.enabled = true;
			s_Instance.m_HintImage.spriteName = imgName;
		}
	}

	public static void HideCtrlHint()
	{
		s_Instance.ToggleComponents(false);
	}

	private void ToggleComponents(bool show)
	{
		this.m_HintImage.enabled = show;
		this.m_HintText.enabled = show;
	}
}
