/// <summary>
/// The grenade a throw uses, passed as an int to CGrenade.Throw: the values match CGrenade.EGrenadeTypes.
/// </summary>
public enum EGrenades
{
    FRAGMENTATION = (int)CGrenade.EGrenadeTypes.FRAG_GRENADE,
    FLASH_BANG = (int)CGrenade.EGrenadeTypes.FLASHBANG,
    SMOKE_GRENADE = (int)CGrenade.EGrenadeTypes.SMOKE_GRENADE
}
