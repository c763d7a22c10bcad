/// <summary>
/// What a cover is looked for (CCharSenses.GetCoverForShooting): close to the target, far from it, or either.
/// </summary>
public enum ECoverSearchDisposition
{
    AGRESSIVE,
    DEFENSIVE,
    DONT_CARE
}
