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
