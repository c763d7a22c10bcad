// Stand-in for the MOGA controller plug-in (MogaInput): Unity key codes and axis names are mapped to the
// controller's own codes by RegisterInputKey/RegisterInputAxis. No controller is connected unless a test
// calls Connect; a test then presses keys and moves axes by the controller's codes (SetKey, SetAxis).
// GetJoystickNames lists the other controllers plugged in (Unity's Input.GetJoystickNames) beside a connected MOGA.
using System.Collections.Generic;
using UnityEngine;

public class MogaInput : MonoBehaviour
{
    public static bool s_GamepadAllowed = true;

    static readonly Dictionary<KeyCode, int> s_Keys = new Dictionary<KeyCode, int>();
    static readonly Dictionary<string, int> s_Axes = new Dictionary<string, int>();
    static readonly Dictionary<int, int> s_HeldKeys = new Dictionary<int, int>();     // controller key -> frame pressed
    static readonly Dictionary<int, float> s_AxisValues = new Dictionary<int, float>();
    static bool s_Connected;
    static bool s_PocketVersion;

    public static void RegisterInputKey(KeyCode key, int mogaKey)
    {
        s_Keys[key] = mogaKey;
    }

    public static void RegisterInputAxis(string axis, int mogaAxis)
    {
        s_Axes[axis] = mogaAxis;
    }

    /// <summary>1 when a controller is connected, else 0.</summary>
    public static int GetControllerState()
    {
        return s_Connected ? 1 : 0;
    }

    /// <summary>0 for the MOGA Pocket, 1 for the MOGA Pro.</summary>
    public static int GetControllerSupportedVersion()
    {
        return s_PocketVersion ? 0 : 1;
    }

    public static string[] GetJoystickNames()
    {
        var names = new List<string>(Input.GetJoystickNames());
        if (s_Connected)
        {
            names.Insert(0, s_PocketVersion ? "MOGA" : "MOGA Pro");
        }
        return names.ToArray();
    }

    public static float GetAxis(string axis)
    {
        int mogaAxis;
        float value;
        if (!s_Connected || !s_GamepadAllowed || !s_Axes.TryGetValue(axis, out mogaAxis) || !s_AxisValues.TryGetValue(mogaAxis, out value))
        {
            return 0f;
        }
        return value;
    }

    public static bool GetKey(KeyCode key)
    {
        int mogaKey;
        return s_Connected && s_GamepadAllowed && s_Keys.TryGetValue(key, out mogaKey) && s_HeldKeys.ContainsKey(mogaKey);
    }

    /// <summary>True in the frame the key went down.</summary>
    public static bool GetKeyDown(KeyCode key)
    {
        int mogaKey;
        int frame;
        return GetKey(key) && s_Keys.TryGetValue(key, out mogaKey) && s_HeldKeys.TryGetValue(mogaKey, out frame) && frame == Time.frameCount;
    }

    //----------------------------------------------------------------------------------------------------
    // The controller's side, for tests.

    public static void Connect(bool pocketVersion)
    {
        s_Connected = true;
        s_PocketVersion = pocketVersion;
    }

    /// <summary>Presses or releases a controller key (its MOGA code); a press is read as down by the next frame.</summary>
    public static void SetKey(int mogaKey, bool held)
    {
        if (!held)
        {
            s_HeldKeys.Remove(mogaKey);
        }
        else if (!s_HeldKeys.ContainsKey(mogaKey))
        {
            s_HeldKeys[mogaKey] = Time.frameCount + 1;
        }
    }

    public static void SetAxis(int mogaAxis, float value)
    {
        s_AxisValues[mogaAxis] = value;
    }
}
