/*
 * Forwards either of two callbacks to the single control event named in m_EventName, passing -1 as
 * both index and character index and false as the state.
 */
using UnityEngine;

// ------------------------------------------------------------------------
public class CGUICallOnAnimDone : MonoBehaviour
{
    public string m_EventName;

    // ------------------------------------------------------------------------
    public void EventGUIIngameMenuHidden()
    {
        CControlEvents.ProcessControlEvents(m_EventName, -1, false, Vector3.zero, -1);
    }

    // ------------------------------------------------------------------------
    public void EventOnAnimDone()
    {
        CControlEvents.ProcessControlEvents(m_EventName, -1, false, Vector3.zero, -1);
    }
}
