/// <summary>
/// Kind of action an action camera is chosen for.
/// </summary>
public enum EActionCameraType
{
    SHOOT,
    RUN
}
