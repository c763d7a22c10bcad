using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// HUD buttons of the enemies the operators see this turn, one per enemy. A button fires "SelectEnemy"
/// with its index, and CCharacterManager.SelectEnemyFromScreenList asks back for the enemy of that index.
/// </summary>
public class CGUIEnemyButton : MonoBehaviour
{
    public GameObject[]     m_Buttons = new GameObject[0];  // their CGUIButton fires "SelectEnemy", m_EventIdx = index
    public UILabel[]        m_ButtonLabels = new UILabel[0];

    // false while the level starts up (equipping, loading): no enemy buttons before the player gets controls
    public static bool      s_CanShowEnemyButtons = false;

    static CGUIEnemyButton  s_Instance = null;

    List<CCharacter>        m_VisibleEnemies = new List<CCharacter>();
    bool                    m_ButtonsShown = true;

    static readonly Color   c_SelectedColor = new Color(1.0f, 0.4f, 0.4f, 1.0f);


    void Awake()
    {
        s_Instance = this;
        RefreshButtons();
    }

    // extremely important reset function, required for reset game to work properly
    public static void ResetStaticVars()
    {
        s_Instance = null;
        s_CanShowEnemyButtons = false;
    }

    public static void ShowTargetButtons(bool show)
    {
        if (!s_Instance)
            return;

        s_Instance.m_ButtonsShown = show;
        s_Instance.RefreshButtons();
    }

    // Rebuilds the list of enemies seen this turn and the buttons for them
    public static void RefreshVisibleEnemiesInfo()
    {
        if (!s_Instance || !CCharacterManager.s_Instance)
            return;

        s_Instance.m_VisibleEnemies = CCharacterManager.GetKnownEnemies(ECharType.TERRORIST);
        s_Instance.RefreshButtons();
    }

    public static void RefreshVisibleEnemiesInfoDelayed(float delay)
    {
        if (!s_Instance)
            return;

        s_Instance.StartCoroutine(s_Instance.RefreshDelayedCor(delay));
    }

    IEnumerator RefreshDelayedCor(float delay)
    {
        yield return new WaitForSeconds(delay);
        RefreshVisibleEnemiesInfo();
    }

    public static CCharacter GetEnemyFromVisListForIdx(int idx)
    {
        if (!s_Instance || idx < 0 || idx >= s_Instance.m_VisibleEnemies.Count)
            return null;

        return s_Instance.m_VisibleEnemies[idx];
    }

    void RefreshButtons()
    {
        CCharacter selEnemy = CCharacterManager.s_Instance ? CCharacterManager.GetSelectedEnemy() : null;

        for (int i = 0; i < m_Buttons.Length; i++)
        {
            bool used = s_CanShowEnemyButtons && m_ButtonsShown && i < m_VisibleEnemies.Count;

            m_Buttons[i].SetActive(used);

            if (used && i < m_ButtonLabels.Length)
            {
                m_ButtonLabels[i].text = (i + 1).ToString();
                m_ButtonLabels[i].color = (m_VisibleEnemies[i] == selEnemy) ? c_SelectedColor : Color.white;
            }
        }
    }
}
