/// <summary>
/// Axes and buttons of a gamepad, as CGamepadControls reads them.
/// </summary>
public enum EGamepadControls
{
    AXIS_LT,
    AXIS_RT,
    AXIS_L_STICK_HOR,
    AXIS_L_STICK_VERT,
    AXIS_R_STICK_HOR,
    AXIS_R_STICK_VERT,
    AXIS_PAD_HOR,
    AXIS_PAD_VERT,
    BUTTON_A,
    BUTTON_B,
    BUTTON_X,
    BUTTON_Y,
    BUTTON_LB,
    BUTTON_RB,
    BUTTON_L_STICK,
    BUTTON_R_STICK,
    BUTTON_START,
    BUTTON_BACK
}
