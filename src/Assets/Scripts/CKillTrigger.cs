/*
 * Tracks a set of character names that must all die, then fires a list of game events once the
 * last tracked name is removed by a kill check. Each trigger registers itself in a static registry
 * in Start and builds its kill list one second later from m_CharList plus spawned characters of
 * the matching spawn group. CheckCharKillAll passes a killed character to every registered
 * trigger, each running its own coroutine. ForceStoreListChars rebuilds a trigger's list directly,
 * and ClearList empties the registry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CKillTrigger : MonoBehaviour
{
	public EGameEvent[] m_GameEvent;
	public string[] m_GameEventPar;
	public string[] m_CharList;
	public string m_SpawnGroupName;
	public List<string> m_CharsLeftToKill = new List<string>();
	// find all existing triggers
	private static List<CKillTrigger> s_ExistingTriggers = new List<CKillTrigger>();

	/// <summary>
	/// Triggers are added to the registry only when their Start runs, so after clearing, only
	/// triggers started afterwards receive kill checks.
	/// </summary>
	public static void ClearList()
	{
		s_ExistingTriggers.Clear();
	}

	public void ClearSingleList()
	{
		m_CharsLeftToKill.Clear();
	}
	private IEnumerator Start()
	{
		s_ExistingTriggers.Add(this);
		// The list is filled only after this one-second wait, so a kill checked earlier finds no
		// name to remove and fires nothing.
		yield return new WaitForSeconds(1.0f);
		for (int charIndex = 0; charIndex < m_CharList.Length; ++charIndex)
		{
			if (!m_CharsLeftToKill.Contains(m_CharList[charIndex]))
			{
				m_CharsLeftToKill.Add(m_CharList[charIndex]);
			}
		}
		// Adds spawned characters whose spawn group matches, skipping names already in the list.
		if (!string.IsNullOrEmpty(m_SpawnGroupName))
		{
			foreach (CCharacter chr in CCharacterSpawner.GetSpawnChars())
			{
				if (!m_CharsLeftToKill.Contains(chr.name))
				{
					if (chr.m_SpawnGroupName == m_SpawnGroupName)
					{
						m_CharsLeftToKill.Add(chr.name);
					}
				}
			}
		}
	}
	/// <summary>
	/// Each trigger checks the kill independently, so a character named in several triggers is
	/// removed from each of them.
	/// </summary>
	public static void CheckCharKillAll(CCharacter chr)
	{
		foreach (CKillTrigger trigger in s_ExistingTriggers)
		{
			trigger.StartCoroutine(trigger.CheckCharKill(chr));
		}
	}
	private IEnumerator CheckCharKill(CCharacter chr)
	{
		if (m_CharsLeftToKill.Contains(chr.name))
		{
			m_CharsLeftToKill.Remove(chr.name);
			// Empty or null entries are not counted, so for a list {"A", ""} removing "A" gives a
			// count of zero and the events fire.
			if (GetCharsLeftToKillCount() == 0)
			{
				// Events run in array order, each preceded by a 1.5 s wait, so the third non-NONE
				// event fires 4.5 s after the kill. NONE entries are skipped without waiting, and
				// a missing parameter becomes an empty string.
				for (int eventIndex = 0; eventIndex < m_GameEvent.Length; ++eventIndex)
				{
					if (m_GameEvent[eventIndex] != EGameEvent.NONE)
					{
						string par = string.Empty;
						if (eventIndex < m_GameEventPar.Length)
						{
							par = m_GameEventPar[eventIndex];
						}
						// delay the game event!
						yield return new WaitForSeconds(1.5f);
						CGameEvents.ProcessGameEvents(m_GameEvent[eventIndex], par, null);
					}
				}
			}
		}
	}
	int GetCharsLeftToKillCount()
	{
		int nameCount = 0;
		foreach (string name in m_CharsLeftToKill)
		{
			if (!string.IsNullOrEmpty(name))
			{
				++nameCount;
			}
		}
		return nameCount;
	}

	public string[] GetCharList()
	{
		return m_CharList;
	}

	public static void ReplaceChars(CCharacter newChar)
	{
	}

	/// <summary>
	/// Removes the name from every trigger without running the kill check, so no events fire even
	/// if a list becomes empty.
	/// </summary>
	public static void RemoveCharFromList(CCharacter chr)
	{
		foreach (CKillTrigger trigger in s_ExistingTriggers)
		{
			if (trigger.m_CharsLeftToKill.Contains(chr.name))
			{
				trigger.m_CharsLeftToKill.Remove(chr.name);
			}
		}
	}

	/// <summary>
	/// The trigger is looked up under "_Gameplay/" and nothing happens if it is not found. Names
	/// from charNames are kept only when a character with that name exists. Characters from the
	/// spawn group are added only if they are not dead and not already listed.
	/// </summary>
	public static void ForceStoreListChars(string trigName, List<string> charNames, string spawnGrpName)
	{
		GameObject trigGo = GameObject.Find("_Gameplay/" + trigName);
		if (trigGo)
		{			
			CKillTrigger trigger = trigGo.GetComponent<CKillTrigger>();
			trigger.ClearSingleList();
			trigger.m_CharsLeftToKill = new List<string>();
			foreach (string name in charNames)
			{
				if (CCharacterManager.GetAnyCharForName(name))
				{
					trigger.m_CharsLeftToKill.Add(name);
				}
			}

			if (!string.IsNullOrEmpty(spawnGrpName))
			{
				CCharacter[] charSet = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
				foreach (CCharacter chr in charSet)
				{					
					if (chr)
					{	
						if ((chr.m_SpawnGroupName == spawnGrpName) && (!trigger.m_CharsLeftToKill.Contains(chr.name))
						&& (chr.GetCurrState() != ECharStates.DEAD))
						{
							trigger.m_CharsLeftToKill.Add(chr.name);
						}
					}
				}
			}
		}
	}
}
