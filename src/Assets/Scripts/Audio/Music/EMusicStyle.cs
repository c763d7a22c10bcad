/// <summary>
/// Music styles, in rising intensity (CMusic compares them); COUNT is the number of styles
/// </summary>
public enum EMusicStyle
{
	NONE,
	AMBIENT,
	ACTION,
	COUNT
}
