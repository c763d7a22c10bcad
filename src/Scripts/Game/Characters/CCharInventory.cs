/*
 * Holds a character's five inventory slots and keeps the armory's counts in step. Storing an item
 * blocks that amount in CArmory, and removing it unblocks the amount; dontSubstFromArmory skips
 * the blocking. Slot 0 is the primary weapon: it is saved to Registry on store and on removal, and
 * is equipped by EquipOperatorPrimaryWeapons. Slots 1 to 4 hold the other items, with
 * RemoveInnerEmptySlots packing used entries toward slot 1. The static helpers scan every
 * CCharInventory in the scene and act on operators only. Every change to the slots refreshes the
 * HUD through CGUIHUDInvItems.
 */
using System.Collections;
using UnityEngine;

public class CCharInventory : MonoBehaviour
{
    private InventorySlotContent[]  m_Inventory = new InventorySlotContent[5];

    private IEnumerator Start()
    {
        // Waits until the armory is ready, since StoreItem resolves item names and block counts
        // through it.
        while (CArmory.Inited() == false)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(1.0f);

        if (CLevelInit.IsLevelBasicBootcamp() && gameObject.name == "Operator1")
        {
            StoreItem("Medkit", 1, -1, false);
        }
    }

    public void StoreItem(CInvItemDef item, int count, int slotIdx = -1, bool dontSubstFromArmory = false)
    {
        if (gameObject.GetComponent<CCharacter>().GetCurrState() == ECharStates.SLEEPING)
        {
            return; // PARANOID?        
        }

        InventorySlotContent invContent = new InventorySlotContent();
        invContent.itemType = item;
        invContent.itemCount = count;
        invContent.isUsed = true;

        if (slotIdx == -1)
        {
            // Without an explicit slot, the item's current slot is used so that the counts stack.
            slotIdx = GetItemSlot(item);
        }

        if (slotIdx == 0)
        {
            // Records the primary weapon's name per character under the Registry key.
            Registry.StoreString("DefaultPlayer_LastWpnEquippedByPlr_" + CCharacterManager.GetNameForGO(gameObject, false), CArmory.GetNameForItem(item));
        }

        if (slotIdx != -1) // Already has item, just add count!
        {
            // For items with a max count of 1, the same item again is ignored; a different item
            // first returns the old one's count to the armory and frees the slot.
            if (m_Inventory[slotIdx].isUsed && item.GetMaxInvCount() == 1)
            {                
                if (m_Inventory[slotIdx].itemType == item)
                {
                    return;
                }

                CArmory.UnBlockItem(m_Inventory[slotIdx].itemType, m_Inventory[slotIdx].itemCount);                
                m_Inventory[slotIdx].isUsed = false;
            }                                 
            
            // If the slot is still in use, count is added to its existing itemCount; otherwise the
            // new entry replaces it.
            if (m_Inventory[slotIdx].isUsed)
            {            
                m_Inventory[slotIdx].itemCount += count;
            }
            else
            {
                m_Inventory[slotIdx] = invContent;
            }
            
            if (!dontSubstFromArmory)
            {
                CArmory.BlockItem(item, count);
            }

            CGUIHUDInvItems.RefreshOperatorInv();
            return;
        }    
        else if (slotIdx == -1) // Char has no item, get a free slot! If all slots full return!
        {
            // Free slots are searched from 1 upward, so an item only lands in slot 0 through an
            // explicit slotIdx or one already there.
            slotIdx = GetEmptyInvSlotIdx();
        }

        if (slotIdx == -1)
        {
            return;
        }
        
        if (!dontSubstFromArmory)
        {
            CArmory.BlockItem(item, count);
        }

        m_Inventory[slotIdx] = invContent;
        CGUIHUDInvItems.RefreshOperatorInv();
    }

    public void StoreItem(string itemIntName, int count, int slotIdx = -1, bool dontSubstFromArmory = false)
    {
        StoreItem(CArmory.GetItemForName(itemIntName), count, slotIdx, dontSubstFromArmory);
    }

    public void ForceStoreItem(int idx, string itemIntName, int count)
    {
        m_Inventory[idx].itemCount = count;
        m_Inventory[idx].isUsed = true;
        m_Inventory[idx].itemType = CArmory.GetItemForName(itemIntName);
    }

    public bool HasUsableItems()
    {
        CCharWeaponManager weaponMgr = gameObject.GetComponent<CCharacter>().GetWeaponManagerComponent();
        // A silencer that is attached or can be equipped counts as a usable item even when the
        // slots are empty.
        if (weaponMgr.HasSilencerAttached() || CConditions.IsTrue("ActCharCanEquipSilencer"))
        {
            return true;
        }

        // Starts at 1, so the primary weapon in slot 0 never counts as usable.
        for (int i = 1; i < m_Inventory.Length; ++i)
        {
            if (m_Inventory[i].isUsed && m_Inventory[i].itemType && m_Inventory[i].itemCount > 0)
            {
                return true;
            }
        }

        return false;
    }

    public void EmptyInvToArmory()
    {        
        for (int i = 0; i < m_Inventory.Length; ++i)
        {
            if (m_Inventory[i].isUsed && m_Inventory[i].itemType && m_Inventory[i].itemCount > 0)
            {
                // Passes true so slots aren't moved while this loop is still walking them by
                // index.
                RemoveItem(m_Inventory[i].itemType, m_Inventory[i].itemCount, true);
            }
        }
    }

    public int GetTotalItemsInInv()
    {
        int invCount = 0;

        for (int i = 1; i < m_Inventory.Length; ++i)
        {
            if (m_Inventory[i].isUsed && m_Inventory[i].itemType && m_Inventory[i].itemCount > 0)
            {
                invCount++;
            }
        }

        return invCount;
    }

    public void DestroyItem(string itemIntName, int count = 1)
    {       
        CInvItemDef currItem = CArmory.GetItemForName(itemIntName);
        
        // The bought count is lowered first, then RemoveItem unblocks the amount. Example: 3
        // bought, destroying 1 leaves 2 in the armory.
        int original = CArmory.GetArmoryBoughtCount(currItem);
        
        CArmory.SetArmoryBoughtCount(currItem, original - count);

        RemoveItem(itemIntName, count);
    }

    public void RemoveItem(string itemIntName, int count)
    {   
        RemoveItem(CArmory.GetItemForName(itemIntName), count);
    }

    public void RemoveItem(CInvItemDef item, int count, bool dontRemoveInnerEmptySlots = false)
    {
        int itemSlot = GetItemSlot(item);

        if (itemSlot != -1)
        {
            if (m_Inventory[itemSlot].isUsed)
            {
                if (itemSlot == 0)
                {
                    Registry.StoreString("DefaultPlayer_LastWpnEquippedByPlr_" + CCharacterManager.GetNameForGO(gameObject, false), string.Empty);
                }

                m_Inventory[itemSlot].itemCount -= count;
                
                // Only the requested count is unblocked, even when it goes past what the slot
                // held; the slot count is then clamped to 0.
                CArmory.UnBlockItem(m_Inventory[itemSlot].itemType, count);

                if (m_Inventory[itemSlot].itemCount <= 0)
                {
                    m_Inventory[itemSlot].itemCount = 0;
                    m_Inventory[itemSlot].isUsed = false;

                    // Packs the later slots down, so the slot indices of other items can change
                    // after this call.
                    if (!dontRemoveInnerEmptySlots)
                    {   // If this is true we better don't remove here, but after the for each loop in the caller!
                        RemoveInnerEmptySlots();
                    }
                }
            }
        }

        CGUIHUDInvItems.RefreshOperatorInv();
    }

    public void RemoveItemFromInvSlot(int itemSlot, int count)
    {
        if (m_Inventory[itemSlot].isUsed)
        {
            m_Inventory[itemSlot].itemCount -= count;
            
            CArmory.UnBlockItem(m_Inventory[itemSlot].itemType, count);

            if (m_Inventory[itemSlot].itemCount <= 0)
            {
                m_Inventory[itemSlot].itemCount = 0;
                m_Inventory[itemSlot].isUsed = false;

                RemoveInnerEmptySlots();
            }
        }

        CGUIHUDInvItems.RefreshOperatorInv();
    }

    public void Reset()
    {
        // Slot 0 is left as it is, so the primary weapon survives a reset.
        for (int i = 1; i < m_Inventory.Length; ++i)
        {
            m_Inventory[i].isUsed = false;
            m_Inventory[i].itemType = null;      
            m_Inventory[i].itemCount = 0;
        }
    }

    private int GetEmptyInvSlotIdx()
    {
        for (int i = 1; i < m_Inventory.Length; ++i)
        {
            if (!m_Inventory[i].isUsed)
            {
                return i;
            }
        }

        return -1;
    }

    public string GetSlotItemIntName(int idx, out int count)
    {        
        count = 0;

        if (m_Inventory[idx].isUsed && m_Inventory[idx].itemType != null)
        {
            count = m_Inventory[idx].itemCount;
            return CArmory.GetNameForItem(m_Inventory[idx].itemType);
        }

        return string.Empty;
    }

    public InventorySlotContent GetSlotContent(int slotIdx)
    {
        return m_Inventory[slotIdx];
    }

    public string GetItemActionBitmapName(int invSlotIdx)
    {
        // Reads the slot's item definition directly, with no check that the slot is in use.
        return m_Inventory[invSlotIdx].itemType.m_ActionIcon; 
    }

    public string GetItemBitmapName(int invSlotIdx)
    {
        return m_Inventory[invSlotIdx].itemType.m_ItemBitmapName;
    }

    public int GetItemCount(int invSlotIdx)
    {
        return m_Inventory[invSlotIdx].itemCount;
    }

    public int GetItemCount(string itemIntName)
    {
        return GetItemCount(CArmory.GetItemForName(itemIntName));        
    }

    public int GetItemCount(CInvItemDef item)
    {
        int itemSlot = GetItemSlot(item);            
        
        if (itemSlot == -1)
        {
            return 0;
        }

        return m_Inventory[itemSlot].itemCount;
    }

    public int GetItemSlot(CInvItemDef item)
    {
        for (int i = 0; i < m_Inventory.Length; ++i)
        {
            // Returns the lowest used slot holding this item, or -1; unused slots with a stale
            // itemType are skipped.
            if (m_Inventory[i].itemType == item && m_Inventory[i].isUsed)
            {
                return i;
            }
        }

        return -1;
    }

    public void SetEnemyInitalEquipment()
    {
        // Bootcamp enemies get nothing; elsewhere the grenade chance is the sum of the bonuses
        // below.
        if (!CLevelInit.IsLevelBootcamp())
        {
            // Random with a bit of progression in it
            float chanceNade = 0;

            if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.VETERAN)
            {
                chanceNade += 0.3f;
            }

            if (gameObject.GetComponent<CCharAI>().m_AIBehaviourType == EAIBehaviourType.SMART)
            {
                chanceNade += 0.1f;
            }

            // In first campaign enemies are dumb and have barely anything... 
            if (CLevelInit.GetCurrCampaignIdx() == 1)
            {
                // Campaign 1 adds (1-1)*0.07 = 0. Example for other campaigns: veteran, smart AI,
                // campaign 3 gives 0.3+0.1+0.2 = 0.6.
                chanceNade += (CLevelInit.GetCurrCampaignIdx() - 1) * 0.07f;
            }
            else
            {
                chanceNade += (CLevelInit.GetCurrCampaignIdx() - 1) * 0.1f;
            }

            if (Random.value < chanceNade)
            {
                // Enemy grenades aren't drawn from the armory.
                StoreItem("FragGrenade", 1, -1, true);
            }
        }
    }

    private void RemoveInnerEmptySlots()
    {
        bool hadToSort = false;

        // Moves the first used slot that follows a gap down by one, then recurses until no gap is
        // left. Example: slots 1 empty, 2 and 3 used takes two passes and ends with 1 and 2 used.
        for (int i = 1; i < m_Inventory.Length - 1; ++i)
        {
            if (!m_Inventory[i].isUsed && m_Inventory[i + 1].isUsed)
            {
                m_Inventory[i] = m_Inventory[i + 1];
                m_Inventory[i + 1].isUsed = false;

                hadToSort = true;
                break;
            }
        }

        if (hadToSort)
        {
            RemoveInnerEmptySlots();
        }
    }

    // Static
    public static void ResetOperators()
    {
        CCharInventory[] invs = UnityEngine.Object.FindObjectsOfType(typeof(CCharInventory)) as CCharInventory[];

        foreach (CCharInventory inv in invs)
        {
            if (inv.gameObject.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR)
            {
                inv.Reset();
            }
        }
    }

    public static bool AllOperatorsHavePrimWeapons()
    {
        CCharInventory[] invs = UnityEngine.Object.FindObjectsOfType(typeof(CCharInventory)) as CCharInventory[];

        foreach (CCharInventory inv in invs)
        {
            if (inv.gameObject.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR)
            {
                // Operators that start asleep aren't required to have a primary weapon.
                if (!inv.gameObject.GetComponent<CCharacter>().StartsInSleepMode())
                {
                    if (!inv.GetSlotContent(0).isUsed)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public static void EquipOperatorPrimaryWeapons()
    {
        CCharInventory[] invs = UnityEngine.Object.FindObjectsOfType(typeof(CCharInventory)) as CCharInventory[];

        foreach (CCharInventory inv in invs)
        {
            if (inv.gameObject.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR)
            {
                InventorySlotContent slot = inv.GetSlotContent(0);
                if (slot.isUsed)
                {                                        
                    inv.GetComponent<CCharWeaponManager>().EquipWeapon(inv.GetSlotContent(0).itemType.m_WeaponListEntry);
                }
            }
        }
    }

    public void EquipSilencerIfNeeded()
    {
        // Only shows the silencer-on fly-out text.
        CGUIFlyOutText.CreateFlyOutText(gameObject.GetComponent<CCharacter>(), CText.GetText("ACTION_SILENCER_ON"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
    }
}
