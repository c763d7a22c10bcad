using UnityEngine;

/// <summary>
/// Debug statistics overlay of a level, toggled on and off by a multi-tap (CControls).
/// </summary>
public class CDebugStats : MonoBehaviour
{
	// singleton reference
	private static CDebugStats s_Instance = null;

	private void Awake()
	{
		s_Instance = this;
	}

	public static void ToggleDebugStats()
	{
		if( s_Instance == null )
		{
			return;
		}

		s_Instance.gameObject.SetActive( !s_Instance.gameObject.activeSelf );
	}
}
