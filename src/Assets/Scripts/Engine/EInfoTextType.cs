/// <summary>
/// The info text CGUIGame.ToggleInfoText shows.
/// </summary>
public enum EInfoTextType
{
    NONE,
    CONFIRM_SWITCH_BACK,
    RUN_STORED_CHAR_ACTIONS,
    SELECT_AMONG_CHARS,
    SETTING_GRENADE_TARGET
}
