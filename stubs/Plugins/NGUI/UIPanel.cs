// Stand-in for NGUI: UIPanel, UIRoot, UISlider and UIToggle.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UISlider : MonoBehaviour
{
    float m_Value = 1f;

    public float value
    {
        get { return m_Value; }
        set { m_Value = Mathf.Clamp01(value); }
    }
}

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle that is notifying of its change (NGUI sets it while it notifies).</summary>
    public static UIToggle current;

    /// <summary>NGUI's receiver of the change: the message functionName is sent to eventReceiver.</summary>
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    bool m_Value;

    public bool value
    {
        get { return m_Value; }
        set
        {
            if (m_Value != value)
            {
                m_Value = value;
                if (current == null && eventReceiver != null && !string.IsNullOrEmpty(functionName))
                {
                    current = this;
                    eventReceiver.SendMessage(functionName, m_Value, SendMessageOptions.DontRequireReceiver);
                    current = null;
                }
            }
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}
