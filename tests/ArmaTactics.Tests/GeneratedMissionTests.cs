using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The generated missions: a mission type chosen in the main menu's generator, played on a level that holds its definitions.
    /// </summary>
    public class GeneratedMissionTests
    {
        [Fact]
        public void GeneratedMoveThroughMissionLoadedByTheLoaderStartsWithItsObjective()
        {
            GameRuntime.Begin();
            CLevelInit.ResetAllStaticVars();
            EngineHost.RegisterScene("Scene_Loader", LevelFlowTests.BuildLoaderScene);
            CCharWalkSpot start = null;
            CTriggerZone exitZone = null;
            LevelScene.Register(chars =>
            {
                LevelScene.AddOperators(chars);
                // the level's generated mission: where the operators start and the enemy stands, the exit zone
                GameObject mission = Path("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionMoveThru1");
                CGeneratedMissionDef def = mission.AddComponent<CGeneratedMissionDef>();
                def.m_MissionType = EGeneratedMissionType.MOVE_THROUGH;
                start = Spot(mission, new Vector3(20.0f, 0.0f, 0.0f));
                def.m_OperatorStartPositions = new[] { start };
                def.m_EnemyStartPositions = new[] { Spot(mission, new Vector3(20.0f, 0.0f, 30.0f)) };
                GameObject exit = new GameObject("ExitZone");
                exit.transform.parent = mission.transform;
                exit.SetActive(false);
                exit.AddComponent<BoxCollider>().isTrigger = true;
                exitZone = def.m_ExitZone = exit.AddComponent<CTriggerZone>();
            });

            // what the main menu's mission generator does
            LoadGenerated(EGeneratedMissionType.MOVE_THROUGH);
            LevelScene.RunUntil(() => exitZone && exitZone.gameObject.activeSelf);

            CMissionObjective objective = exitZone.m_TiedToObjective[0];
            Assert.Equal("_Gameplay", objective.transform.parent.name);
            Assert.Contains("Reach the exit zone", CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF));
            Assert.Equal(start.transform.position, GameObject.Find("_Characters/Operator1").transform.position);
            Assert.Equal(0, CCharacterManager.GetActiveCharIdx());
            Assert.Equal("CharacterTerrorist", GameObject.Find("_Characters/GenMissionEnemy_1").tag);
        }

        [Fact]
        public void GeneratedRandomMissionLoadedByTheLoaderStartsAsOneOfTheFourTypesWithItsObjective()
        {
            GameRuntime.Begin();
            CLevelInit.ResetAllStaticVars();
            EngineHost.RegisterScene("Scene_Loader", LevelFlowTests.BuildLoaderScene);
            LevelScene.Register(chars =>
            {
                LevelScene.AddOperators(chars);
                // the level's generated missions, one of each type
                GameObject defs = Path("_Gameplay/_GeneratedMissions/MissionDefs");
                for (EGeneratedMissionType type = EGeneratedMissionType.ESCAPE_AND_EVASION; type < EGeneratedMissionType.MAX; type++)
                {
                    GameObject mission = new GameObject(type.ToString());
                    mission.transform.parent = defs.transform;
                    CGeneratedMissionDef def = mission.AddComponent<CGeneratedMissionDef>();
                    def.m_MissionType = type;
                    def.m_OperatorStartPositions = new[] { Spot(mission, new Vector3(20.0f, 0.0f, 0.0f)) };
                    def.m_EnemyStartPositions = new[] { Spot(mission, new Vector3(20.0f, 0.0f, 30.0f)) };
                }
            });

            // what the main menu's mission generator does with its first choice, a mission of a random type
            LoadGenerated(EGeneratedMissionType.RANDOM);
            LevelScene.RunUntil(() => GameObject.Find("_Gameplay/[P Objective] Gen Mission Objective"));

            Assert.NotEqual(EGeneratedMissionType.RANDOM, CLevelInit.GetGeneratedMissionType());
            Assert.NotEmpty(CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF));
            Assert.EndsWith(".", CGUIDatapad.GetGeneratedMissionObjText());
        }

        // what the main menu's mission generator does on Play: the type, the level, then the loader
        static void LoadGenerated(EGeneratedMissionType type)
        {
            CTransLevelData.RequestInstance();
            CTransLevelData.SetGeneratedMissionType(type);
            CTransLevelData.SetLevelToLoadIdx(9, 1);
            CTransLevelData.EnableGeneratedMission();
            CLoaderScene.LoadLevel("Scene_Loader");
        }

        static GameObject Path(string path)
        {
            Transform parent = null;
            foreach (string name in path.Split('/'))
            {
                GameObject go = new GameObject(name);
                go.transform.parent = parent;
                parent = go.transform;
            }
            return parent.gameObject;
        }

        static CCharWalkSpot Spot(GameObject mission, Vector3 position)
        {
            GameObject spot = new GameObject("Spot");
            spot.transform.parent = mission.transform;
            spot.transform.position = position;
            return spot.AddComponent<CCharWalkSpot>();
        }
    }
}
