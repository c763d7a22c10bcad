/*
 * Keeps the player's credit total in the Registry under one key and computes credit rewards. Add
 * reads the current total and writes back the sum, so no separate value is cached here.
 */
using UnityEngine;

//---------------------------------------------------------------------------//
public class CCredits : MonoBehaviour 
{
    //an hardcoded value enables us to keep track of credits 
    const string RegistryKey_Credits = "DefaultPlayer_Credits";     

    //---------------------------------------------------------------------------//
    static int s_LootBoxDefaultCreditsVal = 75;
    static int s_MainObjCompletedCreditsVal = 300;
    static int s_OptObjCompletedCreditsVal = 150;

    //---------------------------------------------------------------------------//
	public static void Add(int val)
    {
        Registry.StoreInt(RegistryKey_Credits, CCredits.GetCurrent() + val);
    }

    //---------------------------------------------------------------------------//
    public static void Set(int val)
    {
        Registry.StoreInt(RegistryKey_Credits, val);
    }

    //---------------------------------------------------------------------------//
    public static int GetCurrent()
    {
        return Registry.RestoreInt(RegistryKey_Credits, 0);
    }

    //---------------------------------------------------------------------------//
    public static void AddCredsAcquiredInLvlToTotalCreds()
    {
        CCredits.Add(CStats.GetCreditsAcquiredInLvl());
    }
    

    //---------------------------------------------------------------------------//
    public static int GetLootBoxCreditsVal()
    {
        // The base of 75 is scaled by the difficulty loot factor, then varied by up to 25 percent
        // either way; with a factor of 1.0 the range is 56.25 to 93.75, and the result is
        // truncated, for example to 80.
        int credits = (int)(s_LootBoxDefaultCreditsVal * CDifficultySettings.GetLootFactor());
        credits = (int)Random.Range(credits - credits * 0.25f, credits + credits * 0.25f);

        // Random.value lies in 0..1, so values above 0.8 double the result about one time in five;
        // for example, 80 becomes 160.
        if (Random.value > 0.8f) // 20% chance for automatic loot boost
        {
            credits *= 2;
        }

		// In the basic bootcamp the random result is discarded: the first loot box gives 50 and
		// every later one gives 5, tracked by a Registry flag.
		if (CLevelInit.IsLevelBasicBootcamp())
		{
			if (!Registry.RestoreBool("DefaultPlayer_AT_BootcampLootBoxLooted", false))
			{
				Registry.StoreBool("DefaultPlayer_AT_BootcampLootBoxLooted", true);
				credits = 50;
			}
			else
			{
				credits = 5;
			}
		}

        return credits;
    }

    //---------------------------------------------------------------------------//
    public static int GetCreditsValForComplMainObj()
    {
        return s_MainObjCompletedCreditsVal;
    }

    //---------------------------------------------------------------------------//
    public static int GetCreditsValForComplOptObj()
    {
        return s_OptObjCompletedCreditsVal;
    }
	
}
