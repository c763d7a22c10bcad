/// <summary>
/// The category of an inventory item (CInvItemDef.m_ItemType); NOTDEF as a filter shows all (CGUIItemFilter).
/// </summary>
public enum EInvItemType
{
    NOTDEF,
    ARMOR,
    EXPLOSIVES,
    MISC,
    WEAPONS
}
