/*
 * Registers each achievement with the number of steps it takes and maps each one to a Google Play
 * id, all in the static constructor, so the tables are filled before the first report.
 * AchievementEventActivated is the single entry point: it reads an achievement's step count and
 * turns it into a per-step percentage. It then picks the id form that the active game-services
 * backend expects, logs campaign-related awards to analytics, and forwards the result to
 * CGameServicesAbstraction.SetAchievement. Every enum value must be present in both the step table
 * and the Google Play table, because lookups use the indexer, which throws KeyNotFoundException on
 * a missing key.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------//
public class CAchievements : MonoBehaviour
{    
	/// <summary>
	/// The names double as the id string sent when the active services are neither Android nor iOS,
	/// so renaming a value changes what is reported on such backends.
	/// </summary>
	public enum EAchievement
	{
		//INTERNAL ACHIEVEMENT IDs (true, no spelling errors)
		BOOTCAMP_FINISHED,
		CAMPAIGN_1_FINISHED,
		CAMPAIGN_2_FINISHED,

		MISSION_DONE_NO_SHOOTING,
		
		MULTIKILL_GRENADE,
		MULTIKILL_MINE,
		MULTIHIT_FLASH,

		MINE_KILL,
		REMOTE_MINE_KILL,

		MEDIC,
		MASTER_MEDIC,
		ASSASSIN,
		MASTER_ASSASSIN,
		KILLER,
		MASTER_KILLER,
		UBER_MASTER_KILLER,

		LOOTER,
		SNIPER_LOVER,
		SHOTGUN_LOVER,
		GRENADE_LOVER,
		
        HOSTAGES_SAVED_C1L5,
        COMM_DESTROYED_C1L3
	}

	/// <summary>
	/// Entry pairing an achievement with the number of steps needed to unlock it; the constructor
	/// starts it at zero steps and not completed.
	/// </summary>
	private struct TAchievement
	{
		public EAchievement achievement;
		/// <summary>
		/// Must be at least 1: AchievementEventActivated divides 1 by it, and any value above 1
		/// makes the achievement incremental.
		/// </summary>
		public int stepsToComplete;
		public int stepsCompleted;
		public bool completed;

		public TAchievement(EAchievement achievement, int stepsToComplete)
		{
			this.achievement = achievement;
			this.stepsToComplete = stepsToComplete;
			this.stepsCompleted = 0;
			this.completed = false;
		}

	}

    //---------------------------------------------------------------------------//
    static Dictionary<EAchievement, TAchievement>   s_AchievementDict;
	//index translation
	static Dictionary<EAchievement, string> s_GooglePlayTranslationIds;
    static Dictionary<EAchievement, string> s_IOSPlayTranslationIds;


    /// <summary>
    /// Runs once, the first time the class is used, so CLevelInit.androidBundleId is read at that
    /// moment and a later change to it does not switch the id set.
    /// </summary>
    static CAchievements()
	{
        s_AchievementDict = new Dictionary<EAchievement, TAchievement>();

		// A count of 1 unlocks in a single report, and larger counts are reported in equal
		// increments; for example, MINE_KILL at 5 sends 20 percent per event.
		AddAchievementToDict(EAchievement.BOOTCAMP_FINISHED, 1);
		AddAchievementToDict(EAchievement.CAMPAIGN_1_FINISHED, 1);
		AddAchievementToDict(EAchievement.CAMPAIGN_2_FINISHED, 1);

		AddAchievementToDict(EAchievement.MISSION_DONE_NO_SHOOTING, 1);

		AddAchievementToDict(EAchievement.MULTIKILL_GRENADE, 1);
		AddAchievementToDict(EAchievement.MULTIKILL_MINE, 1);
		AddAchievementToDict(EAchievement.MULTIHIT_FLASH, 1);
		
		AddAchievementToDict(EAchievement.MINE_KILL, 5);
		AddAchievementToDict(EAchievement.REMOTE_MINE_KILL, 5);
		
		AddAchievementToDict(EAchievement.MEDIC, 10);
		AddAchievementToDict(EAchievement.MASTER_MEDIC, 50);
		AddAchievementToDict(EAchievement.ASSASSIN, 10);
		AddAchievementToDict(EAchievement.MASTER_ASSASSIN, 25);
		
		AddAchievementToDict(EAchievement.KILLER, 25);
		AddAchievementToDict(EAchievement.MASTER_KILLER, 50);
		AddAchievementToDict(EAchievement.UBER_MASTER_KILLER, 100);
		
		AddAchievementToDict(EAchievement.LOOTER, 15);
		AddAchievementToDict(EAchievement.SNIPER_LOVER, 25);
		AddAchievementToDict(EAchievement.SHOTGUN_LOVER, 25);
        AddAchievementToDict(EAchievement.GRENADE_LOVER, 25);

        AddAchievementToDict(EAchievement.HOSTAGES_SAVED_C1L5, 1);
        AddAchievementToDict(EAchievement.COMM_DESTROYED_C1L3, 1);

        s_GooglePlayTranslationIds = new Dictionary<EAchievement, string>();
        s_IOSPlayTranslationIds = new Dictionary<EAchievement, string>();

        // Chooses between two complete sets of Google Play ids, one when the Android bundle id
        // equals the compared value and the other for any other bundle id; both sets cover all 22
        // achievements, so lookups succeed whichever set is chosen.
        if (CLevelInit.androidBundleId == "com.telvirix.at")
        {
            //the real keys from Google Play Games
            s_GooglePlayTranslationIds.Add(EAchievement.BOOTCAMP_FINISHED, "YOUR_GPG_ACHIEVEMENT_ID_A01");
            s_GooglePlayTranslationIds.Add(EAchievement.CAMPAIGN_1_FINISHED, "YOUR_GPG_ACHIEVEMENT_ID_A02");
            s_GooglePlayTranslationIds.Add(EAchievement.CAMPAIGN_2_FINISHED, "YOUR_GPG_ACHIEVEMENT_ID_A03");
		
            s_GooglePlayTranslationIds.Add(EAchievement.MISSION_DONE_NO_SHOOTING, "YOUR_GPG_ACHIEVEMENT_ID_A04");
		
            s_GooglePlayTranslationIds.Add(EAchievement.MULTIKILL_GRENADE, "YOUR_GPG_ACHIEVEMENT_ID_A05");
            s_GooglePlayTranslationIds.Add(EAchievement.MULTIKILL_MINE, "YOUR_GPG_ACHIEVEMENT_ID_A06");
            s_GooglePlayTranslationIds.Add(EAchievement.MULTIHIT_FLASH, "YOUR_GPG_ACHIEVEMENT_ID_A07");
            
            s_GooglePlayTranslationIds.Add(EAchievement.MINE_KILL, "YOUR_GPG_ACHIEVEMENT_ID_A08");
            s_GooglePlayTranslationIds.Add(EAchievement.REMOTE_MINE_KILL, "YOUR_GPG_ACHIEVEMENT_ID_A09");
            
            s_GooglePlayTranslationIds.Add(EAchievement.MEDIC, "YOUR_GPG_ACHIEVEMENT_ID_A10");
            s_GooglePlayTranslationIds.Add(EAchievement.MASTER_MEDIC, "YOUR_GPG_ACHIEVEMENT_ID_A11");
            s_GooglePlayTranslationIds.Add(EAchievement.ASSASSIN, "YOUR_GPG_ACHIEVEMENT_ID_A12");
            s_GooglePlayTranslationIds.Add(EAchievement.MASTER_ASSASSIN, "YOUR_GPG_ACHIEVEMENT_ID_A13");
            
            s_GooglePlayTranslationIds.Add(EAchievement.KILLER, "YOUR_GPG_ACHIEVEMENT_ID_A14");
            s_GooglePlayTranslationIds.Add(EAchievement.MASTER_KILLER, "YOUR_GPG_ACHIEVEMENT_ID_A15");
            s_GooglePlayTranslationIds.Add(EAchievement.UBER_MASTER_KILLER, "YOUR_GPG_ACHIEVEMENT_ID_A16");
            
            s_GooglePlayTranslationIds.Add(EAchievement.LOOTER, "YOUR_GPG_ACHIEVEMENT_ID_A17");
            s_GooglePlayTranslationIds.Add(EAchievement.SNIPER_LOVER, "YOUR_GPG_ACHIEVEMENT_ID_A18");
            s_GooglePlayTranslationIds.Add(EAchievement.SHOTGUN_LOVER, "YOUR_GPG_ACHIEVEMENT_ID_A19");
            s_GooglePlayTranslationIds.Add(EAchievement.GRENADE_LOVER, "YOUR_GPG_ACHIEVEMENT_ID_A20");

            s_GooglePlayTranslationIds.Add(EAchievement.HOSTAGES_SAVED_C1L5, "YOUR_GPG_ACHIEVEMENT_ID_A21");
            s_GooglePlayTranslationIds.Add(EAchievement.COMM_DESTROYED_C1L3, "YOUR_GPG_ACHIEVEMENT_ID_A22");

        }
        else    //com.rennotra.iosbigbags
        {
            s_GooglePlayTranslationIds.Add(EAchievement.BOOTCAMP_FINISHED, "YOUR_GPG_ACHIEVEMENT_ID_B01");
            s_GooglePlayTranslationIds.Add(EAchievement.CAMPAIGN_1_FINISHED, "YOUR_GPG_ACHIEVEMENT_ID_B02");
            s_GooglePlayTranslationIds.Add(EAchievement.CAMPAIGN_2_FINISHED, "YOUR_GPG_ACHIEVEMENT_ID_B03");
		
            s_GooglePlayTranslationIds.Add(EAchievement.MISSION_DONE_NO_SHOOTING, "YOUR_GPG_ACHIEVEMENT_ID_B04");
		
            s_GooglePlayTranslationIds.Add(EAchievement.MULTIKILL_GRENADE, "YOUR_GPG_ACHIEVEMENT_ID_B05");
            s_GooglePlayTranslationIds.Add(EAchievement.MULTIKILL_MINE, "YOUR_GPG_ACHIEVEMENT_ID_B06");
            s_GooglePlayTranslationIds.Add(EAchievement.MULTIHIT_FLASH, "YOUR_GPG_ACHIEVEMENT_ID_B07");
            
            s_GooglePlayTranslationIds.Add(EAchievement.MINE_KILL, "YOUR_GPG_ACHIEVEMENT_ID_B08");
            s_GooglePlayTranslationIds.Add(EAchievement.REMOTE_MINE_KILL, "YOUR_GPG_ACHIEVEMENT_ID_B09");
            
            s_GooglePlayTranslationIds.Add(EAchievement.MEDIC, "YOUR_GPG_ACHIEVEMENT_ID_B10");
            s_GooglePlayTranslationIds.Add(EAchievement.MASTER_MEDIC, "YOUR_GPG_ACHIEVEMENT_ID_B11");
            s_GooglePlayTranslationIds.Add(EAchievement.ASSASSIN, "YOUR_GPG_ACHIEVEMENT_ID_B12");
            s_GooglePlayTranslationIds.Add(EAchievement.MASTER_ASSASSIN, "YOUR_GPG_ACHIEVEMENT_ID_B13");
            
            s_GooglePlayTranslationIds.Add(EAchievement.KILLER, "YOUR_GPG_ACHIEVEMENT_ID_B14");
            s_GooglePlayTranslationIds.Add(EAchievement.MASTER_KILLER, "YOUR_GPG_ACHIEVEMENT_ID_B15");
            s_GooglePlayTranslationIds.Add(EAchievement.UBER_MASTER_KILLER, "YOUR_GPG_ACHIEVEMENT_ID_B16");
            
            s_GooglePlayTranslationIds.Add(EAchievement.LOOTER, "YOUR_GPG_ACHIEVEMENT_ID_B17");
            s_GooglePlayTranslationIds.Add(EAchievement.SNIPER_LOVER, "YOUR_GPG_ACHIEVEMENT_ID_B18");
            s_GooglePlayTranslationIds.Add(EAchievement.SHOTGUN_LOVER, "YOUR_GPG_ACHIEVEMENT_ID_B19");
            s_GooglePlayTranslationIds.Add(EAchievement.GRENADE_LOVER, "YOUR_GPG_ACHIEVEMENT_ID_B20");

            s_GooglePlayTranslationIds.Add(EAchievement.HOSTAGES_SAVED_C1L5, "YOUR_GPG_ACHIEVEMENT_ID_B21");
            s_GooglePlayTranslationIds.Add(EAchievement.COMM_DESTROYED_C1L3, "YOUR_GPG_ACHIEVEMENT_ID_B22");

        }
	}
    

    
    //---------------------------------------------------------------------------//
    static void AddAchievementToDict(EAchievement achievement, int stepsCount)
    {
        // Dictionary.Add throws ArgumentException if the same achievement is registered twice, so
        // each value may appear only once in the list above.
        s_AchievementDict.Add(achievement, new TAchievement(achievement, stepsCount));
    }

    //---------------------------------------------------------------------------//
	public static void AchievementEventActivated(EAchievement achievement)
    {
		// Throws KeyNotFoundException for an achievement that was not registered in the
		// constructor.
		TAchievement structAchievement = s_AchievementDict[achievement];

		// Single-step achievements are sent as plain unlocks, and anything needing more than one
		// step is sent as incremental.
		bool incremental = (structAchievement.stepsToComplete > 1);
		// The share of the whole achievement that one event represents; for example, MEDIC with 10
		// steps gives 0.1 and BOOTCAMP_FINISHED with 1 step gives 1.0.
		float percentomplete = 1.0f / structAchievement.stepsToComplete; //number of step bellow 100% complete

		// The default id is the enum name, used unchanged when the services are neither Android
		// nor iOS.
		string achievementIndex = achievement.ToString();
		
		//translation
		if (CGameServicesAbstraction.GetServicesName() == EGameServicesName.ANDROID)
		{
			// On Android the Google Play id chosen in the constructor replaces the enum name.
			achievementIndex = s_GooglePlayTranslationIds[achievement];
		}
        else if (CGameServicesAbstraction.GetServicesName() == EGameServicesName.IOS)
        {
            achievementIndex = s_IOSPlayTranslationIds[achievement];
        }

        //analytics - send info about completed campaign - we can simpply use already created achievement events
        if (achievement ==  EAchievement.BOOTCAMP_FINISHED
            || achievement ==  EAchievement.CAMPAIGN_1_FINISHED
            || achievement ==  EAchievement.CAMPAIGN_2_FINISHED
            || achievement == EAchievement.COMM_DESTROYED_C1L3
            || achievement == EAchievement.HOSTAGES_SAVED_C1L5
            )
        {
            // Campaign completions and the two level-specific achievements double as analytics
            // events, tagged with the current campaign, the level and whether the mission is
            // generated; this is logged before the achievement is forwarded.
            CAnalytics.LogEvent_AchievementAwarded(CLevelInit.GetCurrCampaignIdx(), CLevelInit.GetCurrLevelIdx(), CLevelInit.IsGeneratedMission(), achievement);
        }
        
        // The fraction is scaled to a percentage, so MEDIC reports 10 per event and a one-step
        // achievement reports 100 with incremental set to false.
        CGameServicesAbstraction.SetAchievement(achievementIndex, incremental, percentomplete * 100.0f);
    }

}
