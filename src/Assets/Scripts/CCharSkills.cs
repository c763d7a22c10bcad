/*
 * Holds one character's ten skill levels, plus static helpers that save skills per operator name
 * in the Registry and turn a skill level into gameplay numbers. Each skill is saved under its own
 * key, built from the operator name and a short store name. Per-character arrays, strings and
 * totals are all read through RestoreSkill and written through StoreSkill. On start, an operator's
 * component waits until the character manager reports operators, then copies the saved values into
 * its array, which GetCharSkill serves. The level formulas share thresholds at 25 and 50.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CCharSkills : MonoBehaviour
{
    /// <summary>
    /// Highest skill level; it equals the top threshold of 50 that the tiered helpers below write
    /// as a literal.
    /// </summary>
    public const int c_SkillMaxValue = 50;
    /// <summary>
    /// The int value of each member is its index into m_SkillValue, so members must stay contiguous
    /// from 0 and NONE must stay last. The string and total helpers below use their own fixed order
    /// instead.
    /// </summary>
    public enum ECharSkills : int                  
    {
        RIFLES,
        PISTOLS,
        SHOTGUNS,
        LMACHINE_GUNS,       
        SNIPER_RIFLES,

        MEDICAL,
        GRENADE,
        EXPLOSIVES,
        CLOSE_COMBAT,
        MOVEMENT,

        NONE
    };

    /// <summary>
    /// One slot per skill except NONE: the enum has 11 values, so the array has 10. Entries stay 0
    /// until Start restores them, and stay 0 for characters that are not operators.
    /// </summary>
    private int[]       m_SkillValue = new int[System.Enum.GetValues(typeof(CCharSkills.ECharSkills)).Length-1]; 

    private CCharacter  m_Character = null;

    private void Awake()
    {
        // Cached here because Start reads the character type.
        m_Character = gameObject.GetComponent<CCharacter>();
    }

    /// <summary>
    /// Runs as a coroutine. It waits one frame, then polls every frame until at least one operator
    /// is registered, and only then looks up this object's operator name.
    /// </summary>
    private IEnumerator Start()
    {
        yield return 0;
        while (CCharacterManager.GetOperatorCount() == 0)
        {
            yield return 0;
        }

        // Only operators load saved skills; any other type keeps all zeros.
        if (m_Character.GetCharType() == ECharType.OPERATOR)
        {
            RestoreSkillValues(CCharacterManager.GetNameForGO(gameObject));      
        }
    }

    public int GetCharSkill(CCharSkills.ECharSkills skill)
    {
        // NONE has no slot; its value is one past the end of the array, so passing it throws.
        return m_SkillValue[(int)skill];
    }

    public static int GetSkillMaxValue()
    {
        return c_SkillMaxValue;
    }

    public static string GetSkillName(CCharSkills.ECharSkills skill)
    {
        // Builds a text key, so RIFLES looks up SKILL_NAME_AR.
        return CText.GetText("SKILL_NAME_" + GetSkillStoreName(skill));       
    }

    /// <summary>
    /// The short name is part of both Registry keys and text keys. Changing one means values saved
    /// under the old key are no longer found and the text key changes with it.
    /// </summary>
    public static string GetSkillStoreName(CCharSkills.ECharSkills skill)
    {
        string name = string.Empty;

        switch (skill)
        {
            case CCharSkills.ECharSkills.CLOSE_COMBAT:
                name = "CLOSE_COMBAT";
                break;
            case CCharSkills.ECharSkills.RIFLES:
                name = "AR";
                break;
            case CCharSkills.ECharSkills.SNIPER_RIFLES:
                name = "SR";
                break;
            case CCharSkills.ECharSkills.LMACHINE_GUNS:
                name = "LMG";
                break;
            case CCharSkills.ECharSkills.PISTOLS:
                name = "PISTOLS";
                break;
            case CCharSkills.ECharSkills.SHOTGUNS:
                name = "SHOTGUNS";
                break;
            case CCharSkills.ECharSkills.MEDICAL:
                name = "MEDICAL";
                break;
            case CCharSkills.ECharSkills.MOVEMENT:
                name = "MOVEMENT";
                break;
            case CCharSkills.ECharSkills.EXPLOSIVES:
                name = "EXPLOSIVES";
                break;
            case CCharSkills.ECharSkills.GRENADE:
                name = "GRENADES";
                break;            
            // NONE falls here.
            default:
                name = "UKNOWN SKILL";
                break;
        }

        return name;
    }

    public static EWeaponType GetWeaponTypeBySkill(CCharSkills.ECharSkills charSkill)
    {
        // Only the five weapon skills map to a weapon type; every other skill, including NONE,
        // falls through to EWeaponType.NONE.
        switch(charSkill)
        {
            case CCharSkills.ECharSkills.PISTOLS:
                return EWeaponType.PISTOL;
            case CCharSkills.ECharSkills.SHOTGUNS:
                return EWeaponType.SHOTGUN;
            case CCharSkills.ECharSkills.RIFLES:
                return EWeaponType.ASSAULT_RIFLE;
            case CCharSkills.ECharSkills.LMACHINE_GUNS:
                return EWeaponType.LIGHT_MACHINE_GUN;
            case CCharSkills.ECharSkills.SNIPER_RIFLES:
                return EWeaponType.SNIPER_RIFLE;
        }

        return EWeaponType.NONE;
    }

    public static int RestoreSkill(CCharSkills.ECharSkills skill, string operatorName)
    {
        // The key is DefaultPlayer_AT_CharSkill_ + operator name + _ + store name, so RIFLES for
        // an operator named X reads DefaultPlayer_AT_CharSkill_X_AR.
        return Registry.RestoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(skill));
    }

    public static void StoreSkill(CCharSkills.ECharSkills skill, string operatorName, int skillValue)
    {
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(skill), skillValue);
    }

    /// <summary>
    /// Copies each saved skill of the operator into its slot in the array. The skills are
    /// independent, so the order of these lines does not matter.
    /// </summary>
    private void RestoreSkillValues(string operatorName)
    {
        m_SkillValue[(int)ECharSkills.CLOSE_COMBAT]    = RestoreSkill(ECharSkills.CLOSE_COMBAT, operatorName);
        m_SkillValue[(int)ECharSkills.EXPLOSIVES]      = RestoreSkill(ECharSkills.EXPLOSIVES, operatorName);
        m_SkillValue[(int)ECharSkills.GRENADE]         = RestoreSkill(ECharSkills.GRENADE, operatorName);
        m_SkillValue[(int)ECharSkills.LMACHINE_GUNS]   = RestoreSkill(ECharSkills.LMACHINE_GUNS, operatorName);
        m_SkillValue[(int)ECharSkills.MEDICAL]         = RestoreSkill(ECharSkills.MEDICAL, operatorName);
        m_SkillValue[(int)ECharSkills.MOVEMENT]        = RestoreSkill(ECharSkills.MOVEMENT, operatorName);
        m_SkillValue[(int)ECharSkills.PISTOLS]         = RestoreSkill(ECharSkills.PISTOLS, operatorName);
        m_SkillValue[(int)ECharSkills.RIFLES]          = RestoreSkill(ECharSkills.RIFLES, operatorName);
        m_SkillValue[(int)ECharSkills.SHOTGUNS]        = RestoreSkill(ECharSkills.SHOTGUNS, operatorName);
        m_SkillValue[(int)ECharSkills.SNIPER_RIFLES]   = RestoreSkill(ECharSkills.SNIPER_RIFLES, operatorName);
    }

    private void SaveSkillValues(string operatorName, bool clear = false)
    {
        // With clear set, 0 is written for every skill in place of the in-memory value; the array
        // itself is left unchanged.
        StoreSkill(ECharSkills.CLOSE_COMBAT, operatorName, clear == false ? m_SkillValue[(int)ECharSkills.CLOSE_COMBAT]        : 0);
        StoreSkill(ECharSkills.EXPLOSIVES, operatorName, clear == false   ? m_SkillValue[(int)ECharSkills.EXPLOSIVES]          : 0);
        StoreSkill(ECharSkills.GRENADE, operatorName, clear == false      ? m_SkillValue[(int)ECharSkills.GRENADE]              : 0);
        StoreSkill(ECharSkills.LMACHINE_GUNS, operatorName, clear == false? m_SkillValue[(int)ECharSkills.LMACHINE_GUNS]        : 0);
        StoreSkill(ECharSkills.MEDICAL, operatorName, clear == false      ? m_SkillValue[(int)ECharSkills.MEDICAL]              : 0);
        StoreSkill(ECharSkills.MOVEMENT, operatorName, clear == false     ? m_SkillValue[(int)ECharSkills.MOVEMENT]             : 0);
        StoreSkill(ECharSkills.PISTOLS, operatorName, clear == false      ? m_SkillValue[(int)ECharSkills.PISTOLS]              : 0);
        StoreSkill(ECharSkills.RIFLES, operatorName, clear == false       ? m_SkillValue[(int)ECharSkills.RIFLES]               : 0);
        StoreSkill(ECharSkills.SHOTGUNS, operatorName, clear == false     ? m_SkillValue[(int)ECharSkills.SHOTGUNS]             : 0);
        StoreSkill(ECharSkills.SNIPER_RIFLES, operatorName,  clear == false ? m_SkillValue[(int)ECharSkills.SNIPER_RIFLES]      : 0);
    }

    public static void ResetSkills(string operatorName)
    {
        // Writes 0 under the same key format as StoreSkill for all ten skills. Only saved values
        // change; a live component's array keeps its current values.
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.CLOSE_COMBAT), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.EXPLOSIVES), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.GRENADE), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.LMACHINE_GUNS), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.MEDICAL), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.MOVEMENT), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.PISTOLS), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.RIFLES), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.SHOTGUNS), 0);
        Registry.StoreInt("DefaultPlayer_AT_CharSkill_" + operatorName + "_" + GetSkillStoreName(ECharSkills.SNIPER_RIFLES), 0);
    }

    public static string GetSkillsInString(string internalCharName)
    {
        // Produces ten space-separated saved values with no trailing space, in the fixed order
        // CLOSE_COMBAT, EXPLOSIVES, GRENADE, LMACHINE_GUNS, MEDICAL, MOVEMENT, PISTOLS, RIFLES,
        // SHOTGUNS, SNIPER_RIFLES. RestoreSkillsFromString reads them back by position, so both
        // methods must keep this order.
        string skillString = string.Empty;
               
        skillString = skillString + RestoreSkill(ECharSkills.CLOSE_COMBAT, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.EXPLOSIVES, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.GRENADE, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.LMACHINE_GUNS, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.MEDICAL, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.MOVEMENT, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.PISTOLS, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.RIFLES, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.SHOTGUNS, internalCharName).ToString() + " ";
        skillString = skillString + RestoreSkill(ECharSkills.SNIPER_RIFLES, internalCharName).ToString();

        return skillString;
    }

    public static int GetSkillsTotal(string internalCharName)
    {
        // Sums the saved values, not a live array, so it needs only the character's name.
        int total = 0;

        total += RestoreSkill(ECharSkills.CLOSE_COMBAT, internalCharName);
        total += RestoreSkill(ECharSkills.EXPLOSIVES, internalCharName);
        total += RestoreSkill(ECharSkills.GRENADE, internalCharName);
        total += RestoreSkill(ECharSkills.LMACHINE_GUNS, internalCharName);
        total += RestoreSkill(ECharSkills.MEDICAL, internalCharName);
        total += RestoreSkill(ECharSkills.MOVEMENT, internalCharName);
        total += RestoreSkill(ECharSkills.PISTOLS, internalCharName);
        total += RestoreSkill(ECharSkills.RIFLES, internalCharName);
        total += RestoreSkill(ECharSkills.SHOTGUNS, internalCharName);
        total += RestoreSkill(ECharSkills.SNIPER_RIFLES, internalCharName);

        return total;
    }
    
    public static void RestoreSkillsFromString(string internalCharName, string skills)
    {
        // Reads the output of GetSkillsInString by position. Fewer than ten tokens throws
        // IndexOutOfRangeException. A non-integer or empty token, such as one from a double space,
        // throws FormatException. Skills before the failing token are already saved by then.
        string[] splitSkills    = skills.Split(' ');

        StoreSkill(ECharSkills.CLOSE_COMBAT, internalCharName, int.Parse(splitSkills[0]));
        StoreSkill(ECharSkills.EXPLOSIVES, internalCharName, int.Parse(splitSkills[1]));
        StoreSkill(ECharSkills.GRENADE, internalCharName, int.Parse(splitSkills[2]));
        StoreSkill(ECharSkills.LMACHINE_GUNS, internalCharName, int.Parse(splitSkills[3]));
        StoreSkill(ECharSkills.MEDICAL, internalCharName, int.Parse(splitSkills[4]));
        StoreSkill(ECharSkills.MOVEMENT, internalCharName, int.Parse(splitSkills[5]));
        StoreSkill(ECharSkills.PISTOLS, internalCharName, int.Parse(splitSkills[6]));
        StoreSkill(ECharSkills.RIFLES, internalCharName, int.Parse(splitSkills[7]));
        StoreSkill(ECharSkills.SHOTGUNS, internalCharName, int.Parse(splitSkills[8]));
        StoreSkill(ECharSkills.SNIPER_RIFLES, internalCharName, int.Parse(splitSkills[9]));
    }
    
    public static int GetNextBonusSkillLvl(int currSkillLvl)
    {
        // Returns the next threshold: 10 gives 25, 25 gives 50, and 50 or more gives 0, meaning
        // there is no higher tier.
        if (currSkillLvl < 25)      { return 25; }
        if (currSkillLvl < 50)      { return 50; }
        
        return 0;
    }
    
    public static int RefundPoints(CCharSkills.ECharSkills skill, string operatorName)
    {
        // Reads the saved level, zeroes it, then returns the sum of GetSkillRaiseXPCost for each
        // level from 1 up to it, which is level*(level+1). Level 3 refunds 2+4+6 = 12. Because the
        // saved value is zeroed first, a second call returns 0, and a level of 0 or below also
        // returns 0.
        int skillValue = RestoreSkill(skill, operatorName);
        StoreSkill(skill, operatorName, 0);

        int pointsRefunded = 0;
        for (int i = 1; i <= skillValue; i++)
        {
            pointsRefunded += (i * 2);            
        }

        return pointsRefunded;
    }

    public static int GetSkillRaiseXPCost(int skillLvl)
    {
        // Reaching a level costs twice that level, so level 10 costs 20.
        return skillLvl * 2;        
    }
    
    public static float GetAPFreeActionChance(int skillLvl, ECharSkills skill)
    {
        float lowChance = 0.15f;
        float hiChance  = 0.30f;         
        
        // Only the five weapon skills, EXPLOSIVES and CLOSE_COMBAT override the 0.15/0.30
        // defaults; MEDICAL, GRENADE, MOVEMENT and NONE keep them. Below 25 the chance is 0, from
        // 25 to 49 it is the low chance, and from 50 it is the high one. RIFLES at 30 gives 0.25;
        // EXPLOSIVES at 50 gives 0.66.
        switch(skill)
        {
            case ECharSkills.RIFLES:
            case ECharSkills.PISTOLS:
            case ECharSkills.SHOTGUNS:
            case ECharSkills.LMACHINE_GUNS:
            case ECharSkills.SNIPER_RIFLES:
                lowChance = 0.25f;
                hiChance  = 0.50f;
                break;

            case ECharSkills.EXPLOSIVES:
                lowChance = 0.33f;
                hiChance  = 0.66f;
                break;

            case ECharSkills.CLOSE_COMBAT:
                lowChance = 0.25f;
                hiChance  = 0.50f;
                break;
        }
        
        if (skillLvl < 25)  { return 0.00f; }
        if (skillLvl < 50)  { return lowChance; }
        return hiChance;
    }
    
    public static float GetGrenadeSkillDistanceAdd(int skillLvl)
    {
        // Adds 0.10 per level, so level 50 adds 5.0.
        return skillLvl * 0.10f;
    }

    public static float GetExplosivesSkillDistanceAdd(int skillLvl)
    {
        return skillLvl * 0.10f;
    }
        
    public static float GetHealAmount(int skillLvl)
    {
        // Base 33 plus one per medical level, so level 20 heals 53.
        return 33f + GetMedicalBonusHealAdd(skillLvl);
    }

    public static float GetMedicalBonusHealAdd(int skillLvl)
    {
        return skillLvl;         
    }

    public static float GetMovementSkillDistAdd(int skillLvl)
    {
        return skillLvl * 0.10f;
    }

    public static float GetMovementSkillIntrptAvoidProb(int skillLvl)
    {
        // Uses the same 25/50 tiers as the free-action chance: 0, 0.20 or 0.40.
        if (skillLvl < 25) { return 0.00f; }
        if (skillLvl < 50) { return 0.20f; }
        return 0.40f;
    }    

    public static bool HasAvoidedInterrupt(CCharacter chr)
    {
        // Rolls against the live MOVEMENT level of the character. Below 25 the probability is 0,
        // and the strict comparison with Random.value never passes.
        float prob = GetMovementSkillIntrptAvoidProb(chr.GetSkillComponent().GetCharSkill(ECharSkills.MOVEMENT));

        return UnityEngine.Random.value < prob;
    }

    public static int[] GetSortedList(ECharSkills selectedSkill)
    {
        // Ranks the characters at manager indexes 0 to 3 by the given skill, highest first,
        // skipping SLEEPING ones. Each pass picks the best one not yet chosen, and strict > keeps
        // the lower index on ties. Unfilled slots stay -1, so skills 10, 30, 30, 5 with index 3
        // asleep give 1, 2, 0, -1.
        int[] sortedIndexes = new int[4] { -1, -1, -1, -1 };

        for (int i = 0; i < 4; i++)
        {
            int idx = -1;
            // Starts below 0 so a character with skill 0 can still be picked.
            int havigSkill = -1;

            for (int c = 0; c < 4; c++)
            {
                int currSkill = CCharacterManager.GetCharForIdx(c).GetSkillComponent().GetCharSkill(selectedSkill);
                if (currSkill > havigSkill && CCharacterManager.GetCharForIdx(c).GetCharState() != ECharStates.SLEEPING && c != sortedIndexes[0] && c != sortedIndexes[1] && c != sortedIndexes[2] && c != sortedIndexes[3])
                {
                    havigSkill = currSkill;
                    idx = c;
                }
            }

            sortedIndexes[i] = idx;
        }

        return sortedIndexes;
    }
}
