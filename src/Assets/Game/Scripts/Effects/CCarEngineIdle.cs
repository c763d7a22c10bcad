/*
 * Bobs the object up and down around the local position it had at Start, following a sine of time
 * with frequency test2 and amplitude test scaled by the frame's delta time.
 */
using UnityEngine;

public class  CCarEngineIdle : MonoBehaviour
{
    Vector3     m_BasePos;
    Transform   m_Transform;

    public float test2;
    public float test;



    private void Start ()
    {
        m_Transform = transform;

        m_BasePos = m_Transform.localPosition;
    }

    private void Update ()
    {
        m_Transform.localPosition = m_BasePos + Vector3.up * Mathf.Sin (Time.time *  test2) * test * Time.deltaTime;
    }
};
