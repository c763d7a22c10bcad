/*
 * Switches a particle system's emission on and off forever: off for a random time between the
 * disabled bounds, then on for a random time between the duration bounds. Start turns emission off
 * and launches the loop as a coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Changes a particle's emission time randomly
/// </summary>
///
public class CParticleRandomInit : MonoBehaviour
{
    public float m_MinDur;
    public float m_MaxDur;
    public float m_DisabledMinTime;
    public float m_DisabledMaxTime;
    public bool m_StartInstantly;

    ParticleSystem m_PS;

    void Start()
    {
        m_PS = gameObject.GetComponent<ParticleSystem>();
        m_PS.enableEmission = false;
        StartCoroutine(MainLoop());
    }

    IEnumerator MainLoop()
    {
        float showTime = 0.0f, hideTime = 0.0f;
        bool hasBeenInited = false;

        while (true)
        {
            m_PS.enableEmission = false;
            hideTime = Random.Range(m_DisabledMinTime, m_DisabledMaxTime);
            if (!hasBeenInited)
            {
                // Only the first off period can be skipped, so emission begins at once; later
                // cycles always wait.
                if (m_StartInstantly) hideTime = 0.0f;
                hasBeenInited = true;
            }
            yield return new WaitForSeconds(hideTime);
            m_PS.enableEmission = true;

            showTime = Random.Range(m_MinDur, m_MaxDur);
            yield return new WaitForSeconds(showTime);
        }
    }
}
