using UnityEngine;

/// <summary>
/// Receiver of the input events CInput recognises (touches, drags, pinches, device buttons);
/// registered with CInput.SetInputHandler. Positions are in screen pixels.
/// </summary>
public interface IInputHandler
{
    void Input_Touch_Touch(Vector2 touch_pos, string butt_name);
    void Input_Touch_Hold(Vector2 touch_pos, string butt_name);
    void Input_Touch_HoldRelease(Vector2 touch_pos, string butt_name);
    void Input_Touch_Release(Vector2 touch_pos, string butt_name, bool was_dragging = false);

    // returns the dampening of the drag's inertia (0 ends it)
    float Input_Touch_Drag(Vector2 drag_delta, Vector2 touch_pos, Vector2 drag_delta_total);
    void Input_Touch_DragReleased(Vector2 touch_pos);
    void Input_Touch_DragEndRaw();

    void Input_Touch_Pinch(float pinch_delta);
    void Input_Touch_PinchRelease();
    void Input_Touch_DoubleTouch();
    void Input_Touch_MultiTap();

    void Input_Button_Back();
    void Input_Button_Menu();
    void Input_Button_Debug(KeyCode keycode);
}
