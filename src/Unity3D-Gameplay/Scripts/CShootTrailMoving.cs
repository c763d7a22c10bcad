using UnityEngine;

/// Script that moves an object (usually a capsule containing a particle flashing effect) through space
/// [Usage]: GameObject.Instantiate this prefab, giving in 3D positions: intitial, final and the movement speed
/// Notice: the prefab must contain Particle System component!
public class CShootTrailMoving : MonoBehaviour
{
    private Vector3 m_InitPos;
    private Vector3 m_EndPos;
    private Transform m_Transform;
    private float m_DistanceProgress;
    private float m_Speed;
    private bool m_HitsLevel;
    /// <summary>
    /// The renderer stays hidden for the first 0.05 s of the flight.
    /// </summary>
    private float m_ShowCD = 0.05f;
	
    public static int s_TrailsCreated = 0;
    /// <summary>
    /// Only one moving trail exists at a time; while it is alive, further calls re-target it
    /// instead of creating another.
    /// </summary>
    private static GameObject s_Trail = null;

    /// <summary>
    /// Drops the shared handle so the next CreateShootTrail instantiates a new prefab.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Trail = null;
    }

    public static void CreateShootTrail(Vector3 origin, Vector3 direction, float distance, float speed, bool hitsLevel)
    {
        ++s_TrailsCreated;
        if (!s_Trail)
        {
            s_Trail = Instantiate(Resources.Load("Prefabs/VisualEffects/ShootTrailMoving")) as GameObject;
            s_Trail.name = "ShootTrail_" +s_TrailsCreated;
        }

        // Returns the existing component if present, so the shared object never carries two
        // scripts.
        CShootTrailMoving script = NGUITools.AddMissingComponent<CShootTrailMoving>(s_Trail);
        script.Init(origin, direction, distance, speed, hitsLevel);
    }

    private void Init(Vector3 origin, Vector3 direction, float distance, float speed, bool hitsLevel)
    {
        m_InitPos = origin;
        m_EndPos = origin + direction * distance;
        m_Transform = transform;
        // normalize the speed
        m_Speed = speed / Vector3.Distance(m_InitPos, m_EndPos);
        m_Transform.position = m_InitPos;
        m_HitsLevel = hitsLevel;
        GetComponent<Renderer>().enabled = false; 
    }

    void Update()
    {
        if (m_ShowCD > 0)
        {
            m_ShowCD -= Time.deltaTime;            
            if (m_ShowCD <= 0)
            {
                GetComponent<Renderer>().enabled = true;
            }
        }

        // notmalized by the distance of the curve
        m_DistanceProgress += Time.deltaTime * m_Speed;
        m_Transform.position = Vector3.Lerp(m_InitPos, m_EndPos, m_DistanceProgress);
        // Lerp clamps past 1, so the final frame sits on the end point, where the level-hit sound
        // plays before destruction.
        if (m_DistanceProgress >= 1.0f) 
        {
            if (m_HitsLevel)
            {
                CSingleShotAudio.PlayLevelHitSound(m_Transform.position);
            }
            Destroy(gameObject);
        }
    }
}
