/*
 * Writes the starting skill sheet for the four playable characters through CCharSkills and holds
 * the starting credit amount. Each character is first reset and then given a value for all nine
 * skills, so every listed skill ends up explicitly set.
 */
using UnityEngine;

public class CGameplayInitValues : MonoBehaviour
{
    /// <summary>
    /// The starting credits value is readonly, so it cannot be reassigned at run time.
    /// </summary>
    public static readonly int s_InitalCredits = 150; //new ian
    
    /// <summary>
    /// Calling this again restores the same starting values, since every listed skill is written
    /// explicitly after the reset.
    /// </summary>
    public static void SetInitCharacterSkills()
    {
        // IAN starts with 5 in close combat and 5 in rifles, and all other skills at 0.
        string charId = "IAN";
        CCharSkills.ResetSkills(charId);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.CLOSE_COMBAT, charId, 5);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.EXPLOSIVES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.GRENADE, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MEDICAL, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MOVEMENT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.RIFLES, charId, 5);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SNIPER_RIFLES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.LMACHINE_GUNS, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SHOTGUNS, charId, 0);

        // MARCO has 10 in rifles and 0 in every other skill.
        charId = "MARCO";
        CCharSkills.ResetSkills(charId);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.CLOSE_COMBAT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.EXPLOSIVES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.GRENADE, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MEDICAL, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MOVEMENT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.RIFLES, charId, 10);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SNIPER_RIFLES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.LMACHINE_GUNS, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SHOTGUNS, charId, 0);

        // DEREK has 10 in explosives, 5 in grenades and 5 in LMACHINE_GUNS, with the rest at 0.
        charId = "DEREK";
        CCharSkills.ResetSkills(charId);
        CCharSkills.ResetSkills(charId);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.CLOSE_COMBAT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.EXPLOSIVES, charId, 10);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.GRENADE, charId, 5);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MEDICAL, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MOVEMENT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.RIFLES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SNIPER_RIFLES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.LMACHINE_GUNS, charId, 5);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SHOTGUNS, charId, 0);

        // STAN has 10 in medical and 0 everywhere else.
        charId = "STAN";
        CCharSkills.ResetSkills(charId);
        CCharSkills.ResetSkills(charId);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.CLOSE_COMBAT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.EXPLOSIVES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.GRENADE, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MEDICAL, charId, 10);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.MOVEMENT, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.RIFLES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SNIPER_RIFLES, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.LMACHINE_GUNS, charId, 0);
        CCharSkills.StoreSkill(CCharSkills.ECharSkills.SHOTGUNS, charId, 0);

    }

    
}
