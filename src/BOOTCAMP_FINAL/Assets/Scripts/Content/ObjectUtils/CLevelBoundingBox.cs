/*
 * Caches three level bounds: the union of all renderer bounds, the union of character capsule
 * colliders, and a camera box equal to the character box grown on every side. The static
 * constructor fills them on first use; later scene changes appear only after Update is called
 * again.
 */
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
        // Seeding from the first renderer keeps the origin out of the union; a scene with no
        // renderers gives a zero box at the origin.
        s_forRenderables = renderers.Length > 0 ? renderers[0].bounds : new Bounds();
        foreach (Renderer r in renderers)
        {
            s_forRenderables.Encapsulate(r.bounds);
        }

        CCharacter[] characters = GameObject.FindObjectsOfType<CCharacter>();
        // Stays a zero box at the origin when no character has a capsule collider.
        s_forCharacters = new Bounds();
        bool firstCharacter = true;
        foreach (CCharacter c in characters)
        {
            GameObject go = c.gameObject;
            CapsuleCollider cc = go.GetComponent<CapsuleCollider>();
            if (cc != null && cc != null)
            {
                if (firstCharacter)
                {
                    s_forCharacters = cc.bounds;
                    firstCharacter = false;
                }
                else
                {
                    s_forCharacters.Encapsulate(cc.bounds);
                }
            }
        }

        s_cameraSafetyBox = s_forCharacters;
        // Expand adds 2 to the total size, which is 1 unit on each side.
        s_cameraSafetyBox.Expand(2.0f);
    }
}
