// Stand-in for the Google Analytics plug-in for Unity: GoogleAnalytics, GALevel and GAEvent.
// Hits are queued by Add and moved to 'dispatched' by Dispatch; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GALevel
{
}

public class GAEvent
{
    public string category;
    public string action;
    public string label;

    public GAEvent(string category, string action, string label = null)
    {
        this.category = category;
        this.action = action;
        this.label = label;
    }
}

public class GoogleAnalytics : MonoBehaviour
{
    public static GoogleAnalytics instance;

    /// <summary>Hits added since the last Dispatch (GALevel and GAEvent).</summary>
    public readonly List<object> pending = new List<object>();
    /// <summary>Hits dispatched, in order; kept here instead of being sent.</summary>
    public readonly List<object> dispatched = new List<object>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Add(GALevel level)
    {
        pending.Add(level);
    }

    public void Add(GAEvent gaEvent)
    {
        pending.Add(gaEvent);
    }

    public void Dispatch()
    {
        dispatched.AddRange(pending);
        pending.Clear();
    }
}
