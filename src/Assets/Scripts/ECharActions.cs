/// <summary>
/// An action a character performs through CCharActionManager (TCharAction.Action / FollowingAction; NOTDEF means
/// no following action).
/// </summary>
public enum ECharActions
{
    NOTDEF,
    IDLE,
    WAIT,
    MOVE,
    SHOOT,
    RELOAD,
    OVERWATCH,
    THROW_GRENADE,
    KNIFE_ATTACK,
    LAY_MINE,
    LAY_REMOTE_MINE,
    ATTACH_SILENCER,
    DETACH_SILENCER,
    LOOT_OBJECT,
    REACH_FOR_ITEM,
    HEAL,
    USE_MORPHINE,
    COVERING_FROM_GRENADE,
    INCAPACITATED,
    RETURN_FROM_INCAPACITATED,
    DEAD
}
