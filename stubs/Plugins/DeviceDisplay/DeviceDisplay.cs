// Stand-in for the DeviceDisplay plug-in: the display's scale factor (Android density, iOS scale; 1 elsewhere).
using UnityEngine;

public static class DeviceDisplay
{
    public static float scaleFactor
    {
        get { return Application.isMobilePlatform && Screen.dpi > 0f ? Screen.dpi / 160f : 1f; }
    }
}
