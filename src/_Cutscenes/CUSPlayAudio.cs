/*
 * Sequencer event listed as "Play Audio"; its fire and per-frame hooks do nothing.
 */
using UnityEngine;

[USequencerEvent("Play Audio")]
public class CUSPlayAudio : USEventBase
{
    public float            m_AudioName;

    public override void FireEvent()
    {
    }


    public override void ProcessEvent( float deltaTime )
    {
    }
}
