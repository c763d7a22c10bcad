using UnityEngine;

/**
 * Hierarchy of unlocking: 
 * - LevelUnlockState needs CampaignUnlockState AND LevelUnlockState and LevelGenMissionUnlockState
 * - CampaignUnlockState needs LevelUnlockState
 */
public class CLevelUnlocking : MonoBehaviour {

    public const string CAMPAIGN_UNLOCK_STATE_REGISTRY_KEY = "DefaultPlayer_Prefs_CampaignUnlockState_";
    public const string LEVEL_UNLOCK_STATE_REGISTRY_KEY = "DefaultPlayer_Prefs_LvlUnlockState_";
    public const string GENERATED_LEVEL_UNLOCK_REGISTRY_KEY = "DefaultPlayer_Prefs_LvlGenMissionUnlockState_";

    public const uint LEVELS_PER_CAMPAIGN = 5;
    public const uint CAMPAIGN_COUNT = 2;

    [System.Flags]
    public enum UnlockFlags {
        ALSO_UNLOCK_IN_GENERATOR = 1
    }
    
    /**
     * Initialize the level unlock and campaign unlock states
     * This included the special case that the first mission is always unlcoked
     * breaking apart the individual unlock cases makes the code less readable
     */ 
    public static void InitLevelUnlocking() {
        // fix unlocking sequence if the player updates from old version that had different unlock sequence
        if (IsCampaignUnlocked(1) && !IsCampaignUnlocked(2)) {
            SetCampaignUnlockState(2, true);
            SetLevelUnlockState(2, 1, true);
        }     
        
        // These values are written even though the getters always report campaign 0 and level 0.1
        // as unlocked.
        SetCampaignUnlockState(0, true);
        SetLevelUnlockState(0, 1, true);
    }
    
    public static void UnlockAllMissions() {
        if (CTools.IsDemo()) {
            Debug.LogWarning("cannot lock/unlock missions in demo version");
            return;
        }

        // Campaign 0 is left out here. Its levels are handled below, and only levels 1 and 2 get
        // unlocked.
        for (int i = 1; i <= CAMPAIGN_COUNT; i++) {
            for (int j = 1; j <= LEVELS_PER_CAMPAIGN; j++) {
                UnlockLevel(i, j, UnlockFlags.ALSO_UNLOCK_IN_GENERATOR);
            }
        }

        // the campaign 0, first mission and second mission are ALWAYS unlocked
        UnlockLevel(0, 1);
        // UnlockLevel(0, 1) above returns at once, so this is the call that writes a value.
        UnlockLevel(0, 2);
    }
    
    /// <summary>
    /// In demo mode the campaign and generator setters only log a warning, so only the
    /// SetLevelUnlockState calls here write anything.
    /// </summary>
    public static void SetDemoLockStates() {
        // unlockable by default
        SetCampaignUnlockState(0, true);
        SetCampaignUnlockState(1, false);
        SetCampaignUnlockState(2, false);

        SetLevelUnlockState(1, 1, false);
        SetLevelUnlockState(1, 2, false);
        SetLevelUnlockState(1, 3, false);
        SetLevelUnlockState(1, 4, false);
        SetLevelUnlockState(1, 5, false);

        SetLevelUnlockState(2, 1, false);
        SetLevelUnlockState(2, 2, false);
        SetLevelUnlockState(2, 3, false);
        SetLevelUnlockState(2, 4, false);
        SetLevelUnlockState(2, 5, false);

        SetLevelGenMissionUnlockState(1, 1, false);
        SetLevelGenMissionUnlockState(1, 2, false);
        SetLevelGenMissionUnlockState(1, 3, false);
        SetLevelGenMissionUnlockState(1, 4, false);
        SetLevelGenMissionUnlockState(1, 5, false);

        // enforce campaign and level 1 be unlocked
        SetLevelUnlockState(0, 1, true);
        SetLevelUnlockState(0, 2, false);
    }

    // Mission selection info is used in online mode multiplayer
    public static string GetCampUnlockedMissionsString(int campaignIdx) {
        string campUnlockedMissString = string.Empty;
        for (int i = 0; i < LEVELS_PER_CAMPAIGN; i++) {
            // Writes levels 0 to LEVELS_PER_CAMPAIGN-1, each as "1" or "0" plus a space, e.g. "1 0
            // 0 0 0 ". Position i in the string is level index i, which
            // UnlockCampAndMissFromString relies on.
            campUnlockedMissString += (!IsLevelUnlocked(campaignIdx, i) ? "0" : "1") + " ";
        }
        return campUnlockedMissString;
    }

    // Mission selection info is used in online mode multiplayer
    public static void UnlockCampAndMissFromString(int campaignIdx, string unlockedString) {
        string[] unlockArr = unlockedString.Split(' ');
        // The trailing space makes Split return an extra empty entry, which never equals "1".
        // Entries only ever unlock; a "0" never relocks a level.
        for (int i = 0; i <= LEVELS_PER_CAMPAIGN && i < unlockArr.Length; i++) {
            if (!IsLevelUnlocked(campaignIdx, i) && unlockArr[i] == "1") {
                SetLevelUnlockState(campaignIdx, i, true);
            }
        }

        // The campaign is unlocked from the string only when its level index 0 is unlocked.
        if (!IsCampaignUnlocked(campaignIdx) && IsLevelUnlocked(campaignIdx, 0)) {
            SetCampaignUnlockState(campaignIdx, true);
        }
    }

    private static void SetLevelUnlockState(int campaign_idx, int lvl_idx, bool is_unlocked) {
        // Key example: campaign 2, level 3 gives "DefaultPlayer_Prefs_LvlUnlockState_2_3".
        Registry.StoreBool(LEVEL_UNLOCK_STATE_REGISTRY_KEY + campaign_idx + "_" + lvl_idx, is_unlocked);
    }
    
    public static bool IsCampaignUnlocked(int campaign_idx) {
        if (campaign_idx == 0) {
            return true;
        }
        
        // In the demo every campaign reports as unlocked.
        if (CTools.IsDemo()) {
            return true;
        }
        return Registry.RestoreBool(CAMPAIGN_UNLOCK_STATE_REGISTRY_KEY + campaign_idx, false);
    }
    
    public static bool IsLevelUnlocked(int campaign_idx, int lvl_idx) {
        // Level 0.1 counts as unlocked in every mode, including the demo.
        if (campaign_idx == 0 && lvl_idx == 1) {
            return true;
        }

        // In the demo, the only other level reported as unlocked is 2.4.
        if (CTools.IsDemo()) {
            if (campaign_idx == 2 && lvl_idx == 4) {
                return true;
            }

            return false;
        }

        return Registry.RestoreBool(LEVEL_UNLOCK_STATE_REGISTRY_KEY + campaign_idx + "_" + lvl_idx, false);
    }
    
    public static void UnlockLevel(int campaignIdx, int levelIdx, UnlockFlags flags = 0) {
        // campaign 0 level 1 is already unlocked
        if (campaignIdx == 0 && levelIdx == 1) {
            return;
        }
    
        // Valid campaigns are 0 to CAMPAIGN_COUNT inclusive, so three campaigns. Valid levels are
        // 1 to LEVELS_PER_CAMPAIGN.
        if (campaignIdx < 0 || campaignIdx > CAMPAIGN_COUNT) {
            Debug.LogError("no such campaign (" + campaignIdx + ")");
            return;
        }
        
        if (levelIdx <= 0 || levelIdx > LEVELS_PER_CAMPAIGN) {
            Debug.LogError("no such level (" + campaignIdx + "." + levelIdx + ")");
            return;
        }
        
        if (CTools.IsDemo()) {
            Debug.LogWarning("cannot unlock missions in demo version");
            return;
        }
        
        // Unlocking any level also marks its campaign as unlocked.
        Registry.StoreBool(CAMPAIGN_UNLOCK_STATE_REGISTRY_KEY + campaignIdx, true);
        Registry.StoreBool(LEVEL_UNLOCK_STATE_REGISTRY_KEY + campaignIdx + "_" + levelIdx, true);

        if ((flags & UnlockFlags.ALSO_UNLOCK_IN_GENERATOR) != 0) {
            Registry.StoreBool(GENERATED_LEVEL_UNLOCK_REGISTRY_KEY + campaignIdx + "_" + levelIdx, true);
        }
    }
    
    public static void SetCampaignUnlockState(int campaign_idx, bool is_unlocked) {
        if (CTools.IsDemo()) {
            Debug.LogWarning("cannot lock/unlock campaigns in demo version");
            return;
        }
        
        Registry.StoreBool(CAMPAIGN_UNLOCK_STATE_REGISTRY_KEY + campaign_idx, is_unlocked);
    }

    /**
     * This is used to generate the mission unlock confirmation alert when selecting the generated mission
     * With the demo, this value is sometimes true to fool the game into believing the level is unlocked and to switch to the mission start dialog.
     * When the player starts the mission, an unavailable error message is shown. :)
     */
    public static bool GetLevelGenMissionUnlockState(int campaign_idx, int lvl_idx) {
        if (CTools.IsDemo()) {
            if (campaign_idx == 2 && lvl_idx == 4) {
                return true;
            }
            
            return false;
        }

        bool isUnlocked = Registry.RestoreBool(GENERATED_LEVEL_UNLOCK_REGISTRY_KEY + campaign_idx + "_" + lvl_idx, false);
        return isUnlocked;
    }
    
    public static void SetLevelGenMissionUnlockState(int campaign_idx, int lvl_idx, bool is_unlocked) {
        if (CTools.IsDemo()) {
            Debug.LogWarning("cannot lock/unlock missions in demo version");
            return;
        }
        
        Registry.StoreBool(GENERATED_LEVEL_UNLOCK_REGISTRY_KEY + campaign_idx + "_" + lvl_idx, is_unlocked);
    }
} // end of class CLevelUnlocking
