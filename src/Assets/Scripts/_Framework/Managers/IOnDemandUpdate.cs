/// <summary>
/// An object updated on demand after the camera has moved (registered with
/// CCameraManager.AddUpdateAfter, dropped with RemoveUpdateAfter): screen-space GUI that follows the level.
/// </summary>
public interface IOnDemandUpdate
{
    void UpdateOnDemand();
}
