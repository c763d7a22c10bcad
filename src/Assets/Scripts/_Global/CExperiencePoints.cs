/*
 * Keeps the player's banked experience in the Registry, plus a static per-level tally used for
 * display that ResetStaticVars clears. GetXPGain prices a kill by how it was made, and
 * GetXPForCompletedObjectives prices the objectives. AddXPAcquiredInLvlToTotalXP moves the
 * per-level amount tracked by CStats into the stored total.
 */
using UnityEngine;

//---------------------------------------------------------------------------//
public class CExperiencePoints : MonoBehaviour 
{
    static int s_XPForMainObjCompleted = 50;
    static int s_XPForOptObjCompleted = 25;

    //an hardcoded value enables us to keep track of available xp
    const string RegistryKey_XP = "DefaultPlayer_XP_Available";

    static int s_TempLevelXPGain;           //only for display purposes - temp place int static to access it from gui

    //-------------------------------------------------------------------------------------//
    public static void ResetStaticVars()
    {
        s_TempLevelXPGain = 0;
    }
    
    //---------------------------------------------------------------------------//
    public static void AddTempLevelXP(int val)
    {
        // Each gain also shows a fly-out text over the active character, made of "+", the amount
        // and the localized abbreviation, for example "+5".
        s_TempLevelXPGain += val;
        CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), "+" + val + CText.GetText("EXPERIENCE_POINTS_ABBREV") , CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
    }

    public static int GetTempLevelXP()
    {
        return  s_TempLevelXPGain;
    }
    
    //---------------------------------------------------------------------------//
	public static void Add(int val)
    {
        Registry.StoreInt(RegistryKey_XP, CExperiencePoints.GetCurrent() + val);
    }
    
	//---------------------------------------------------------------------------//
	public static void Set(int val)
	{
		Registry.StoreInt(RegistryKey_XP, val);
	}
    
	//---------------------------------------------------------------------------//
	public static int GetCurrent()
    {
        return Registry.RestoreInt(RegistryKey_XP, 0);
    }

	//---------------------------------------------------------------------------//
	public static void Reset()
	{
		Registry.StoreInt(RegistryKey_XP, 0);
	}

	//---------------------------------------------------------------------------//
	public static int GetXPGain (EStats stat)
	{
		float statMultiplyFactor = 0;
		int xpValueForSingleKill = 5;
		int xpToGive;
		
		// Each kill is worth a base of 5 XP times a factor that depends on the kill type: 1 for
		// grenade and shot, 2 for knife, and 3 for mine; any other stat gives 0.
		switch (stat)
		{
		case EStats.OPERATORS_ENEMIES_KILLED_GRENADE:
			statMultiplyFactor = 1.0f;
			break;
			
		case EStats.OPERATORS_ENEMIES_KILLED_KNIFE:
			statMultiplyFactor = 2.0f;
			break;
			
		case EStats.OPERATORS_ENEMIES_KILLED_MINE:
			statMultiplyFactor = 3.0f;
			break;
			
		case EStats.OPERATORS_ENEMIES_KILLED_SHOT:
			statMultiplyFactor = 1.0f;
			break;
			
		default:
			return 0;
            
		}
		
		// The product is truncated; for example, a mine kill with a difficulty multiplier of 1.5
		// gives 5 × 3 × 1.5 = 22.5, which is returned as 22.
		xpToGive = (int)(xpValueForSingleKill * statMultiplyFactor * CDifficultySettings.GetXPMultiplyFactor());
		
		return xpToGive;
	}

    //---------------------------------------------------------------------------//
    public static void AddXPAcquiredInLvlToTotalXP()
    {
        CExperiencePoints.Add(CStats.GetXPAcquiredInLvl());
        Debug.Log("ADDED " + CExperiencePoints.GetXPForCompletedObjectives());
    }

    //---------------------------------------------------------------------------//
    public static int GetXPForCompletedObjectives()
	{
        // Each completed optional objective is worth 25; for example, two optional objectives plus
        // a successful mission give 50 + 50 = 100.
        int xpForObjectives = CMissionObjective.GetCompletedOptObjCount() * s_XPForOptObjCompleted;

        // The 50 for the main objective is added for any mission result except NONE and the two
        // failure results checked here.
        if (CLevelInit.GetMissionDoneState() != EMissionDoneResult.NONE
           && CLevelInit.GetMissionDoneState() != EMissionDoneResult.FAIL_OPERATOR_KILLED
           && CLevelInit.GetMissionDoneState() != EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED)
        {
            xpForObjectives += s_XPForMainObjCompleted;
        }

        return xpForObjectives;
	}
    
}
