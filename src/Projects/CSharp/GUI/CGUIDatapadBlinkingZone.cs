using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A trigger zone's area drawn on the datapad map (the GUIDatapadZoneCube/Sphere objects CTriggerZone
/// creates), blinking while the datapad is open.
/// </summary>
public class CGUIDatapadBlinkingZone : MonoBehaviour
{
    public Color    m_Color = new Color(1.0f, 0.8f, 0.2f, 0.5f);
    public float    m_BlinkPeriod = 1.0f;

    static List<CGUIDatapadBlinkingZone> s_Zones = new List<CGUIDatapadBlinkingZone>();

    Renderer        m_Renderer;


    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
        m_Renderer.enabled = false;
        s_Zones.Add(this);
    }

    void OnDestroy()
    {
        s_Zones.Remove(this);
    }

    public static void ToggleZones(bool show)
    {
        foreach (CGUIDatapadBlinkingZone zone in s_Zones)
        {
            zone.StopAllCoroutines();
            zone.m_Renderer.enabled = show;

            if (show && zone.gameObject.activeInHierarchy)
                zone.StartCoroutine(zone.BlinkCor());
        }
    }

    // Blinks with real time: the game is paused while the datapad is open
    IEnumerator BlinkCor()
    {
        float startTime = Time.realtimeSinceStartup;

        while (true)
        {
            float t = ((Time.realtimeSinceStartup - startTime) * 2.0f / m_BlinkPeriod) % 2.0f;
            float phase = (t < 1.0f) ? t : 2.0f - t;
            m_Renderer.material.color = new Color(m_Color.r, m_Color.g, m_Color.b, m_Color.a * phase);
            yield return null;
        }
    }
}
