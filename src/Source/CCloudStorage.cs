/*
 * Saves and restores player progress through a cloud key-value store that is indexed by
 * ECloudStorageKeys. StoreDataToCloud gathers credits, XP, four characters' skills, unlocked
 * missions for three campaigns and bought items as strings into one shared static dictionary, then
 * hands it to CGameServicesAbstraction. RestoreDataFromCloud reverses this and pushes each string
 * back into its owning class. Achievement progress goes by a separate path: it is read and written
 * through PlayGameServices under its own key, outside that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCloudStorage : MonoBehaviour
{
	//------------------------------------------------------------
	// Enums

	public enum ECloudStorageKeys
	{
		TOTAL_CREDITS,
		TOTAL_XP,
		CHAR_1_SKILL_VALUES,
		CHAR_2_SKILL_VALUES,
		CHAR_3_SKILL_VALUES,
		CHAR_4_SKILL_VALUES,
		ITEMS_BOUGHT,
		CAMPAIGN_0_MISSIONS_UNLOCKED,
		CAMPAIGN_1_MISSIONS_UNLOCKED,
		CAMPAIGN_2_MISSIONS_UNLOCKED,
		ACHIEVEMENTS_PROGRESS,
	}

	//--------------------------------------------------------------
	// Private members

	private static Dictionary<ECloudStorageKeys, string> s_GameStateDict = new Dictionary<ECloudStorageKeys, string>();
	/// <summary>
	/// Index i supplies the character name for the CHAR_{i+1}_SKILL_VALUES key, so store and
	/// restore must keep this order.
	/// </summary>
	private static string[] s_InternalTeamNames = new string[] { "IAN", "MARCO", "STAN", "DEREK" };

	//--------------------------------------------------------------
	// Public methods

	public static void StoreDataToCloud()
	{
		// Clearing first matters because Add throws on a key that is already present, so a second
		// call would fail without it.
		s_GameStateDict.Clear();

		s_GameStateDict.Add( ECloudStorageKeys.TOTAL_CREDITS, CCredits.GetCurrent().ToString() );
		s_GameStateDict.Add( ECloudStorageKeys.TOTAL_XP, CExperiencePoints.GetCurrent().ToString() );
		s_GameStateDict.Add( ECloudStorageKeys.CHAR_1_SKILL_VALUES, CCharSkills.GetSkillsInString( s_InternalTeamNames[0] ) );
		s_GameStateDict.Add( ECloudStorageKeys.CHAR_2_SKILL_VALUES, CCharSkills.GetSkillsInString( s_InternalTeamNames[1] ) );
		s_GameStateDict.Add( ECloudStorageKeys.CHAR_3_SKILL_VALUES, CCharSkills.GetSkillsInString( s_InternalTeamNames[2] ) );
		s_GameStateDict.Add( ECloudStorageKeys.CHAR_4_SKILL_VALUES, CCharSkills.GetSkillsInString( s_InternalTeamNames[3] ) );
		s_GameStateDict.Add( ECloudStorageKeys.CAMPAIGN_0_MISSIONS_UNLOCKED, CLevelUnlocking.GetCampUnlockedMissionsString( 0 ) );
		s_GameStateDict.Add( ECloudStorageKeys.CAMPAIGN_1_MISSIONS_UNLOCKED, CLevelUnlocking.GetCampUnlockedMissionsString( 1 ) );
		s_GameStateDict.Add( ECloudStorageKeys.CAMPAIGN_2_MISSIONS_UNLOCKED, CLevelUnlocking.GetCampUnlockedMissionsString( 2 ) );
		s_GameStateDict.Add( ECloudStorageKeys.ITEMS_BOUGHT, CArmory.GetBoughtItemsCountInString() );

		// ACHIEVEMENTS_PROGRESS is not added here; that key is written only by
		// StoreAchievementProgress.
		CGameServicesAbstraction.StoreGameStateToCloud( s_GameStateDict );
	}

	public static void RestoreDataFromCloud()
	{
		// A non-null result must hold every key read below, because the dictionary indexer throws
		// KeyNotFoundException for a missing key and int.Parse throws on non-numeric credit or XP
		// text.
		s_GameStateDict = CGameServicesAbstraction.RestoreGameStateFromCloud();

		// Nothing to restore
		if ( s_GameStateDict == null )
		{
			return;
		}

		CCredits.Set( int.Parse( s_GameStateDict[ ECloudStorageKeys.TOTAL_CREDITS ] ) );
		CExperiencePoints.Set( int.Parse( s_GameStateDict[ ECloudStorageKeys.TOTAL_XP ] ) );
		CCharSkills.RestoreSkillsFromString( s_InternalTeamNames[0], s_GameStateDict[ ECloudStorageKeys.CHAR_1_SKILL_VALUES ] );
		CCharSkills.RestoreSkillsFromString( s_InternalTeamNames[1], s_GameStateDict[ ECloudStorageKeys.CHAR_2_SKILL_VALUES ] );
		CCharSkills.RestoreSkillsFromString( s_InternalTeamNames[2], s_GameStateDict[ ECloudStorageKeys.CHAR_3_SKILL_VALUES ] );
		CCharSkills.RestoreSkillsFromString( s_InternalTeamNames[3], s_GameStateDict[ ECloudStorageKeys.CHAR_4_SKILL_VALUES ] );
		CLevelUnlocking.UnlockCampAndMissFromString( 0, s_GameStateDict[ ECloudStorageKeys.CAMPAIGN_0_MISSIONS_UNLOCKED ] );
		CLevelUnlocking.UnlockCampAndMissFromString( 1, s_GameStateDict[ ECloudStorageKeys.CAMPAIGN_1_MISSIONS_UNLOCKED ] );
		CLevelUnlocking.UnlockCampAndMissFromString( 2, s_GameStateDict[ ECloudStorageKeys.CAMPAIGN_2_MISSIONS_UNLOCKED ] );
		CArmory.RestoreBoughtItemsFromString( s_GameStateDict[ ECloudStorageKeys.ITEMS_BOUGHT ] );
	}

	// Return values should be between 0 and 1
	public static List<int> GetAchievementProgress()
	{
		List<int> returnList = new List<int>();

		// The enum value cast to int gives key 10, because ACHIEVEMENTS_PROGRESS is the eleventh
		// member.
		PlayGameServices.loadCloudDataForKey( (int) ECloudStorageKeys.ACHIEVEMENTS_PROGRESS, true );
		string achievementsProgressString = PlayGameServices.stateDataForKey( (int) ECloudStorageKeys.ACHIEVEMENTS_PROGRESS ); 
		// Each character becomes one entry, so "101" yields [1, 0, 1]; any non-digit character
		// makes int.Parse throw FormatException.
		for ( int i = 0; i < achievementsProgressString.Length; ++i )
		{
			returnList.Add( int.Parse( achievementsProgressString[ i ].ToString() ) );
		}

		return returnList;
	}

	// Input should be between 0 and 1
	public static void StoreAchievementProgress( List<int> list )
	{
		string achievementsProgress = string.Empty;

		// Values are concatenated with no separator, so they only read back correctly if each is a
		// single digit: [1, 12] is saved as "112" and returns as [1, 1, 2].
		foreach ( int progress in list )
		{
			achievementsProgress += progress.ToString();
		}

		PlayGameServices.setStateData( achievementsProgress, (int) ECloudStorageKeys.ACHIEVEMENTS_PROGRESS );
	}
}
