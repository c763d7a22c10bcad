/*
 * Handles the end of a mission. MissionDone stores the result and applies unlocks, XP, credits,
 * leaderboard time, achievements, analytics and music. GetMissionResultText builds the end report
 * from the stored result and stats. The two share static state: s_LvlWasUnlockedForGenMissions is
 * set by MissionDone and read by GetMissionResultText, so MissionDone must run first for the
 * generated-missions line to appear. s_MissionFailed is written by the report builder, and
 * ResetStaticVars clears all three fields.
 */
using UnityEngine;

public class CMissionState : MonoBehaviour 
{
	public static float s_MissionDuration;
	public static bool s_LvlWasUnlockedForGenMissions = false;	
	public static bool s_MissionFailed = false;

	public static void ResetStaticVars()
	{
		s_MissionFailed = false;
		s_LvlWasUnlockedForGenMissions = false;		
		s_MissionDuration = 0;
	}
	public static void ResetMissionData()
	{
		s_MissionDuration = 0;
	}

	/// <summary>
	/// Only these four WON results count as success; every other result takes the failure path in
	/// MissionDone.
	/// </summary>
	public static bool IsSuccess(EMissionDoneResult result)
	{
		return (result == EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE
					||  result == EMissionDoneResult.WON_MAIN_TARGET_KILLED
		   			||  result == EMissionDoneResult.WON_POSITION_HELD
		   			||	result == EMissionDoneResult.WON_ALL_EXPLOSIVES_DEFUSED);
	}

	public static void MissionDone(EMissionDoneResult result)
	{
		// The result is stored first because GetMissionResultText reads it back through
		// GetMissionDoneState.
		CLevelInit.SetMissionDoneState(result);
		
		bool isExtendedBootcamp = CLevelInit.IsLevelExtendedBootcamp();
		
		CInput.EnableNGUIButtons(true, true);
		// The save is invalidated for both success and failure.
		CSaveGame.InvalidateSave();
		
		int lvlIdx = CLevelInit.GetCurrLevelIdx();
		int campIdx = CLevelInit.GetCurrCampaignIdx();
		
		if (IsSuccess(result))
		{
			// Demo builds skip this unlock, so the flag stays false and the report omits the
			// generated-missions line.
			if (!CTools.IsDemo())
			{
				CLevelUnlocking.UnlockLevel(campIdx, lvlIdx, CLevelUnlocking.UnlockFlags.ALSO_UNLOCK_IN_GENERATOR);
				s_LvlWasUnlockedForGenMissions = true;
			}

			// Acumulate xp
			CExperiencePoints.Add(CExperiencePoints.GetXPForCompletedObjectives());
			if (!isExtendedBootcamp)
			{
				CMissionObjective.AddCreditsForMainObjCompl();
			}

			// Acumulate credits for completing optional objectives
			if (!isExtendedBootcamp)
			{
				CMissionObjective.AddCreditsForOptObjCompl();
			}
			SendTimeToLdrboards(campIdx, lvlIdx);
			// Finishing basic bootcamp unlocks level 1 of campaigns 0, 1 and 2.
			if (CLevelInit.IsLevelBasicBootcamp())
			{
				CAchievements.AchievementEventActivated(CAchievements.EAchievement.BOOTCAMP_FINISHED);
				CLevelUnlocking.UnlockLevel(0, 1, 0);
				CLevelUnlocking.UnlockLevel(1, 1, 0);
				CLevelUnlocking.UnlockLevel(2, 1, 0);
			}
			else if (!CLevelInit.IsLevelExtendedBootcamp())
			{
				// Outside the demo, level indices below 5 unlock the next level; for example,
				// campaign 1 level 3 unlocks level 4. Index 5 instead grants the campaign
				// achievement for campaigns 1 and 2.
				if (lvlIdx < 5 && !CTools.IsDemo())
				{
					CLevelUnlocking.UnlockLevel(campIdx, lvlIdx + 1, 0);
				}
				if (lvlIdx == 5)
				{
					if (campIdx == 1)
					{
						CAchievements.AchievementEventActivated(CAchievements.EAchievement.CAMPAIGN_1_FINISHED);
					}
					else if (campIdx == 2)
					{
						CAchievements.AchievementEventActivated(CAchievements.EAchievement.CAMPAIGN_2_FINISHED);
					}
				}

		
				// Mission accomplished!
				if (CStats.GetIntStatVal(EStats.OPERATORS_TIMES_FIRED) == 0 && CStats.GetIntStatVal(EStats.TERRORISTS_TIMES_FIRED) == 0)
				{
					CAchievements.AchievementEventActivated(CAchievements.EAchievement.MISSION_DONE_NO_SHOOTING);
				}
			}

			//track mission accomplished
			CAnalytics.LogEvent_LevelFinished(CLevelInit.GetCurrCampaignIdx(), 
			                                   CLevelInit.GetCurrLevelIdx(),
			                                   CStats.GetFloatStatVal(EStats.TIME_PLAYED),
			                                   CLevelInit.IsGeneratedMission());
			CMusic.StopJukebox(2.0f);
			CMusic.PlayMissionSuccessTrack();
		}
		else 
		{
			CAnalytics.LogEvent_LevelFailed(CLevelInit.GetCurrCampaignIdx(), 
			                                  CLevelInit.GetCurrLevelIdx(), 
			                                  CStats.GetFloatStatVal(EStats.TIME_PLAYED),
			                                  CLevelInit.IsGeneratedMission(),
			                                  result.ToString());
			CMusic.StopJukebox(2.0f);
			CMusic.PlayMissionFailedTrack();
		}
		
		// The registry is saved on both the success and failure paths.
		CLevelInit.SavePS3WiiURegistry();
	}

	/// <summary>
	/// Campaigns 1 and 2 map to per-level leaderboards, with any level other than 1 to 4 falling to
	/// L5. Campaign 0 and all other campaigns report nothing.
	/// </summary>
	private static void SendTimeToLdrboards(int camp, int lvl)
	{
		ELeaderboardName lname = ELeaderboardName.NOTDEF;

		if (camp == 0)
		{
			// Bootcamp, not leaderboards
		}
		else if (camp == 1)
		{
			if (lvl == 1)
			{
				lname = ELeaderboardName.MISSIONTIME_C1_L1;
			}
			else if (lvl == 2)
			{
				lname = ELeaderboardName.MISSIONTIME_C1_L2;
			}
			else if (lvl == 3)
			{
				lname = ELeaderboardName.MISSIONTIME_C1_L3;
			}
			else if (lvl == 4)
			{
				lname = ELeaderboardName.MISSIONTIME_C1_L4;
			}
			else
			{
				lname = ELeaderboardName.MISSIONTIME_C1_L5;
			}
		}
		else if (camp == 2)
		{
			if (lvl == 1)
			{
				lname = ELeaderboardName.MISSIONTIME_C2_L1;
			}
			else if (lvl == 2)
			{
				lname = ELeaderboardName.MISSIONTIME_C2_L2;
			}
			else if (lvl == 3)
			{
				lname = ELeaderboardName.MISSIONTIME_C2_L3;
			}
			else if (lvl == 4)
			{
				lname = ELeaderboardName.MISSIONTIME_C2_L4;
			}
			else
			{
				lname = ELeaderboardName.MISSIONTIME_C2_L5;
			}
		}

		if (lname != ELeaderboardName.NOTDEF)
		{
			// Time is truncated to a whole number before multiplying by 1000, so 123.7 is reported
			// as 123000.
			CLeaderboards.ReportTime(lname, (int)CStats.GetFloatStatVal(CStats.GetStatInternalName(EStats.TIME_PLAYED)) * 1000);
		}
	}

	public static string GetMissionResultText()
	{
		string missionResults = string.Empty;

		bool missionFailed = false;
		bool isExtendedBootcamp = CLevelInit.IsLevelExtendedBootcamp();
		
		// Failure status comes from exactly these three results.
		missionFailed = CLevelInit.GetMissionDoneState() == EMissionDoneResult.FAIL_OPERATOR_KILLED
			|| CLevelInit.GetMissionDoneState() == EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED
			|| CLevelInit.GetMissionDoneState() == EMissionDoneResult.OBJECTIVE_FAILED;

		// Extended bootcamp overrides the stored result: it fails with no XP gained or no active
		// operators, and otherwise succeeds.
		if (isExtendedBootcamp)
		{
			if (CStats.GetXPAcquiredInLvl() <= 0 || CCharacterManager.GetActiveOperatorsCount(false) <= 0)
			{
				missionFailed = true;
			}
			else
			{
				missionFailed = false;
			}
		}

		missionResults += CText.GetText("STATS_SITREP") + "\n\n\n";
		missionResults += CText.GetText("STATS_STATUS");
		if (missionFailed )
		{
			missionResults += (" " + CText.GetText("STATS_MISSION_FAILED"));
		}
		else
		{
			missionResults += (" " + CText.GetText("STATS_MISSION_ACCOMPLISHED"));
		}
		// The reason line names the first dead operator, uses the alarm text for OBJECTIVE_FAILED,
		// or otherwise uses the all-incapacitated text. Extended bootcamp shows no reason.
		if (missionFailed)
		{
			if (isExtendedBootcamp)
			{
				// no credits in ext bootcamp: do not display any info about failures
			}
			else if (CLevelInit.GetMissionDoneState() == EMissionDoneResult.FAIL_OPERATOR_KILLED)
			{
				string deadOpName = CCharacterManager.GetFullNameForIdx(CCharacterManager.GetOperatorIdxForGO(((CCharacter)CCharacterManager.GetFirstDeadOperator()).gameObject));
				missionResults += ("\n\n" + string.Format(CText.GetText("STATS_REASON_OPERATOR_KILLED"), deadOpName));
			}
			else if (CLevelInit.GetMissionDoneState() == EMissionDoneResult.OBJECTIVE_FAILED)
			{
				missionResults += ("\n\n" + CText.GetText("STATS_REASON_ALARM_TRIGGERED"));
			}
			else
			{
				missionResults += ("\n\n" + CText.GetText("STATS_REASON_ALL_INCAP"));
			}
		}
		else 
		{
			if (CLevelInit.IsGeneratedMission() || CLevelInit.IsLevelExtendedBootcamp())
			{
				missionResults += string.Empty;
			}
			else
			{
				// The key is built from the indices; for example, campaign 1 level 3 gives
				// "MISSION_ACCOMPLISHED_1_3".
				missionResults += ("\n\n" + "[000000]" + CText.GetText("MISSION_ACCOMPLISHED_" + CLevelInit.GetCurrCampaignIdx() + "_" + CLevelInit.GetCurrLevelIdx()) + "[-]");
			}
		}		

		// The format text receives nine arguments in this fixed order, so its placeholders {0} to
		// {8} must match.
		missionResults += ("\n\n" + 
		                     string.Format(CText.GetText("MISSION_RESUME_STATS"),
		                         CStats.GetStatValInString(EStats.TIME_PLAYED, true), 
		              	         CStats.GetStatValInString(EStats.TURNS_PLAYED, false), 
		              	 		 CStats.GetStatValInString(EStats.OPERATORS_TIMES_FIRED, false),		              	 
		                		 CStats.GetStatValInString(EStats.OPERATORS_ACCURACY, false),
		              	 		 CStats.GetStatValInString(EStats.OPERATORS_ENEMIES_KILLED_TOTAL, false), 
		              	         CStats.GetStatValInString(EStats.OPERATORS_TIMES_HIT, false), 
		              	         CStats.GetStatValInString(EStats.OPERATORS_TIMES_INCAPACITATED, false),
		              	         CStats.GetXPAcquiredInLvl(),
		              	         CStats.GetCreditsAcquiredInLvl()));

		if (!missionFailed)
		{
			if (CLevelInit.IsLevelBootcamp())
			{
				if (CLevelInit.IsLevelBasicBootcamp())
				{
					if (CTools.IsDemo())
					{
						missionResults += ("\n\n" + CText.GetText("CAMPAIGN_OPNODEAL_UNLOCKED"));
					}
					else
					{
						missionResults += ("\n\n" + CText.GetText("CAMPAIGN_OPTEST_UNLOCKED") + "\n" + CText.GetText("CAMPAIGN_OPNODEAL_UNLOCKED"));
					}
				}
			}
			else
			{
				// Besides adding text, this unlocks campaign 2 level 1 when the loaded scene name
				// contains "Scene_1_5" and campaign 2 is still locked.
				if (CLoaderScene.GetLoadedLevelName().Contains("Scene_1_5") && !CLevelUnlocking.IsCampaignUnlocked(2))
				{
					missionResults += ("\n\n" + CText.GetText("CAMPAIGN_OPNODEAL_UNLOCKED"));
					CLevelUnlocking.UnlockLevel(2, 1, 0);
				}
				if (CLevelInit.GetCurrCampaignIdx() < 3 && s_LvlWasUnlockedForGenMissions)
				{
					missionResults += ("\n\n" + CText.GetText("LEVEL_GENERATED_MISSIONS_UNLOCKED"));
				}
			}
		}
		// Records the failure status of the most recently built report.
		s_MissionFailed = missionFailed;
		return missionResults;
	}
}
