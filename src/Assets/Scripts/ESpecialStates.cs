/// <summary>
/// A stance a character holds on top of its main state (CCharStateManager.GetCurrentSpecialState): watching for
/// enemies that move into sight, or ducking into extra cover.
/// </summary>
public enum ESpecialStates
{
    NONE,
    OVERWATCH,
    EXTRA_COVER
}
