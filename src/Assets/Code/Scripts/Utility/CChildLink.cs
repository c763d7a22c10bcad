/*
 * Each LateUpdate, after normal updates have moved both sources, places this object at the
 * horizontal source's X and Z and the vertical source's Y.
 */
using UnityEngine;

public class CChildLink : MonoBehaviour
{
    public Transform m_HorizontalParent;
    public Transform m_VerticalParent;

    private Transform m_Transform;

    void Awake()
    {
        m_Transform = transform;
    }

    void LateUpdate()
    {
        m_Transform.position = new Vector3( m_HorizontalParent.position.x, m_VerticalParent.position.y, m_HorizontalParent.position.z);
    }
}
