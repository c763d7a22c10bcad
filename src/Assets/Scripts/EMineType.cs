/// <summary>
/// How a mine goes off (CMine.m_MineType): when someone comes near, or when its layer detonates it.
/// </summary>
public enum EMineType
{
    PROXIMITY_MINE,
    REMOTELY_CONTROLED_MINE
}
