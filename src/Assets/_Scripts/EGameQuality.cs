/// <summary>
/// The game's quality levels, cast to the index of QualitySettings' level
/// </summary>
public enum EGameQuality
{
	Low,
	High
}
