/*
 * Cycles the inventory item filter and shows the filter's localized name on a label. ChangeFilter
 * steps NOTDEF, EXPLOSIVES, MISC, WEAPONS and then back to NOTDEF. ARMOR is not part of that cycle
 * but joins it at EXPLOSIVES, and any other value resets to NOTDEF.
 */
using UnityEngine;

public class CGUIItemFilter : MonoBehaviour {
	
	static public EInvItemType ChangeFilter(EInvItemType currSetting)
	{
		EInvItemType newSetting = EInvItemType.NOTDEF;
		switch(currSetting)
		{
		case EInvItemType.NOTDEF: 	newSetting = EInvItemType.EXPLOSIVES; break;
		case EInvItemType.ARMOR: 	newSetting = EInvItemType.EXPLOSIVES; break;
		case EInvItemType.EXPLOSIVES: 	newSetting = EInvItemType.MISC; break;
		case EInvItemType.MISC: 	newSetting = EInvItemType.WEAPONS; break;
		case EInvItemType.WEAPONS: 	newSetting = EInvItemType.NOTDEF; break;
		}
		return newSetting;
	}
	
	static public void RefreshFilterLabel(EInvItemType currSetting, UILabel label)
	{
		// Values not listed below leave the label text unchanged.
		switch(currSetting)
		{
		case EInvItemType.ARMOR: 		label.text = CText.GetText("EQUIP_ITEM_CATEGORY_ARMOR"); break;
		case EInvItemType.EXPLOSIVES: 	label.text = CText.GetText("EQUIP_ITEM_CATEGORY_EXPLOSIVES"); break;
		case EInvItemType.MISC: 		label.text = CText.GetText("EQUIP_ITEM_CATEGORY_MISC"); break;
		case EInvItemType.WEAPONS: 		label.text = CText.GetText("EQUIP_ITEM_CATEGORY_WEAPONS"); break;
		// NOTDEF shows the ALL category text, since it is the unfiltered step of the cycle.
		case EInvItemType.NOTDEF: 		label.text = CText.GetText("EQUIP_ITEM_CATEGORY_ALL"); break;
		}
	}
	
	
}
