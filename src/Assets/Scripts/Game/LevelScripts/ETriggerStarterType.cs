/// <summary>
/// Who can start a trigger zone by entering it (stored in inspector fields)
/// </summary>
public enum ETriggerStarterType
{
	PLAYER,
	OPERATOR,
	TERRORIST,
	ANYONE,
	ALL_OPERATORS,
	IAN,
	MARCO,
	STAN,
	DEREK
}
