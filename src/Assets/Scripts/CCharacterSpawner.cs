using UnityEngine;
using System.Collections.Generic;

public class CCharacterSpawner : MonoBehaviour {

    /// <summary>
    /// This is static, so it outlives scene objects until ClearList is called.
    /// </summary>
    private static List<CCharacter> s_SpawnableChars = new List<CCharacter>();


    public static void ClearList() { s_SpawnableChars.Clear(); }

    /// <summary>
    /// Adds another character to the spawnable list
    /// </summary>
    public static void AddChar(CCharacter chr) {

        //Remove possible previous character with same name
        foreach (CCharacter chr2 in s_SpawnableChars) {
            // Only one entry per name is kept; a different instance with the same name replaces
            // the old one.
            if (chr2.name == chr.name && chr2 != chr) {
                s_SpawnableChars.Remove(chr2);
                // Returns right after Remove so the foreach never continues over the changed list.
                // The recursion handles any further duplicates.
                AddChar(chr);
                return;
            }
        }

        //Add if not already added
        if (!s_SpawnableChars.Contains(chr))
            s_SpawnableChars.Add(chr);
    }

    /// <summary>
    /// Removes a character from the spawnable list
    /// </summary>
    public static void RemoveChar(CCharacter chr) {

        //Remove possible previous character with same name
        foreach (CCharacter chr2 in s_SpawnableChars) {
            if (chr2.name == chr.name && chr2 != chr) {
                s_SpawnableChars.Remove(chr2);
                // Drops every other entry with the same name first, then the instance itself.
                RemoveChar(chr);
                return;
            }
        }

        //Remove if present
        if (s_SpawnableChars.Contains(chr))
            s_SpawnableChars.Remove(chr);
    }

    /// <summary>
    /// Spawns characters from a spawn group
    /// </summary>
    public static void SpawnCharGroup(string groupName, int delayedTurns = 0) {

        foreach (CCharacter chr in s_SpawnableChars) {
            // Only sleeping characters in the group are woken, so characters already awake are not
            // spawned twice.
            if (chr.GetCurrState() == ECharStates.SLEEPING) {
                if (chr.m_SpawnGroupName == groupName) {
                    SpawnChar(chr, delayedTurns);
                }
            }
        }
    }


    /// <summary>
    /// Spawns a character
    /// </summary>
    public static void SpawnChar(CCharacter chr, int delayedTurns = 0) {

        //Wake up char
        if (delayedTurns == 0)
            chr.WakeUpChar();
        else chr.WakeUpAfterTurns(delayedTurns);
    }

    /// <summary>
    /// Returns characters to spawn
    /// </summary>
    public static List<CCharacter> GetSpawnChars() { return s_SpawnableChars; }
}
