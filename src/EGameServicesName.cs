/// <summary>
/// Which game services a bridge wraps (CGameServicesAbstraction.GetServicesName());
/// NONE while no bridge is ready.
/// </summary>
public enum EGameServicesName
{
	NONE,
	LOCAL,
	ANDROID,
	IOS,
	STEAM,
	KINDLE,
	WIIU,
	XBOXONE
}
