/// <summary>
/// Dynamics of CMathHelper.InterpolateFactor, passed as an int: DYN_FAST starts slowly and ends at speed,
/// DYN_SLOW starts at speed and ends slowly, DYN_MVREL (3, the cameras' moves) eases in and out;
/// any other value interpolates linearly.
/// </summary>
public enum ERotationDynamics
{
    DYN_FAST = 1,
    DYN_SLOW = 2,
    DYN_MVREL = 3
}
