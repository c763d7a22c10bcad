using System.Collections.Generic;
using DeltaDNA;

/// <summary>
/// The game's wrapper of the DeltaDNA SDK (used by CAnalytics): starts and stops the SDK and
/// hands it the game's events, each with its parameters.
/// </summary>
public static class DeltaDnaAnalytics
{
    // the SDK, while requested
    static DDNA s_Instance = null;

    //----------------------------------------------------------------------
    // Session
    //----------------------------------------------------------------------

    public static void RequestInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = DDNA.Instance;
            s_Instance.StartSDK();
        }
    }

    public static void DiscardInstance()
    {
        if (s_Instance != null)
        {
            s_Instance.StopSDK();
            s_Instance = null;
        }
    }

    public static bool Ready()
    {
        return s_Instance != null && s_Instance.HasStarted;
    }

    /// <summary>
    /// Hands the event with its parameters to the SDK; dropped while the SDK is not ready.
    /// </summary>
    public static void RecordEvent(EAnalyticsEvent eventType, Dictionary<string, string> eventParams)
    {
        if (!Ready())
        {
            return;
        }

        Dictionary<string, object> sdkParams = new Dictionary<string, object>();
        foreach (KeyValuePair<string, string> param in eventParams)
        {
            sdkParams.Add(param.Key, param.Value);
        }
        s_Instance.RecordEvent(eventType.ToString(), sdkParams);
    }

    //----------------------------------------------------------------------
    // Mission
    //----------------------------------------------------------------------

    public static void ReportMissionStarted(int campaignIdx, int missionIdx, bool isGeneratedMission)
    {
        RecordEvent(EAnalyticsEvent.LEVEL_STARTED, MissionParams(campaignIdx, missionIdx, isGeneratedMission));
    }

    public static void ReportMissionContinued(int campaignIdx, int missionIdx, bool isGeneratedMission)
    {
        RecordEvent(EAnalyticsEvent.LEVEL_CONTINUED, MissionParams(campaignIdx, missionIdx, isGeneratedMission));
    }

    public static void ReportMissionFailed(int campaignIdx, int missionIdx, float missionTime, bool isGeneratedMission, string reason)
    {
        Dictionary<string, string> eventParams = MissionParams(campaignIdx, missionIdx, isGeneratedMission);
        eventParams.Add("missionTime", missionTime.ToString());
        eventParams.Add("reason", reason);
        RecordEvent(EAnalyticsEvent.LEVEL_FAILED, eventParams);
    }

    public static void ReportMissionCompleted(int campaignIdx, int missionIdx, float missionTime, bool isGeneratedMission)
    {
        Dictionary<string, string> eventParams = MissionParams(campaignIdx, missionIdx, isGeneratedMission);
        eventParams.Add("missionTime", missionTime.ToString());
        RecordEvent(EAnalyticsEvent.LEVEL_FINISHED, eventParams);
    }

    public static void ReportObjectiveCompleted(int campaignIdx, int missionIdx, bool isGeneratedMission, string objectiveName)
    {
        Dictionary<string, string> eventParams = MissionParams(campaignIdx, missionIdx, isGeneratedMission);
        eventParams.Add("objectiveName", objectiveName);
        RecordEvent(EAnalyticsEvent.OBJECTIVE_COMPLETED, eventParams);
    }

    public static void ReportObjectiveFailed(int campaignIdx, int missionIdx, bool isGeneratedMission, string objectiveName)
    {
        Dictionary<string, string> eventParams = MissionParams(campaignIdx, missionIdx, isGeneratedMission);
        eventParams.Add("objectiveName", objectiveName);
        RecordEvent(EAnalyticsEvent.OBJECTIVE_FAILED, eventParams);
    }

    public static void ReportAchievementAwarded(int campaignIdx, int missionIdx, bool isGeneratedMission, CAchievements.EAchievement achievement)
    {
        Dictionary<string, string> eventParams = MissionParams(campaignIdx, missionIdx, isGeneratedMission);
        eventParams.Add("achievement", achievement.ToString());
        RecordEvent(EAnalyticsEvent.ACHIEVEMENT_AWARDED, eventParams);
    }

    //----------------------------------------------------------------------
    // Menus, armory, skills
    //----------------------------------------------------------------------

    public static void ReportArmoryEntered()
    {
        RecordEvent(EAnalyticsEvent.ARMORY_ENTERED, new Dictionary<string, string>());
    }

    public static void ReportTeamEntered()
    {
        RecordEvent(EAnalyticsEvent.TEAM_ENTERED, new Dictionary<string, string>());
    }

    public static void ReportCreditsEntered()
    {
        RecordEvent(EAnalyticsEvent.CREDITS_ENTERED, new Dictionary<string, string>());
    }

    public static void ReportItemBought(string itemName, int cost)
    {
        RecordEvent(EAnalyticsEvent.ITEM_BOUGHT, PurchaseParams(itemName, cost));
    }

    public static void ReportUpgradeBought(string itemName, int cost)
    {
        RecordEvent(EAnalyticsEvent.UPGRADE_BOUGHT, PurchaseParams(itemName, cost));
    }

    public static void ReportCreditsSpent(int amount)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("creditsAmount", amount.ToString());
        RecordEvent(EAnalyticsEvent.CREDITS_SPENT, eventParams);
    }

    public static void ReportSkillRaised(string skillName, int amount, int newValue)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("skillName", skillName);
        eventParams.Add("amount", amount.ToString());
        eventParams.Add("newValue", newValue.ToString());
        RecordEvent(EAnalyticsEvent.SKILL_RAISED, eventParams);
    }

    public static void ReportSkillsReset()
    {
        RecordEvent(EAnalyticsEvent.SKILLS_RESET, new Dictionary<string, string>());
    }

    //----------------------------------------------------------------------
    // Errors
    //----------------------------------------------------------------------

    public static void ReportInternalError(string message)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("message", message);
        RecordEvent(EAnalyticsEvent.INTERNAL_ERROR, eventParams);
    }

    //----------------------------------------------------------------------
    // Private
    //----------------------------------------------------------------------

    static Dictionary<string, string> MissionParams(int campaignIdx, int missionIdx, bool isGeneratedMission)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("campaignIdx", campaignIdx.ToString());
        eventParams.Add("missionIdx", missionIdx.ToString());
        eventParams.Add("isGeneratedMission", isGeneratedMission.ToString());
        return eventParams;
    }

    static Dictionary<string, string> PurchaseParams(string itemName, int cost)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("itemName", itemName);
        eventParams.Add("cost", cost.ToString());
        return eventParams;
    }
}
