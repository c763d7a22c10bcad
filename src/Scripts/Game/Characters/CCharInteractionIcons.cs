/*
 * Shows clickable interaction icons (heal, morphine, knife, loot) floating under a character on
 * the strategy camera. CreateIcons takes a bitmask of EInteractIcons, rebuilds the icon objects
 * through CreateIcon and registers the component with CCameraManager. That registration lets
 * CCameraManager call UpdateOnDemand, which moves and scales each icon to the character's screen
 * position. RemoveIntIcons destroys the icons and unregisters the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCharInteractionIcons : MonoBehaviour, IOnDemandUpdate
{
    public enum EInteractIcons
    {
        MEDKIT = 1 << 0,
        MORFIN = 1 << 1,
        KNIFE = 1 << 2,
        LOOT = 1 << 3
    }

    private Transform       m_Transform;
    /// <summary>
    /// Bitmask of the icons shown now; 0 means none exist and the component isn't registered for
    /// updates.
    /// </summary>
    private uint            m_ExistingIcons;            
    private List<GameObject> m_IconsCreated = new List<GameObject>();

    /// <summary>
    /// Horizontal pixel offset for each created icon, in creation order.
    /// </summary>
    private int[]           m_IconXpos = new int[4];
    private float m_ScaleFactor;

    private void Awake()
    {
        m_Transform = transform;
    }

    public void CreateIcons(uint icons, GameObject targetGo = null)
    { 
        // With the same mask nothing is rebuilt, even if a different targetGo is passed.
        if (m_ExistingIcons == icons)
        {
            return;
        }

        RemoveIntIcons();

        // We need to create the required icons!
        if ((icons & (uint)EInteractIcons.MEDKIT) != 0)
        {
            CreateIcon(EInteractIcons.MEDKIT, targetGo);
        }

        if ((icons & (uint)EInteractIcons.MORFIN) != 0)
        {            
            CreateIcon(EInteractIcons.MORFIN, targetGo);
        }

        if ((icons & (uint)EInteractIcons.KNIFE) != 0)
        {            
            CreateIcon(EInteractIcons.KNIFE, targetGo);
        }

        if ((icons & (uint)EInteractIcons.LOOT) != 0)
        {
            CreateIcon(EInteractIcons.LOOT, targetGo);
        }

        m_ExistingIcons = icons;

        // Needed so UpdateOnDemand keeps placing the new icons; RemoveIntIcons undoes it.
        CCameraManager.AddUpdateAfter(this);
    }

    private void CreateIcon(EInteractIcons iconType, GameObject targetGo = null)
    {
        GameObject newIcon = Instantiate(Resources.Load("Prefabs/GUI/GUIInteractIconEntry")) as GameObject;
        newIcon.transform.parent = GameObject.Find("_GUIFloatNames/GUIFNamesCamera/Anchor").transform;
        newIcon.name = "InteractIcon_" + gameObject.name;
        newIcon.transform.localPosition = Vector3.zero;

        m_IconsCreated.Add(newIcon);

        CGUIInteractIcon iafLink = newIcon.GetComponent<CGUIInteractIcon>();
        UISprite icon = newIcon.transform.Find("Icon").gameObject.GetComponent<UISprite>();
        // The clicked icon is bound to targetGo and raises the event named below.
        iafLink.m_BoundToGameObject = targetGo;

        switch (iconType)
        {
            case EInteractIcons.MEDKIT:
                icon.GetComponent<UISprite>().spriteName = "Heal_W";
                iafLink.m_EventOnClicked = "HealNearChar";
                break;
            case EInteractIcons.MORFIN:
                icon.GetComponent<UISprite>().spriteName = "Morphine_W";
                iafLink.m_EventOnClicked = "UseMorphine";
                break;
            case EInteractIcons.KNIFE:
                icon.GetComponent<UISprite>().spriteName = "Knife_W";
                iafLink.m_EventOnClicked = "KnifeAttackSelEnemy";
                break;
            case EInteractIcons.LOOT:
                icon.GetComponent<UISprite>().spriteName = "Inspect_W";
                iafLink.m_EventOnClicked = "LootNearObj";
                break;
        }

        // The layout is recomputed as each icon is added, so the offsets match the final count.
        // Example: two icons sit at -28 and +28.
        switch (m_IconsCreated.Count)
        {
            case 1: // Center
                m_IconXpos[0] = 0;
                break;
            case 2: // Left | right
                m_IconXpos[0] = -28;
                m_IconXpos[1] = 28;
                break;
            case 3: // Left | Center | Right
                m_IconXpos[0] = -58;
                m_IconXpos[1] = -10;
                m_IconXpos[2] = 38;
                break;
        }

        m_ScaleFactor = 2.5f * CTools.GetPopButtonSizeFactor();
    }

    public void RemoveIntIcons()
    {        
        if (m_ExistingIcons == 0)
        {
            return;
        }

        foreach (GameObject go in m_IconsCreated)
        {
            Destroy(go);
        }

        m_IconsCreated.Clear();

        m_ExistingIcons = 0;

        CCameraManager.RemoveUpdateAfter(this);
    }

    public void UpdateOnDemand()
    {
        // Returns only when the map camera is inactive and the level isn't ready, so positions are
        // kept up to date while either holds.
        if (!CCameraManager.IsMapCameraActive() && !CLevelInit.IsLevelReadyToRun())
        {
            return;
        }

        Vector3 screenPos = Vector3.zero;
        float factor = CGUIHUD.GetFloatingHUDScaleFactor(m_Transform.position) * m_ScaleFactor;

        // Anchors the icons below the character's pivot, 1.0 units down on mobile and 0.5
        // elsewhere.
        Vector3 posWithOffset = m_Transform.position + new Vector3(0, CTools.IsMobilePlatform() ? -1.0f : -0.5f, 0);
        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        screenPos = cam.WorldToScreenPoint(posWithOffset);
        // Moves y down by the screen height, so the bottom edge maps to -height and the top to 0
        // in the anchor's space.
        screenPos.y = -CTools.GetScreenHeight(cam) + screenPos.y;

        int i = 0;
        foreach (GameObject go in m_IconsCreated)
        {
            go.transform.localScale = new Vector3(factor, factor, factor);
            go.transform.localPosition = new Vector3(screenPos.x + m_IconXpos[i], screenPos.y, screenPos.z);
            i++;
        }
    }
}
