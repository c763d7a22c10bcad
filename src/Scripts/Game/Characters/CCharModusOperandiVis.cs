/*
 * Controls the single rotation visual aid shown around the active character. Its state is static,
 * so Awake must have run before any static call, and only the last instance to wake is the one
 * driven. SetHelperState shows or hides the renderer of "_CharRotVisualAid" and places the aid 0.8
 * units above the active character. SetAngle and AdjustAngle rotate it about the vertical axis.
 */
using UnityEngine;

public class CCharModusOperandiVis : MonoBehaviour
{
    static private GameObject m_ActiveChar;

    static private Transform m_Transform;

    static private float m_Angle;

    // Called by unity engine
    private void Awake()
    {
        m_Transform = transform;
    }

    public static void SetHelperState(bool enable)
    {
        GameObject visAid = GameObject.Find("_CharRotVisualAid");
        visAid.GetComponent<Renderer>().enabled = enable;

        if (enable)
        {
            m_ActiveChar = CCharacterManager.GetActiveCharGO();
            m_Transform.position = new Vector3(m_ActiveChar.transform.position.x, m_ActiveChar.transform.position.y + 0.8f, m_ActiveChar.transform.position.z);
        }
    }

    public static void AdjustAngle(float angle)
    {        
        SetAngle(GetAngle() + angle);
    }

    public static void SetAngle(float angle)
    {        
        m_Angle = angle;
        // Only yaw is applied; the stored m_Angle is kept so AdjustAngle can add to it.
        m_Transform.localEulerAngles = new Vector3(0.0f, m_Angle, 0.0f);
    }

    public static float GetAngle()
    {
        return m_Angle;
    }

    public static Vector3 GetPosition()
    {
        return m_Transform.position;
    }    
}
