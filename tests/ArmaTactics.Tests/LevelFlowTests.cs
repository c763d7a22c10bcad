using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ArmaTactics.Tests
{
    public class LevelFlowTests
    {
        /// <summary>
        /// Scene_Loader as the game's build holds it: the GUILoader object with CLoaderScene and the
        /// objects its inspector fields point at (fields set before Awake, as a scene load does).
        /// </summary>
        internal static void BuildLoaderScene()
        {
            GameObject camera = new GameObject("LoaderCamera");
            camera.AddComponent<Camera>().orthographic = true;
            GameObject trivia = new GameObject("TriviaText");
            trivia.AddComponent<UILabel>();
            GameObject bcg = new GameObject("BcgTexture");

            GameObject loaderObj = new GameObject("GUILoader");
            loaderObj.SetActive(false);
            CLoaderScene loader = loaderObj.AddComponent<CLoaderScene>();
            loader.m_Camera = camera;
            loader.m_TriviaText = trivia;
            loader.m_BcgTexture = bcg.AddComponent<UITexture>();
            loader.m_LoadingHints = new[] { "LOADING_HINT_1", "LOADING_HINT_2" };
            loaderObj.SetActive(true);
        }

        static string ShownMessage()
        {
            GameObject text = GameObject.Find("/_GameShouter/Text");
            return text ? text.GetComponent<UnityEngine.UI.Text>().text : string.Empty;
        }

        [Fact]
        public void LevelChosenInOneSceneIsLoadedByTheLoaderInTheNext()
        {
            GameRuntime.Begin();
            bool levelBuilt = false;
            EngineHost.RegisterScene("Scene_Loader", BuildLoaderScene);
            EngineHost.RegisterScene("Scene_2_4", () => levelBuilt = true);

            CLevelInit.LoadScene(2, 4);
            Assert.Equal("Scene_Loader", SceneManager.GetActiveScene().name);
            EngineHost.Step(200);

            Assert.True(levelBuilt);
            Assert.Equal("Scene_2_4", SceneManager.GetActiveScene().name);
            Assert.Null(EngineHost.MissingSceneRequested);
            Assert.DoesNotContain("ERR_MISSING_LEVEL", ShownMessage());
            Assert.True(CTools.IsDemo());
        }

        [Fact]
        public void LevelNotInTheBuildShowsTheMissingLevelErrorAndLoadsNothing()
        {
            GameRuntime.Begin();
            EngineHost.RegisterScene("Scene_Loader", BuildLoaderScene);
            try
            {
                CLevelInit.LoadScene(2, 5);
                EngineHost.Step(200);

                Assert.Equal("Scene_Loader", SceneManager.GetActiveScene().name);
                Assert.Null(EngineHost.MissingSceneRequested);
                Assert.Contains("ERR_MISSING_LEVEL", ShownMessage());
            }
            finally
            {
                // the error stays up in GameShouter's statics (internal to the game): take it down for the next tests
                typeof(CLoaderScene).Assembly.GetType("GameShouter").GetMethod("ClearError").Invoke(null, null);
            }
        }

        [Fact]
        public void LevelStartShowsTheMissionTextThenTheEquipScreenWhichKeepsItOpenUntilTheOperatorHasAPrimaryWeapon()
        {
            CCharacter ian = null;
            LevelScene.Start(chars =>
            {
                ian = LevelScene.AddOperators(chars)[0];
                CIngameDialog dialog = new GameObject("[Dialog] Level start").AddComponent<CIngameDialog>();
                dialog.m_RunAtLevelStart = true;
                dialog.m_TextIDs = new[] { "DLG_LEVEL_START" };
            });
            const string hud = "_GUIHUD/GUICamera/Anchor/", equip = "_GUIEquip/2D Camera/Panel/";
            Assert.Equal(CText.GetText("MISSION_BACKGROUND_9_1"), GameObject.Find(hud + "Panel HUD/Anchor Middle/MissionTextPanel/Label").GetComponent<UILabel>().text);
            Assert.Equal(0.0f, Time.timeScale);

            LevelScene.Click(hud + "Panel HUD/Anchor Middle/MissionTextPanel/ButtonContinue");
            Assert.True(CGUIEquipScreen.IsEquipScreenActive());
            CCharInventory inv = ian.GetInventoryComponent();
            Assert.Equal("Weap M4A1", inv.GetSlotItemIntName(0, out int _));    // his kit, equipped by the screen
            LevelScene.Click(equip + "Panel2/InvSlot1");                        // the weapon taken off
            LevelScene.Click(equip + "Panel2/ButtonExit");
            Assert.True(CGUIEquipScreen.IsEquipScreenActive());

            foreach (string slot in new[] { "PoolSlot2", "PoolSlot2", "PoolSlot3", "PoolSlot3" }) // picked, then equipped
            {
                EngineHost.Step(10);
                LevelScene.Click(equip + "Panel1/" + slot);
            }
            Assert.Equal("Weap M4A1", inv.GetSlotItemIntName(0, out int _));
            Assert.Equal(2, inv.GetItemCount("Medkit"));
            LevelScene.Click(equip + "Panel2/ButtonExit");

            Assert.False(CGUIEquipScreen.IsEquipScreenActive());
            Assert.Equal(1.0f, Time.timeScale);
            Assert.Equal(ian, CCharacterManager.GetActiveChar());
            LevelScene.RunUntil(CGUICharIngameTalk.IsActive);  // the level's opening line
            EngineHost.Step(10);
            Assert.Equal(CText.GetText("DLG_LEVEL_START"), GameObject.Find(hud + "CharIngameTalk/Text").GetComponent<UILabel>().text);
        }

        [Fact]
        public void DelayedCutsceneEventPlaysTheCutsceneOfAManagerThatWaitsDeactivated()
        {
            LevelScene.Load(chars =>
            {
                LevelScene.AddOperators(chars);
                GameObject cutscenes = new GameObject("_Cutscenes");   // a level's cutscenes: the manager, its sequencers under it
                cutscenes.transform.parent = chars.transform;
                GameObject outro = new GameObject("Outro");
                outro.transform.parent = cutscenes.transform;
                outro.AddComponent<USSequencer>();
                outro.AddComponent<CCutscene>().m_InternalName = "Outro";
                cutscenes.AddComponent<CCutscenesManager>().m_DeactivateOnAwake = true;
            });
            CGameEvents.ProcessGameEvents(EGameEvent.START_CUTSCENE_DELAYED, "Outro"); // as a trigger zone runs it

            LevelScene.RunUntil(CCutscenesManager.IsCutsceneModeActive);
        }

        [Fact]
        public void ConditionsSavedAsCSaveGameWritesThemComeBackAsCLoadGameReadsThem()
        {
            CConditions.Clear();
            CConditions.Set("DOOR_OPEN", true);
            CConditions.Set("ALARM", false);

            Dictionary<string, string> saved = CConditions.GetConditionsList();
            CConditions.Clear();
            CConditions.Set("ALARM", true);
            foreach (KeyValuePair<string, string> entry in saved)
            {
                CConditions.RestoreCondFromString("Cond_" + entry.Key, entry.Value.Trim());
            }

            Assert.True(CConditions.IsTrue("DOOR_OPEN"));
            Assert.False(CConditions.IsTrue("ALARM"));
            CConditions.Clear();
        }
    }
}
