/// <summary>
/// Level of a message logged with CDebug.Log.
/// </summary>
public enum ECdbgLevel
{
	Error
}
