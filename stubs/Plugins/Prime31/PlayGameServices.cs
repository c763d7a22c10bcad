// Stand-in for Prime31's Play Game Services plug-in: the cloud-state slots, kept on this device only
// (nobody is signed in, so nothing is loaded from or sent to the cloud).
using System.Collections.Generic;

public static class PlayGameServices
{
    static readonly Dictionary<int, string> s_State = new Dictionary<int, string>();

    public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
    {
    }

    /// <summary>The state kept in the slot, or an empty string.</summary>
    public static string stateDataForKey(int key)
    {
        string data;
        return s_State.TryGetValue(key, out data) ? data : string.Empty;
    }

    public static void setStateData(string data, int key)
    {
        s_State[key] = data;
    }
}
