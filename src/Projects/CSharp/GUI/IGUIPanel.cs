/// <summary>
/// A full-screen GUI panel (datapad, options) that can be closed.
/// </summary>
public interface IGUIPanel
{
    void Close();
}
