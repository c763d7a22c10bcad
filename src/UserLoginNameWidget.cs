using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Simple script to show the current service login name on screen.
/// 
/// iOS: Not logged in
/// OSX: Not logged in
/// Kindle: Not logged in
/// Steam: displays the Steam name of the logged in user
/// </summary>
public class UserLoginNameWidget : MonoBehaviour
{
	//----------------------------------------------------------------------
	// Fields
	//----------------------------------------------------------------------

	private Text textElement;

	//----------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------

	void Start()
	{
		textElement = gameObject.GetComponent<Text>();
		textElement.text = string.Empty;	
	
		// Demo builds leave the text empty and never poll.
		if (!CTools.IsDemo())
		{
			// Started by name, so it can be stopped by name.
			StartCoroutine("SlowUpdate");
		}
	}	
	
	//----------------------------------------------------------------------
	// Coroutines
	//----------------------------------------------------------------------
	
	IEnumerator SlowUpdate()
	{
		while (true)
		{
			// Polled once a second. This call does not create the service object, so the text
			// reads not logged in until a bridge exists.
			string name = CGameServicesAbstraction.GetLocalPlayerName();
			// Null and empty both count as not logged in.
			if (name == null || name == string.Empty)			
			{
				textElement.text = CText.GetText("NOT_LOGGED_IN");
			}
			else
			{
				textElement.text = name;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}

}
