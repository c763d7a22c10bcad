/// <summary>
/// The attack an action uses (TCharAction.Ability), as the combat rules of CCombatMath tell them apart.
/// </summary>
public enum EAbilities
{
    NONE,
    BASIC_SHOT,
    AIMED_SHOT,
    KNIFE_ATTACK
}
