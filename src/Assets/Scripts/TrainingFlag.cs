using UnityEngine;

/// <summary>
/// Put in a training level: while it is enabled, operators take no damage except scripted damage.
/// </summary>
public class TrainingFlag : MonoBehaviour
{
	private static TrainingFlag s_Instance = null;

	void Awake()
	{
		s_Instance = this;
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	//-------------------------------------------------------------------------------------//
	public static TrainingFlag Instance()
	{
		return s_Instance;
	}

	public static bool InEffect()
	{
		return s_Instance != null && s_Instance.enabled && s_Instance.gameObject.activeInHierarchy;
	}
}
