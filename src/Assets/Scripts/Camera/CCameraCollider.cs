/*
 * Switches parts of an object between normal and see-through rendering. At Start it picks a
 * transparency shader by platform. It then walks its own transform tree, recording the original
 * shaders of the listed transparent objects by name and collecting the other enabled renderers to
 * hide. ShowCollider(true) puts the listed objects on the transparency shader, hides the collected
 * renderers and updates CPhysicalLayers; ShowCollider(false) reverses this. The static
 * ShowAllGhostObjects runs that switch on every active instance and remembers the shared state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCameraCollider : MonoBehaviour
{
    private const float c_TargetTrasparency = 0.25f;
    private const float c_TransparencyFadeTime = 0.2f;

    public List<GameObject> m_TransparentObjects;
    public bool m_HideObjectsAfterFadeIn;

    /// <summary>
    /// Keyed by GameObject name, so listed objects that share a name share one entry, and the last
    /// one recorded wins.
    /// </summary>
    private Dictionary<String, Shader> m_OriginShaders = new Dictionary<String, Shader>();

    private bool m_InCollision;
    /// <summary>
    /// Filled in Start with renderers that were enabled and not in the transparent list.
    /// </summary>
    private List<GameObject> m_HideObjects = new List<GameObject>();

    private enum ERenderMode
    {
        NORMAL,
        TRANSPARENT
    }

    private static bool s_GhostObjectsShown;

    private bool m_UseAlphaShader;

    private Shader m_TransparencyShader;

    public static bool s_ReportMissingCollissions = false;

	// Use this for initialization
	void Start ()
    {
	    // Mobile platforms and PS3 use the alpha shader, which is tinted through _Color instead of
	    // _Alpha.
	    if(Application.platform == RuntimePlatform.IPhonePlayer || 
           Application.platform == RuntimePlatform.Android || 
           Application.platform == RuntimePlatform.WSAPlayerARM ||
           Application.platform == RuntimePlatform.PS3)
	    {
	        m_UseAlphaShader = true;
	    }

	    if (!m_UseAlphaShader)
	    {
	        m_TransparencyShader = Shader.Find("AT/Houses_Special + FOW");
	    }
	    else
	    {
	        m_TransparencyShader = Shader.Find("AT/Unlit Transparent w Alpha");
	    }

        // Must run before ShowCollider, which reads the recorded shaders and hide list. The walk
        // includes this object itself.
        ProcessChilds(transform);

        m_InCollision = false;
	}

    /// <summary>
    /// Contains no yield return, so StartCoroutine runs it to completion immediately.
    /// </summary>
    public IEnumerator ShowCollider(bool state)
    {
        //do nothing if it is the same as coliider already is
        if (m_InCollision == state)
            yield break;

        m_InCollision = state;

        //found camera collider
        for (int i = 0; i < m_TransparentObjects.Count; i++)
        {
            if (m_TransparentObjects[i] == null)
                continue;
            //switch to hiding
            if (m_TransparentObjects[i].GetComponent<Renderer>() != null)
            {
                //switch phys layer to allow spheres ignoring this building
                CPhysicalLayers physLayerComp = m_TransparentObjects[i].GetComponent<CPhysicalLayers>();
                if (state == true)
                {
                    // Reactivates the object first, since NORMAL mode may have deactivated it when
                    // m_HideObjectsAfterFadeIn is set.
                    m_TransparentObjects[i].SetActive(true);
                    m_TransparentObjects[i].GetComponent<Renderer>().enabled = true;
                    SwitchShaders(m_TransparentObjects[i].GetComponent<Renderer>(), ERenderMode.TRANSPARENT);
                }
                else
                {
                    SwitchShaders(m_TransparentObjects[i].GetComponent<Renderer>(), ERenderMode.NORMAL);
                }
                if (physLayerComp != null)
                {
                    physLayerComp.m_TransparentBuilding = state;
                    physLayerComp.UpdateLayers();
                }
            }

        }

        for (int i = 0; i < m_HideObjects.Count; i++)
        {
            if (m_HideObjects[i].GetComponent<Renderer>() != null)
            {
                // Hidden while transparent and re-enabled when switching back.
                m_HideObjects[i].GetComponent<Renderer>().enabled = !state;
            }
        }
    }

    void SwitchShaders(Renderer r, ERenderMode mode)
    {
        switch (mode)
        {
            case ERenderMode.NORMAL:
                // Renderer.material returns a per-renderer material instance, so only this
                // renderer changes. The name must have been recorded in ProcessChilds.
                r.material.shader = m_OriginShaders[r.gameObject.name];
                if (m_HideObjectsAfterFadeIn)
                {
                    r.gameObject.SetActive(false);
                }
                break;
            case ERenderMode.TRANSPARENT:
                r.material.shader = m_TransparencyShader;
                if (!m_UseAlphaShader)
                {
                    r.material.SetFloat("_Alpha", c_TargetTrasparency);
                }
                else
                {
                    // A fixed dark grey tint with alpha 0.58.
                    r.material.SetColor("_Color",new Color(0.28f,0.28f,0.28f,0.58f));
                }
                break;
        }
    }

    void ProcessChilds(Transform parent)
    {
        bool transparent = m_TransparentObjects.Contains(parent.gameObject);

        if (transparent)
        {
            // A listed object without a renderer gets no shader entry.
            if (parent.gameObject.GetComponent<Renderer>())
            {
                m_OriginShaders[parent.gameObject.name] = parent.gameObject.GetComponent<Renderer>().material.shader;
            }

        }
        else
        {
            // Renderers disabled at Start are never added, so ShowCollider never toggles them.
            if (parent.gameObject.GetComponent<Renderer>() && 
                parent.gameObject.GetComponent<Renderer>().enabled)
            {
                m_HideObjects.Add(parent.gameObject);
            }
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            ProcessChilds(parent.GetChild(i));
        }
    }

    public static void ShowAllGhostObjects(bool show)
    {
        // Returns early when the state is unchanged. FindObjectsOfType returns only active
        // instances.
        if (show == s_GhostObjectsShown)
            return;

        CCameraCollider[] colliders = FindObjectsOfType(typeof(CCameraCollider)) as CCameraCollider[];
        foreach(CCameraCollider collider in colliders)
        {
            collider.StartCoroutine(collider.ShowCollider(show));
        }

        s_GhostObjectsShown = show;
    }

    public static bool AreGhostObjectsShown()
    {
        return s_GhostObjectsShown;
    }
}
