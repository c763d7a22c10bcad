using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Icon floating over a character in a special state (overwatch, extra cover). Each sits on its character
/// and keeps a sprite among the floating names; the icon follows the character after each camera move.
/// </summary>
public class CGUISpecStateIcon : MonoBehaviour, IOnDemandUpdate
{
    const string    c_AnchorPath = "_GUIFloatNames/GUIFNamesCamera/Anchor";
    const float     c_IconScaleAdjust = 0.5f;
    const float     c_HeightAboveChar = 2.6f;

    CCharacter      m_Character;
    Transform       m_Transform;
    UISprite        m_Icon;
    Transform       m_IconTransform;


    // Shows over every character the icon of his special state, hides it for the others
    public static void RefreshSpecStateIcons()
    {
        if (!GameObject.Find(c_AnchorPath))
            return;

        foreach (CCharacter chr in CCharacterManager.GetAllCharsList())
        {
            CGUISpecStateIcon icon = chr.gameObject.GetComponent<CGUISpecStateIcon>();
            ESpecialStates state = chr.GetStateManagerComponent().GetCurrentSpecialState();

            if (!icon && state != ESpecialStates.NONE)
            {
                icon = chr.gameObject.AddComponent<CGUISpecStateIcon>();
            }

            if (icon)
            {
                icon.Refresh(state);
            }
        }
    }

    void Awake()
    {
        m_Transform = transform;
        m_Character = GetComponent<CCharacter>();

        GameObject iconGO = new GameObject("SpecStateIcon_" + gameObject.name);
        m_IconTransform = iconGO.transform;
        m_IconTransform.parent = GameObject.Find(c_AnchorPath).transform;
        m_IconTransform.localScale = Vector3.one;
        m_Icon = iconGO.AddComponent<UISprite>();

        CCameraManager.AddUpdateAfter(this);
    }

    void OnDestroy()
    {
        CCameraManager.RemoveUpdateAfter(this);

        if (m_IconTransform)
            Destroy(m_IconTransform.gameObject);
    }

    void Refresh(ESpecialStates state)
    {
        switch (state)
        {
            case ESpecialStates.OVERWATCH:   m_Icon.spriteName = "Overwatch_W"; break;
            case ESpecialStates.EXTRA_COVER: m_Icon.spriteName = "ExtraCover_W"; break;
        }

        m_Icon.enabled = (state != ESpecialStates.NONE) && !m_Character.IsDeadOrIncapacitated();
    }

    public void UpdateOnDemand()
    {
        if (!m_Icon.enabled)
            return;

        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 posOnScreen = cam.WorldToScreenPoint(m_Transform.position + Vector3.up * c_HeightAboveChar);
        posOnScreen.y = -CTools.GetScreenHeight(cam) + posOnScreen.y;

        m_IconTransform.localPosition = posOnScreen;
    }

    // Same size on screen at any camera distance
    public void AddjustScaleAndPos(float scale)
    {
        scale *= CTools.GetPopButtonSizeFactor() * 20.0f * c_IconScaleAdjust;
        m_IconTransform.localScale = new Vector3(scale, scale, 1.0f);
    }
}
