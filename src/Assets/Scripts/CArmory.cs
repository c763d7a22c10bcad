/*
 * Keeps a static, fixed-size list of armory item definitions loaded from prefabs, and stores
 * per-player purchase counts and upgrade flags in the Registry under keys built from each item's
 * name. InitArmoryItemList must run first: it clears the list, instantiates each prefab through
 * AddToList and reconciles stored bought counts with starting counts. Lookups scan only the first
 * s_ItemsStored entries, and block counts track items reserved during a level until Reset clears
 * them. Bought counts live both in the Registry and in the cached itemCount, and only
 * AddArmoryBoughtItem and AddToList update the cache.
 */
using UnityEngine;
using System;

public class CArmory : MonoBehaviour
{
	/// <summary>
	/// Lists 14 item names in the same order as the tokens RestoreBoughtItemsFromString reads; each
	/// name is also a prefab name under Prefabs/InventoryItems and the suffix of that item's
	/// Registry keys.
	/// </summary>
	public static string[] ItemNames = new string[] {
		"Weap M249"             , "Weap M4A1"              , "Weap M110"                , "Weap M1014"               ,
		"FlashBang"             , "AdrenalineShot"         , "Medkit"                   , "FragGrenade"              ,
		"SmokeGrenade"          , "Morphine"               , "ProximityMine"            , "RemoteCtrlExplosives"     , "GrenadeEnhancer", "ExperiencePoints"
	};
	/// <summary>
	/// InitArmoryItemList fills at most 14 of these 20 slots, and every lookup ignores entries at
	/// or beyond s_ItemsStored.
	/// </summary>
	private static InventorySlotContent[] s_ArmoryItems = new InventorySlotContent[20];
	private static int s_ItemsStored = 0;


	// public interface
	//

	public static void ClearList()
	{
		// Walks the whole array rather than just s_ItemsStored, so stale entries from an earlier
		// init are wiped too.
		for (int t = 0; t < s_ArmoryItems.Length; t++)
		{
			s_ArmoryItems[t].itemType = null;
			s_ArmoryItems[t].isUsed = false;
			s_ArmoryItems[t].itemCount = 0;
			s_ArmoryItems[t].itemBlockedCount = 0;
		}
		s_ItemsStored = 0;
	}

	public static bool Inited() 
	{
		// Becomes true once at least one enabled item has been added, and stays false after
		// ClearList or if every prefab is disabled.
		return s_ItemsStored > 0;
	}

	// init status of character data to guarantee continuous live load/ save
	public static void InitArmoryItemList() 
	{
		// Clearing first keeps repeated calls from appending a second copy of every item.
		ClearList();

		// check init status
		bool initState = Registry.RestoreBool( "DefaultPlayer_Armory_Init_State_Set", false );
		// The flag is false only before the first completed init, so only that run passes non-zero
		// starting counts; later runs pass 0, which AddToList never uses to lower a stored count.
		if (initState) 
		{ // nullstart, let player select starting kit
			AddToList( "Weap M249",             0);
			AddToList( "Weap M4A1",             0);
		}
		else 
		{ // kickstart. assume difficulty normal
			AddToList( "Weap M249",             1);
			AddToList( "Weap M4A1",             3);
		}
		AddToList( "Weap M110",             0);
		AddToList( "Weap M1014",            0);
		AddToList( "FlashBang",             0);
		AddToList( "AdrenalineShot",        0);
		if (initState) 
		{ // nullstart
			AddToList( "Medkit",                0);
			AddToList( "FragGrenade",           0);
		}
		else 
		{ // kickstart
			if ( CTools.IsDemo() ) 
			{
				AddToList( "Medkit",                8);
				AddToList( "FragGrenade",           8);
			} else {
				AddToList( "Medkit",                3);
				AddToList( "FragGrenade",           3);
			}
		}
		AddToList( "SmokeGrenade",          0);
		AddToList( "Morphine",              0);
		AddToList( "ProximityMine",         0);	
		AddToList( "RemoteCtrlExplosives",  0);
		AddToList( "GrenadeEnhancer",       0);
		AddToList( "ExperiencePoints",      0);

		// The flag is set only after all items are added, so the current run has already used the
		// starting counts.
		Registry.StoreBool( "DefaultPlayer_Armory_Init_State_Set", true );

		// Marks upgrade index 2 of the M4A1 as bought on every init; GetItemForName needs the
		// filled list, so this call must stay after the AddToList calls.
		CArmory.SetArmoryItemUpgradeBought( CArmory.GetItemForName("Weap M4A1"), 2, true);
	}

	public static int GetArmoryBoughtCount( string itemName ) 
	{
		return Registry.RestoreInt( "DefaultPlayer_ArmoryBoughtCount_" + itemName, 0);
	}

	public static int GetArmoryBoughtCount( CInvItemDef item ) 
	{
		return GetArmoryBoughtCount( GetNameForItem( item ) );
	}

	public static void SetArmoryBoughtCount( string itemName, int count ) 
	{
		Registry.StoreInt( "DefaultPlayer_ArmoryBoughtCount_" + itemName, count);
	}

	public static void SetArmoryBoughtCount( CInvItemDef item, int count) 
	{
		SetArmoryBoughtCount( GetNameForItem( item ), count );
	}

	public static void AddArmoryBoughtItem( CInvItemDef item, int val = 1 )
	{
		string itemName = GetNameForItem( item );
		int currCount = GetArmoryBoughtCount(itemName);
		// Writes the new total to the Registry and then to the cached entry; for example, 3 stored
		// plus a val of 1 stores 4 in both places.
		Registry.StoreInt( "DefaultPlayer_ArmoryBoughtCount_" + itemName, currCount + val );

		// this is usefull if we did buy while being ingame 
		int itemIdx = CArmory.GetArmoryItemIdx( item );
		s_ArmoryItems[itemIdx].itemCount = currCount + val;
	}

	// local helpers
	//
	private static void AddToList( string intItemName, int initCount = 0 )
	{
		// Renames the instance to the bare item name, which GetItemForName, GetAvailableItemCount
		// and the upgrade Registry keys all compare against.
		GameObject itemDefGo = Instantiate( Resources.Load("Prefabs/InventoryItems/" + intItemName) ) as GameObject;
		itemDefGo.name = intItemName;
		CInvItemDef itemDef = itemDefGo.GetComponent<CInvItemDef>();

		CGUIActCharPanel.CorrectButtonPrefabLinks(itemDefGo);

		// Disabled items are instantiated but never stored, so they take no slot and no lookup can
		// see them.
		if ( itemDef.m_ItemDisabled )
			return;

		s_ArmoryItems[s_ItemsStored].itemType = itemDef;
		int boughtCount = CArmory.GetArmoryBoughtCount(intItemName); 
		// Raises the stored count to the starting count when it is lower, in both the Registry and
		// the cache; for example, a stored 1 with initCount 3 becomes 3, while a stored 5 stays 5.
		if (boughtCount < initCount) // User has travelled backwards in campaign. Up the bought items count
		{
			CArmory.SetArmoryBoughtCount(intItemName, initCount);
			boughtCount = initCount;
		}
		s_ArmoryItems[s_ItemsStored].itemCount = boughtCount;
		s_ArmoryItems[s_ItemsStored].isUsed = true;
		s_ArmoryItems[s_ItemsStored].itemBlockedCount = 0;
		s_ItemsStored++;
	}

	public static void RestoreBoughtItemsFromString ( string itemsBought )
	{
		// Expects at least 14 space-separated integers in ItemNames order; only the Registry is
		// updated, so cached itemCount values change only after InitArmoryItemList reloads the
		// list.
		string[] counts = itemsBought.Split(' ');

		SetArmoryBoughtCount( "Weap M249"           , int.Parse( counts[0] ) );
		SetArmoryBoughtCount( "Weap M4A1"           , int.Parse( counts[1] ) );
		SetArmoryBoughtCount( "Weap M110"           , int.Parse( counts[2] ) );
		SetArmoryBoughtCount( "Weap M1014"          , int.Parse( counts[3] ) );
		SetArmoryBoughtCount( "FlashBang"           , int.Parse( counts[4] ) );
		SetArmoryBoughtCount( "AdrenalineShot"      , int.Parse( counts[5] ) );
		SetArmoryBoughtCount( "Medkit"              , int.Parse( counts[6] ) );
		SetArmoryBoughtCount( "FragGrenade"         , int.Parse( counts[7] ) );
		SetArmoryBoughtCount( "SmokeGrenade"        , int.Parse( counts[8] ) );
		SetArmoryBoughtCount( "Morphine"            , int.Parse( counts[9] ) );
		SetArmoryBoughtCount( "ProximityMine"       , int.Parse( counts[10] ) );
		SetArmoryBoughtCount( "RemoteCtrlExplosives", int.Parse( counts[11] ) );
		SetArmoryBoughtCount( "GrenadeEnhancer"     , int.Parse( counts[12] ) );
		SetArmoryBoughtCount( "ExperiencePoints"    , int.Parse( counts[13] ) );
	}

	// this is to reset per character state info (on each level entered)
	//
	public static void Reset()
	{
		// Clears only block counts; bought counts and the list itself carry over between levels.
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (s_ArmoryItems[t].isUsed)
				s_ArmoryItems[t].itemBlockedCount = 0;
		}
	}

	public static CInvItemDef GetItemForName( string name ) 
	{
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (s_ArmoryItems[t].itemType.name == name)
				return s_ArmoryItems[t].itemType;
		}
		return null;
	}

	public static string GetNameForItem( CInvItemDef item )
	{
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (s_ArmoryItems[t].itemType == item)
				return s_ArmoryItems[t].itemType.name;
		}

		return string.Empty;
	}

	// filter is from EInvItemType
	public static int GetArmoryItemCount ( EInvItemType filter, bool boughtOnly = false ) 
	{
		int rval = 0;
		for (int t = 0; t < s_ItemsStored; t++)
		{
			// NOTDEF acts as a wildcard that matches every item type.
			if (filter == EInvItemType.NOTDEF || filter == s_ArmoryItems[t].itemType.m_ItemType)
			{
				if (boughtOnly)
				{
					if (CArmory.GetArmoryBoughtCount(s_ArmoryItems[t].itemType) > 0)
						rval++;
				}
				else
				{
					rval++;
				}
			}
		}
		return rval;
	}

	public static int GetAvailableItemCount( CInvItemDef item )
	{
		for (int t = 0; t < s_ItemsStored; t++)
		{
			// Matches by name, so any definition with the same name is found; for example, 4
			// bought with 1 blocked returns 3, and a null or unknown item returns -1.
			if (item != null && s_ArmoryItems[t].itemType.name == item.name)
				return s_ArmoryItems[t].itemCount - s_ArmoryItems[t].itemBlockedCount;
		}
		return -1;
	}

	// count are items, NOT slots (which is different with i.e. health shots)
	public static void UnBlockItem ( CInvItemDef item, int count ) 
	{
		int idx = CArmory.GetArmoryItemIdx( item );
		// Unknown items are ignored, and each BlockItem needs a matching UnBlockItem of the same
		// count for GetAvailableItemCount to stay right until Reset zeroes the counts.
		if (idx != -1)
			s_ArmoryItems[idx].itemBlockedCount -= count;
	}

	public static void BlockItem ( CInvItemDef item, int count )
	{
		int idx = CArmory.GetArmoryItemIdx( item );
		if (idx != -1)
			s_ArmoryItems[idx].itemBlockedCount += count;
	}

	// count are items, NOT slots (which is different with i.e. health shots)
	public static int GetBlockedItemCount( CInvItemDef item ) 
	{
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (s_ArmoryItems[t].itemType == item)
				return s_ArmoryItems[t].itemBlockedCount;
		}
		return -1;
	}

	public static int GetArmoryItemIdx( CInvItemDef item )
	{
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (s_ArmoryItems[t].itemType == item)
				return t;
		}
		return -1;
	}

	public static CInvItemDef GetItemForWeapon( EWeaponList weapon )
	{
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (s_ArmoryItems[t].itemType.m_WeaponListEntry == weapon)
				return s_ArmoryItems[t].itemType;
		}
		return null;
	}
 
	/// <summary>
	/// Returns the idx-th entry, counting from 0, among those that match the filter and, when
	/// getBoughtOnly is set, have a bought count of at least 1; for example, with A bought, B not
	/// bought and C bought, index 1 skips B and returns C.
	/// </summary>
	public static CInvItemDef GetArmoryItem( int idx, EInvItemType filter, bool getBoughtOnly = false ) 
	{
		// Rejects only indices above the stored count, and any other index with no matching entry
		// still ends in the null after the loop.
		if (idx > s_ItemsStored)
			return null;

		int internIdx = 0;
		for (int t = 0; t < s_ItemsStored; t++)
		{
			if (filter == EInvItemType.NOTDEF || filter == s_ArmoryItems[t].itemType.m_ItemType)
			{
				if (getBoughtOnly && CArmory.GetArmoryBoughtCount(s_ArmoryItems[t].itemType) < 1)
					continue; // not bought yet, so it is not counted for the filtered index
				if (internIdx == idx) 
				{ // found our guy!
					if (getBoughtOnly)
					{
						if (CArmory.GetArmoryBoughtCount(s_ArmoryItems[t].itemType) < 1)
						{ // this item has not been bought yet, and thus is filtered out
							internIdx++; // continue search
						}
						else
						{
							return s_ArmoryItems[t].itemType;
						}
					}
					else
					{
						return s_ArmoryItems[t].itemType;
					}
				}
				else
				{
					internIdx++;
				}
			}
		}

        return null;
	}

	// UPGRADE INFO
	//

	// returns how many upragdes do exist for given item
	public static int GetArmoryItemMaxUpgradesCount ( CInvItemDef item )
	{
		return item.m_ItemUpgrades.Length;
	}
	// returns how many upgrades are bought for given item
	public static int GetArmoryItemUpgradesBought ( CInvItemDef item ) 
	{
		int maxCount = GetArmoryItemMaxUpgradesCount( item );
		int boughtCount = 0;
		// Counts every bought flag over all upgrade indices, so the flags need not be contiguous;
		// for example, flags on indices 0 and 2 give 2.
		for (int level = 0; level < maxCount; level++)
		{ // scan all possible upgrades (has to do with proper ordering of upgrade list as well)
			if ( IsArmoryItemUpgradeBought( item, level ) ) 
			{ // found one upgrade bought of given item
				boughtCount++;
			}
		}
		return boughtCount;
	}

	public static CItemUpgrade GetArmoryItemUpgrade ( CInvItemDef item, int upgradeIdx )
	{
		if (upgradeIdx >= item.m_ItemUpgrades.Length)
			return null;
		return item.m_ItemUpgrades[upgradeIdx];
	}

	public static bool IsArmoryItemUpgradeBought ( CInvItemDef item, int upgradeIdx ) 
	{
		// The key is built from the item name and the upgrade index, so the flag persists in the
		// Registry and is shared by every instance with that name.
		bool isUp = Registry.RestoreBool( "DefaultPlayer_ArmoryItemUpgraded_" + item.name + "_" + upgradeIdx, false );
		return isUp;
	}

	public static void SetArmoryItemUpgradeBought ( CInvItemDef item, int upgradeIdx, bool bought ) 
	{
		Registry.StoreBool( "DefaultPlayer_ArmoryItemUpgraded_" + item.name + "_" + upgradeIdx, bought );
	}
}
