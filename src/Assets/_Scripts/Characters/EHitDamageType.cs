/// <summary>
/// What dealt the damage of a hit (CCharacter.Hit). NOT_DEF is used by delayed damage sources; the kind of a
/// killing hit picks the kill statistic.
/// </summary>
public enum EHitDamageType
{
    NOT_DEF,
    SHOT,
    SCRIPTED,
    GRENADE_EXPLOSION,
    MINE_EXPLOSION,
    REMOTE_MINE_EXPLOSION,
    CLOSE_COMBAT,
    MORTAR_SHELL
}
