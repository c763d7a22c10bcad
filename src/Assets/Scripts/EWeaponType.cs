/// <summary>
/// The class of a weapon (CWeaponData.GetWeaponType, CWeaponList.GetWeaponTypeForListEntry).
/// </summary>
public enum EWeaponType
{
    NONE,
    PISTOL,
    SHOTGUN,
    ASSAULT_RIFLE,
    LIGHT_MACHINE_GUN,
    SNIPER_RIFLE
}
