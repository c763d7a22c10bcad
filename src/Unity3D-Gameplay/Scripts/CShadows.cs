using UnityEngine;

public class CShadows : MonoBehaviour
{
    /** Shadows are left untouched on Computer builds other than WSA.
     * Otherwise enable=true sets soft shadows on computers and hard ones elsewhere.
     */
    public static void EnableShadows(bool enable)
    {
        if (CTools.PlayedOnComputerButNotWSA())
            return;

        // Searches the scene on every call, and only active lights are found.
        Light[] goLights = FindObjectsOfType(typeof(Light)) as Light[];
        foreach (Light goLight in goLights)
        {
            // Only lights named exactly "Directional light" are changed; others keep their
            // settings.
            if (goLight.name == "Directional light")
            {
                if (CTools.PlayedOnComputer())
                {
                    goLight.shadows = enable ? LightShadows.Soft : LightShadows.None;
                }
                else
                {
                    // Off computers the light itself is switched with enable as well, not just its
                    // shadow mode.
                    goLight.shadows = enable ? LightShadows.Hard : LightShadows.None;
                    goLight.shadowStrength = 0.65f;
                    goLight.enabled = enable;
                }
            }
        }
    }
}
