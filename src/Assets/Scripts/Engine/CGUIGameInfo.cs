/*
 * Shows, hides and reports the visibility of one game-info panel through a static instance set in
 * Awake and cleared by ResetStaticVars.
 */
using UnityEngine;

public class CGUIGameInfo : MonoBehaviour {
	public GameObject		m_GameInfoPanel;
	private static CGUIGameInfo s_Instance;

	void Awake() {
		s_Instance = this;
	}

	public static void ResetStaticVars() {
		s_Instance = null;
	}

	public static void ShowGameInfoPanel(bool enable) {
		s_Instance.m_GameInfoPanel.SetActive(enable);
	}

	public static bool GameInfoPanelVisible() {
		return s_Instance.m_GameInfoPanel.activeInHierarchy;
	}
}
