/// <summary>
/// A task the computer's brain hands to a terrorist (CAITask). The int value of a task type is its priority:
/// after a task above 3 the shooter heard is forgotten, after one above 4 the explosion heard (CCharAI.ProcessTask).
/// </summary>
public enum EAITaskType
{
    OVERWATCH = 1,
    MOVE_TO_ENEMY = 2,
    GET_INTO_COVER = 3,
    MOVE_TO_SHOOTING_SOURCE = 4,
    MOVE_TO_EXPLOSION_SOURCE = 5,
    ATTACK_ENEMY = 6,
    THROW_GRENADE = 7,
    HEAL = 8,
    RELOAD = 9,
    SCRIPTED = 10
}
