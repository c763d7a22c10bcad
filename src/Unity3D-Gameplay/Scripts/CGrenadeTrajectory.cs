/*
 * Computes a gravity arc from a start to an end point, looks for a flight time whose arc is not
 * blocked by cover or grenade obstacles, and draws that arc with a LineRenderer. GetInstance
 * creates one hidden object on first use. UpdateTrajectory runs Compute and then SetVertices,
 * which share the start position, start velocity and fly time fields. Compute gets each candidate
 * velocity from ComputeVelocity and tests it with SampleTrajectory. Callers read the outcome
 * through IsPathClean, GetStartVelocity and GetFlyTime, and toggle the line with Show and Hide.
 */
using UnityEngine;

public class CGrenadeTrajectory : MonoBehaviour
{
    const int c_VertexCount = 60;
    const float c_BaseVelocityMagnitude = 12.0f;

    LineRenderer m_LineRenderer;
    Vector3 m_StartPosition;
    Vector3 m_StartVelocity;
    float m_FlyTime;
    bool m_PathClean = false;

    static CGrenadeTrajectory s_Instance = null;

    public static CGrenadeTrajectory GetInstance()
    {
        // Unity's bool check on the object is also false once the instance has been destroyed, so
        // a destroyed instance is recreated here.
        if (!s_Instance)
        {
            GameObject instance = new GameObject("GrenadeTrajectory");
            s_Instance = instance.AddComponent<CGrenadeTrajectory>();
            s_Instance.Init();
        }

        return s_Instance;
    }

    public bool UpdateTrajectory(Vector3 startPos, Vector3 endPos)
    {
        Compute(startPos, endPos);
        SetVertices();

        return m_PathClean;
    }

    public void Compute(Vector3 startPos, Vector3 endPos)
    {
        float distance = Vector3.Distance(endPos, startPos);
        // The first guess is the flight time at the base speed over the straight-line distance:
        // for 24 units that is 2 seconds, so each step below is 0.1 seconds.
        float optimalTime = distance / c_BaseVelocityMagnitude;        
        float flyTimeVariation = optimalTime / 20.0f;
        float flyTime = optimalTime;
        m_StartPosition = startPos;

        m_StartVelocity = ComputeVelocity(startPos, endPos, flyTime);
        m_FlyTime = flyTime;   

        // Returning early leaves the velocity and fly time of the first unblocked arc in the
        // fields.
        m_PathClean = SampleTrajectory();
        if (m_PathClean) return;

        // Holds the base-time velocity so it can be restored if every other time is blocked.
        Vector3 optimalVelocity = m_StartVelocity;
        // With a 2 second base this tries 2.1 up to 4.0 seconds; the loop below then tries 1.9
        // down to 0.1 seconds.
        for (int i=1; i<=20; ++i)
        {
            flyTime = optimalTime + i * flyTimeVariation;
            m_StartVelocity = ComputeVelocity(startPos, endPos, flyTime);
            m_FlyTime = flyTime;

            m_PathClean = SampleTrajectory();
            if (m_PathClean) return;
        }

        // Bigger fly time didn't work? Try smaller ones
        for (int i=1; i<20; ++i)
        {
            flyTime = optimalTime - i * flyTimeVariation;
            m_StartVelocity = ComputeVelocity(startPos, endPos, flyTime);
            m_FlyTime = flyTime;

            m_PathClean = SampleTrajectory();
            if (m_PathClean) return;
        }

        // We failed to find a clean path, revert to optimal (but rather invalid) variables
        m_StartVelocity = optimalVelocity;
        // m_PathClean keeps the false from the last sample, so UpdateTrajectory and IsPathClean
        // report the failure while the line still shows the base arc.
        m_FlyTime = optimalTime;
    }

    public void Show(bool state)
    {
        gameObject.SetActive(state);
    }
    public void Hide()
    {
        Show(false);
    }

    public bool IsPathClean()
    {
        return m_PathClean;
    }

    public Vector3 GetStartVelocity()
    {
        return m_StartVelocity;
    }

    public float GetFlyTime()
    {
        return m_FlyTime;
    }

    void Init()
    {
        // Starts inactive, so the line stays hidden until Show(true) is called.
        gameObject.SetActive(false);

        m_LineRenderer = gameObject.AddComponent<LineRenderer>();
        m_LineRenderer.SetWidth(0.1f, 0.05f);
        m_LineRenderer.SetVertexCount(c_VertexCount);
        m_LineRenderer.GetComponent<Renderer>().material = Resources.Load("Materials/WalkBorderInner", typeof(Material)) as Material;
    }

    void SetVertices()
    {
        // With 60 vertices there are 59 equal time steps, so vertex 0 sits at the start and vertex
        // 59 at the full fly time, which ComputeVelocity aims at the end point.
        float survey = m_FlyTime / (float)(c_VertexCount - 1);

        for (int i=0; i<c_VertexCount; ++i)
        {
            // Position at time t is start + v*t + 0.5*g*t*t, the same formula used in
            // SampleTrajectory.
            Vector3 vertex =
                m_StartPosition +
                m_StartVelocity * survey * i +
                0.5f * Physics.gravity * survey * survey * i * i;

            m_LineRenderer.SetPosition(i, vertex);
        }
    }

    bool SampleTrajectory()
    {
        int survey = 29;
        // Splits the fly time into 29 steps and sphere-casts with radius 0.1 from each sample
        // point to the next.
        float timeStep = m_FlyTime / (float)survey;

        for (int i=0; i<survey - 1; ++i)
        {
            Vector3 p1 =
             m_StartPosition +
                m_StartVelocity * timeStep * i +
                0.5f * Physics.gravity * timeStep * timeStep * i * i;

            Vector3 p2 =
                m_StartPosition +
                m_StartVelocity * timeStep * (i + 1) +
                0.5f * Physics.gravity * timeStep * timeStep * (i + 1) * (i + 1);

            Vector3 dir = p2 - p1;
            if (CTools.SphereCast(p1, 0.1f, dir.normalized, dir.magnitude,
                    CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR) +
                    CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_GRENADE_OBSTACLE)))
            {
                // The first hit against either layer marks the whole arc as blocked.
                return false;
            }
        }

        return true;
    }

    Vector3 ComputeVelocity(Vector3 startPos, Vector3 endPos, float flyTime)
    {
        Vector3 distanceVector = endPos - startPos;
        // Horizontal distance only, from the x and z parts.
        float xMinusY = Mathf.Sqrt(distanceVector.x * distanceVector.x + distanceVector.z * distanceVector.z);
        float horVelocity  = xMinusY / flyTime;
        // Solves y = v*t + 0.5*g*t*t for v; for a flat 10 unit throw over 2 seconds with gravity
        // -9.81 this gives horizontal 5 and vertical 9.81.
        float verVelocity = distanceVector.y / flyTime - 0.5f * Physics.gravity.y * flyTime;
        Vector3 flatVelocity = new Vector3(distanceVector.x, 0.0f, distanceVector.z);

        return flatVelocity.normalized * horVelocity + Vector3.up * verVelocity;
    }
}
