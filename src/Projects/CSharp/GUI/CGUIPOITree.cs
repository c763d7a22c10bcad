using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the datapad map's points of interest ("_GUIPOIs", created with the GUI): one marker per trigger
/// zone that asks for one (m_CreatePOI, with its text m_POIText), drawn by the tree's own GUI camera over the map.
/// </summary>
public class CGUIPOITree : MonoBehaviour
{
    public Camera           m_Camera = null;
    public GameObject       m_POITemplate = null;   // a CGUIIntelPOI with its icon and label

    static CGUIPOITree      s_Instance = null;

    List<CGUIIntelPOI>      m_CreatedPOIs = new List<CGUIIntelPOI>();


    void Awake()
    {
        s_Instance = this;
        m_Camera.enabled = false;
    }

    // extremely important reset function, required for reset game to work properly
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    public static Transform GetTreeTransform()
    {
        return s_Instance.transform;
    }

    public static void CreatPOIs()
    {
        RemovePOIs();

        foreach (CTriggerZone zone in FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[])
        {
            if (!zone.m_CreatePOI || !zone.IsActive())
                continue;

            GameObject go = Instantiate(s_Instance.m_POITemplate) as GameObject;
            go.name = "POI_" + zone.name;
            go.transform.parent = s_Instance.transform;
            go.SetActive(true);

            CGUIIntelPOI poi = go.GetComponent<CGUIIntelPOI>();
            poi.Set(zone.m_POIText, zone.transform.position);
            s_Instance.m_CreatedPOIs.Add(poi);
        }
    }

    public static void RemovePOIs()
    {
        foreach (CGUIIntelPOI poi in s_Instance.m_CreatedPOIs)
        {
            CCameraManager.RemoveUpdateAfter(poi);
            Destroy(poi.gameObject);
        }

        s_Instance.m_CreatedPOIs.Clear();
    }

    public static void EnableCamera(bool enable)
    {
        s_Instance.m_Camera.enabled = enable;
    }
}
