using UnityEngine;

/// <summary>
/// The game's debug log: a message with its level goes to Unity's log of that level.
/// </summary>
public static class CDebug
{
	public static void Log( string msg, ECdbgLevel level )
	{
		switch( level )
		{
			case ECdbgLevel.Error:
				Debug.LogError( msg );
				break;
		}
	}
}
