using UnityEngine;

/// <summary>
/// Base of a level's own script. The game calls its hooks when things happen in the level;
/// they do nothing unless the level's script overrides them.
/// </summary>
public class CLevelSpecificLogic : MonoBehaviour
{
	private static CLevelSpecificLogic s_Instance = null;

	//-------------------------------------------------------------------------------------//
	/// <summary>
	/// The script of the loaded level, or null when the level has none.
	/// </summary>
	public static CLevelSpecificLogic GetScriptForCurrentLevel()
	{
		if (s_Instance == null)
		{
			CLevelSpecificLogic[] scripts = FindObjectsOfType(typeof(CLevelSpecificLogic)) as CLevelSpecificLogic[];
			s_Instance = (scripts != null && scripts.Length > 0) ? scripts[0] : null;
		}

		return s_Instance;
	}

	public static CLevelSpecificLogic Get()
	{
		return GetScriptForCurrentLevel();
	}

	//-------------------------------------------------------------------------------------//
	public virtual void OnLevelReady(bool game_loaded) { }

	public virtual void OnPlayerTurnEnd() { }

	public virtual void OnTeamDetected() { }

	public virtual void OnTrigger(CTriggerZone zone) { }

	public virtual void OnTrigger(CEventTrigger trigger) { }

	public virtual void OnDialogEnd(CIngameDialog dialog) { }

	public virtual void OnCharacterReloadsWeapon(CCharacter character) { }

	public virtual void OnCharacterTakesCover(CCharacter character, CCoverEnvelope cover_env) { }

	public virtual void OnBoxLooted(CCharacter looter, CLootBox box) { }

	public virtual void OnOpponentKilled(CCharacter victim, CCharacter attacker, EHitDamageType dmg_type) { }

	public virtual void OnOperatorRevived(CCharacter character) { }
}
