using UnityEngine;
using System.Collections;

/// <summary>
/// Before opponent transition - or, presumably, after any sort of transition time period 
/// in other sorts of games - this label pops up on screen to show that a transition is 
/// in progress, so that the player doesn't miss it while it flashes by.
/// </summary>
public class CGUIEnmTurnIndicator : MonoBehaviour
{
	// singleton reference
	private static CGUIEnmTurnIndicator s_Instance;
	
	// text label to display
	private UILabel m_TextLabel;
	
	private void Awake()
	{
		s_Instance = this;
		
		m_TextLabel = gameObject.GetComponent< UILabel >();
		
		// Registers the instance first and then hides itself until ShowIndicator is called.
		gameObject.SetActive( false );
	}
	
	// extremely important reset function, required for reset game to work properly
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	// Activates the display.
	public static void ShowIndicator()
	{
		// Stopping first keeps repeated calls from running two blink loops at once.
		s_Instance.StopAllCoroutines();
		s_Instance.gameObject.SetActive( true );
		s_Instance.StartCoroutine( s_Instance.TextBlinkCor() );
	}
	
	// Removes the display instantly.
	public static void HideIndicator()
	{
		s_Instance.StopAllCoroutines();
		// Deactivating the object also ends the blink coroutine.
		s_Instance.gameObject.SetActive( false );
	}
	
	// Coroutine for blinking this text before transition. Tweens from alpha 0 to full color 
	// and back again, then repeats.
	private IEnumerator TextBlinkCor()
	{
		m_TextLabel.text = CText.GetText( "ENEMY_TURN_PROGRESS_TEXT" );
		// Starts fully transparent. Each cycle lasts 2 s: 1 s fading to white, then 1 s back to
		// clear. The loop only ends when it is stopped or the object is deactivated.
		m_TextLabel.color = Color.clear;
		while( true )
		{
			TweenColor.Begin( gameObject, 1f, Color.white );
			yield return new WaitForSeconds( 1f );
			TweenColor.Begin( gameObject, 1f, Color.clear );
			yield return new WaitForSeconds( 1f );
		}
	}
}
