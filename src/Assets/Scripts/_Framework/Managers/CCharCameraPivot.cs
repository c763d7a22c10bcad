using UnityEngine;

/// <summary>
/// The point a character's camera turns around (the "Pivot" child of a character; CCameraManager drives the
/// active one). It follows the character's position and rotation unless told not to, and is shifted sideways
/// when the character stands at the left or right corner of a cover, so the camera looks past the corner.
/// </summary>
public class CCharCameraPivot : MonoBehaviour
{
    public float    m_SideShiftDist             = 0.5f;     // metres the pivot moves to the side at a corner

    private bool    m_InheritParentRotation     = true;
    private bool    m_InheritParentPosition     = true;
    private int     m_ShiftSide                 = 0;        // -1 left, 0 none, 1 right
    private Vector3 m_ShiftDir                  = Vector3.zero;
    private Vector3 m_LocalBasePos;
    private Quaternion m_LocalBaseRot;
    private Vector3 m_FixedBasePos;
    private Quaternion m_FixedRotation;

    //--------------------------------
    void Awake()
    {
        m_LocalBasePos = transform.localPosition;
        m_LocalBaseRot = transform.localRotation;
        m_FixedBasePos = transform.position;
        m_FixedRotation = transform.rotation;
    }

    //--------------------------------
    void LateUpdate()
    {
        if (!m_InheritParentPosition || !m_InheritParentRotation)
        {
            UpdateOnDemand(); // keep the world pose the parent would otherwise carry along
        }
    }

    //--------------------------------
    /// <summary>
    /// Shifts the pivot to the left (-1) or right (1) of the direction given, or back to the middle (0).
    /// </summary>
    public void ShiftPivot(int side, Vector3 dir)
    {
        m_ShiftSide = side;
        m_ShiftDir = dir;
        UpdateOnDemand();
    }

    //--------------------------------
    public void UpdateOnDemand()
    {
        Transform parent = transform.parent;

        Vector3 basePos = m_FixedBasePos;
        if (m_InheritParentPosition)
        {
            basePos = (parent != null) ? parent.TransformPoint(m_LocalBasePos) : m_LocalBasePos;
        }

        Vector3 flatDir = new Vector3(m_ShiftDir.x, 0.0f, m_ShiftDir.z);
        if (m_ShiftSide != 0 && flatDir.sqrMagnitude > 0.0f)
        {
            Vector3 side = Vector3.Cross(Vector3.up, flatDir.normalized);
            basePos += side * (m_ShiftSide * m_SideShiftDist);
        }

        transform.position = basePos;

        if (m_InheritParentRotation)
        {
            transform.rotation = (parent != null) ? parent.rotation * m_LocalBaseRot : m_LocalBaseRot;
        }
        else
        {
            transform.rotation = m_FixedRotation;
        }
    }

    //--------------------------------
    public void InheritParentRotation(bool state)
    {
        if (!state)
        {
            m_FixedRotation = transform.rotation;
        }
        m_InheritParentRotation = state;
        UpdateOnDemand();
    }

    public bool DoesInheritParentRotation()
    {
        return m_InheritParentRotation;
    }

    //--------------------------------
    public void InheritParentPosition(bool state)
    {
        if (!state)
        {
            Transform parent = transform.parent;
            m_FixedBasePos = (parent != null) ? parent.TransformPoint(m_LocalBasePos) : m_LocalBasePos;
        }
        m_InheritParentPosition = state;
        UpdateOnDemand();
    }

    public bool DoesInheritParentPosition()
    {
        return m_InheritParentPosition;
    }
}
