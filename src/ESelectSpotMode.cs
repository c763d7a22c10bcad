/// <summary>
/// What a spot of the level is being selected for (CLevelTapSolver.ToggleGetSpotMode).
/// </summary>
public enum ESelectSpotMode
{
    GRENADE
}
