/// <summary>
/// Declares a static Init and a private notification handler, both with empty bodies.
/// </summary>
public class CPS3System
{
    public static void Init()
    {
    }

    private static void HandlePS3Notification(uint subsystem, uint index, uint notification, uint status)
    {
    }
}
