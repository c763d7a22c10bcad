using UnityEngine;

/// <summary>
/// The debug menu panel: hidden until the "OpenDebugMenu" control event shows it.
/// </summary>
public class CGUIDebugMenu : MonoBehaviour
{
	// singleton reference
	private static CGUIDebugMenu s_Instance = null;

	private void Awake()
	{
		s_Instance = this;

		gameObject.SetActive( false );
	}

	// extremely important reset function, required for reset game to work properly
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	public static void ShowDebugMenu()
	{
		if( s_Instance == null )
		{
			return;
		}

		s_Instance.gameObject.SetActive( true );
	}
}
