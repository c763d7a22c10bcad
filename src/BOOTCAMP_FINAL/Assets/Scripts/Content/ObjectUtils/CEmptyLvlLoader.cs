/*
 * Waits two seconds after start, then asks CLoaderScene to load the level named EmptyLevel.
 */
using UnityEngine;
using System.Collections;

public class CEmptyLvlLoader : MonoBehaviour
{
    private void Start()
    {
        StopAllCoroutines();
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        Debug.Log(" TEST CHECK ");
        yield return new WaitForSeconds(2.0f);
        Debug.Log(" TEST CHECK IN");
        CLoaderScene.LoadLevel("EmptyLevel");
    }


}
