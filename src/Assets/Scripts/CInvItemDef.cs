/*
 * Item definition component placed on each inventory item prefab. CArmory reads its type, weapon
 * entry, disabled flag and upgrade array, and the component itself works out its carry limit and
 * the text of its bought upgrades through CArmory and the Registry.
 */
using UnityEngine;

public class CInvItemDef : MonoBehaviour
{
	public string       m_ItemName                  = "unnamed item";
	public EInvItemType m_ItemType                  = EInvItemType.MISC;
	public EWeaponList  m_WeaponListEntry           = EWeaponList.WEAP_COLT1911_PISTOL;
	public string       m_PreviewModelPath          = string.Empty;
	public float        m_PreviewModelScale         = 1.0f;
	public float        m_PreviewXRot               = -1.0f;
	public float        m_PreviewYDelta             = 0.0f;
	public string       m_EventOnInvClick           = string.Empty;
	public string       m_EventOnSelectSpot         = string.Empty;
	public string       m_EventInteractionDone      = string.Empty;
	public string       m_ItemDescription           = string.Empty;
	public string       m_ActionIcon                = string.Empty;
	public string       m_ControlEventOnBuy;
	public bool         m_AutoDeactiveAndDecrease   = true;
	public int          m_ItemCreditsCost;
	public int          m_MaxCountInInv             = 1;
	public int          m_InvForcedSlot             = -1;
	public bool         m_ItemDisabled              = false;
	public bool         m_ShowsInCharInv            = true;
	public bool         m_ShowsInEquipScreen        = true;
	public int          m_WhenUsedDecreaseBy        = 1;
	public bool         m_DecreaseOnInteractionDone = true;
	public bool         m_PausedActionIndirect      = false;
	public string       m_ItemBitmapName            = string.Empty; 
	public string 		m_ItemActiveBitmapName      = string.Empty; 

	/// <summary>
	/// Indexed by upgrade level, and that index is part of each upgrade's Registry key, so
	/// reordering entries changes which upgrades read as bought.
	/// </summary>
	public CItemUpgrade[] m_ItemUpgrades = null;

	public Vector2 m_BitmapSize;

	public float   	m_InvButtonResizeFact         = 0.5f;
	public float   	m_ActItemButtonResizeFact     = 1.0f;
	public float	m_CornerIconResizeFact        = 0.2f;


	public int GetMaxInvCount() {
		// Relies on the GameObject carrying the item's name, which AddToList ensures; the three
		// grenade names gain one extra slot once the enhancement flag is set, so for example 2
		// becomes 3.
		if (this.gameObject.name == "FragGrenade" || this.gameObject.name == "FlashBang" || this.gameObject.name == "SmokeGrenade") {
			if (Registry.RestoreBool( "DefaultPlayer_Inv_GrenadeEnhancementBought", false ))
				return m_MaxCountInInv + 1;
		}
		return m_MaxCountInInv;
	}

	public string GetAllUpgradesText()
	{
		// Scan active upgrades
		int maxUpPossible = CArmory.GetArmoryItemMaxUpgradesCount( this );
		string rvalString = string.Empty;
		// Each bought upgrade adds its named description followed by a newline, and with none
		// bought the result is an empty string.
		for (int lvl = 0; lvl < maxUpPossible; lvl++)
		{
			CItemUpgrade up = CArmory.GetArmoryItemUpgrade( this, lvl );

			if (CArmory.IsArmoryItemUpgradeBought( this, lvl ))
				rvalString += up.GetUpgradeDescriptionString(true) + "\n";
		}
		return rvalString;
	}
	
}
