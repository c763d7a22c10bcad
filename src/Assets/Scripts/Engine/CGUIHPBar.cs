/*
 * Drives one health bar through a static instance set in Awake. RefreshHPBar fills it by HP/maxHP
 * (30/120 gives 0.25) and writes the text, while Enable shows or hides it.
 */
using UnityEngine;

public class CGUIHPBar : MonoBehaviour {
	public GameObject		m_HealthBar;
	public UIFilledSprite	m_HealthBarBar;		
	public UILabel			m_HealthBarDesc;
	private static CGUIHPBar s_Instance;

	void Awake() {
		s_Instance = this;
	}

	public static void ResetStaticVars() {
		s_Instance = null;
	}

	public static void RefreshHPBar(int HP, int maxHP) {
		s_Instance.m_HealthBarBar.fillAmount = (float)HP/(float)maxHP;
		s_Instance.m_HealthBarDesc.text = string.Empty+HP+"/"+maxHP;
	}
	
	public static void Enable(bool show) {
		s_Instance.m_HealthBar.SetActive(show);
		s_Instance.m_HealthBarBar.enabled = show;
		s_Instance.m_HealthBarDesc.enabled = show;
	}
}
