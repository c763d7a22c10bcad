/// <summary>
/// Moments of a turn at which turn-based events run (stored in inspector fields)
/// </summary>
public enum ETurnProgressTime
{
	OPERATOR_TURN_START,
	OPERATOR_TURN_END,
	TERRORIST_TURN_START,
	TERRORIST_TURN_END
}
