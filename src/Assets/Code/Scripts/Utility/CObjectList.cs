/*
 * Caches the scene's ParticleSystems. GetParticleSystems scans the scene on first use,
 * StoreObjects rescans at any time, and ResetStaticVars marks the cache stale so that the next Get
 * rescans.
 */
using UnityEngine;

public class CObjectList : MonoBehaviour {

    private static bool s_ObjectStored = false;

    private static ParticleSystem[] s_ParticleSystems = null;

    public static void ResetStaticVars()
    {
        s_ObjectStored = false;

        ClearObjectLists();
    }

    private static void ClearObjectLists()
    {
        // The array stays null until the first scan, so this guard keeps Array.Clear off null.
        if (!s_ObjectStored)
        {
            return;
        }    

        System.Array.Clear(s_ParticleSystems, 0, s_ParticleSystems.Length);
    }
      
    public static void StoreObjects() {
        ClearObjectLists();

        s_ParticleSystems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];

        s_ObjectStored = true;
    }

    public static ParticleSystem[] GetParticleSystems()
    {
        if (!s_ObjectStored)
        {
            StoreObjects();
        }

        return s_ParticleSystems;
    }
}
