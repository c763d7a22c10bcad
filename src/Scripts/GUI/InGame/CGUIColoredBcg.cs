/*
 * Refresh finds every CGUIColoredBcg in the scene and has each one swap its own sprite to the
 * basic color button sprite that CGUIGame names for the active character index.
 */
using UnityEngine;

// ------------------------------------------------------------------------
public class CGUIColoredBcg : MonoBehaviour
{
    void Start()
    {
    }

    // ------------------------------------------------------------------------
    void RefreshMe()
    {
        string bt = CGUIGame.GetBasicColorButtonName(CCharacterManager.GetActiveCharIdx(), false, false);

        CTools.ChangeSpriteTexture(gameObject, bt);
    }

    // ------------------------------------------------------------------------
    public static void Refresh()
    {
        // Only active objects are found, so inactive backgrounds keep their previous sprite until
        // a later refresh.
        CGUIColoredBcg [] cgObjs = FindObjectsOfType(typeof(CGUIColoredBcg)) as CGUIColoredBcg[];

        foreach (CGUIColoredBcg ccg in cgObjs)
        {
            ccg.RefreshMe();
        }
    }

    // ------------------------------------------------------------------------
}
