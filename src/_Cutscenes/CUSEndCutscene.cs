/*
 * Sequencer event that ends the current cutscene through the manager when the timeline reaches it.
 */
using UnityEngine;

[USequencerEvent("Cutscene End")]
public class CUSEndCutscene : USEventBase
{
    public override void FireEvent()
    {
        CCutscenesManager.EndCutscene();        // stops sequence as well
    }


    public override void ProcessEvent( float deltaTime )
    {
    }
}
