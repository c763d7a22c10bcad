using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Cheat codes are typed as letter keys, one per frame. The first letter picks which cheat is being
/// entered and later letters must follow its string exactly.
/// </summary>
static class Cheat
{
	enum ECheat { None, UnlockAll, Immortality, SuperExplosions, WipeConfig, LotsaMoney };

	/// <summary>
	/// Every cheat must start with a different letter, since the first letter alone selects the
	/// cheat. Every letter used in any cheat string must also be listed in the key checks in
	/// ListenForCheats.
	/// </summary>
	private const string UnlockAllCheatString		= "IWANTARMA";
	private const string ImmortalityCheatString		= "ALPHAVILLE";
	private const string SuperExplosionsCheatString	= "THORSHAMMER";
	private const string WipeConfigCheatString		= "QUICKSAND";
	private const string LotsaMoneyCheatString		= "CORNUCOPIA";

	public static bool gamepadComboEnabled = false;

	private static ECheat cheatBeingEntered;
	private static int lettersMatched;
	private static bool immortality;
	private static bool superExplosions;

	public static bool IsImmortalityActive()
	{
		return immortality;
	}

	public static bool AreSuperExplosionsActive()
	{
		return superExplosions;
	}

	public static void EnableImmortality()
	{
		if (!immortality)
		{
			immortality = true;
			GameShouter.Say(CText.GetText("CHEAT_ACCEPTED"));
		}
	}

	/// <summary>
	/// Call once per frame. Only the first matching key from the list below is read in a frame, and
	/// any other key is ignored without resetting progress.
	/// </summary>
	public static void ListenForCheats()
	{
		if (!Input.anyKeyDown)
			return;

		// Ugly. But, seriously, what the hell ....
		char key = ' ';
		// These keys are exactly the letters used by the five cheat strings. A cheat with a new
		// letter needs its key added here, or it can never be completed.
		if (Input.GetKeyDown(KeyCode.A)) key = 'A';
		else if (Input.GetKeyDown(KeyCode.C)) key = 'C';
		else if (Input.GetKeyDown(KeyCode.D)) key = 'D';
		else if (Input.GetKeyDown(KeyCode.E)) key = 'E';
		else if (Input.GetKeyDown(KeyCode.H)) key = 'H';
		else if (Input.GetKeyDown(KeyCode.L)) key = 'L';
		else if (Input.GetKeyDown(KeyCode.I)) key = 'I';
		else if (Input.GetKeyDown(KeyCode.K)) key = 'K';
		else if (Input.GetKeyDown(KeyCode.M)) key = 'M';
		else if (Input.GetKeyDown(KeyCode.N)) key = 'N';
		else if (Input.GetKeyDown(KeyCode.O)) key = 'O';
		else if (Input.GetKeyDown(KeyCode.P)) key = 'P';
		else if (Input.GetKeyDown(KeyCode.Q)) key = 'Q';
		else if (Input.GetKeyDown(KeyCode.R)) key = 'R';
		else if (Input.GetKeyDown(KeyCode.S)) key = 'S';
		else if (Input.GetKeyDown(KeyCode.T)) key = 'T';
		else if (Input.GetKeyDown(KeyCode.U)) key = 'U';
		else if (Input.GetKeyDown(KeyCode.V)) key = 'V';
		else if (Input.GetKeyDown(KeyCode.W)) key = 'W';
		else
			return;

		if (cheatBeingEntered != ECheat.None)
		{
			// in the middle of typing a cheat.  (entry guaranteed above)
			// Next letter should match correct cheat
			string cheatString;
			switch (cheatBeingEntered)
			{
			case ECheat.Immortality : cheatString = ImmortalityCheatString; break;
			case ECheat.UnlockAll : cheatString = UnlockAllCheatString; break;
			case ECheat.SuperExplosions : cheatString = SuperExplosionsCheatString; break;
			case ECheat.WipeConfig : cheatString = WipeConfigCheatString; break;
			case ECheat.LotsaMoney : cheatString = LotsaMoneyCheatString; break;
			default : return;
			}

			// lettersMatched stays below the string length, because it is reset to 0 as soon as it
			// reaches it. For "QUICKSAND" (9 letters) it runs 1..8 here.
			if (key == cheatString[lettersMatched])
			{
				lettersMatched++;
				if (lettersMatched == cheatString.Length)
				{
					// cheat complete
					if (cheatBeingEntered == ECheat.UnlockAll)
					{
						CLevelUnlocking.UnlockAllMissions();
						GameShouter.Say(CText.GetText("CHEAT_ACCEPTED"));
					}
					else if (cheatBeingEntered == ECheat.Immortality)
					{
						EnableImmortality();
					}
					else if (cheatBeingEntered == ECheat.SuperExplosions)
					{
						superExplosions = true;
						GameShouter.Say(CText.GetText("CHEAT_ACCEPTED"));
					}
					else if (cheatBeingEntered == ECheat.WipeConfig)
					{
						// Nuke our files now so no autosaving will kick in when we reload the game.
						Registry.ShutdownWithoutSave();
						CGameServicesAbstraction.RemoveFile(EFileId.REGISTRY);
						CGameServicesAbstraction.RemoveFile(EFileId.AUTOSAVE);

						// Leave the trigger variables and just reload the game from the prestarter.
						// reload the scene
						SceneManager.LoadScene("Scene_Prestarter");
					}
					else if (cheatBeingEntered == ECheat.LotsaMoney)
					{
						// Each completion adds 10000, so repeating the cheat keeps stacking
						// credits.
						CCredits.Add(10000);
						GameShouter.Say(CText.GetText("CHEAT_ACCEPTED"));
					}
					cheatBeingEntered = ECheat.None;
					lettersMatched = 0;
				}
			}
			else
			{
				Debug.Log("Cheat: mismatch, letter #" + lettersMatched);
				// whoops, let's try the top level again (since this letter might be the start of another cheat)
				cheatBeingEntered = ECheat.None;
				lettersMatched = 0;
			}
		}
		else
		{
			// not in the middle of typing one, only check that first letter
			if (Input.GetKeyDown(KeyCode.I))
			{
				cheatBeingEntered = ECheat.UnlockAll;
				// Starts at 1 because this key press already matched the first letter.
				lettersMatched = 1;
				Debug.Log("Cheat: entering cheat: " + cheatBeingEntered.ToString());
			}
			else if (Input.GetKeyDown(KeyCode.A))
			{
				cheatBeingEntered = ECheat.Immortality;
				lettersMatched = 1;
				Debug.Log("Cheat: entering cheat: " + cheatBeingEntered.ToString());
			}
			else if (Input.GetKeyDown(KeyCode.T))
			{
				cheatBeingEntered = ECheat.SuperExplosions;
				lettersMatched = 1;
				Debug.Log("Cheat: entering cheat: " + cheatBeingEntered.ToString());
			}
			else if (Input.GetKeyDown(KeyCode.Q))
			{
				cheatBeingEntered = ECheat.WipeConfig;
				lettersMatched = 1;
				Debug.Log("Cheat: entering cheat: " + cheatBeingEntered.ToString());
			}
			else if (Input.GetKeyDown(KeyCode.C))
			{
				cheatBeingEntered = ECheat.LotsaMoney;
				lettersMatched = 1;
				Debug.Log("Cheat: entering cheat: " + cheatBeingEntered.ToString());
			}
			else
				lettersMatched = 0;
		}
	}
}
