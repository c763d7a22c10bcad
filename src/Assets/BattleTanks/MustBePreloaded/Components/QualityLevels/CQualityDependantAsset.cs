/*
 * Game objects carrying this component add themselves to one static list on Start and leave it on
 * destroy. RefreshQualityDepAssets activates them all above quality level 0 and deactivates them
 * at level 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class CQualityDependantAsset : MonoBehaviour
{
    private static List<GameObject> s_QualityDependantAssets = new List<GameObject>();

    void Start()
    {
        s_QualityDependantAssets.Add(gameObject);
    }

    void OnDestroy()
    {
        s_QualityDependantAssets.Remove(gameObject);
    }

    public static void RefreshQualityDepAssets()
    {
        foreach(GameObject asset in s_QualityDependantAssets)
        {
            // Objects deactivated here stay in the list, so a later refresh at a higher level
            // turns them back on.
            asset.SetActive(QualitySettings.GetQualityLevel() > 0);
        }
    }
}
