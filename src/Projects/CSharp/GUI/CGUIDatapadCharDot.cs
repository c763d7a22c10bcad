using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dots marking the operators on the datapad map, in their colours, drawn among the points of interest
/// and kept over their operators as the map camera moves.
/// </summary>
public class CGUIDatapadCharDot : MonoBehaviour, IOnDemandUpdate
{
    static List<CGUIDatapadCharDot> s_Dots = new List<CGUIDatapadCharDot>();

    CCharacter  m_Character;
    Transform   m_Transform;


    // extremely important reset function, required for reset game to work properly
    public static void ResetStaticVars()
    {
        s_Dots.Clear();
    }

    public static void ShowCharDots()
    {
        RemoveDots();

        List<CCharacter> operators = CCharacterManager.GetOperatorsList();
        for (int i = 0; i < operators.Count; i++)
        {
            if (operators[i].IsDead())
                continue;

            GameObject go = new GameObject("CharDot_" + operators[i].name);
            go.transform.parent = CGUIPOITree.GetTreeTransform();
            go.transform.localScale = new Vector3(12.0f, 12.0f, 1.0f) * CTools.GetPopButtonSizeFactor();

            UISprite sprite = go.AddComponent<UISprite>();
            sprite.color = CCharacterManager.GetOperatorColor(i);

            CGUIDatapadCharDot dot = go.AddComponent<CGUIDatapadCharDot>();
            dot.m_Character = operators[i];
            s_Dots.Add(dot);
            CCameraManager.AddUpdateAfter(dot);
            dot.UpdateOnDemand();
        }
    }

    public static void RemoveDots()
    {
        foreach (CGUIDatapadCharDot dot in s_Dots)
        {
            CCameraManager.RemoveUpdateAfter(dot);
            Destroy(dot.gameObject);
        }

        s_Dots.Clear();
    }

    void Awake()
    {
        m_Transform = transform;
    }

    public void UpdateOnDemand()
    {
        Camera camera = CCameraManager.GetMapCamera();
        if (camera == null || m_Character == null)
            return;

        Vector3 newPos = camera.WorldToScreenPoint(m_Character.transform.position);
        newPos.y -= CTools.GetScreenHeight(camera);
        m_Transform.localPosition = newPos;
    }
}
