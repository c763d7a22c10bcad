// Stand-in for NGUI: UICamera, the event system of NGUI's GUI cameras.
// Events reach objects as NGUI sends them: by SendMessage ("OnPress", "OnClick", "OnHover", "OnSelect"), so
// UIEventListener delegates, UIButtonMessage targets and the other NGUI components on the object answer them.
// Click, Press and Hover are the entry for a test or the player to act as the user's pointer would.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }

    public static ControlScheme currentScheme = ControlScheme.Mouse;

    /// <summary>Id of the touch being delivered: -1 left, -2 right, -3 middle mouse button; -100 outside an event.</summary>
    public static int currentTouchID = -100;

    /// <summary>Object under the pointer, as set by Hover.</summary>
    public static GameObject hoveredObject;

    public bool useController = true;

    static GameObject s_Selected;

    public static GameObject selectedObject
    {
        get { return s_Selected; }
        set
        {
            if (s_Selected == value)
            {
                return;
            }
            Notify(s_Selected, "OnSelect", false);
            s_Selected = value;
            Notify(s_Selected, "OnSelect", true);
        }
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Casts a ray from a screen position through the GUI cameras; true when it hits a collider.</summary>
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        foreach (UICamera uiCam in FindObjectsOfType<UICamera>())
        {
            Camera cam = uiCam.GetComponent<Camera>();
            if (!uiCam.enabled || cam == null || !cam.enabled)
            {
                continue;
            }
            if (Physics.Raycast(cam.ScreenPointToRay(inPos), out hit, cam.farClipPlane, cam.cullingMask))
            {
                return true;
            }
        }
        hit = new RaycastHit();
        return false;
    }

    //----------------------------------------------------------------------------------------------------
    // The user's pointer. An object is reachable when it is active and its collider, if any, is enabled.

    static bool Reachable(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        return col == null || col.enabled;
    }

    /// <summary>Presses (true) or releases (false) the object; returns false if it cannot be reached.</summary>
    public static bool Press(GameObject go, bool pressed, int touchID = -1)
    {
        if (!Reachable(go))
        {
            return false;
        }
        currentTouchID = touchID;
        Notify(go, "OnPress", pressed);
        currentTouchID = -100;
        return true;
    }

    /// <summary>Clicks the object as NGUI does: press, release, then click; touchID -2 is a right click.</summary>
    public static bool Click(GameObject go, int touchID = -1)
    {
        if (!Press(go, true, touchID))
        {
            return false;
        }
        Press(go, false, touchID);
        currentTouchID = touchID;
        Notify(go, "OnClick", null);
        currentTouchID = -100;
        return true;
    }

    /// <summary>Moves the pointer over (true) or off (false) the object.</summary>
    public static bool Hover(GameObject go, bool over)
    {
        if (!Reachable(go))
        {
            return false;
        }
        hoveredObject = over ? go : null;
        Notify(go, "OnHover", over);
        return true;
    }
}
