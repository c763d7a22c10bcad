/// <summary>
/// Difficulty modes. DEFAULT comes first: it is the mode until the veteran option sets one.
/// </summary>
public enum EDiffMode
{
	DEFAULT,
	EASY,
	VETERAN
}
