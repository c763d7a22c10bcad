/// <summary>
/// General status of a game services bridge. NotInitialized comes first: it is the
/// status until the bridge's Init() sets one.
/// </summary>
public enum EServiceStatus
{
	NotInitialized,
	Initializing,
	Ready,
	Busy,		// awaiting a reply from the service: start nothing else until Ready again
	Failed
}
