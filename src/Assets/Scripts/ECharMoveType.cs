/// <summary>
/// How a character moves to its destination (CCharMovement.GetMoveType).
/// </summary>
public enum ECharMoveType
{
    MOVE_WALK,
    MOVE_RUN
}
