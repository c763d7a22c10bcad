/*
 * Tracks per-level game statistics as a static list of CStatEntry objects and turns them into
 * display text, experience totals and restored save values. PopulateStatsList must run first,
 * because lookups return null for names not in the list and most callers dereference that result
 * directly. Each entry is found by linear search on the internal name produced by
 * GetStatInternalName, so that switch and the populated list must agree. AdjValue writes a value,
 * awards experience for the stat and keeps operator accuracy in step with the fire and hit
 * counters. The column formatters, save restore and XP and credit totals then read those same
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One statistic: its identity, how its value is typed and displayed, and one slot per value type;
/// StoreValue writes only the slot matching m_StatValType.
/// </summary>
public class CStatEntry
{
    string m_NameInternal = string.Empty;       // Name used in stat tracking
    string m_NamePublic = string.Empty;            // Name that refers to text table
    EGameStatValType m_StatValType = EGameStatValType.INT;
    EGameStatType m_StatType = EGameStatType.LEVEL; // Used for in-game listing, as well as storing within the save-game file
    int m_ValueInt = 0;
    float m_ValueFloat = 0.0f;
    string m_ValueString = string.Empty;
    bool m_ValueBool = false;
    /// <summary>
    /// Suffix appended after the value in the value column, e.g. "%" for accuracy.
    /// </summary>
    string m_SpecString = "";
    /// <summary>
    /// When false, the entry is still tracked and counted toward XP but left out of the formatted
    /// columns.
    /// </summary>
    bool m_Show = false;
    EStats m_Stat = EStats.UNSPECIFIED;

    /// <summary>
    /// Copies descriptors only; stored values keep whatever they held, so re-initialising an entry
    /// does not reset it.
    /// </summary>
    public void Init(EStats stat, string name_internal, string name_public, EGameStatType stat_type, EGameStatValType type, bool store_in_temp, string list_color = "[ffffff]", string spec_string = "", bool show = true)
    {
        m_StatValType = type;
        m_NameInternal = name_internal;
        m_NamePublic = name_public;
        m_SpecString = spec_string;
        m_StatType = stat_type;
        m_Show = show;
        m_Stat = stat;
    }

    public EGameStatValType GetStatValType()
    {
        return m_StatValType;
    }

    public string GetIntName()
    {
        return m_NameInternal;
    }

    public int GetIntVal()
    {
        return m_ValueInt;
    }

    public EStats GetStat()
    {
        return m_Stat;
    }

    public float GetFloatVal()
    {
        return m_ValueFloat;
    }

    /// <summary>
    /// Returns one fixed color tag for every entry, which each column formatter prepends to its
    /// rows.
    /// </summary>
    public string GetListColor()
    {
        return "[000000]";
    }

    public string GetSpecString()
    {
        return m_SpecString;
    }

    public bool CanBeShown()
    {
        return m_Show;
    }

    /// <summary>
    /// Dispatches to the store method for this entry's value type and ignores the other arguments;
    /// a LABEL entry stores nothing, and BOOL has no add mode.
    /// </summary>
    public void StoreValue(int int_val, float float_val, string str_val, bool bool_val, bool add_val = false)
    {
        switch (m_StatValType)
        {
            case EGameStatValType.INT:
                StoreInt(int_val, add_val);
                break;
            case EGameStatValType.FLOAT:
                StoreFloat(float_val, add_val);
                break;
            case EGameStatValType.STRING:
                StoreString(str_val, add_val);
                break;
            case EGameStatValType.BOOL:
                StoreBool(bool_val);
                break;
        }
    }

    /// <summary>
    /// With add_val true, values accumulate, e.g. 4 then StoreInt(3, true) gives 7; with false, the
    /// value is overwritten.
    /// </summary>
    public void StoreInt(int int_val, bool add_val)
    {
        if (!add_val)
            m_ValueInt = int_val;
        else
            m_ValueInt = m_ValueInt + int_val;
    }

    public void StoreFloat(float int_float, bool add_val)
    {
        if (!add_val)
            m_ValueFloat = int_float;
        else
            m_ValueFloat = m_ValueFloat + int_float;
    }

    public void StoreString(string int_str, bool add_val)
    {
        if (!add_val)
            m_ValueString = int_str;
        else
            m_ValueString = m_ValueString + int_str;
    }

    public void StoreBool(bool int_bool)
    {
        m_ValueBool = int_bool;
    }


    /// <summary>
    /// Resolves m_NamePublic through CText.GetText rather than returning it directly.
    /// </summary>
    public string GetName()
    {
        return CText.GetText(m_NamePublic);
    }

    public EGameStatType GetStatType()
    {
        return m_StatType;
    }

    /// <summary>
    /// Builds the display text for the typed value; LABEL yields an empty string.
    /// </summary>
    public string GetStringVal(bool useAdvFormating = false)
    {
        string outputStr = string.Empty;

        switch (m_StatValType)
        {
            case EGameStatValType.INT:
                outputStr = outputStr + m_ValueInt;
                break;
            case EGameStatValType.FLOAT:
                // Only the time-played stat, and only with advanced formatting, goes through
                // CTools time formatting; every other float shows two decimals, e.g. 7.5 shows as
                // "7.50".
                if (useAdvFormating && m_NameInternal == CStats.GetStatInternalName(EStats.TIME_PLAYED))
                {
                    outputStr += CTools.SecondsToFormatedTimeString(m_ValueFloat);
                }
                else
                {
                    outputStr += m_ValueFloat.ToString("F2");
                }
                break;
            case EGameStatValType.STRING:
                outputStr += m_ValueString;
                break;
            case EGameStatValType.BOOL:
                // Concatenating a bool produces "True" or "False".
                outputStr = outputStr + m_ValueBool;
                break;
            case EGameStatValType.LABEL:
                break;
        }

        return outputStr;
    }

    public string GetNameAndVal()
    {
        string retStr = string.Empty;

        retStr = retStr + GetName() + ": " + GetStringVal();

        return retStr;
    }
}

public class CStats : MonoBehaviour
{
    /// <summary>
    /// Rebuilt by PopulateStatsList; the row order here is the row order of every formatted column.
    /// </summary>
    public static List<CStatEntry> s_GameStatsList = new List<CStatEntry>();

    // Used for the list colurs when showning outcome
    static string m_StatLineHexColorOne = "[545454]";
    static string m_StatLineHexColorTwo = "[808080]";

    public static void ClearList()
    {
        s_GameStatsList.Clear();
    }

    /// <summary>
    /// Maps each stat to the key used for lookup and saving; any stat not listed gets an empty
    /// string, which matches no populated entry.
    /// </summary>
    public static string GetStatInternalName(EStats stat)
    {
        switch (stat)
        {
            case EStats.TURNS_PLAYED:
                return "Stat_Turns_Total";
            case EStats.TIME_PLAYED:
                return "Stat_Time_Played";
            case EStats.OPERATORS_ROUNDS_FIRED:
                return "Stat_Operator_Rounds_Fired";
            case EStats.OPERATORS_TIMES_FIRED:
                return "Stat_Operator_Times_Fired";
            case EStats.OPERATORS_TIMES_HIT:
                return "Stat_Operator_Times_Hit";
            case EStats.TERRORISTS_ROUNDS_FIRED:
                return "Stat_Terrorist_Rounds_Fired";
            case EStats.TERRORISTS_TIMES_FIRED:
                return "Stat_Terrorist_Times_Fired";
            case EStats.TERRORISTS_TIMES_HIT:
                return "Stat_Terrorist_Times_Hit";
            case EStats.OPERATORS_ACCURACY:
                return "Stat_Operator_Accuracy";
            case EStats.TERRORISTS_ACCURACY:
                return "Stat_Terrorist_Accuracy";
            case EStats.OPERATORS_TIMES_INCAPACITATED:
                return "Stat_Operator_Incap";
            case EStats.OPERATORS_ENEMIES_KILLED_TOTAL:
                return "Stat_Operator_Total_Enms_Killed";
            case EStats.OPERATORS_ENEMIES_KILLED_SHOT:
                return "Stat_Operator_Enms_Killed_Shot";
            case EStats.OPERATORS_ENEMIES_KILLED_GRENADE:
                return "Stat_Operator_Enms_Killed_Grenade";
            case EStats.OPERATORS_ENEMIES_KILLED_MINE:
                return "Stat_Operator_Enms_Killed_Mine";
            case EStats.OPERATORS_ENEMIES_KILLED_KNIFE:
                return "Stat_Operator_Enms_Killed_Knife";
            case EStats.CREDITS_FOUND:
                return "Stat_Operator_CreditsFound";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Clears first so repeated calls do not duplicate entries, then adds every tracked stat in
    /// display order; entries passed show false are tracked but not listed.
    /// </summary>
    public static void PopulateStatsList()
    {
        ClearList();

        InitStat(EStats.TIME_PLAYED, "STATS_TIME_PLAYED", EGameStatType.LEVEL, EGameStatValType.FLOAT, false, m_StatLineHexColorOne, "" , true);
        InitStat(EStats.TURNS_PLAYED, "STATS_TURNS_PLAYED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, "", true);
        InitStat(EStats.OPERATORS_ROUNDS_FIRED, "[internal]", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", false);
        InitStat(EStats.TERRORISTS_ROUNDS_FIRED, "[internal]", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", false);
        InitStat(EStats.OPERATORS_TIMES_FIRED, "STATS_TIMES_FIRED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, "", true);
        InitStat(EStats.OPERATORS_TIMES_HIT, "STATS_TIMES_HIT", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", true);
        InitStat(EStats.OPERATORS_ACCURACY, "STATS_ACCURACY", EGameStatType.LEVEL, EGameStatValType.FLOAT, false, m_StatLineHexColorTwo, "%", true);
        InitStat(EStats.TERRORISTS_TIMES_FIRED, "Times fired (terrorists)", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", false);
        InitStat(EStats.TERRORISTS_TIMES_HIT, "Times hit (terrorists)", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, "", false);
        InitStat(EStats.TERRORISTS_ACCURACY, "Accuracy (terrorists)", EGameStatType.LEVEL, EGameStatValType.FLOAT, false, m_StatLineHexColorOne, "", false);
        InitStat(EStats.OPERATORS_TIMES_INCAPACITATED, "STATS_INCAPACITATED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, "", true);
        InitStat(EStats.OPERATORS_ENEMIES_KILLED_TOTAL, "STATS_ENM_KILLED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", true);
        InitStat(EStats.OPERATORS_ENEMIES_KILLED_SHOT, "STATS_ENM_KILLED_SHOT", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, "", true);
        InitStat(EStats.OPERATORS_ENEMIES_KILLED_GRENADE, "STATS_ENM_KILLED_GRENADE", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", true);
        InitStat(EStats.OPERATORS_ENEMIES_KILLED_MINE, "STATS_ENM_KILLED_MINE", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, "", true);
        InitStat(EStats.OPERATORS_ENEMIES_KILLED_KNIFE, "STATS_ENM_KILLED_KNIFE", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", true);
        InitStat(EStats.CREDITS_FOUND, "[internal]", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, "", false);
    }

    /// <summary>
    /// Derives the internal name from the enum, so adding a stat also needs a case in
    /// GetStatInternalName, otherwise its entry gets an empty name.
    /// </summary>
    public static void InitStat(EStats stat, string public_name, EGameStatType type, EGameStatValType val_type, bool store_in_temp, string list_color = "[ffffff]", string spec_string = "", bool show = true)
    {
        string internalName = GetStatInternalName(stat);

        CStatEntry newStat = new CStatEntry();
        newStat.Init(stat, internalName, public_name, type, val_type, store_in_temp, list_color, spec_string, show);
        s_GameStatsList.Add(newStat);
    }

    /// <summary>
    /// Shorthand that adds int_val to an integer stat, e.g. AdjValue(EStats.TURNS_PLAYED, 1)
    /// increments the turn count.
    /// </summary>
    public static void AdjValue(EStats stat, int int_val)
    {
        AdjValue(stat, int_val, 0.0f, string.Empty, false, true);
    }

    /// <summary>
    /// Stores the value, then awards the stat's XP gain once per call, regardless of the amount,
    /// and shows a fly-out over the active character.
    /// </summary>
    public static void AdjValue(EStats stat, int int_val, float float_val, string str_val, bool bool_val, bool add_val = false)
    {
        // GetStatEntry returns null for an unknown or unpopulated stat, and the call on it then
        // throws NullReferenceException.
        GetStatEntry(GetStatInternalName(stat)).StoreValue(int_val, float_val, str_val, bool_val, add_val);

        float hit_percent = 0.0f;
        int xp_gain = CExperiencePoints.GetXPGain(stat);

        if (xp_gain > 0)
        {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), "+" + xp_gain + CText.GetText("EXPERIENCE_POINTS_ABBREV"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
            CExperiencePoints.Add(xp_gain);
        }

        // A change to either counter recomputes accuracy as TERRORISTS_TIMES_HIT over
        // OPERATORS_TIMES_FIRED: 2 hits over 3 shots gives 0.6667, times 100 is 66.67, truncated
        // to 66 and stored as 66.0 in the float slot.
        if (stat == EStats.OPERATORS_TIMES_FIRED || stat == EStats.TERRORISTS_TIMES_HIT)
        {
            hit_percent = (float)GetStatEntry(GetStatInternalName(EStats.TERRORISTS_TIMES_HIT)).GetIntVal() / (float)GetStatEntry(GetStatInternalName(EStats.OPERATORS_TIMES_FIRED)).GetIntVal();

            // The recursive call uses OPERATORS_ACCURACY, which is not one of the two trigger
            // stats, so it stops after one level; it overwrites rather than adds, and it also runs
            // that stat's own XP lookup.
            AdjValue(EStats.OPERATORS_ACCURACY, 0, (int)(hit_percent * 100.0f), string.Empty, false);
        }
    }

    /// <summary>
    /// Unlike the getters below, returns an empty string instead of throwing when the stat is not
    /// in the list.
    /// </summary>
    public static string GetStatValInString(EStats stat, bool useAdFormating = false)
    {
        for (int s = 0; s < s_GameStatsList.Count; s++)
        {
            if (s_GameStatsList[s].GetIntName() == GetStatInternalName(stat))
            {
                return s_GameStatsList[s].GetStringVal(useAdFormating);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// These getters throw NullReferenceException for names not in the list; a float stat reads 0
    /// from GetIntVal because StoreValue never fills its int slot.
    /// </summary>
    public static int GetIntStatVal(string internal_name)
    {
        return GetStatEntry(internal_name).GetIntVal();
    }

    public static int GetIntStatVal(EStats stat)
    {
        return GetStatEntry(GetStatInternalName(stat)).GetIntVal();
    }

    public static float GetFloatStatVal(string internal_name)
    {
        return GetStatEntry(internal_name).GetFloatVal();
    }

    public static float GetFloatStatVal(EStats stat)
    {
        return GetStatEntry(GetStatInternalName(stat)).GetFloatVal();
    }

    public static int GetStatsCount()
    {
        return s_GameStatsList.Count;
    }

    /// <summary>
    /// idx must be between 0 and GetStatsCount() - 1, or the list indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string GetStatIntNameForIdx(int idx)
    {
        return s_GameStatsList[idx].GetIntName();
    }

    public static string GetStatValStrForIdx(int idx)
    {
        return s_GameStatsList[idx].GetStringVal();
    }

    /// <summary>
    /// Linear search that returns the first entry with that internal name, or null if none matches.
    /// </summary>
    public static CStatEntry GetStatEntry(string internal_name)
    {
        for (int s = 0; s < s_GameStatsList.Count; s++)
        {
            if (s_GameStatsList[s].GetIntName() == internal_name)
            {
                return s_GameStatsList[s];
            }
        }

        return null;
    }

    public static void LogAllStats()
    {
        foreach (CStatEntry stat in s_GameStatsList)
        {
            Debug.Log(stat.GetNameAndVal());
        }
    }

    /// <summary>
    /// The name, value and gain column builders apply the same type and visibility filter over the
    /// same list, so their lines pair up row by row; "[-]" closes the color tag opened in front of
    /// each row.
    /// </summary>
    public static string GetFormatedStatNameColumn(EGameStatType type)
    {
        string outputStr = string.Empty;

        foreach (CStatEntry stat in s_GameStatsList)
        {
            if (stat.GetStatType() == type && stat.CanBeShown())
            {
                outputStr = outputStr + stat.GetListColor() + stat.GetName() + "[-]\n";
            }
        }
        return outputStr;
    }

    public static string GetFormatedStatValColumn(EGameStatType type)
    {
        string outputStr = string.Empty;

        foreach (CStatEntry stat in s_GameStatsList)
        {
            if (stat.GetStatType() == type && stat.CanBeShown())
            {
                // Values use advanced formatting, so time played goes through CTools, and each
                // value is followed by the entry's suffix, such as "%".
                outputStr = outputStr + stat.GetListColor() + stat.GetStringVal(true) + stat.GetSpecString() + "[-]\n";
            }
        }
        return outputStr;
    }

    public static string GetFormatedStatGainColumn(EGameStatType type)
    {
        string outputStr = string.Empty;

        foreach (CStatEntry stat in s_GameStatsList)
        {
            if (stat.GetStatType() == type && stat.CanBeShown())
            {
                // XP shown is gain times the stored integer, e.g. gain 5 with value 3 shows "(XP:
                // 15)"; a zero product still emits a newline to keep rows aligned.
                if (CExperiencePoints.GetXPGain(stat.GetStat()) * stat.GetIntVal() > 0)
                {
                    outputStr += "[dd5555](XP: " + (int)(CExperiencePoints.GetXPGain(stat.GetStat()) * stat.GetIntVal()) + ")[-]\n";
                }
                else
                {
                    outputStr += "\n";
                }
            }
        }
        return outputStr;
    }

    /// <summary>
    /// Writes a saved text value into every entry with the matching name, replacing rather than
    /// adding; an unknown name changes nothing.
    /// </summary>
    public static void RestoreStatFromString(string internalName, string strVal)
    {
        foreach (CStatEntry stat in s_GameStatsList)
        {
            if (stat.GetIntName() == internalName)
            {
                switch (stat.GetStatValType())
                {
                    case EGameStatValType.BOOL:
                        // Only the exact lowercase text "true" gives true; anything else stores
                        // false.
                        stat.StoreBool((strVal == "true" ? true : false));
                        break;
                    case EGameStatValType.FLOAT:
                        float floatVal = 0;
                        // Commas become dots and parsing is culture-invariant, so "1,5" and "1.5"
                        // both restore as 1.5; a failed parse stores 0 because TryParse sets the
                        // out value to 0.
                        float.TryParse(strVal.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatVal);
                        stat.StoreFloat(floatVal, false);
                        break;
                    case EGameStatValType.INT:
                        int intVal = 0;
                        // Parses with the current culture; unparseable text stores 0.
                        int.TryParse(strVal, out intVal);
                        stat.StoreInt(intVal, false);
                        break;
                    case EGameStatValType.STRING:
                        stat.StoreString(strVal, false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Extended bootcamp levels report only the temporary level XP; other levels sum gain times
    /// integer value over every entry, hidden ones included, then add objective XP and temporary
    /// level XP.
    /// </summary>
    public static int GetXPAcquiredInLvl()
    {
        int xp = 0;

        if (CLevelInit.IsLevelExtendedBootcamp())
        {
            return CExperiencePoints.GetTempLevelXP();
        }

        foreach (CStatEntry stat in s_GameStatsList)
        {
            // Float entries count only through their integer slot, which StoreValue never writes
            // for them.
            xp += CExperiencePoints.GetXPGain(stat.GetStat()) * stat.GetIntVal();
        }

        return xp + CExperiencePoints.GetXPForCompletedObjectives() + CExperiencePoints.GetTempLevelXP();
    }

    /// <summary>
    /// Credits found is hidden from the columns but still tracked; this throws if the list has not
    /// been populated.
    /// </summary>
    public static int GetCreditsAcquiredInLvl()
    {
        return GetStatEntry(GetStatInternalName(EStats.CREDITS_FOUND)).GetIntVal();
    }
}
