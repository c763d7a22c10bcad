using UnityEngine;

/// <summary>
/// An action order handed to CCharActionManager.InitAction: what to do, at what AP cost, and with or at what.
/// A class, so the caller and the running action share one order (CControlEvents names the item to remove from
/// the inventory after InitAction has started it; the action removes that item when done).
/// </summary>
public class TCharAction
{
    public bool             Valid                   = false;                    // set by the AI for an order it has made up
    public ECharActions     Action                  = ECharActions.NOTDEF;
    public ECharActions     FollowingAction         = ECharActions.NOTDEF;      // started with the same AP cost and targets when this one is done
    public bool             CanInterruptCurrAction  = false;
    public bool             FocusCameraFirst        = false;
    public bool             TurnAfterMove           = false;
    public int              APCost                  = 0;                        // subtracted when the action is done
    public int              Parameter               = 0;                        // e.g. the grenade type (EGrenades) of a throw
    public CCharacter       TargetCharacter         = null;
    public GameObject       TargetObject            = null;
    public Vector3          Destination             = Vector3.zero;
    public float            DestinationDist         = 0.0f;                     // stop this far from the destination
    public float            DestinationRotation     = 0.0f;                     // turn to this after the move, if TurnAfterMove
    public CCoverEnvelope   DestCoverEnv            = null;
    public int              DestCoverEnvPos         = 0;
    public string           ItemToRemoveFromInv     = string.Empty;
    public float            ZeroAPCostProb          = 0.0f;                     // chance that the action costs no AP
    public float            FixedProbability        = 0.0f;
    public EAbilities       Ability                 = EAbilities.NONE;

    public override string ToString()
    {
        string text = Action.ToString() + " (AP " + APCost;

        if (TargetCharacter != null)
        {
            text += ", target " + TargetCharacter.name;
        }
        if (TargetObject != null)
        {
            text += ", object " + TargetObject.name;
        }
        if (Destination != Vector3.zero)
        {
            text += ", to " + Destination;
        }
        if (FollowingAction != ECharActions.NOTDEF)
        {
            text += ", then " + FollowingAction;
        }

        return text + ")";
    }
}
