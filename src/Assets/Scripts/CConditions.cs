using System.Collections.Generic;
using System.Text;

/// <summary>
/// The level's named true/false conditions, set by game events, triggers and the HUD,
/// tested by objectives, dialogs and buttons, and kept in the saved game.
/// </summary>
public static class CConditions
{
	const string c_SavePrefix = "Cond_";	// CSaveGame writes each condition as element "Cond_" + name

	static Dictionary<string, bool> s_Conditions = new Dictionary<string, bool>();

	//-------------------------------------------------------------------------------------//
	public static void Clear()
	{
		s_Conditions.Clear();
	}

	public static void Set(string cond_name, bool state)
	{
		s_Conditions[cond_name] = state;
	}

	/// <summary>
	/// A condition never set is false.
	/// </summary>
	public static bool IsTrue(string cond_name)
	{
		bool state;
		return s_Conditions.TryGetValue(cond_name, out state) && state;
	}

	//-------------------------------------------------------------------------------------//
	/// <summary>
	/// Name to "true"/"false", as the saved game stores them.
	/// </summary>
	public static Dictionary<string, string> GetConditionsList()
	{
		Dictionary<string, string> list = new Dictionary<string, string>();
		foreach (KeyValuePair<string, bool> entry in s_Conditions)
		{
			list.Add(entry.Key, entry.Value ? "true" : "false");
		}
		return list;
	}

	/// <summary>
	/// Restores one condition read from the saved game: element name "Cond_" + name, value "true"/"false".
	/// </summary>
	public static void RestoreCondFromString(string element_name, string value)
	{
		string condName = element_name.StartsWith(c_SavePrefix) ? element_name.Substring(c_SavePrefix.Length) : element_name;
		Set(condName, value == "true");
	}

	/// <summary>
	/// The conditions one a line, true ones green and false ones red (debug list of the HUD).
	/// </summary>
	public static string GetFormatedCondList()
	{
		StringBuilder list = new StringBuilder();
		foreach (KeyValuePair<string, bool> entry in s_Conditions)
		{
			list.Append(entry.Value ? "[00ff00]" : "[ff0000]").Append(entry.Key).Append("[-]\n");
		}
		return list.ToString();
	}
}
