/// <summary>
/// Which listing a statistic belongs to
/// </summary>
public enum EGameStatType
{
	LEVEL
}
