using UnityEngine;

/// <summary>
/// The debug keyboard of debug builds (Android's C key, the "ShowDebugKeyboard" control event):
/// shown on request, closed when Enter is pressed.
/// </summary>
public class CDebugKeyboard
{
	// singleton reference
	private static CDebugKeyboard s_Instance = null;

	private bool m_Shown = false;

	//----------------------------------------------------------------------

	public static void ShowKeyboard()
	{
		if( s_Instance == null )
		{
			s_Instance = new CDebugKeyboard();
		}

		s_Instance.m_Shown = true;
		Debug.Log( "CDebugKeyboard: shown" );
	}

	public static void PressedEnter()
	{
		if( s_Instance == null || !s_Instance.m_Shown )
		{
			return;
		}

		s_Instance.m_Shown = false;
		Debug.Log( "CDebugKeyboard: closed by Enter" );
	}

	// extremely important reset function, required for reset game to work properly
	public static void ResetInstance()
	{
		s_Instance = null;
	}
}
