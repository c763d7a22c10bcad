// Stand-in for part of Unity: the player loop (one frame: Start, FixedUpdate, Update, coroutines,
// built-in components, LateUpdate, OnGUI, end of frame, Destroy, scene loading, quitting)
// and EngineHost, the entry for whoever plays Unity's part (the player, the tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal enum EnginePhase { Start, Fixed, Update, EndOfFrame }

    internal static class EngineLoop
    {
        internal const float c_FrameStep = 1f / 30f;

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();

        /// <summary>Set by the physics stand-in: run once per fixed step.</summary>
        internal static Action PhysicsStep;

        internal static EnginePhase s_Phase = EnginePhase.Start;
        internal static bool s_InFrame;
        internal static string s_PendingScene;
        internal static string s_LoadedScene = "";
        internal static int s_LoadedSceneIndex = -1;
        internal static string s_MissingScene;
        internal static int s_MissingCount;
        internal static bool s_QuitPending;
        internal static bool s_QuitRequested;
        private static float s_FixedAccumulator;

        //------------------------------------------------------------------------------------
        // One frame

        internal static void Frame()
        {
            s_InFrame = true;
            Time.BeginFrame();

            s_Phase = EnginePhase.Start;
            RunStarts();

            s_Phase = EnginePhase.Fixed;
            for (s_FixedAccumulator += Time.deltaTime; s_FixedAccumulator >= c_FrameStep * 0.999f; s_FixedAccumulator -= c_FrameStep)
            {
                CallAll("FixedUpdate");
                PhysicsStep?.Invoke();
                ResumeCoroutines();
            }

            s_Phase = EnginePhase.Update;
            RunStarts();
            CallAll("Update");
            ResumeCoroutines();
            foreach (GameObject go in s_GameObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (!(c is MonoBehaviour) && !c.m_Destroyed && (!(c is Behaviour b) || b.m_Enabled))
                            c.EngineUpdate();
            CallAll("LateUpdate");
            CallAll("OnGUI");

            s_Phase = EnginePhase.EndOfFrame;
            ResumeCoroutines();
            RunDestroys();
            if (s_QuitPending)
                RunQuit();
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                LoadSceneNow(scene);
            }
            Input.EndFrame();
            GUI.EndFrame();
            s_Phase = EnginePhase.Start;
            s_InFrame = false;
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_GameObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is MonoBehaviour mb && mb.m_Enabled)
                            list.Add(mb);
            return list;
        }

        private static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy; }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (!mb.m_Started && Live(mb))
                    mb.EngineStart();
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.m_Started && Live(mb) && EngineMessages.Has(mb, message))
                    EngineMessages.Call(mb, message);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (Live(mb) && EngineMessages.Has(mb, message))
                    EngineMessages.Call(mb, message, arg);
        }

        //------------------------------------------------------------------------------------
        // Coroutines

        /// <summary>Runs the coroutine up to its next yield (into nested enumerators).</summary>
        internal static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    break;
                }
                System.Collections.IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    break;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                        co.m_Done = true;
                    continue;
                }
                if (top.Current is System.Collections.IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = top.Current;
                co.m_YieldFrame = Time.frameCount;
                co.m_YieldPhase = s_Phase;
                if (co.m_Waiting is WaitForSeconds w)
                    co.m_WaitUntil = Time.time + w.m_Seconds;
                break;
            }
        }

        private static bool Ready(Coroutine co)
        {
            bool later = Time.frameCount > co.m_YieldFrame || co.m_YieldPhase < s_Phase;
            switch (co.m_Waiting)
            {
                case WaitForFixedUpdate _: return s_Phase == EnginePhase.Fixed && later;
                case WaitForEndOfFrame _: return s_Phase == EnginePhase.EndOfFrame && later;
                case WaitForSeconds _: return s_Phase == EnginePhase.Update && later && Time.time >= co.m_WaitUntil;
                case Coroutine other: return s_Phase == EnginePhase.Update && other.m_Done;
                default: return s_Phase == EnginePhase.Update && later;
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && Ready(co))
                    Advance(co);
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        //------------------------------------------------------------------------------------
        // Destruction

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (var pending in s_PendingDestroys.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    s_PendingDestroys.Remove(pending);
                    if (!Object.IsNull(pending.Key))
                        DestroyNow(pending.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                List<GameObject> all = GameObject.HierarchyOf(go);
                foreach (GameObject g in all)
                    if (g.activeInHierarchy)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed)
                                EngineMessages.Call(mb, "OnDisable");
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                            EngineMessages.Call(mb, "OnDestroy");
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                        Forget(c);
                    s_GameObjects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.m_Awoken)
                {
                    if (mb.m_Enabled && mb.gameObject.activeInHierarchy)
                        EngineMessages.Call(mb, "OnDisable");
                    EngineMessages.Call(mb, "OnDestroy");
                }
                comp.gameObject.m_Components.Remove(comp);
                Forget(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
        }

        //------------------------------------------------------------------------------------
        // Scenes and quitting

        internal static int SceneIndex(string name) { return s_Scenes.FindIndex(s => s.Key == name); }

        /// <summary>Asks for a scene: loaded at the end of the frame (at once outside a frame); one not in the build is an error that changes nothing.</summary>
        internal static void RequestScene(string name)
        {
            if (SceneIndex(name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                s_MissingScene = name;
                s_MissingCount++;
                return;
            }
            if (s_InFrame)
                s_PendingScene = name;
            else
                LoadSceneNow(name);
        }

        private static void LoadSceneNow(string name)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && !go.m_IsTemplate && go.transform.parent == null && !go.m_DontDestroyOnLoad)
                    DestroyNow(go);
            s_LoadedSceneIndex = SceneIndex(name);
            s_LoadedScene = name;
            Time.LevelLoaded();
            s_Scenes[s_LoadedSceneIndex].Value();
            SendToAll("OnLevelWasLoaded", s_LoadedSceneIndex);
        }

        private static void RunQuit()
        {
            s_QuitPending = false;
            SendToAll("OnApplicationQuit", null);
            if (Application.s_QuitCancelled)
            {
                Application.s_QuitCancelled = false;
                return;
            }
            s_QuitRequested = true;
            PlayerPrefs.Save();
        }

        //------------------------------------------------------------------------------------
        // Finding

        internal static List<Object> FindObjects(Type type, bool includeInactiveAndTemplates)
        {
            var found = new List<Object>();
            foreach (GameObject go in s_GameObjects)
            {
                if (!includeInactiveAndTemplates && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                        found.Add(c);
            }
            return found;
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null)
                    DestroyNow(go);
            s_GameObjects.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_Scenes.Clear();
            s_Phase = EnginePhase.Start;
            s_InFrame = false;
            s_PendingScene = null;
            s_LoadedScene = "";
            s_LoadedSceneIndex = -1;
            s_MissingScene = null;
            s_MissingCount = 0;
            s_QuitPending = s_QuitRequested = Application.s_QuitCancelled = false;
            s_FixedAccumulator = 0f;
        }
    }

    //========================================================================================

    /// <summary>The entry for whoever plays Unity's part: the player and the tests.</summary>
    public static class EngineHost
    {
        /// <summary>Puts a scene in the build: loading it runs the action that creates its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int index = EngineLoop.SceneIndex(name);
            if (index >= 0)
                EngineLoop.s_Scenes[index] = new KeyValuePair<string, Action>(name, build);
            else
                EngineLoop.s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>As SceneManager.LoadScene (at once when called between frames).</summary>
        public static void LoadScene(string name) { EngineLoop.RequestScene(name); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                EngineLoop.Frame();
        }

        /// <summary>Runs frames until Application.Quit, a request for a scene not in the build, or maxFrames; returns the frames run.</summary>
        public static int RunUntilQuit(int maxFrames)
        {
            int missing = EngineLoop.s_MissingCount;
            int frames = 0;
            while (frames < maxFrames && !EngineLoop.s_QuitRequested && EngineLoop.s_MissingCount == missing)
            {
                EngineLoop.Frame();
                frames++;
            }
            return frames;
        }

        public static string MissingSceneRequested { get { return EngineLoop.s_MissingScene; } }

        public static bool QuitRequested { get { return EngineLoop.s_QuitRequested; } }

        /// <summary>The editor's edit mode, set before running an editor tool: Application.isPlaying is false and
        /// AddComponent wakes (Awake, OnEnable) only [ExecuteInEditMode] components.</summary>
        public static bool EditMode { get; set; }

        private static string s_DataPath;

        /// <summary>Application.persistentDataPath (default: ./data), created when first asked for.</summary>
        public static string DataPath
        {
            get
            {
                string path = s_DataPath ?? System.IO.Path.GetFullPath("data");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
            set { s_DataPath = value; }
        }

        /// <summary>Destroys every object; clears scenes, time, input, screen, cursor, GUI presses, the social platform,
        /// loaded resources, PlayerPrefs in memory and edit mode (DataPath stays).</summary>
        public static void Reset()
        {
            EditMode = false;
            EngineLoop.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            GUI.EndFrame();
            Cursor.visible = true;
            Social.Active = new UnityEngine.SocialPlatforms.LocalPlatform();
            PlayerPrefs.Reset();
            Resources.Reset();
        }
    }
}
