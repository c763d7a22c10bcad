/*
 * Holds a character's patrol waypoints and picks its next destination, either walking the path in
 * order or choosing random spots. GetPatrolDestination dispatches on m_PatrolMode, and both
 * pickers record the chosen spot in m_CurrWalkSpot. GetSpotRotation reads that spot and
 * ResetCurrWalkSpot clears it. Path progress is kept in m_CurrPathSpotIdx and the direction flag.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CCharPatrolling : MonoBehaviour
{
    [SerializeField]
    public ECharPatrolMode m_PatrolMode;
    [SerializeField]
    public ECharPatrolModeLoopType m_CharPatrolPathLoopMode;

    [SerializeField]
    public CCharWalkSpot[] m_WalkWaypoints;

    private CCharWalkSpot m_CurrWalkSpot = null;
    private bool m_CurrPathPatrolDirIsForward = true;
    /// <summary>
    /// Starts at -1 so the first forward step yields index 0.
    /// </summary>
    private int m_CurrPathSpotIdx = -1;


    /// <summary>
    /// For each non-null waypoint, draws a green base sphere, a 2-unit pole, a yellow top sphere
    /// and a magenta ray showing the spot's facing.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        for (int Index = 0; Index < m_WalkWaypoints.Length; ++Index)
        {
            if( m_WalkWaypoints[Index] != null)
            {
                Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
                Gizmos.DrawSphere(m_WalkWaypoints[Index].transform.position, 0.25f);
                Gizmos.DrawLine(m_WalkWaypoints[Index].transform.position, m_WalkWaypoints[Index].transform.position + new Vector3(0f, 2.0f, 0f));

                Gizmos.color = new Color(1f, 1f, 0f, 0.8f);
                Gizmos.DrawSphere(m_WalkWaypoints[Index].transform.position + Vector3.up * 2f, 0.15f);

                Gizmos.color = Color.magenta;
                Gizmos.DrawRay(m_WalkWaypoints[Index].transform.position + Vector3.up * 2f, m_WalkWaypoints[Index].transform.forward * 0.5f);
            }
        }//for (int Index = 0; Index < m_WalkWaypoints.Length; ++Index)
    }

    public void ResetCurrWalkSpot()
    {
        m_CurrWalkSpot = null;
    }

    public bool IsAnyWalkSpot()
    {
        return (m_WalkWaypoints.Length > 0);
    }

    public Vector3 GetPatrolDestination()
    {
        // Any mode other than the two handled returns Vector3.zero.
        Vector3 Destination = Vector3.zero;
        switch (m_PatrolMode)
        {
            case ECharPatrolMode.PATROL_PATH:
                Destination = GetNextPatrolPathSpot().transform.position;
            break;
            case ECharPatrolMode.PATROL_RANDOM_SPOTS:
                Destination = GetRandomMovementSpot().transform.position;
            break;
        }//switch (m_PatrolMode)

        return Destination;
    }

    public CCharWalkSpot GetRandomMovementSpot()
    {
        int RandomIndex = 0;
        // Up to 1000 draws for a spot other than the current one; with a single waypoint that is
        // already current, every draw fails and the current spot is returned.
        for (int Iter = 0; Iter < 1000; ++Iter)
        {
            RandomIndex = Random.Range(0, m_WalkWaypoints.Length);
            CCharWalkSpot RandWalkSpot = m_WalkWaypoints[RandomIndex];
            if( RandWalkSpot != m_CurrWalkSpot )
            {
                m_CurrWalkSpot = RandWalkSpot;
                return RandWalkSpot;
            }//if( RandWalkSpot != m_CurrWalkSpot )
        }//for (int Iter = 0; Iter < 1000; ++Iter)

        return m_CurrWalkSpot;
    }

    public CCharWalkSpot GetNextPatrolPathSpot()
    {
        if (m_CurrPathPatrolDirIsForward )
        {
            ++m_CurrPathSpotIdx;
        }
        else
        {
            --m_CurrPathSpotIdx;
        }//if (m_CurrPathPatrolDirIsForward)


        // THERE_AND_BACK with three waypoints yields 0, 1, 2, 1, 0, 1, 2: the direction flips on
        // reaching either end, and the clamp keeps the index in range.
        if (m_CharPatrolPathLoopMode == ECharPatrolModeLoopType.THERE_AND_BACK)
        {
            if (m_CurrPathSpotIdx >= (m_WalkWaypoints.Length - 1) && m_CurrPathPatrolDirIsForward)
            {
                m_CurrPathPatrolDirIsForward = !m_CurrPathPatrolDirIsForward;
            }
            else if( m_CurrPathSpotIdx <= 0 && !m_CurrPathPatrolDirIsForward)
            {
                m_CurrPathPatrolDirIsForward = !m_CurrPathPatrolDirIsForward;
            }
            m_CurrPathSpotIdx = Mathf.Clamp(m_CurrPathSpotIdx, 0, m_WalkWaypoints.Length - 1);
        }
        else if( m_CharPatrolPathLoopMode == ECharPatrolModeLoopType.LOOP)
        {
            // LOOP wraps past the last waypoint: with three waypoints it yields 0, 1, 2, 0, 1.
            if (m_CurrPathSpotIdx == m_WalkWaypoints.Length)
            {
                m_CurrPathSpotIdx = 0;
            }
        }//if (m_CharPatrolPathLoopMode == ECharPatrolModeLoopType.THERE_AND_BACK)

        m_CurrWalkSpot = m_WalkWaypoints[m_CurrPathSpotIdx];
        return m_WalkWaypoints[m_CurrPathSpotIdx];
    }

    /// <summary>
    /// Needs a spot picked first; after ResetCurrWalkSpot, m_CurrWalkSpot is null until the next
    /// pick.
    /// </summary>
    public float GetSpotRotation()
    {
        return m_CurrWalkSpot.GetSpotRotation();
    }

}//public class CCharPatrolling : MonoBehaviour
