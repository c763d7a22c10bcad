/// <summary>
/// How a patrolling character picks its next spot (CCharPatrolling.m_PatrolMode): along its path, or at random.
/// </summary>
public enum ECharPatrolMode
{
    PATROL_PATH,
    PATROL_RANDOM_SPOTS
}
