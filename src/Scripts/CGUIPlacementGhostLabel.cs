using UnityEngine;

/// <summary>
/// The label floating next to the destination ghost or the grenade target spot (walk distance, AP cost,
/// throw distance). It lives among the floating names; CCharDestGhost and CLevelSpotSelection place and fill it.
/// </summary>
public class CGUIPlacementGhostLabel : MonoBehaviour
{
    public float                    m_LabelScaleAdjust = 0.08f;

    static CGUIPlacementGhostLabel  s_Instance = null;

    UILabel                         m_Label;
    Transform                       m_Transform;


    void Awake()
    {
        s_Instance = this;

        m_Transform = transform;
        m_Label = GetComponent<UILabel>();
        m_Label.text = string.Empty;
        m_Label.enabled = false;
    }

    // extremely important reset function, required for reset game to work properly
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    public static Transform GetPlacementGhostLblTransform()
    {
        return s_Instance.m_Transform;
    }

    public static UILabel GetPlacementGHostLbl()
    {
        return s_Instance.m_Label;
    }

    public static void EnablePlacementGhostLabel(bool enable)
    {
        if (!s_Instance)
            return;

        s_Instance.m_Label.enabled = enable;
    }

    // Same size on screen at any camera distance, as the other floating texts
    public static void AddjustScaleAndPos(float scale)
    {
        if (!s_Instance)
            return;

        scale *= CTools.GetPopButtonSizeFactor() * 20.0f * s_Instance.m_LabelScaleAdjust;
        s_Instance.m_Transform.localScale = new Vector3(scale, scale, scale);
    }
}
