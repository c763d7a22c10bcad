/// <summary>
/// The side a character fights on (CCharData.GetCharType): the player's operators, the terrorists they fight,
/// and civilians who belong to neither side.
/// </summary>
public enum ECharType
{
    OPERATOR,
    TERRORIST,
    CIVILIAN
}
