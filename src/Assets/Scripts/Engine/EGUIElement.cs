/// <summary>
/// What a touch hit in the GUI (CGUIGame.CheckElement): nothing, a button, or a button the touch
/// falls through to the level (e.g. the weapon trigger).
/// </summary>
public enum EGUIElement
{
    None,
    Button,
    FallthroughButton
}
