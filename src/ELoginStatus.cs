/// <summary>
/// Login state of the player in the game services. NotLoggedIn comes first: it is the
/// state until a login is tried.
/// </summary>
public enum ELoginStatus
{
	NotLoggedIn,
	LoginInProgress,
	LoggedIn
}
