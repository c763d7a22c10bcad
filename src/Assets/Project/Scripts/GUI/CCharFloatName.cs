using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Name and action points floating over an operator. Each sits on its character and keeps a label under
/// the floating names camera ("_GUIFloatNames/GUIFNamesCamera/Anchor"), which the floating icons, item texts
/// and the placement label share; the label follows the character after each camera move.
/// </summary>
public class CCharFloatName : MonoBehaviour, IOnDemandUpdate
{
    const string                c_FloatNamesGOName = "_GUIFloatNames";
    const float                 c_LabelScaleAdjust = 0.08f;
    const float                 c_HeightAboveChar = 2.2f;

    static List<CCharFloatName> s_FloatNames = new List<CCharFloatName>();
    static GameObject           s_FloatNamesCamGO = null;

    CCharacter                  m_Character;
    Transform                   m_Transform;
    UILabel                     m_Label;
    Transform                   m_LabelTransform;


    //----------------------------------------------------------------------------------------------
    // STATIC

    // extremely important reset function, required for reset game to work properly
    public static void ResetStaticVars()
    {
        s_FloatNames.Clear();
        s_FloatNamesCamGO = null;
    }

    // Creates the floating names layer of the level (with the GUI, at level init)
    public static void InitFloatingNames()
    {
        GameObject go = GameObject.Find(c_FloatNamesGOName);
        if (go != null)
        {
            Destroy(go);
        }
        go = CTools.CreateGOFromRes("Prefabs/GUI/GUIFloatNames", c_FloatNamesGOName);
        go.transform.position = new Vector3(0, -5000, 0);

        s_FloatNamesCamGO = go.transform.Find("GUIFNamesCamera").gameObject;
    }

    // Disabling and enabling the camera refreshes it after another camera took over
    public static void RefreshCam()
    {
        if (!s_FloatNamesCamGO)
            return;

        Camera cam = s_FloatNamesCamGO.GetComponent<Camera>();
        cam.enabled = false;
        cam.enabled = true;
    }

    // Shows or hides everything floating over the level (names, icons, texts), e.g. for cutscenes
    public static void EnableFloatingItems(bool enable)
    {
        if (!s_FloatNamesCamGO)
            return;

        s_FloatNamesCamGO.SetActive(enable);
    }

    // Gives every operator his floating name and refreshes the texts (new turn, game loaded)
    public static void RefreshLabels()
    {
        if (!s_FloatNamesCamGO)
            return;

        foreach (CCharacter chr in CCharacterManager.GetOperatorsList())
        {
            if (!chr.gameObject.GetComponent<CCharFloatName>())
            {
                chr.gameObject.AddComponent<CCharFloatName>();
            }
        }

        foreach (CCharFloatName floatName in s_FloatNames)
        {
            floatName.RefreshText();
        }
    }

    //----------------------------------------------------------------------------------------------
    // INSTANCE

    void Awake()
    {
        m_Transform = transform;
        m_Character = GetComponent<CCharacter>();

        GameObject labelGO = new GameObject("FloatName_" + gameObject.name);
        m_LabelTransform = labelGO.transform;
        m_LabelTransform.parent = s_FloatNamesCamGO.transform.Find("Anchor");
        m_LabelTransform.localScale = Vector3.one;
        m_Label = labelGO.AddComponent<UILabel>();

        s_FloatNames.Add(this);
        CCameraManager.AddUpdateAfter(this);
    }

    void OnDestroy()
    {
        s_FloatNames.Remove(this);
        CCameraManager.RemoveUpdateAfter(this);

        if (m_LabelTransform)
            Destroy(m_LabelTransform.gameObject);
    }

    void RefreshText()
    {
        int idx = CCharacterManager.GetIdxForChar(m_Character);

        m_Label.text = CCharacterManager.GetCharNameColored(idx) + " " +
                       m_Character.GetCharDataComponent().GetCurrAP() + CText.GetText("ACTION_POINTS_ABBREV");
    }

    public void UpdateOnDemand()
    {
        m_Label.enabled = !m_Character.IsDead();
        if (!m_Label.enabled)
            return;

        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 posOnScreen = cam.WorldToScreenPoint(m_Transform.position + Vector3.up * c_HeightAboveChar);
        posOnScreen.y = -CTools.GetScreenHeight(cam) + posOnScreen.y;

        m_LabelTransform.localPosition = posOnScreen;
    }

    // Same size on screen at any camera distance
    public void AddjustScaleAndPos(float scale)
    {
        scale *= CTools.GetPopButtonSizeFactor() * 20.0f * c_LabelScaleAdjust;
        m_LabelTransform.localScale = new Vector3(scale, scale, scale);
    }
}
