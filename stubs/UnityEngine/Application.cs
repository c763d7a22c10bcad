// Stand-in for part of Unity: Application, Time, Screen, Cursor and SystemInfo (a Linux desktop
// player with no display: time advances by the loop's fixed frame step).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        PS3 = 9,
        Android = 11,
        LinuxPlayer = 13,
        MetroPlayerX86 = 18,
        WSAPlayerX86 = 18,
        MetroPlayerX64 = 19,
        WSAPlayerX64 = 19,
        MetroPlayerARM = 20,
        WSAPlayerARM = 20,
        XboxOne = 27
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static bool s_QuitCancelled;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isEditor { get { return false; } }

        /// <summary>False in the editor's edit mode (EngineHost.EditMode).</summary>
        public static bool isPlaying { get { return !EngineHost.EditMode; } }

        public static bool isMobilePlatform { get { return false; } }

        public static bool isConsolePlatform { get { return false; } }

        public static string persistentDataPath { get { return EngineHost.DataPath; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>A desktop player on a network (nothing is sent from here: the analytics stand-ins keep their events).</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Quits at the end of the frame, after OnApplicationQuit (which may CancelQuit).</summary>
        public static void Quit() { EngineLoop.s_QuitPending = true; }

        public static void CancelQuit() { s_QuitCancelled = true; }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineLoop.SceneIndex(levelName) >= 0; }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>Nothing is drawn here, so there is nothing to capture.</summary>
        public static void CaptureScreenshot(string filename) { }
    }

    //========================================================================================

    public static class Time
    {
        private static float s_Time;
        private static float s_Unscaled;
        private static float s_LevelLoadTime;
        private static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;

        public static float deltaTime { get { return EngineLoop.c_FrameStep * timeScale; } }

        public static float time { get { return s_Time; } }

        /// <summary>Unscaled time of the frames run (not the wall clock, so that runs repeat).</summary>
        public static float realtimeSinceStartup { get { return s_Unscaled; } }

        public static int frameCount { get { return s_FrameCount; } }

        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }

        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_Time += deltaTime;
            s_Unscaled += EngineLoop.c_FrameStep;
        }

        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }

    //========================================================================================

    public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    /// <summary>The screen: 1280x720 unless the host (or the game) calls SetResolution.</summary>
    public static class Screen
    {
        private static int s_Width = 1280;
        private static int s_Height = 720;

        public static int width { get { return s_Width; } }

        public static int height { get { return s_Height; } }

        public static float dpi { get { return 96f; } }

        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; }
        }

        /// <summary>A desktop monitor's common modes, ascending (the default 1280x720 among them).</summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1024, height = 768, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1366, height = 768, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, false);
            orientation = ScreenOrientation.LandscapeLeft;
            sleepTimeout = 0;
        }
    }

    //========================================================================================

    public enum CursorMode { Auto }

    public enum CursorLockMode { None = 0, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum DeviceType { Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }

        public static DeviceType deviceType { get { return DeviceType.Desktop; } }

        public static string graphicsDeviceName { get { return "Null Device"; } }

        public static int graphicsDeviceID { get { return 0; } }

        public static string deviceUniqueIdentifier { get { return "n/a"; } }
    }
}
