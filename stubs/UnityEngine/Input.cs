// Stand-in for part of Unity: Input (keys, mouse, axes, touches and the names of the controllers plugged in).
// Nothing is pressed or plugged in unless a test or the player sets it with the Set* and Attach* methods; a key
// or button is "down"/"up" during the frame after it changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The keys the game reads, with Unity's values.</summary>
    public enum KeyCode
    {
        None = 0,
        Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha1 = 49,
        Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, A = 97, C = 99,
        D = 100, E = 101, H = 104, I = 105, K = 107,
        L = 108, M = 109, N = 110, O = 111, P = 112,
        Q = 113, R = 114, S = 115, T = 116, U = 117,
        V = 118, W = 119, KeypadEnter = 271, UpArrow = 273, DownArrow = 274,
        RightArrow = 275, LeftArrow = 276, End = 279, PageUp = 280, PageDown = 281,
        F3 = 284, F11 = 292, RightShift = 303, LeftShift = 304, Joystick1Button0 = 350,
        Joystick1Button1 = 351, Joystick1Button2 = 352, Joystick1Button3 = 353, Joystick1Button4 = 354, Joystick1Button5 = 355,
        Joystick1Button6 = 356, Joystick1Button7 = 357, Joystick1Button8 = 358, Joystick1Button9 = 359, Joystick1Button10 = 360,
        Joystick1Button11 = 361, Joystick1Button12 = 362, Joystick1Button13 = 363, Joystick1Button14 = 364, Joystick1Button15 = 365,
        Joystick1Button16 = 366, Joystick1Button17 = 367, Joystick1Button18 = 368, Joystick1Button19 = 369, Joystick2Button0 = 370,
        Joystick2Button1 = 371, Joystick2Button2 = 372, Joystick2Button3 = 373, Joystick2Button4 = 374, Joystick2Button5 = 375,
        Joystick2Button6 = 376, Joystick2Button7 = 377, Joystick2Button8 = 378, Joystick2Button9 = 379, Joystick2Button10 = 380,
        Joystick2Button11 = 381, Joystick2Button12 = 382, Joystick2Button13 = 383, Joystick2Button14 = 384, Joystick2Button15 = 385,
        Joystick2Button16 = 386, Joystick2Button17 = 387, Joystick2Button18 = 388, Joystick2Button19 = 389, Joystick3Button0 = 390,
        Joystick3Button1 = 391, Joystick3Button2 = 392, Joystick3Button3 = 393, Joystick3Button4 = 394, Joystick3Button5 = 395,
        Joystick3Button6 = 396, Joystick3Button7 = 397, Joystick3Button8 = 398, Joystick3Button9 = 399, Joystick3Button10 = 400,
        Joystick3Button11 = 401, Joystick3Button12 = 402, Joystick3Button13 = 403, Joystick3Button14 = 404, Joystick3Button15 = 405,
        Joystick3Button16 = 406, Joystick3Button17 = 407, Joystick3Button18 = 408, Joystick3Button19 = 409, Joystick4Button0 = 410,
        Joystick4Button1 = 411, Joystick4Button2 = 412, Joystick4Button3 = 413, Joystick4Button4 = 414, Joystick4Button5 = 415,
        Joystick4Button6 = 416, Joystick4Button7 = 417, Joystick4Button8 = 418, Joystick4Button9 = 419, Joystick4Button10 = 420,
        Joystick4Button11 = 421, Joystick4Button12 = 422, Joystick4Button13 = 423, Joystick4Button14 = 424, Joystick4Button15 = 425,
        Joystick4Button16 = 426, Joystick4Button17 = 427, Joystick4Button18 = 428, Joystick4Button19 = 429
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum DeviceOrientation { Unknown = 0, LandscapeLeft = 3, LandscapeRight = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysBefore = new HashSet<KeyCode>();
        private static readonly HashSet<int> s_Buttons = new HashSet<int>();
        private static readonly HashSet<int> s_ButtonsBefore = new HashSet<int>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static Touch[] s_Touches = new Touch[0];
        private static readonly List<string> s_JoystickNames = new List<string>();

        //------------------------------------------------------------------------------------
        // Set by a test or the player

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
                s_Keys.Add(key);
            else
                s_Keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed)
                s_Buttons.Add(button);
            else
                s_Buttons.Remove(button);
        }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        public static void SetTouches(params Touch[] touches) { s_Touches = touches; }

        /// <summary>A controller plugged in (InControl's InputManager.AttachDevice calls this).</summary>
        public static void AttachJoystick(string name) { s_JoystickNames.Add(name); }

        internal static void EndFrame()
        {
            s_KeysBefore.Clear();
            s_KeysBefore.UnionWith(s_Keys);
            s_ButtonsBefore.Clear();
            s_ButtonsBefore.UnionWith(s_Buttons);
        }

        internal static void Reset()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
            EndFrame();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            s_JoystickNames.Clear();
            mousePosition = Vector3.zero;
        }

        //------------------------------------------------------------------------------------
        // Read by the game

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_KeysBefore.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_KeysBefore.Contains(key); }

        /// <summary>By Unity's key name ("return", "enter" for the keypad one, "a", ...).</summary>
        public static bool GetKeyDown(string name)
        {
            KeyCode key;
            if (name == "enter")
                key = KeyCode.KeypadEnter;
            else if (!Enum.TryParse(name, true, out key))
                throw new ArgumentException("Input Key named: " + name + " is unknown");
            return GetKeyDown(key);
        }

        public static bool anyKeyDown
        {
            get { return !s_KeysBefore.IsSupersetOf(s_Keys) || !s_ButtonsBefore.IsSupersetOf(s_Buttons); }
        }

        public static bool GetMouseButton(int button) { return s_Buttons.Contains(button); }

        public static bool GetMouseButtonDown(int button) { return s_Buttons.Contains(button) && !s_ButtonsBefore.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return !s_Buttons.Contains(button) && s_ButtonsBefore.Contains(button); }

        public static Vector3 mousePosition { get; private set; }

        public static string[] GetJoystickNames() { return s_JoystickNames.ToArray(); }

        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
    }
}
