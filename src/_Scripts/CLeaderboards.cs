/*
 * Maps each mission-time leaderboard enum value to the identifier the active game service expects,
 * and forwards submitted times or scores through CGameServicesAbstraction. A static constructor
 * fills three lookup tables, one per service, before any member is first used. The Google Play
 * table gets one of two identifier sets, chosen by the Android bundle id. ReportTime and
 * ReportScore share the same lookup: they ask CGameServicesAbstraction which service is active and
 * pick the matching table. For any other service they fall back to the enum's own name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ten leaderboards, five per campaign; NOTDEF has no entry in any of the three tables below.
/// </summary>
public enum ELeaderboardName
{
    MISSIONTIME_C1_L1,
    MISSIONTIME_C1_L2,
    MISSIONTIME_C1_L3,
    MISSIONTIME_C1_L4,
    MISSIONTIME_C1_L5,
    MISSIONTIME_C2_L1,
    MISSIONTIME_C2_L2,
    MISSIONTIME_C2_L3,
    MISSIONTIME_C2_L4,
    MISSIONTIME_C2_L5,
    NOTDEF
}

public class CLeaderboards : MonoBehaviour 
{
    /// <summary>
    /// Keyed by leaderboard enum; read by ReportTime and ReportScore when the Android service is
    /// active.
    /// </summary>
    static Dictionary<ELeaderboardName, string> s_GooglePlayTranslationIds = new Dictionary<ELeaderboardName, string>();
    /// <summary>
    /// Game Center identifiers, which here equal the enum member names.
    /// </summary>
    static Dictionary<ELeaderboardName, string> s_IOSGCTranslationIds = new Dictionary<ELeaderboardName, string>();
    /// <summary>
    /// Steam boards are addressed by their display names.
    /// </summary>
    static Dictionary<ELeaderboardName, string> s_SteamTranslationIds = new Dictionary<ELeaderboardName, string>();

    // Use this for initialization
	static CLeaderboards()
    {
        // The bundle id is read once, when the static constructor runs before the class is first
        // used, so a later change to it does not switch the Google Play set.
        if (CLevelInit.androidBundleId == "com.telvirix.at")
        {
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L1, "GOOGLE_PLAY_LEADERBOARD_ID_A_C1_L1");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L2, "GOOGLE_PLAY_LEADERBOARD_ID_A_C1_L2");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L3, "GOOGLE_PLAY_LEADERBOARD_ID_A_C1_L3");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L4, "GOOGLE_PLAY_LEADERBOARD_ID_A_C1_L4");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L5, "GOOGLE_PLAY_LEADERBOARD_ID_A_C1_L5");

            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L1, "GOOGLE_PLAY_LEADERBOARD_ID_A_C2_L1");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L2, "GOOGLE_PLAY_LEADERBOARD_ID_A_C2_L2");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L3, "GOOGLE_PLAY_LEADERBOARD_ID_A_C2_L3");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L4, "GOOGLE_PLAY_LEADERBOARD_ID_A_C2_L4");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L5, "GOOGLE_PLAY_LEADERBOARD_ID_A_C2_L5");
        }
        else
        {
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L1, "GOOGLE_PLAY_LEADERBOARD_ID_B_C1_L1");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L2, "GOOGLE_PLAY_LEADERBOARD_ID_B_C1_L2");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L3, "GOOGLE_PLAY_LEADERBOARD_ID_B_C1_L3");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L4, "GOOGLE_PLAY_LEADERBOARD_ID_B_C1_L4");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L5, "GOOGLE_PLAY_LEADERBOARD_ID_B_C1_L5");

            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L1, "GOOGLE_PLAY_LEADERBOARD_ID_B_C2_L1");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L2, "GOOGLE_PLAY_LEADERBOARD_ID_B_C2_L2");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L3, "GOOGLE_PLAY_LEADERBOARD_ID_B_C2_L3");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L4, "GOOGLE_PLAY_LEADERBOARD_ID_B_C2_L4");
            s_GooglePlayTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L5, "GOOGLE_PLAY_LEADERBOARD_ID_B_C2_L5");
        }

        // Steam entries use Roman numerals, e.g. MISSIONTIME_C2_L3 becomes "Time: Campaign II -
        // Mission III".
        s_SteamTranslationIds = new Dictionary<ELeaderboardName, string>();
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L1, "Time: Campaign I - Mission I");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L2, "Time: Campaign I - Mission II");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L3, "Time: Campaign I - Mission III");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L4, "Time: Campaign I - Mission IV");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L5, "Time: Campaign I - Mission V");

        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L1, "Time: Campaign II - Mission I");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L2, "Time: Campaign II - Mission II");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L3, "Time: Campaign II - Mission III");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L4, "Time: Campaign II - Mission IV");
        s_SteamTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L5, "Time: Campaign II - Mission V");

        s_IOSGCTranslationIds = new Dictionary<ELeaderboardName, string>();
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L1, "MISSIONTIME_C1_L1");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L2, "MISSIONTIME_C1_L2");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L3, "MISSIONTIME_C1_L3");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L4, "MISSIONTIME_C1_L4");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C1_L5, "MISSIONTIME_C1_L5");

        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L1, "MISSIONTIME_C2_L1");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L2, "MISSIONTIME_C2_L2");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L3, "MISSIONTIME_C2_L3");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L4, "MISSIONTIME_C2_L4");
        s_IOSGCTranslationIds.Add(ELeaderboardName.MISSIONTIME_C2_L5, "MISSIONTIME_C2_L5");
    }

    /// <summary>
    /// Resolves the service-specific id and submits the time in milliseconds; e.g.
    /// MISSIONTIME_C1_L2 on Steam goes out as "Time: Campaign I - Mission II", while on an unlisted
    /// service it goes out as "MISSIONTIME_C1_L2".
    /// </summary>
    public static void ReportTime(ELeaderboardName leaderboardName, long timeInMiliseconds)
    {
        // Default id, used when the active service matches none of the cases below.
        string leaderboardId = leaderboardName.ToString();

        // The service name is queried on every call, so the table follows whichever service is
        // active at report time.
        switch (CGameServicesAbstraction.GetServicesName()) 
        {
            case EGameServicesName.ANDROID:
                // The dictionary indexer throws KeyNotFoundException for a name without an entry,
                // such as NOTDEF.
                leaderboardId = s_GooglePlayTranslationIds[leaderboardName];
                break;
            case EGameServicesName.STEAM:
                leaderboardId = s_SteamTranslationIds[leaderboardName];
                break;
            case EGameServicesName.IOS:
                leaderboardId = s_IOSGCTranslationIds[leaderboardName];
                break;
        }

        CGameServicesAbstraction.SubmitLeaderboardTime(leaderboardId, timeInMiliseconds);
    }

    /// <summary>
    /// Same lookup as ReportTime, but submits through the score call instead of the time call.
    /// </summary>
    public static void ReportScore(ELeaderboardName leaderboardName, long score) 
    {
        string leaderboardId = leaderboardName.ToString();

        switch (CGameServicesAbstraction.GetServicesName()) 
        {
            case EGameServicesName.ANDROID:
                leaderboardId = s_GooglePlayTranslationIds[leaderboardName];
                break;
            case EGameServicesName.STEAM:
                leaderboardId = s_SteamTranslationIds[leaderboardName];
                break;
            case EGameServicesName.IOS:
                leaderboardId = s_IOSGCTranslationIds[leaderboardName];
                break;
        }

        CGameServicesAbstraction.SubmitLeaderboardScore(leaderboardId, score);
    }

}
