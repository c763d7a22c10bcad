/*
 * Shows the active character's weapon name and ammo fill through a static instance registered in
 * Awake.
 */
using UnityEngine;

public class CGUIWeaponBar : MonoBehaviour {

	//-------------------------------------------------------------------------------
	public GameObject 		m_WeaponBar;
	public UIFilledSprite 	m_WeaponBarBar;
	public UILabel 			m_WeaponBarLabel;

	//-------------------------------------------------------------------------------
	private static CGUIWeaponBar s_Instance;

	//-------------------------------------------------------------------------------
	void  Awake()
	{
		s_Instance = this;
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	public static void RefreshWeaponBar()
	{
		CCharWeaponManager weaponMngr = CCharacterManager.GetActiveChar().GetWeaponManagerComponent();

		// The fill is the float ratio of current to maximum ammo, so 12 of 30 gives 0.4. A maximum
		// of zero yields a non-finite value instead of throwing.
		s_Instance.m_WeaponBarBar.fillAmount = (float)weaponMngr.GetAmmoCount()/(float)weaponMngr.GetAmmoMaxCount();
		s_Instance.m_WeaponBarLabel.text     = weaponMngr.GetWeaponName();
	}

	public static void Enable(bool show)
	{
		// This toggles the widgets' enabled flags as well, not only the container's active state.
		s_Instance.m_WeaponBar.SetActive(show);
		s_Instance.m_WeaponBarBar.enabled   = show;
		s_Instance.m_WeaponBarLabel.enabled = show;
	}
}
