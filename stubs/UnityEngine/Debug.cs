// Stand-in for part of Unity: Debug (the log goes to the console; warnings and errors are marked)
// and Gizmos (drawn only in Unity's editor: nothing here).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>A release player, as the game is shipped.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }

        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }

        public static void LogException(Exception exception) { Console.WriteLine("ERROR: " + exception); }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void Break() { }

        public static void ClearDeveloperConsole() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static Matrix4x4 matrix { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawRay(Vector3 from, Vector3 direction) { }

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
