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
    /// <summary>The toggle whose value changed last (NGUI sets it while it notifies).</summary>
    public static UIToggle current;

    bool m_Value;

    public bool value
    {
        get { return m_Value; }
        set
        {
            if (m_Value != value)
            {
                m_Value = value;
                current = this;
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
