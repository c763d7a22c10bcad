/// <summary>
/// Every weapon of the game (CWeaponList.GetWeaponResPath gives its prefab). Saved by name (CSaveGame "CharWeapon").
/// </summary>
public enum EWeaponList
{
    WEAP_COLT1911_PISTOL,
    WEAP_M4A1_CARBINE,
    WEAP_M1014_SHOTGUN,
    WEAP_M110_SNIPER,
    WEAP_M249_LIGHT_MACHGUN,
    WEAP_RPK,
    WEAP_SVD,
    WEAP_AK74,
    WEAP_AKS74U,
    WEAP_AK107
}
