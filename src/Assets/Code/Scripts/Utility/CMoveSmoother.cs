using UnityEngine;

/// <summary>
/// Smoothens (delays) the movements of the attached gameobject.
/// </summary>
/// <remarks>
/// - Resulting object movement is nearly lag free.
/// - Ensure gameobject is disabled inspector-wise and enable it via method if necessary. (or timing issues may arise)
/// </remarks>
public class CMoveSmoother : MonoBehaviour
{
    private const int POSITION_DELTA_BUFFER_MAXITEMS = 60;
    private const float POSITION_DELTA_BUFFER_MAXTIME = 0.15f;
    private const float MAX_DELTA_TIME = 0.05f;

    /// <summary>
    /// Ring buffers of per-frame deltas and frame times. m_BufferCounter is the next write slot and
    /// m_BufferCounter_Last is the oldest live entry.
    /// </summary>
    private Vector3[] m_PositionBuffer = new Vector3[POSITION_DELTA_BUFFER_MAXITEMS];
    private float[] m_TimeBuffer = new float[POSITION_DELTA_BUFFER_MAXITEMS];

    private Vector3 m_LastPos;
    private int m_BufferCounter;
    private int m_BufferCounter_Last;
    private Vector3 m_DeltaPosCtr;
    private float m_TimeCtr;

    private Transform m_Pivot;
    private bool m_UpdateRotation;

    void Awake()
    {
        m_Pivot = transform.parent;
    }

    // Use this for initialization
    void OnEnable()
    {
        transform.position = transform.parent.position;
        transform.rotation = transform.parent.rotation;

        m_LastPos = m_Pivot.position;

        m_BufferCounter_Last = 0;
        // Seeds five live entries of zero motion at 0.02 s each, 0.1 s in all. This way the first
        // average starts from rest and never divides by zero.
        m_BufferCounter = 5;

        m_TimeCtr = 0.1f;
        m_DeltaPosCtr.Set(0, 0, 0);
        for (int i = 0; i <= m_BufferCounter; i++)
        {
            m_PositionBuffer[i].Set(0, 0, 0);
            m_TimeBuffer[i] = m_TimeCtr / (float)m_BufferCounter;
        }

        // Unparented so the object lags behind the pivot. Deinit must run before the next enable,
        // because OnEnable reads transform.parent.
        transform.parent = null;

        m_UpdateRotation = true; //m_UpdateRotation is set to false by Setter
    }

    public void Deinit()
    {
        transform.parent = m_Pivot;
    }

    public void SetUpdateRotation(bool value)
    {
        m_UpdateRotation = value;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        float deltaTime = CRealtimeTiming.realTimeDelta;

        Vector3 pos = m_Pivot.position;

        Vector3 posDelta = (pos - m_LastPos) * 0.85f; // (motion distance to last frame) - performance boost, slight lag

        if (deltaTime > MAX_DELTA_TIME) // keep directions, but slow down move speed to smooth frame based FPS glitches)
        {
            posDelta *= MAX_DELTA_TIME / deltaTime;
            deltaTime = MAX_DELTA_TIME;
        }

        //SetPositionalDelta
        m_PositionBuffer[m_BufferCounter] = posDelta;
        m_TimeBuffer[m_BufferCounter] = deltaTime;

        m_BufferCounter++;
        if (m_BufferCounter >= POSITION_DELTA_BUFFER_MAXITEMS)
            m_BufferCounter = 0;

        m_DeltaPosCtr += posDelta * deltaTime;
        m_TimeCtr += deltaTime;

        //DropUnusedData
        while ((m_TimeCtr >= POSITION_DELTA_BUFFER_MAXTIME) || (m_BufferCounter == m_BufferCounter_Last))
        {
            m_DeltaPosCtr -= m_PositionBuffer[m_BufferCounter_Last] * m_TimeBuffer[m_BufferCounter_Last];
            m_TimeCtr -= m_TimeBuffer[m_BufferCounter_Last];

            m_BufferCounter_Last++;
            if (m_BufferCounter_Last >= POSITION_DELTA_BUFFER_MAXITEMS)
                m_BufferCounter_Last = 0;
        }

        // = average motion per second
        Vector3 smoothingOffset = m_DeltaPosCtr / m_TimeCtr;

        if (m_UpdateRotation) // weapon aim
        {
            // Translate works in self space, so the offset is applied along this object's axes.
            transform.Translate(smoothingOffset);
            transform.rotation = m_Pivot.rotation;
        }
        else // gun and other low aim distance stuff
        {
            transform.Translate(posDelta);
        }

        m_LastPos = pos;

    }
}
