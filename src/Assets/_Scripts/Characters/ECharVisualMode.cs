/// <summary>
/// How a character is drawn (CCharacter.SetCharacterVisualMode): not set, fully, as a see-through ghost (an enemy
/// last seen there), or not at all. NONE also means "not forced" for the forced visual mode.
/// </summary>
public enum ECharVisualMode
{
    NONE,
    NORMAL,
    GHOST,
    INVISIBLE
}
