/*
 * Keeps a static handle to one active-character portrait sprite, so other code can refresh its
 * sprite from CCharacterManager or show and hide it. Awake registers the instance and
 * ResetStaticVars clears it, so the static calls work only between those two.
 */
using UnityEngine;

// ------------------------------------------------------------------------
public class CGUICharPortrait : MonoBehaviour
{
    public UISprite m_ActCharPortrait;
    
    private static CGUICharPortrait s_Instance;

    // ------------------------------------------------------------------------
    void Awake()
    {
        s_Instance = this;
    }

    //--------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    // ------------------------------------------------------------------------
    public static void RefreshActCharPortrait()
    {
        s_Instance.m_ActCharPortrait.spriteName = CCharacterManager.GetActCharPortraitName();
    }

    // ------------------------------------------------------------------------
    public static void Enable(bool show)
    {
        s_Instance.m_ActCharPortrait.enabled = show;
    }

    // ------------------------------------------------------------------------
}
