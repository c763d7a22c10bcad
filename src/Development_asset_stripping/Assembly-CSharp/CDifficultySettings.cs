/*
 * Keeps the difficulty mode and a mid-mission change flag in static fields, so every caller shares
 * one value whatever component instances exist, and turns the mode into gameplay numbers. EASY
 * gets 5 turns before death instead of 4, a larger operator damage factor and a smaller hit
 * factor. Every other mode returns 1 for those factors but 3 for XP and loot.
 */
using UnityEngine;

public class CDifficultySettings : MonoBehaviour
{
	private static EDiffMode s_CurrentDiffMode;

	private static bool s_DiffChangedDuringMission;

	public static EDiffMode GetCurrentDiffMode()
	{
		return CDifficultySettings.s_CurrentDiffMode;
	}

	public static void SetCurrentDiffMode(EDiffMode newMode)
	{
		CDifficultySettings.s_CurrentDiffMode = newMode;
	}

	public static int GetTurnsTillDeath()
	{
		if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
		{
			return 5;
		}
		return 4;
	}

	public static float GetOperatorAttackDmgMultiplyFactor()
	{
		// Generated missions get the stronger EASY adjustment: damage 1.4 and hit 0.3, against 1.2
		// and 0.5 elsewhere.
		if (CLevelInit.IsGeneratedMission())
		{
			if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
			{
				return 1.4f;
			}
			return 1f;
		}
		else
		{
			if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
			{
				return 1.2f;
			}
			return 1f;
		}
	}

	public static float GetOperatorHitMultiplyFactor()
	{
		if (CLevelInit.IsGeneratedMission())
		{
			if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
			{
				return 0.3f;
			}
			return 1f;
		}
		else
		{
			if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
			{
				return 0.5f;
			}
			return 1f;
		}
	}

	public static float GetXPMultiplyFactor()
	{
		if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
		{
			return 1f;
		}
		return 3f;
	}

	public static void SetDiffChangedDuringMission(bool changed)
	{
		CDifficultySettings.s_DiffChangedDuringMission = changed;
	}

	public static bool HasDiffChangedDuringMission()
	{
		return CDifficultySettings.s_DiffChangedDuringMission;
	}

	public static float GetLootFactor()
	{
		if (CDifficultySettings.GetCurrentDiffMode() == EDiffMode.EASY)
		{
			return 1f;
		}
		return 3f;
	}
}
