using UnityEngine;

static class CLevelBoundingBox
{
    // private members
    static private Bounds   s_forRenderables;
    static private Bounds   s_forCharacters;
    static private Bounds   s_cameraSafetyBox;

    //===================================================================================
    //                                      S T A T I C
    //===================================================================================
    static CLevelBoundingBox()
    {
        Update();
    }

    static public Bounds GetBoxForRenderables()
    {
        return s_forRenderables;
    }

    static public Bounds GetBoxForCharacters()
    {
        return s_forCharacters;
    }

    static public Bounds GetCameraSafetyBox()
    {
        return s_cameraSafetyBox;
    }

    static public void Update()
    {
        Renderer[] renderers = GameObject.FindObjectsOfType<Renderer>();
        s_forRenderables = new Bounds();
        foreach (Renderer r in renderers)
        {
            s_forRenderables.Encapsulate(r.bounds);
        }

        CCharacter[] characters = GameObject.FindObjectsOfType<CCharacter>();
        s_forCharacters = new Bounds();
        foreach (CCharacter c in characters)
        {
            GameObject go = c.gameObject;
            CapsuleCollider cc = go.GetComponent<CapsuleCollider>();
            if (cc != null && cc != null)
            {
                s_forCharacters.Encapsulate(cc.bounds);
            }
        }

        s_cameraSafetyBox = s_forCharacters;
        s_cameraSafetyBox.Expand(2.0f);
    }
}
