/*
 * Sequencer event that, when reached, realigns the current cutscene's first audio source to
 * m_AudioTime.
 */
using UnityEngine;

[USequencerEvent("Sync Audio")]
public class CUSSyncAudio : USEventBase
{
    public float        m_AudioTime;
    
    public override void FireEvent()
    {
        CCutscenesManager.SyncAudio(m_AudioTime);
    }


    public override void ProcessEvent( float deltaTime )
    {
    }
}
