using UnityEngine;

/// <summary>
/// Data that crosses scene loads: which campaign/level the loader scene loads next, in which mode,
/// and what the level has to do once loaded. Lives on its own object kept with DontDestroyOnLoad.
/// </summary>
public class CTransLevelData : MonoBehaviour
{
	/// <summary>
	/// Special ways a level can be played (stored as an inspector field on level objects)
	/// </summary>
	public enum ELevelMode
	{
		NOT_DEF,
		BASIC_TUTORIAL,
		EXP_ZONES
	}

	public static CTransLevelData s_Instance = null;

	int						m_CampToLoadIdx = -1;
	int						m_LevelToLoadIdx = -1;
	ELevelMode				m_LevelMode = ELevelMode.NOT_DEF;
	bool					m_IsGeneratedMission = false;
	EGeneratedMissionType	m_GeneratedMissionType = EGeneratedMissionType.RANDOM;
	string					m_CutsceneToStartAtLvlLoad = string.Empty;
	bool					m_LoadSavedGameOnInit = false;
	public string			m_ConditionToSetOnLoad = string.Empty;

	//-------------------------------------------------------------------------------------//
	/// <summary>
	/// Returns the singleton, creating it when there is none yet.
	/// </summary>
	public static CTransLevelData RequestInstance()
	{
		if (s_Instance == null)
		{
			GameObject obj = new GameObject("_TransLevelData");
			obj.AddComponent<CTransLevelData>();
		}

		return s_Instance;
	}

	void Awake()
	{
		if (s_Instance != null && s_Instance != this)
		{
			Debug.LogWarning("CTransLevelData: another instance exists, destroying " + name);
			Destroy(gameObject);
			return;
		}

		s_Instance = this;
		DontDestroyOnLoad(gameObject);

		Debug.Log("CTransLevelData: created");
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	//-------------------------------------------------------------------------------------//
	public static void SetLevelToLoadIdx(int camp_idx, int lvl_idx)
	{
		CTransLevelData inst = RequestInstance();
		inst.m_CampToLoadIdx = camp_idx;
		inst.m_LevelToLoadIdx = lvl_idx;
	}

	public static int GetCampToLoadIdx()
	{
		return s_Instance ? s_Instance.m_CampToLoadIdx : -1;
	}

	public static int GetLevelToLoadIdx()
	{
		return s_Instance ? s_Instance.m_LevelToLoadIdx : -1;
	}

	//-------------------------------------------------------------------------------------//
	public static void SetLevelMode(ELevelMode mode)
	{
		RequestInstance().m_LevelMode = mode;
	}

	public static ELevelMode GetLevelMode()
	{
		return s_Instance ? s_Instance.m_LevelMode : ELevelMode.NOT_DEF;
	}

	//-------------------------------------------------------------------------------------//
	public static void EnableGeneratedMission()
	{
		RequestInstance().m_IsGeneratedMission = true;
	}

	public static void DisableGeneratedMission()
	{
		RequestInstance().m_IsGeneratedMission = false;
	}

	public static bool IsGeneratedMission()
	{
		return s_Instance && s_Instance.m_IsGeneratedMission;
	}

	public static void SetGeneratedMissionType(EGeneratedMissionType type)
	{
		if (type == EGeneratedMissionType.RANDOM)
			type = (EGeneratedMissionType)Random.Range((int)EGeneratedMissionType.ESCAPE_AND_EVASION, (int)EGeneratedMissionType.MAX);
		RequestInstance().m_GeneratedMissionType = type;
	}

	public static EGeneratedMissionType GetGeneratedMissionType()
	{
		return s_Instance ? s_Instance.m_GeneratedMissionType : EGeneratedMissionType.RANDOM;
	}

	//-------------------------------------------------------------------------------------//
	public static void SetCutsceneToStartAtLvlLoad(string cutscene_name)
	{
		RequestInstance().m_CutsceneToStartAtLvlLoad = cutscene_name;
	}

	public static string GetCutsceneToStartAtLvlLoad()
	{
		return s_Instance ? s_Instance.m_CutsceneToStartAtLvlLoad : string.Empty;
	}

	//-------------------------------------------------------------------------------------//
	public static void SetLoadSavedGameOnInit(bool load)
	{
		RequestInstance().m_LoadSavedGameOnInit = load;
	}

	public static bool ShouldLoadeSavedGameOnInit()
	{
		return s_Instance && s_Instance.m_LoadSavedGameOnInit;
	}

	/// <summary>
	/// Condition the level sets true once it is ready (empty: none).
	/// </summary>
	public static string GetConditionToSetOnLoad()
	{
		return s_Instance ? s_Instance.m_ConditionToSetOnLoad : string.Empty;
	}
}
