/*
 * Drives the overhead map camera as a scene singleton. Start registers the instance, reads the
 * level's movement bounds and start position, and sets a viewport that depends on the platform; on
 * levels that are not playable it destroys its own object instead. The static MoveCam and
 * ElevateCam then pan within those bounds and change height, and the panning speed grows with the
 * current height.
 */
using UnityEngine;

public class CCameraMap : MonoBehaviour {

    // Static variables
    public static CCameraMap s_Instance = null;

    // Non-serialized instance variables
    private Vector2 m_MovementMax;
    private Vector2 m_MovementMin;

    /// <summary>
    /// Reference height for MoveCam. At this height a drag moves at its base rate; higher is faster
    /// and lower is slower.
    /// </summary>
    private float m_DefaultHeight = 35f;

    // --------------------------------
    // methods for standard-manager-gameobjects	
    // --------------------------------

    void Awake() {
    }

    /// <summary>
    /// Setup happens in Start, so s_Instance stays unset until then. Toggle, MoveCam and ElevateCam
    /// dereference it without a check, so they need this camera to exist on a playable level.
    /// </summary>
    void Start() {
        if (!CLevelInit.IsPlayableLvl()) {
            Object.Destroy(this.gameObject);
            return;
        }

        s_Instance = this;
        CLevelInit.GetOvrhdCamLevelValues(out m_MovementMax, out m_MovementMin);
        transform.position = CLevelInit.GetInitMapCamPos();

        //setting the rect

        if (CTools.PlayedOnComputer()) {
            gameObject.GetComponent<Camera>().rect = new Rect(0, 0.19f, 0.7f, 0.6f);
        } else {
            gameObject.GetComponent<Camera>().rect = new Rect(0.0f, 0.1f, 0.7f, 0.8f);
        }
    }

    public static void DestroyCam() {
        if (s_Instance != null)
            Object.Destroy(s_Instance.gameObject);
    }

    public static void ResetStaticVars() {
        s_Instance = null;
    }

    // --------------------------------
    // CCameraMap methods
    // --------------------------------
    public static void Toggle(bool enable) {
        s_Instance.gameObject.GetComponent<Camera>().enabled = enable;
    }

    public static void MoveCam(Vector3 delta_drag) {
        // Bounds are read again on every call. Example: at height 45 a drag of (8, 4) is scaled by
        // 45/35 to about (10.29, 5.14). That moves the camera about -2.57 on x and -1.29 on z,
        // opposite to the drag, before clamping.
        CLevelInit.GetOvrhdCamLevelValues(out s_Instance.m_MovementMax, out s_Instance.m_MovementMin);
        delta_drag *= (s_Instance.gameObject.transform.position.y / s_Instance.m_DefaultHeight);
        Vector3 tmp_vector = Vector3.zero;
        tmp_vector = s_Instance.gameObject.transform.position + new Vector3(-delta_drag.x * 0.25f, 0, -delta_drag.y * 0.25f);

        if (tmp_vector.x > s_Instance.m_MovementMax.x) {
            tmp_vector.x = s_Instance.m_MovementMax.x;
        } else if (tmp_vector.x < s_Instance.m_MovementMin.x) {
            tmp_vector.x = s_Instance.m_MovementMin.x;
        }
        // The y component of the Vector2 bounds limits world z.
        if (tmp_vector.z > s_Instance.m_MovementMax.y) {
            tmp_vector.z = s_Instance.m_MovementMax.y;
        } else if (tmp_vector.z < s_Instance.m_MovementMin.y) {
            tmp_vector.z = s_Instance.m_MovementMin.y;
        }

        // Height is put back explicitly, so panning never changes elevation; in this class only
        // ElevateCam changes it.
        tmp_vector.y = s_Instance.gameObject.transform.position.y;
        s_Instance.gameObject.transform.position = tmp_vector;
    }


    public static void FadeCameraContrastStat(bool fade_in) {
    }

    public static Camera GetCamera() {
        if (s_Instance == null)
            return null;
        return s_Instance.gameObject.GetComponent<Camera>();
    }

    public static void ElevateCam(float dist) {
        // Input is scaled by 15 and the height is clamped to 25..45. Example: dist 0.5 from height
        // 40 gives 47.5, which is clamped to 45.
        dist *= 15;
        float newheight = 0f;
        Vector3 newPos = s_Instance.gameObject.transform.position;
        newheight = newPos.y;
        newheight += dist;
        newheight = Mathf.Clamp(newheight, 25f, 45f);
        s_Instance.gameObject.transform.position = new Vector3(s_Instance.gameObject.transform.position.x, newheight, s_Instance.gameObject.transform.position.z);
    }

}
