/// <summary>
/// How one character sees another (CCharacterManager.GetVisibilityOfCharacter): how much cover hides it
/// (0 = none), whether that cover is great, and the turn it was seen.
/// </summary>
public struct TCharacterVisLocal
{
    public float CoverQuality;
    public bool  GreatCover;
    public int   LastTurnSeen;
}
