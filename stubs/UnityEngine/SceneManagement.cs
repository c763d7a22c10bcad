// Stand-in for part of Unity: UnityEngine.SceneManagement (scenes are those EngineHost registered).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame; a scene not in the build is an error that changes nothing.</summary>
        public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }

        public static Scene GetActiveScene()
        {
            return new Scene { name = EngineLoop.s_LoadedScene, buildIndex = EngineLoop.s_LoadedSceneIndex };
        }
    }
}
