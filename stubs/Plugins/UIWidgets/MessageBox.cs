// Stand-in for Unitycoding UIWidgets: MessageBox and UIUtility.Find. The box keeps what it shows;
// Choose is the user pressing one of its buttons (the entry for a test or the player).
using System;
using UnityEngine;

namespace Unitycoding.UIWidgets
{
    public class MessageBox : MonoBehaviour
    {
        public string title;
        public string text;
        public string[] buttons = new string[0];

        Action<string> m_Result;

        public bool IsOpen { get; private set; }

        public void Show(string title, string text, Action<string> result, params string[] buttons)
        {
            this.title = title;
            this.text = text;
            this.buttons = buttons;
            m_Result = result;
            IsOpen = true;
        }

        /// <summary>Presses the button with this text: closes the box and hands the text to the caller's callback.</summary>
        public bool Choose(string button)
        {
            if (!IsOpen || Array.IndexOf(buttons, button) < 0)
            {
                return false;
            }
            IsOpen = false;
            Action<string> result = m_Result;
            m_Result = null;
            if (result != null)
            {
                result(button);
            }
            return true;
        }
    }

    public static class UIUtility
    {
        /// <summary>The widget of type T on the object with this name, or null.</summary>
        public static T Find<T>(string name) where T : MonoBehaviour
        {
            foreach (T widget in UnityEngine.Object.FindObjectsOfType<T>())
            {
                if (widget.name == name)
                {
                    return widget;
                }
            }
            return null;
        }
    }
}
