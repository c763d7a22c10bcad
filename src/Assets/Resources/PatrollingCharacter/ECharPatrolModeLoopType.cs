/// <summary>
/// What a patrolling character does at the end of its path (CCharPatrolling.m_CharPatrolPathLoopMode): walk it back,
/// or start again from the first spot.
/// </summary>
public enum ECharPatrolModeLoopType
{
    THERE_AND_BACK,
    LOOP
}
