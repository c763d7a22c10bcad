/// <summary>
/// A set of weapons a terrorist gets one of at random (CWeaponList.GetRandWeaponFromWeaponGroup). Saved by name.
/// </summary>
public enum EWeaponGroup
{
    NOT_DEF,
    TERRORIST_REGULAR,
    TERRORIST_LONG_RANGE
}
