// Stand-in for uSequencer (WellFired): USSequencer, USEventBase and USequencerEventAttribute.
// A sequence's events are the USEventBase components under it; Play fires them in FireTime order as frames pass.
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
    public string EventPath { get; private set; }

    public USequencerEventAttribute(string eventPath)
    {
        EventPath = eventPath;
    }
}

public abstract class USEventBase : MonoBehaviour
{
    /// <summary>Seconds from the start of the sequence.</summary>
    public float FireTime;
    /// <summary>Seconds ProcessEvent runs after firing; below zero an instant event.</summary>
    public float Duration = -1f;

    public abstract void FireEvent();

    /// <summary>Called each frame while the event runs, with the time since it fired.</summary>
    public abstract void ProcessEvent(float runningTime);
}

public class USSequencer : MonoBehaviour
{
    /// <summary>Length of the sequence in seconds; playing stops at its end.</summary>
    public float Duration = 10f;

    public float RunningTime { get; private set; }
    public bool IsPlaying { get; private set; }

    List<USEventBase> m_Events = new List<USEventBase>();
    int m_NextEvent;

    public void Play()
    {
        if (IsPlaying)
        {
            return;
        }
        m_Events = new List<USEventBase>(GetComponentsInChildren<USEventBase>());
        m_Events.Sort((a, b) => a.FireTime.CompareTo(b.FireTime));
        m_NextEvent = 0;
        RunningTime = 0f;
        IsPlaying = true;
    }

    public void Stop()
    {
        IsPlaying = false;
        RunningTime = 0f;
        m_NextEvent = 0;
        m_Events.Clear();
    }

    void Update()
    {
        if (!IsPlaying)
        {
            return;
        }
        RunningTime += Time.deltaTime;
        // an event may stop the sequence (or start it again) while it fires
        for (int i = 0; i < m_NextEvent && IsPlaying; ++i)
        {
            USEventBase ev = m_Events[i];
            if (ev != null && RunningTime < ev.FireTime + ev.Duration)
            {
                ev.ProcessEvent(RunningTime - ev.FireTime);
            }
        }
        while (IsPlaying && m_NextEvent < m_Events.Count && m_Events[m_NextEvent].FireTime <= RunningTime)
        {
            USEventBase ev = m_Events[m_NextEvent++];
            if (ev != null)
            {
                ev.FireEvent();
            }
        }
        if (IsPlaying && RunningTime >= Duration)
        {
            Stop();
        }
    }
}
