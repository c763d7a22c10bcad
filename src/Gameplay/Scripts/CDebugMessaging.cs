using UnityEngine;

/// <summary>
/// Debug messaging object of a level: registers itself when the level creates it;
/// CLevelInit forgets it on reset.
/// </summary>
public class CDebugMessaging : MonoBehaviour
{
	// singleton reference
	private static CDebugMessaging s_Instance = null;

	private void Awake()
	{
		s_Instance = this;
	}

	// extremely important reset function, required for reset game to work properly
	public static void ResetInstance()
	{
		s_Instance = null;
	}
}
