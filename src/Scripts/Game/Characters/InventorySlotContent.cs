/// <summary>
/// One slot of a character's inventory (CCharInventory) or of the armory's stock (CArmory): the item, whether the
/// slot holds it, how many, and how many of the armory's are handed out to characters.
/// </summary>
public struct InventorySlotContent
{
    public CInvItemDef itemType;
    public bool        isUsed;
    public int         itemCount;
    public int         itemBlockedCount;
}
