// Stand-in for InControl: InputManager, InputDevice, InputControl and InputControlType.
// No controller is connected unless a test attaches one (InputManager.AttachDevice, which plugs it into Unity's
// Input.GetJoystickNames); with none, ActiveDevice is InputDevice.Null, which has no controls and reads zero.
// A test moves a control with InputControl.SetValue.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        LeftStickX, LeftStickY, RightStickX, RightStickY, LeftStickButton, RightStickButton,
        DPadX, DPadY, DPadRight, LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4, Menu
    }

    public class InputControl
    {
        public static readonly InputControl Null = new InputControl();

        int m_PressedFrame = -1;

        public float Value { get; private set; }

        public bool IsPressed
        {
            get { return Value != 0f; }
        }

        /// <summary>Pressed in this frame (set since the previous frame).</summary>
        public bool WasPressed
        {
            get { return IsPressed && m_PressedFrame == Time.frameCount; }
        }

        /// <summary>Moves the control as the player's hand would; read by the next frame.</summary>
        public void SetValue(float value)
        {
            if (this == Null)
            {
                return;
            }
            if (value != 0f && !IsPressed)
            {
                m_PressedFrame = Time.frameCount + 1;
            }
            Value = value;
        }
    }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice();

        readonly Dictionary<InputControlType, InputControl> m_Controls = new Dictionary<InputControlType, InputControl>();

        public string Name { get; private set; }

        InputDevice()
        {
            Name = "None";
        }

        /// <summary>A device with the given controls; with none given, a full gamepad.</summary>
        public InputDevice(string name, params InputControlType[] controls)
        {
            Name = name;
            if (controls.Length == 0)
            {
                controls = (InputControlType[])System.Enum.GetValues(typeof(InputControlType));
            }
            foreach (InputControlType type in controls)
            {
                m_Controls[type] = new InputControl();
            }
        }

        public bool HasControl(InputControlType type)
        {
            return m_Controls.ContainsKey(type);
        }

        public InputControl GetControl(InputControlType type)
        {
            InputControl control;
            return m_Controls.TryGetValue(type, out control) ? control : InputControl.Null;
        }

        public InputControl LeftStickX { get { return GetControl(InputControlType.LeftStickX); } }
        public InputControl LeftStickY { get { return GetControl(InputControlType.LeftStickY); } }
        public InputControl RightStickX { get { return GetControl(InputControlType.RightStickX); } }
        public InputControl RightStickY { get { return GetControl(InputControlType.RightStickY); } }
        public InputControl LeftStickButton { get { return GetControl(InputControlType.LeftStickButton); } }
        public InputControl RightStickButton { get { return GetControl(InputControlType.RightStickButton); } }
        public InputControl DPadX { get { return GetControl(InputControlType.DPadX); } }
        public InputControl DPadY { get { return GetControl(InputControlType.DPadY); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }

        public bool MenuWasPressed
        {
            get { return GetControl(InputControlType.Menu).WasPressed; }
        }
    }

    public static class InputManager
    {
        static readonly List<InputDevice> s_Devices = new List<InputDevice>();

        /// <summary>The device used last: the last one attached while plugged in (the engine's reset unplugs all), or InputDevice.Null.</summary>
        public static InputDevice ActiveDevice
        {
            get { return s_Devices.Count > 0 && Input.GetJoystickNames().Length > 0 ? s_Devices[s_Devices.Count - 1] : InputDevice.Null; }
        }

        public static void AttachDevice(InputDevice device)
        {
            if (Input.GetJoystickNames().Length == 0)
            {
                s_Devices.Clear();
            }
            if (!s_Devices.Contains(device))
            {
                s_Devices.Add(device);
                Input.AttachJoystick(device.Name);
            }
        }
    }
}
