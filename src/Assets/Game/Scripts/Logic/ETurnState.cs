/// <summary>
/// Whose move it is (CTurnManager)
/// </summary>
public enum ETurnState
{
	ENM_ACTION_UNDERWAY,
	PLR_ACTION_UNDERWAY,
	WAITING_FOR_PLR_ACTION,
	CHANGING_STATES,
	DUMMY
}
