/*
 * Swaps shaders across the loaded scene to name-prefixed variants and resets the skybox shader.
 * SwitchRendererShaders walks every GameObject and hands each renderer's shared material to
 * SwitchShader, which swaps in the prefixed shader when one is found and returns 1, or returns 0
 * when it skips.
 */
using System;
using UnityEngine;

public class CIngameShaderSwitch : MonoBehaviour
{
    public static void SwitchRendererShaders(bool ignorePlatform = false)
    {
        if (RenderSettings.skybox != null)
        {
            RenderSettings.skybox.shader = Shader.Find("RenderFX/Skybox");
        }

        int shaderCounter = 0;
        GameObject[] ingameObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in ingameObjects)
        {
            if (go == null)
                continue;

            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer)
            {
                // The shared material is edited, so every object using it changes at once; later
                // objects sharing it then hit the already-switched check.
                Material material = renderer.sharedMaterial;
                if (material)
                {
                    shaderCounter += SwitchShader(material, go);
                }
            }
        }

        return;
    }

    static int SwitchShader(Material m, GameObject go)
    {
        string origName = m.shader.name;

        // fail safe
        if (origName.Contains("PS3"))
        {
            // The name already carries the marker, so the material is left as it is and a second
            // run does not stack prefixes.
            return 0;
        }

        string newName = "PS3 - " + origName;
        Shader newShader = Shader.Find(newName);
        // No shader of the prefixed name exists, so the material keeps its shader.
        if (newShader == null)
        {
            return 0;
        }

        m.shader = newShader;
        return 1;


    }
}
