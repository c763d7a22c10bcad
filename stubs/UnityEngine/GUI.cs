// Stand-in for part of Unity: the immediate-mode GUI. Nothing is drawn; a button returns true only
// when the host pressed it (GUI.PressButton) before the frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUISkin : Object { }

    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
    }

    public static class GUI
    {
        private static readonly HashSet<string> s_Pressed = new HashSet<string>();

        /// <summary>For the host: the next GUI.Button with this text (during the next frame) returns true.</summary>
        public static void PressButton(string text) { s_Pressed.Add(text); }

        internal static void EndFrame() { s_Pressed.Clear(); }

        public static GUISkin skin { get; set; }

        public static Color color { get; set; } = Color.white;

        public static bool Button(Rect position, string text) { return s_Pressed.Remove(text); }

        public static void Label(Rect position, string text) { }

        public static void DrawTexture(Rect position, Texture image) { }
    }
}
