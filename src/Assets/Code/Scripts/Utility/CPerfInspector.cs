/*
 * Logs how the scene's objects use shaders and materials, as a performance aid. CheckPerformance
 * snapshots every GameObject into s_AllGOs, then starts a coroutine on the instance stored in
 * Start, so a live CPerfInspector must exist first. The coroutine groups renderers by shader and
 * logs the counts; with fps_check it also hides each shader group in turn and logs frame rate and
 * milliseconds before and after.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PERFORMANCE INSPECTOR - check materials and shaders used by the scene
/// </summary>
public class CPerfInspector : MonoBehaviour 
{    
    private static GameObject[] s_AllGOs;

    /// <summary>
    /// Coroutines need a MonoBehaviour, so the static entry point goes through this instance.
    /// </summary>
    private static CPerfInspector s_Instance;

    void Start()
    {
        s_Instance = this;
    }

    void OnDestroy()
    {
        s_Instance = null;
    }

    private static List<Material> s_UsedMaterials = new List<Material>();
    private static List<Shader> s_UsedShaders = new List<Shader>();

    /// <summary>
    /// Per-object maps; Dictionary.Add throws on a key already present, so these must be emptied
    /// before refilling.
    /// </summary>
    private static Dictionary<GameObject, Material> s_GOsMaterials = new Dictionary<GameObject, Material>();
    private static Dictionary<GameObject, Shader> s_GOsShaders = new Dictionary<GameObject, Shader>();
    public static void CheckPerformance(bool full, bool fps_check = false)
    {
        Debug.Log("[PERF INSPECTOR] ************* INIT ***************** ");

        s_AllGOs = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        Debug.Log("[PERF INSPECTOR] ** EXISTING OBJECTS: " + s_AllGOs.Length);

        s_Instance.CheckShaders(full, fps_check);
        

    }


    /// <summary>
    /// Collects each renderer's material, builds a unique list, then counts users per material by
    /// scanning the whole map, in materials-times-objects time.
    /// </summary>
    private static void CheckMaterials()
    {
        for (int i = 0; i < s_AllGOs.Length; i++)
        {
            if (s_AllGOs[i].GetComponent<Renderer>() != null && s_AllGOs[i].GetComponent<Renderer>().material != null)
            {
                s_GOsMaterials.Add(s_AllGOs[i], s_AllGOs[i].GetComponent<Renderer>().material);
                if (!s_UsedMaterials.Contains(s_AllGOs[i].GetComponent<Renderer>().material))
                    s_UsedMaterials.Add(s_AllGOs[i].GetComponent<Renderer>().material);
            }
        }

        Debug.Log("\n[PERF INSPECTOR] ** USED MATERIALS:\n ");
        foreach (Material mat in s_UsedMaterials)
        {
            int matCount = 0;
            foreach (KeyValuePair<GameObject, Material> GO_Mat in s_GOsMaterials)
            {
                if (GO_Mat.Value == mat)
                {
                    matCount++;
                }
            }
            Debug.Log("     [PERF INSPECTOR] " + mat + " ( " + matCount + " )");
        }

    }


    private void CheckShaders(bool full, bool fps_check)
    {        
        StartCoroutine(CheckShadersCor(full, fps_check));
    }

    private IEnumerator CheckShadersCor(bool full, bool fps_check)
    {
        int fps = 0;
        int ms = 0;
        // Cleared first so a repeated run does not hit duplicate keys.
        s_GOsShaders.Clear();
        s_UsedShaders.Clear();
       

        for (int i = 0; i < s_AllGOs.Length; i++)
        {
            if (s_AllGOs[i].GetComponent<Renderer>() != null && s_AllGOs[i].GetComponent<Renderer>().material != null && s_AllGOs[i].GetComponent<Renderer>().material.shader != null)
            {
                s_GOsShaders.Add(s_AllGOs[i], s_AllGOs[i].GetComponent<Renderer>().material.shader);
                if (!s_UsedShaders.Contains(s_AllGOs[i].GetComponent<Renderer>().material.shader))
                    s_UsedShaders.Add(s_AllGOs[i].GetComponent<Renderer>().material.shader);
            }
        }

        Debug.Log("\n[PERF INSPECTOR] ** USED SHADERS ( " + s_UsedShaders.Count + " types ) :");
        foreach (Shader sha in s_UsedShaders)
        {
            int shadCount = 0;

            if ( full || fps_check)
                Debug.Log("     [PERF INSPECTOR] SHADER: " + sha);
            if (fps_check)
            {
                // Waits three seconds so the frame-rate readout reflects the scene before this
                // group is hidden.
                yield return new WaitForSeconds( 3f );

                ms = CGUIFPSLabel.GetCurrMs();
                fps = CGUIFPSLabel.GetCurrFPS();
                Debug.Log("     [PERF INSPECTOR] fps/ms:  " + fps + "/" + ms );
            }

            foreach (KeyValuePair<GameObject, Shader> obj in s_GOsShaders)
            {
                if (obj.Value == sha)
                {
                    if (full)
                        Debug.Log("               [PERF INSPECTOR] object: " + obj.Key.name + " pos: " + obj.Key.transform.position);                                       
                    if (fps_check && obj.Key != null)
                    {
                        // Renderers hidden here are not re-enabled in this coroutine, so each
                        // later measurement also runs with every earlier group hidden.
                        obj.Key.GetComponent<Renderer>().enabled = false;
                    }
                    shadCount++;
                }
            }

            if (fps_check )
            {
                // A second three-second wait lets the readout settle after hiding, giving the
                // "after" figure for this shader.
                yield return new WaitForSeconds(3f);
                ms = CGUIFPSLabel.GetCurrMs();
                fps = CGUIFPSLabel.GetCurrFPS();                
                Debug.Log("     [PERF INSPECTOR] after - fps/ms:  " + fps + "/" + ms);
            }
            else
            {
                Debug.Log("     [PERF INSPECTOR] SHADER: " + sha + " TOTAL: " + shadCount + " )");
            }
        }

        yield break;
    }
}
