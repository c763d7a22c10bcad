/*
 * Sends gameplay events to two analytics backends, the GoogleAnalytics instance and
 * DeltaDnaAnalytics, each gated by a static flag that StartSession sets and EndSession clears. The
 * generic LogEvent overloads turn their arguments into a string dictionary and pass it to both
 * backends. LogEvent_GoogleAnalytics is the path for GoogleAnalytics alone; the public helpers
 * call it and also call a matching DeltaDnaAnalytics report method. Any event logged while a
 * service's flag is off is dropped with no message.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CAnalytics
{
    const string c_GoogleKey = "UA-XXXXXXXX-X";

    static bool s_GoogleStarted = false;
    static bool s_DeltaDnaStarted = false;

    public static void StartSession(EAnalyticsService service)
    {
        // Only a local area network connection starts a service; on carrier data or no connection
        // the flags stay false and every later event is skipped.
        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return;
        }

        switch (service)
        {
            // Only the flag is set here; LogEvent also needs GoogleAnalytics.instance to exist.
            case EAnalyticsService.GOOGLE:          s_GoogleStarted = true; break;
            case EAnalyticsService.DELTADNA:
                DeltaDnaAnalytics.RequestInstance();
                s_DeltaDnaStarted = true;
                Debug.Log("CAnalytics: started service: DeltaDNA");
                break;
            default: break;
        }
    }

    /// <summary>
    /// Ending has no reachability check, so it always clears the flag and discards the DeltaDNA
    /// instance.
    /// </summary>
    public static void EndSession(EAnalyticsService service)
    {
        switch (service)
        {
            case EAnalyticsService.GOOGLE:          s_GoogleStarted = false; break;
            case EAnalyticsService.DELTADNA:
                DeltaDnaAnalytics.DiscardInstance();
                s_DeltaDnaStarted = false;
                break;
            default: break;
        }
    }

    public static void LogEvent(EAnalyticsEvent eventType, Dictionary<string, string> attributes)
    {
        // attributes must not be null, since Count is read here before any check.
        bool hasAttributes = (attributes.Count > 0);

        // GoogleAnalytics
        if (GoogleAnalytics.instance && s_GoogleStarted)
        {
            GALevel level = new GALevel();
            // A new GALevel is queued before the events on every call.
            GoogleAnalytics.instance.Add(level);
            
            if (!hasAttributes)
            {
                // With no attributes one event with an empty label is sent; otherwise one event
                // per key and value pair.
                GAEvent e = new GAEvent(eventType.ToString(), string.Empty);
                GoogleAnalytics.instance.Add(e);
            }
            else
            {
                foreach (KeyValuePair<string, string> attr in attributes)
                {
                    GAEvent e = new GAEvent(eventType.ToString(), attr.Key, attr.Value);
                    GoogleAnalytics.instance.Add(e);
                }
            }

            // Sends everything queued in this call.
            GoogleAnalytics.instance.Dispatch();
        }
        
        // DeltaDNA
        if (DeltaDnaAnalytics.Ready() && s_DeltaDnaStarted)
        {
            Debug.Log("CAnalytics: sending event to DeltaDNA: "+eventType);
            DeltaDnaAnalytics.RecordEvent(eventType, attributes);
        }
    }

    /// <summary>
    /// An empty string means no attribute. A name without a value makes only the names array, and
    /// the next overload then sends the event with no attributes at all.
    /// </summary>
    public static void LogEvent(EAnalyticsEvent eventType, string attributeName = "", string attributeValue = "")
    {
        string[] attrNames = null;
        if (attributeName != string.Empty)
        {
            attrNames = new string[] { attributeName };
        }
        string[] attrValues = null;
        if (attributeValue != string.Empty)
        {
            attrValues = new string[] { attributeValue };
        }

        LogEvent(eventType, attrNames, attrValues);
    }

    public static void LogEvent(EAnalyticsEvent eventType, string[] attributeNames=null, string[] attributeValues=null)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if (attributeNames != null && attributeValues != null)
        {
            // A length mismatch discards the whole event, not just the extra entries.
            if (attributeNames.Length != attributeValues.Length)
            {
                Debug.LogError("CAnalytics.LogEvent(): lengths of attributesNames and attributesValues differ! (event discarded)");
                return;
            }
            for (int i = 0; i < attributeNames.Length; ++i)
            {
                // Dictionary.Add throws on a duplicate name.
                dictionary.Add(attributeNames[i], attributeValues[i]);
            }
        }
        // With either array null the dictionary is empty, which LogEvent turns into one unlabelled
        // event.
        LogEvent(eventType, dictionary);
    }

    public static void LogEvent_GoogleAnalytics(string eventName, Dictionary<string, string> attribs = null)
    {
        if (GoogleAnalytics.instance && s_GoogleStarted)
        {
            GALevel level = new GALevel();
            GoogleAnalytics.instance.Add(level);

            // Only null gives the single unlabelled event; an empty dictionary queues the level
            // and dispatches with no event.
            if (attribs == null)
            {
                GAEvent e = new GAEvent(eventName, string.Empty);
                GoogleAnalytics.instance.Add(e);
            }
            else
            {
                foreach (KeyValuePair<string, string> attr in attribs)
                {
                    GAEvent ev = new GAEvent(eventName, attr.Key, attr.Value);
                    GoogleAnalytics.instance.Add(ev);
                }
            }

            GoogleAnalytics.instance.Dispatch();
        }
    }


#region PUBLIC INTERFACE
    // see https://developers.google.com/analytics/devguides/collection/analyticsjs/methods-reference
    //  and https://developers.google.com/analytics/devguides/collection/analyticsjs/events

    public static void LogEvent_LevelStarted(int campaignIdx, int levelIdx, bool isGeneratedMission, string generatedMissionType, string appLevelName)
    {
        // GoogleAnalytics
        // make the event name
        string eventName = EAnalyticsEvent.LEVEL_STARTED.ToString();
        // Only the event name goes to GoogleAnalytics; the indices and generated-mission flag go
        // only to DeltaDNA.
        LogEvent_GoogleAnalytics(eventName);
        
        // These helpers check only the started flag, not DeltaDnaAnalytics.Ready().
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportMissionStarted(campaignIdx, levelIdx, isGeneratedMission);
        }
    }
    public static void LogEvent_LevelContinued(int campaignIdx, int levelIdx, bool isGeneratedMission, string generatedMissionType, string appLevelName)
    {
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportMissionContinued(campaignIdx, levelIdx, isGeneratedMission);
        }
    }

    public static void LogEvent_LevelFailed(int campaignIdx, int missionIdx, float missionTime, bool wasGeneratedMission, string reason)
    {
        // GoogleAnalytics
        string eventName = EAnalyticsEvent.LEVEL_FAILED.ToString();
        LogEvent_GoogleAnalytics(eventName);
        string eventNameTime = EAnalyticsEvent.LEVEL_FAILED_TIME.ToString();
        Dictionary<string, string> dataTime = new Dictionary<string, string>();
        // The time is sent as float.ToString(), so its format follows the current culture.
        dataTime.Add("Time played", missionTime.ToString());
        // A failed level sends two GoogleAnalytics events: the bare failure and the time played.
        LogEvent_GoogleAnalytics(eventNameTime, dataTime);
        
        // DeltaDna
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportMissionFailed(campaignIdx, missionIdx, missionTime, wasGeneratedMission, reason);
        }
    }

    public static void LogEvent_LevelFinished(int campaignIdx, int missionIdx, float missionTime, bool wasGeneratedMission)
    {
        // GoogleAnalytics
        string eventName = EAnalyticsEvent.LEVEL_FINISHED.ToString();
        LogEvent_GoogleAnalytics(eventName);
        string eventNameTime = EAnalyticsEvent.LEVEL_FINISHED_TIME.ToString();
        Dictionary<string, string> dataTime = new Dictionary<string, string>();
        dataTime.Add("Time played", missionTime.ToString());
        // A finished level likewise sends the bare event and then the time played.
        LogEvent_GoogleAnalytics(eventNameTime, dataTime);
        
        // DeltaDNA
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportMissionCompleted(campaignIdx, missionIdx, missionTime, wasGeneratedMission);
        }
    }

    public static void LogEvent_ObjectiveCompleted(int campaignIdx, int levelIdx, bool isGenerated, string objectiveName)
    {
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportObjectiveCompleted(campaignIdx, levelIdx, isGenerated, objectiveName);
        }
    }
    public static void LogEvent_ObjectiveFailed(int campaignIdx, int levelIdx, bool isGenerated, string objectiveName)
    {
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportObjectiveFailed(campaignIdx, levelIdx, isGenerated, objectiveName);
        }
    }


    public static void LogEvent_ArmoryEntered()
    {
        string eventName = EAnalyticsEvent.ARMORY_ENTERED.ToString();
        LogEvent_GoogleAnalytics(eventName);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportArmoryEntered();
        }
    }
    public static void LogEvent_TeamEntered()
    {
        string eventName = EAnalyticsEvent.TEAM_ENTERED.ToString();
        LogEvent_GoogleAnalytics(eventName);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportTeamEntered();
        }
    }
    public static void LogEvent_CreditsEntered()
    {
        string eventName = EAnalyticsEvent.CREDITS_ENTERED.ToString();
        LogEvent_GoogleAnalytics(eventName);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportCreditsEntered();
        }
    }
    public static void LogEvent_ItemBought(string itemName, int cost)
    {
        string eventName = EAnalyticsEvent.UPGRADE_BOUGHT.ToString();
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // The attribute key tells these purchases apart from the upgrade and credits events, which
        // use the same event name.
        dict["item bought"] = itemName;
        LogEvent_GoogleAnalytics(eventName, dict);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportItemBought(itemName, cost);
        }
    }
    public static void LogEvent_UpgradeBought(string itemName, int cost)
    {
        string eventName = EAnalyticsEvent.UPGRADE_BOUGHT.ToString();
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["upgrade bought"] = itemName;
        LogEvent_GoogleAnalytics(eventName, dict);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportUpgradeBought(itemName, cost);
        }
    }
    public static void LogEvent_CreditsSpent(int amount)
    {
        string eventName = EAnalyticsEvent.UPGRADE_BOUGHT.ToString();
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["credits amount"] = amount.ToString();
        LogEvent_GoogleAnalytics(eventName, dict);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportCreditsSpent(amount);
        }
    }

    public static void LogEvent_SkillRaised (string skillName, int amount, int newValue)
    {
        string eventName = EAnalyticsEvent.SKILL_RAISED.ToString ();
        Dictionary<string, string> dict = new Dictionary<string, string> ();
        // Only the skill name goes to GoogleAnalytics; the amount and new value go only to
        // DeltaDNA.
        dict ["Skill"] = skillName;

        LogEvent_GoogleAnalytics (eventName, dict);

        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportSkillRaised (skillName, amount, newValue);
        }
    }

    public static void LogEvent_SkillsReset ()
    {
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportSkillsReset ();
        }
    }

    public static void LogEvent_AchievementAwarded(int campaignIdx, int levelIdx, bool isMissionGenerated, CAchievements.EAchievement achievement)
    {
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportAchievementAwarded(campaignIdx, levelIdx, isMissionGenerated, achievement);
        }
    }

    public static void LogEvent_InternalError(string message)
    {
        if (s_DeltaDnaStarted)
        {
            DeltaDnaAnalytics.ReportInternalError(message);
        }
    }
#endregion
}
