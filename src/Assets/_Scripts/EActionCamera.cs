/// <summary>
/// The action cameras a character carries (CCharActionCameras).
/// </summary>
public enum EActionCamera
{
    SHOOT_LEFT_SHOULDER,
    SHOOT_RIGHT_SHOULDER
}
