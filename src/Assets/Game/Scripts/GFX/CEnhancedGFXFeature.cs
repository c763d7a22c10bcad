/*
 * Switches objects between simple and enhanced graphics variants. In Awake each instance records
 * whether it started active, shows itself only if it is a simple variant, and joins a static
 * registry. RefreshObjects later reads the enhanced-mode setting and turns each initially active
 * object on or off. OnDestroy and ClearList keep destroyed objects out of the registry.
 */
using UnityEngine;

using System.Collections.Generic;


public class  CEnhancedGFXFeature : MonoBehaviour
{
    private static List <CEnhancedGFXFeature> s_Objects = new List<CEnhancedGFXFeature>();


    public  bool m_IsSimpleGFXFeature = false;
    bool m_InitialState = false;

    private void  Awake ()
    {
        m_InitialState = gameObject.activeInHierarchy;

        gameObject.SetActive (m_IsSimpleGFXFeature);

        s_Objects.Add (this);

        if (Application.isEditor)
        {
            CEnhancedGFXFeature[] comps = gameObject.GetComponents<CEnhancedGFXFeature> ();

            if (comps.Length > 1)
            {
                Debug.LogError ("More than one component of type : CEnhancedGFXFeature "+ gameObject.name);
            }
        }
    }

    private void OnDestroy ()
    {
        s_Objects.Remove (this);
    }

    public static void   ClearList ()
    {
        s_Objects.Clear ();
    }

    public static void   RefreshObjects ()
    {
        bool enh_enabled = CLevelInit.IsEnhGFXModeEnabled();


        foreach (var obj in s_Objects)
        {
            // Objects that were inactive when they woke are left untouched by every refresh.
            if (!obj.m_InitialState)
                continue;
            
            if (obj.m_IsSimpleGFXFeature)
            {
                obj.gameObject.SetActive (!enh_enabled);
            }

            else
            {
                obj.gameObject.SetActive (enh_enabled);

                // Turning an enhanced object off also drops it from the map camera's hidden-object
                // set.
                if (!enh_enabled && CCameraManager.s_ObjectsHiddenFromMapCam.Contains (obj.gameObject))
                    CCameraManager.s_ObjectsHiddenFromMapCam.Remove (obj.gameObject);
            }
        }
    }


}
