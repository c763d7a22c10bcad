// Stand-in for Tasharen Fog of War: FOWSystem (with the game's own additions: the options switch and
// SwitchSurfaceShaders) and FOWRevealer. It keeps the options state and reveals and draws nothing.
using UnityEngine;

public class FOWSystem : MonoBehaviour
{
    public enum LOSChecks { None, OnlyOnce, EveryUpdate }

    public static FOWSystem instance;

    static bool s_EnabledByOptions;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>Turns fog of war on or off as the player's option; the system in the scene follows it.</summary>
    public static void SetEnabledByOptions(bool enable)
    {
        s_EnabledByOptions = enable;
        if (instance != null)
        {
            instance.enabled = enable;
        }
    }

    public static bool GetEnabledByOptions()
    {
        return s_EnabledByOptions;
    }

    public static void ToggleEnabledByOptions()
    {
        SetEnabledByOptions(!s_EnabledByOptions);
        if (instance != null)
        {
            SwitchSurfaceShaders(s_EnabledByOptions);
        }
    }

    /// <summary>Would switch the level's surfaces to their fog-of-war shaders; nothing is drawn here.</summary>
    public static void SwitchSurfaceShaders(bool fowShaders)
    {
    }

    /// <summary>Would redraw the fog texture at once; there is no texture here.</summary>
    public void ForcedUpdate()
    {
    }
}

public class FOWRevealer : MonoBehaviour
{
    /// <summary>Inner and outer reveal radius.</summary>
    public Vector2 range = new Vector2(1f, 30f);
    public FOWSystem.LOSChecks lineOfSightCheck = FOWSystem.LOSChecks.None;
    public bool isActive = true;
}
