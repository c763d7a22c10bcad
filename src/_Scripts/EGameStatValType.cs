/// <summary>
/// Kind of value a statistic holds (LABEL: a heading without value)
/// </summary>
public enum EGameStatValType
{
	INT,
	FLOAT,
	STRING,
	BOOL,
	LABEL
}
