/// <summary>
/// Where a target lies as seen from the active camera (CCameraManager.GetCameraHit): straight above or
/// below it (TOP), or in one of eight 45 degree sectors around it, clockwise from straight ahead (CENTER),
/// so that CENTER + n is the n-th sector.
/// </summary>
public enum ECameraHitPosition
{
    TOP,
    CENTER,
    FRONT_RIGHT,
    RIGHT,
    BACK_RIGHT,
    BACK,
    BACK_LEFT,
    LEFT,
    FRONT_LEFT
}
