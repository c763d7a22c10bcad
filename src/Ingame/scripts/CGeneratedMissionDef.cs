using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Places operators, spawns enemies and a boss, and creates objectives and triggers for a randomly
/// generated mission. The static setup methods expect a scene object named "_Gameplay" and, for
/// enemies, one named "_Characters".
/// </summary>
public class CGeneratedMissionDef : MonoBehaviour
{
	public EGeneratedMissionType m_MissionType = EGeneratedMissionType.MOVE_THROUGH;
	public enum EMissionCompleteEvent
	{
		ENTER_EXIT_ZONE,
		KILL_ALL_SPAWNED,
	}

	public EMissionCompleteEvent m_CompleteEvent;

	public CCharWalkSpot[] m_OperatorStartPositions;

	public bool					m_KeepDefaultLevelEnemies = false;
	public CCharWalkSpot[]		m_EnemyStartPositions;
	public int					m_NumberOfEnemies = -1;
	public int					m_TurnToSpawn = -1;
	public CSpecialBehaviourTarget	m_EnemyLevelTarget;
	public CCharWalkSpot[]		m_MainTarget;

	public CTriggerZone			m_ExitZone = null;
	public CSpecialBehaviourTarget	m_MoveZone;
	List<CCharacter>			m_CreatedEnemies = new List<CCharacter>();
	string						m_SpawnGrpName = "GeneratedMissionEnemySpwnGrp";

	public EGeneratedMissionType GetMissionType()
	{
		return m_MissionType;
	}

	/// <summary>
	/// These statics persist across scene loads, so ResetStaticVars clears them between missions.
	/// </summary>
	static CMissionObjective	s_PrimaryObjectiveOne = null;
	static CMissionObjective	s_PrimaryObjectiveTwo = null;

	public static void ResetStaticVars()
	{
		s_PrimaryObjectiveOne = null;
		s_PrimaryObjectiveTwo = null;
	}

	/// <summary>
	/// Children named "GeneratedMissions", any name containing "_", and the mission's exit zone are
	/// kept. Destroy takes effect at the end of the frame, so iterating the transform while
	/// destroying is fine.
	/// </summary>
	public static void ClearGameplayFolder(CGeneratedMissionDef mission)
	{
		GameObject gameplayfolder = GameObject.Find("_Gameplay");
		
		foreach (Transform child in gameplayfolder.transform)
		{
			Debug.Log("CHECK " + child);
			if(child.name == "GeneratedMissions" || child.name.Contains("_"))
				continue;
			
			Debug.Log("CHECK 1 " + child);
			if(mission.m_ExitZone && child.gameObject == mission.m_ExitZone.gameObject)
				continue;

			Debug.Log("CHECK 2 " + child);
			GameObject.Destroy(child.gameObject);
		}
	}

	public static void InitMission(CGeneratedMissionDef mission)
	{
		InitOperatorPositions(mission);
	}

	/// <summary>
	/// Picks random distinct, non-null start spots for the active operators. Each operator is
	/// teleported with its NavMeshAgent turned off, so the agent does not override the new
	/// position. The loop gives up after 1000 draws. With 3 spots and 4 operators, the fourth
	/// operator stays where it was.
	/// </summary>
	public static void InitOperatorPositions(CGeneratedMissionDef mission)
	{
		int activeOpCount = CCharacterManager.GetActiveOperatorsCount(true);
		if(mission.m_OperatorStartPositions.Length == 0)
		{
			if(mission.m_ExitZone)
			mission.m_ExitZone.gameObject.SetActive(true);
			return;
		}

		List<CCharWalkSpot> spawnPoints = new List<CCharWalkSpot>();
		int spawnedOps = 0;
		for(int i = 0; i < 1000 && spawnedOps < activeOpCount; ++i)
		{
			int rndIdx = UnityEngine.Random.Range(0, mission.m_OperatorStartPositions.Length);
			if(mission.m_OperatorStartPositions[rndIdx] && !spawnPoints.Contains(mission.m_OperatorStartPositions[rndIdx]))
			{
				spawnPoints.Add(mission.m_OperatorStartPositions[rndIdx]);
				CCharacter activeOperator = CCharacterManager.GetActiveOperatorForIdx(spawnedOps); 

				activeOperator.gameObject.gameObject.GetComponent<NavMeshAgent>().enabled = false;

				activeOperator.gameObject.transform.position = mission.m_OperatorStartPositions[rndIdx].transform.position;
				activeOperator.gameObject.transform.rotation = mission.m_OperatorStartPositions[rndIdx].transform.rotation;

				activeOperator.gameObject.gameObject.GetComponent<NavMeshAgent>().enabled = true;
				
				spawnedOps++;
				// The strategy camera centres on the first operator placed.
				if(spawnedOps == 1)
					CCameraManager.ActivateStrategyCamera(true, activeOperator.gameObject.transform.position);
			}
		}

		if(mission.m_ExitZone)
			mission.m_ExitZone.gameObject.SetActive(true); 
	}

	/// <summary>
	/// At least one mission of the requested type must be in the scene. With none, Range(0, 0)
	/// returns 0 and indexing the empty list throws.
	/// </summary>
	public static CGeneratedMissionDef GetRandomAvailableGenMission(EGeneratedMissionType missionType)
	{
		List<CGeneratedMissionDef> availableMissions = new List<CGeneratedMissionDef>();   

		CGeneratedMissionDef[] allMissions = FindObjectsOfType(typeof(CGeneratedMissionDef)) as CGeneratedMissionDef[]; 
		foreach(CGeneratedMissionDef genMission in allMissions)
		{
			if(genMission.GetMissionType() == missionType)
				availableMissions.Add(genMission);
		}

		return availableMissions[UnityEngine.Random.Range(0, availableMissions.Count)];
	}

	/// <summary>
	/// Run InitGeneratedMissionObjectives first. The exit zone setup below reads the static
	/// objectives that method creates.
	/// </summary>
	public static void InitGameplayObjects(CGeneratedMissionDef mission)
	{
		GameObject armerTerrorist = (GameObject)Resources.Load("Prefabs/Characters/TerroristArabSet");
		GameObject africanTerrorist = (GameObject)Resources.Load("Prefabs/Characters/TerroristAfricanSet");
		GameObject newEnemy = null;

		if(!mission.m_KeepDefaultLevelEnemies)
		{ 
			CCharacter[] levelDefChars = FindObjectsOfType(typeof(CCharacter)) as CCharacter[]; 
			foreach(CCharacter c in levelDefChars)
			{
				if(c.tag == "CharacterTerrorist")
					c.gameObject.SetActive(false);
			}
		
			CCharacterManager.ClearPlayerGlobalVisList(); 
			CCharacterManager.ClearOpponentGlobalVisList();
		}

		// spawn baddies
		if(mission.m_NumberOfEnemies <= 0)
			mission.m_NumberOfEnemies = mission.m_EnemyStartPositions.Length;

		List<CCharWalkSpot> spawnPositions = new List<CCharWalkSpot>(); 
		int foundSpawnPositions = 0;

		if(mission.m_NumberOfEnemies > 0)
		{
			int n;
			// Draws random distinct positions. If m_NumberOfEnemies is larger than the number of
			// positions, the loop runs to its cap and every position ends up used once.
			for(n = 0; n < 999999; n++)
			{
				int rndIdx = UnityEngine.Random.Range(0, mission.m_EnemyStartPositions.Length);

				if(!spawnPositions.Contains(mission.m_EnemyStartPositions[rndIdx]))
				{
				spawnPositions.Add(mission.m_EnemyStartPositions[rndIdx]);
				foundSpawnPositions++;

				if(foundSpawnPositions == mission.m_NumberOfEnemies)
					break;
				}
			}


			int spawnedTarorists = 0;
			for(int i = 0; i < spawnPositions.Count; ++i)
			{
				spawnedTarorists++;

				if(spawnPositions[i].GetCreatedEnemyType() == CCharWalkSpot.ECreatedEnemyType.AFRICAN_MILITIA)
					newEnemy = africanTerrorist;
				else
					newEnemy = armerTerrorist;

				GameObject newEnemyObject = Instantiate(newEnemy, spawnPositions[i].transform.position, spawnPositions[i].transform.rotation) as GameObject;
				CCharacter newEnemyChar = newEnemyObject.GetComponent<CCharacter>();
				mission.m_CreatedEnemies.Add(newEnemyChar);
		 
				newEnemyObject.name = "GenMissionEnemy_" + spawnedTarorists;
				newEnemyObject.transform.parent = GameObject.Find("_Characters").transform;

				newEnemyChar.GetAnimationsFromMasterChar();
			
				// Only SMART is applied. Other IQ values keep the prefab's default behaviour.
				if(spawnPositions[i].GetCreatedEnemyIQ() == EAIBehaviourType.SMART)
					newEnemyObject.GetComponent<CCharAI>().Set_AIBehaviorType(spawnPositions[i].GetCreatedEnemyIQ());

				newEnemyObject.GetComponent<CCharacter>().m_UseRandomStartPosDist = 0f;

				if(mission.m_EnemyLevelTarget)
				{
					newEnemyObject.GetComponent<CCharAI>().Set_AIBehaviourSpecialType(EAIBehaviourSpecialType.ATTACK_WAVE);
					newEnemyObject.GetComponent<CCharAI>().Set_SpecialBehaviourDestination(mission.m_EnemyLevelTarget);
				}
                newEnemyObject.SetActive(true);

				// Delayed enemies join m_SpawnGrpName, the group the HOLD_POSITION kill trigger
				// below watches.
				if(mission.m_TurnToSpawn > 0)
				{
					newEnemyChar.m_SpawnGroupName = mission.m_SpawnGrpName;
					newEnemyChar.WakeUpAfterTurns(mission.m_TurnToSpawn);
					newEnemyChar.m_StartInSleepMode = true;
				}
			}
		}

		CGUIEnemyButton.RefreshVisibleEnemiesInfo();

		GameObject tempKillTrigger = null;

		if(mission.m_MainTarget.Length > 0)
		{
			CCharWalkSpot spawnPos = mission.m_MainTarget[UnityEngine.Random.Range(0, mission.m_MainTarget.Length)]; 
			GameObject bossChar = Instantiate(Resources.Load("Prefabs/Characters/BossSet"), spawnPos.transform.position, spawnPos.transform.rotation) as GameObject;
			bossChar.GetComponent<CCharacter>().m_UseRandomStartPosDist = 0f;
			
			tempKillTrigger = Instantiate(Resources.Load("Prefabs/Gameplay/GenericMissionKillListTrigger")) as GameObject;
			tempKillTrigger.name = "[kill trigger] gen terrorist killed";
			tempKillTrigger.transform.parent = GameObject.Find("_Gameplay").transform;
			CKillTrigger killTrigger = tempKillTrigger.GetComponent<CKillTrigger>(); 
			// Events and parameters pair by index. Killing the boss completes Obj_KillMainTarget,
			// activates Obj_MoveToExitZone and sets Cond_MainTargetKilled. These names match the
			// ones assigned for SEARCH_AND_DESTROY in InitGeneratedMissionObjectives.
			killTrigger.m_CharList = new string[1];
			killTrigger.m_CharList[0] = bossChar.GetComponent<CCharacter>().name;
			killTrigger.m_GameEvent = new EGameEvent[3];
			killTrigger.m_GameEvent[0] = EGameEvent.OBJECTIVE_COMPLETED;
			killTrigger.m_GameEvent[1] = EGameEvent.OBJECTIVE_ACTIVATE;
			killTrigger.m_GameEvent[2] = EGameEvent.SET_CONDITION_TRUE;
			killTrigger.m_GameEventPar = new string[3];
			killTrigger.m_GameEventPar[0] = "Obj_KillMainTarget";
			killTrigger.m_GameEventPar[1] = "Obj_MoveToExitZone";
			killTrigger.m_GameEventPar[2] = "Cond_MainTargetKilled";
		}

		if(mission.m_ExitZone)
		{ 
			mission.m_ExitZone.m_InitedBy = ETriggerStarterType.ALL_OPERATORS; 
			mission.m_ExitZone.m_TiedToObjective = new CMissionObjective[1];
		
			if(mission.m_MainTarget.Length > 0)
			{
				mission.m_ExitZone.m_TiedToObjective[0] = s_PrimaryObjectiveTwo;
				    
				mission.m_ExitZone.m_ActiveOnConditions = new string[1];
				mission.m_ExitZone.m_ActiveOnConditions[0] = "Cond_MainTargetKilled"; 
				// Reset to false so the exit zone stays closed until the boss dies.
				CConditions.Set("Cond_MainTargetKilled", false); 
			}
			else
				mission.m_ExitZone.m_TiedToObjective[0] = s_PrimaryObjectiveOne;

			mission.m_ExitZone.m_ShowAreaInDatapad = true;
		} 


		if(mission.m_MissionType == EGeneratedMissionType.HOLD_POSITION)
		{   
			tempKillTrigger = Instantiate(Resources.Load("Prefabs/Gameplay/GenericMissionKillListTrigger")) as GameObject;
			tempKillTrigger.name = "[kill trigger] gen mission end";
			tempKillTrigger.transform.parent = GameObject.Find("_Gameplay").transform;
			CKillTrigger killTrigger = tempKillTrigger.GetComponent<CKillTrigger>(); 
			killTrigger.m_SpawnGroupName = mission.m_SpawnGrpName;
			killTrigger.m_GameEvent = new EGameEvent[1];
			killTrigger.m_GameEvent[0] = EGameEvent.REACHED_EXITZONE_SAFELY;

		}
	}

	/// <summary>
	/// Objective one starts active. Objective two starts inactive and is switched on by the boss
	/// kill trigger. Mission types not listed create no objectives, and only SEARCH_AND_DESTROY
	/// gets internal names.
	/// </summary>
	public static void InitGeneratedMissionObjectives(EGeneratedMissionType missionType)
	{
		string primaryObjectiveOneResource = string.Empty;
		string primaryObjectiveTwoResource = string.Empty;

		string primaryObjectiveOneInternalName = string.Empty;
		string primaryObjectiveTwoInternalName = string.Empty;

		switch(missionType)
		{ 
		case EGeneratedMissionType.HOLD_POSITION:
			primaryObjectiveOneResource = "Prefabs/Gameplay/GenericMissObjHoldPos";
			break;
		case EGeneratedMissionType.SEARCH_AND_DESTROY:
			primaryObjectiveOneResource = "Prefabs/Gameplay/GenericMissObjKillTerorrist";
			primaryObjectiveOneInternalName = "Obj_KillMainTarget";
			primaryObjectiveTwoResource = "Prefabs/Gameplay/GenericMissObjMoveToZone";
			primaryObjectiveTwoInternalName = "Obj_MoveToExitZone";
			break;
		case EGeneratedMissionType.MOVE_THROUGH:
			primaryObjectiveOneResource = "Prefabs/Gameplay/GenericMissObjMoveToZone";
			break;
		case EGeneratedMissionType.ESCAPE_AND_EVASION:
			primaryObjectiveOneResource = "Prefabs/Gameplay/GenericMissObjEscape";
			break;
		}

		// A prefab that fails to load leaves the static from the previous run, or null after
		// ResetStaticVars.
		if(primaryObjectiveOneResource != string.Empty)
		{ 
			GameObject objects = Instantiate(Resources.Load(primaryObjectiveOneResource)) as GameObject;

			if(objects)
			{
				s_PrimaryObjectiveOne = objects.GetComponent<CMissionObjective>();
				objects.name = "[P Objective] Gen Mission Objective";

				s_PrimaryObjectiveOne.m_Active = true;
				s_PrimaryObjectiveOne.m_ObjectiveInternalName = primaryObjectiveOneInternalName;
				objects.transform.parent = GameObject.Find("_Gameplay").transform;
			}
		}

		if(primaryObjectiveTwoResource != string.Empty)
		{ 
			GameObject objects = Instantiate(Resources.Load(primaryObjectiveTwoResource)) as GameObject;

			if(objects)
			{
				s_PrimaryObjectiveTwo = objects.GetComponent<CMissionObjective>();
				objects.name = "[P Objective] Gen Mission Objective 2";

				s_PrimaryObjectiveTwo.m_Active = false;
				s_PrimaryObjectiveTwo.m_ObjectiveInternalName = primaryObjectiveTwoInternalName;
				objects.transform.parent = GameObject.Find("_Gameplay").transform;
			}
		}
	}
}
