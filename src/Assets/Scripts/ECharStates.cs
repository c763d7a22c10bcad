/// <summary>
/// The main state of a character, kept by CCharStateManager (CCharacter.GetCharState). Saved by name
/// (CSaveGame / CLoadGame).
/// </summary>
public enum ECharStates
{
    NOT_DEF,
    IDLE,
    READY = IDLE,   // idle and ready to act (CCharToCharInteraction asks READY where CGUIInteractIcon asks IDLE)
    IDLE_PEEK,
    MOVING_TO_DEST,
    MOVING_TO_KILL,
    SHOOTING,
    PASSIVE,
    SLEEPING,
    INCAPACITATED,
    DEAD
}
