/*
 * Describes one purchasable item upgrade and builds its localized description from the upgrade
 * type and value.
 */
using UnityEngine;

public class CItemUpgrade : MonoBehaviour 
{
	public enum EUpgradeType {
		NONE,
		RAISE_HIT_PROB,
		RAISE_CRIT_PROB,
		RAISE_MAGAZINE_CAPACITY,
		SILENCER,
	};

	public string m_ItemName;
	public string m_ItemDesc;
	public string m_ItemSpriteName;
	public int    m_ItemCreditsCost;

	public EUpgradeType m_UpgradeType;

	public float  m_UpgradeValue;

	public string GetUpgradeDescriptionString ( bool withName = false ) 
	{
		string rval = string.Empty;
		switch( m_UpgradeType )
		{
		case EUpgradeType.NONE:
			rval = string.Empty;
			break;
		case EUpgradeType.RAISE_CRIT_PROB:
			// Probability values are scaled to whole percent and truncated, so 0.25 gives 25.
			rval = string.Format(CText.GetText("UPGRADE_VALUE_DESC_RAISE_CRIT_PROB"), (int)(m_UpgradeValue * 100.0f));
			break;
		case EUpgradeType.RAISE_HIT_PROB:
			rval = string.Format(CText.GetText("UPGRADE_VALUE_DESC_RAISE_HIT_PROB"), (int)(m_UpgradeValue * 100.0f));
			break;

		case EUpgradeType.RAISE_MAGAZINE_CAPACITY:
			// Magazine capacity shows the raw value truncated to an integer.
			rval = string.Format(CText.GetText("UPGRADE_VALUE_DESC_RAISE_AMMO"), (int)(m_UpgradeValue));
			break;
		case EUpgradeType.SILENCER:
			rval = CText.GetText("UPGRADE_VALUE_DESC_SILENCER");
			break;
		}

		// Wraps the text as name (description), so NONE with a name yields the name followed by
		// empty brackets.
		if (withName)
			rval = CText.GetText( m_ItemName ) + " (" + rval + ")";
		return rval;
	}
}
