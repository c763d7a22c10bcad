/*
 * Shows the active character's action points as sprites, reached through a static instance; a
 * later Awake replaces an earlier one.
 */
using UnityEngine;

public class CGUIAPPoints : MonoBehaviour
{
    private static CGUIAPPoints         s_Instance  = null;

    public UISprite[]                   m_APSprites = new UISprite[2];


    void Awake()
    {
        s_Instance = this;
    }


    public static void ResetStaticVars()
    {
        s_Instance = null;
    }


    public static void RefreshAPPointsVis()
    {
        if (CCharacterManager.GetActiveChar() == null)
            return;     // can just be during the replay or while dead

        int AP = CCharacterManager.GetActiveChar().GetCharDataComponent().GetCurrAP();

        // AP disappear from front to back
        for (int a = 0; a < s_Instance.m_APSprites.Length; a++)
        {
            // Sprites are lit from index 0 upward: with 2 sprites and 1 AP, sprite 0 is on and
            // sprite 1 off.
            if (AP > a)
                s_Instance.m_APSprites[a].enabled = true;
            else
                s_Instance.m_APSprites[a].enabled = false;
        }
    }


    public static void Enable(bool enable)
    {
        foreach (UISprite sprite in s_Instance.m_APSprites)
            sprite.enabled = enable;
    }
}
