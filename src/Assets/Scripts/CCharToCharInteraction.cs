/*
 * Finds characters and loot boxes within interaction range of a position and sorts them into
 * shared static lists by what the active character could do with them. It also keeps the
 * interaction icons on them in step with those results. EvaluateNearCharsInteractions checks turn
 * and character state, collects candidates with a physics sphere and a path-distance test,
 * classifies each, and removes icons from anything that had them last time but not now. The public
 * getters run an evaluation and return the shared lists. A repeat call for the same origin within
 * one second is skipped unless forced.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCharToCharInteraction : MonoBehaviour 
{
    private const float c_InteractionDist                                           = 2.0f;
    /// <summary>
    /// Distances are compared squared in IsCloseToInteract, so with 2.0 the limit is 4.0.
    /// </summary>
    private const float c_InteractionDistSqr                                        = c_InteractionDist * c_InteractionDist;

    /// <summary>
    /// Objects given icons in the current evaluation; the Prev lists keep the previous evaluation's
    /// objects so icons on ones no longer in range can be removed.
    /// </summary>
    private static List<CCharacter> s_CharsWithInteractionIcons                     = new List<CCharacter>();
    private static List<CCharacter> s_CharsWithInteractionIconsPrev                 = new List<CCharacter>();

    private static List<CLootBox> s_BoxesWithInteractionIcons                       = new List<CLootBox>();
    private static List<CLootBox> s_BoxesWithInteractionIconsPrev                   = new List<CLootBox>();

    /// <summary>
    /// Results of the last evaluation, returned directly by the getters.
    /// </summary>
    private static List<CCharacter> s_NearInjuredChars                              = new List<CCharacter>();
    private static List<CCharacter> s_NearIncapacitatedChars                        = new List<CCharacter>();
    private static List<CCharacter> s_NearMeleeAttackableChars                      = new List<CCharacter>();
    private static List<CLootBox> s_NearLootBoxes                                   = new List<CLootBox>();

    /// <summary>
    /// Throttle key: origin and time of the last evaluation that actually ran.
    /// </summary>
    private static Vector3          s_LastPositionChecked                           = Vector3.zero;
    private static float            s_LastTimeChecked                               = 0.0f;
    private static int              s_Count                                         = 0;

    public static void ClearLists()
    {
        // Resets the lists and the throttle without removing any icons already shown.
        s_CharsWithInteractionIcons.Clear();
        s_BoxesWithInteractionIconsPrev.Clear();
        s_BoxesWithInteractionIcons.Clear();
        s_CharsWithInteractionIconsPrev.Clear();
        s_NearInjuredChars.Clear();
        s_NearIncapacitatedChars.Clear();
        s_NearMeleeAttackableChars.Clear();
        s_NearLootBoxes.Clear();
        s_LastPositionChecked = Vector3.zero;
        s_LastTimeChecked = 0.0f;
    }



    // public methods is able the retrieve all valid intereaction objects within specific range and provide interaction icon overlays
    public static bool IsCloseToInteract(Vector3 origin, Vector3 targetPos)
    {
        // Uses path length rather than straight-line distance, so a target just across a wall can
        // be out of range; -1 means no path was found.
        float pathDist                                                              = CTools.GetPathDistance(origin, targetPos);

        if (pathDist == -1.0f)                                                      { return false; }

        float pathDistSqr                                                           = pathDist * pathDist;

        // A path of 1.5 gives 2.25 < 4, in range; a path of exactly 2.0 gives 4, out of range.
        return pathDistSqr < c_InteractionDistSqr;
    }


    public static void RefreshInteractIconsOnCharsNearActChar()
    {
        // Nothing to do without an active character.
        if(!CCharacterManager.GetActiveChar())        { return; }
        
        EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().position, CCharacterManager.GetActiveChar());        
    }

    public static List<CCharacter> GetNearInjuredChars(CCharacter activeChar, Vector3 pos)
    {
        // Returns the shared list itself, which the next evaluation clears and refills; copy it if
        // it must outlive that.
        EvaluateNearCharsInteractions(pos, activeChar);
        return s_NearInjuredChars;
    }

    public static List<CCharacter> GetNearIncapChars(CCharacter activeChar, Vector3 pos)
    {
        EvaluateNearCharsInteractions(pos, activeChar);
        return s_NearIncapacitatedChars;
    }

    public static List<CLootBox> GetNearLootableBoxes(CCharacter activeChar, Vector3 pos)
    {
        EvaluateNearCharsInteractions(pos, activeChar);
        return s_NearLootBoxes;
    }

    public static List<CCharacter> GetNearMeleeAttackableChars(CCharacter activeChar, Vector3 pos)
    {
        EvaluateNearCharsInteractions(pos, activeChar);
        return s_NearMeleeAttackableChars;
    }


    public static void EvaluateNearCharsInteractions(Vector3 origin, CCharacter activeChar, bool setActiveCharConditions = false, bool force = false)
    {
        // A skipped call returns at once, so the lists keep the results of the earlier run, even
        // if a different activeChar was passed this time.
        if (s_LastPositionChecked == origin && Time.time - s_LastTimeChecked < 1.0f && !force) { return; }

        s_LastTimeChecked     = Time.time;
        s_LastPositionChecked = origin;

        s_Count++;

        // This check reads the manager's active character, not the activeChar argument. When it
        // fails, icons are hidden but the near lists keep their previous contents.
        if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION || (CCharacterManager.GetActiveChar().GetCharState() != ECharStates.READY && CCharacterManager.GetActiveChar().GetCharState() != ECharStates.IDLE_PEEK))
        {
            HideAllInteractionIcons();
            return;
        }

        // reset conditions (if use)
        if (setActiveCharConditions)
        {
            // The checks below only ever set these conditions to true, so they are reset first to
            // reflect this evaluation alone.
            CConditions.Set("InjuredCharNearActChar", false);
            CConditions.Set("IncapCharNearActChar", false);
            CConditions.Set("LootableObjNearActChar", false);
        }

        s_NearInjuredChars.Clear();
        s_NearIncapacitatedChars.Clear();
        s_NearMeleeAttackableChars.Clear();
        s_NearLootBoxes.Clear();
        // The current icon lists restart empty on each run, so their Contains checks only stop
        // repeats within one pass, such as an object hit through several colliders. CreateIcons is
        // therefore called again on every run for each object that still qualifies.
        s_CharsWithInteractionIcons.Clear();
        s_BoxesWithInteractionIcons.Clear();

        // Straight-line candidate search with the same radius; IsCloseToInteract then narrows the
        // candidates by path length. When the origin is the active character's position, its own
        // collider can fall in the sphere, and CheckInteractionsForGivenChar handles that case.
        var hits = Physics.OverlapSphere(origin, c_InteractionDist);

        foreach(var hit in hits)
        {
            var character       = hit.GetComponent<CCharacter>();
            var lootBox         = hit.GetComponent<CLootBox>();

            // An object with both components is checked as both.
            if (character && IsCloseToInteract(origin, character.transform.position))              { CheckInteractionsForGivenChar(character, activeChar, setActiveCharConditions); }
            if (lootBox && IsCloseToInteract(origin, lootBox.transform.position))                  { CheckInteractionsForGivenBox(lootBox, activeChar, setActiveCharConditions); }
        }

        // remove interaction icons if necessary;
        foreach(var comp in s_CharsWithInteractionIconsPrev)
        {
            // Anything that had icons last run but not this run loses them. The Remove call below
            // runs only on entries that Contains has just reported absent from that list.
            if(!s_CharsWithInteractionIcons.Contains(comp))
            {
                comp.GetCCharInteractionIconsComponent().RemoveIntIcons();
                s_CharsWithInteractionIcons.Remove(comp);
            }
        }
        // Prev is rebuilt as a copy of this run's list for the next comparison.
        s_CharsWithInteractionIconsPrev.Clear();

        foreach(var comp in s_CharsWithInteractionIcons)
        {
            s_CharsWithInteractionIconsPrev.Add(comp);
        }

        // BOXES!
        foreach (CLootBox box in s_BoxesWithInteractionIconsPrev)
        {
            // The same comparison for loot boxes, whose icon component is fetched directly.
            if (!s_BoxesWithInteractionIcons.Contains(box))
            {
                box.GetComponent<CCharInteractionIcons>().RemoveIntIcons();
                s_BoxesWithInteractionIcons.Remove(box);
            }
        }
        s_BoxesWithInteractionIconsPrev.Clear();

        foreach (CLootBox box in s_BoxesWithInteractionIcons)
        {
            s_BoxesWithInteractionIconsPrev.Add(box);
        }
    }

    public static void HideAllInteractionIcons()
    {
        // Removes icons from everything in the current lists, then empties both current and Prev,
        // so the next evaluation starts its comparison from nothing.
        foreach (CCharacter character in s_CharsWithInteractionIcons)
        {
            character.GetCCharInteractionIconsComponent().RemoveIntIcons();
        }

        s_CharsWithInteractionIcons.Clear();
        s_CharsWithInteractionIconsPrev.Clear();

        foreach (CLootBox box in s_BoxesWithInteractionIcons)
        {
            box.GetComponent<CCharInteractionIcons>().RemoveIntIcons();
        }

        s_BoxesWithInteractionIcons.Clear();
        s_BoxesWithInteractionIconsPrev.Clear();
    }

    private static void CheckInteractionsForGivenBox(CLootBox givenBox, CCharacter interactorChar, bool setActiveCharConditions)
    {
        // Only unlooted boxes count; interactorChar is not consulted.
        if (givenBox.GetLooted() == false)
        {
            s_NearLootBoxes.Add(givenBox);

            if (!s_BoxesWithInteractionIcons.Contains(givenBox))
            {
                // The icon and the condition are applied only on the box's first hit in this pass.
                s_BoxesWithInteractionIcons.Add(givenBox);

                givenBox.GetComponent<CCharInteractionIcons>().CreateIcons(0x00000008, givenBox.gameObject);         // 0x00000008 == Lootable

                if (setActiveCharConditions)
                {
                    CConditions.Set("LootableObjNearActChar", true);
                }
            }
        }
    }

    private static void CheckInteractionsForGivenChar(CCharacter givenChar, CCharacter interactorChar, bool setActiveCharConditions)
    {
        ECharType givenCharType                                                     = givenChar.GetCharType();
        ECharType interactorCharType                                                = interactorChar.GetCharType();

        CCharData givenCharData                                                     = givenChar.GetCharDataComponent();
        CCharInventory interactorInventory                                          = interactorChar.GetInventoryComponent();

        // Faction is the character type, so any two characters of the same type are treated as
        // allies.
        bool isDeadAlready                                                          = givenChar.GetCurrState() == ECharStates.DEAD;
        bool areFactionsDifferent                                                   = (givenCharType != interactorCharType);
        // HP at or below 0 also satisfies HP below max HP when max HP is above 0, so an
        // incapacitated character lands in both near lists.
        bool hasBeenDamaged                                                         = (givenCharData.GetHP() < givenCharData.GetMaxHP() && !isDeadAlready);
        bool hasBeenIncapacitated                                                   = (givenCharData.GetHP() <= 0.0f && !isDeadAlready);
        bool isCharOnInteractorVisible                                              = (givenChar.GetCurrState() != ECharStates.DEAD && givenChar.GetCurrState() != ECharStates.SLEEPING && givenChar.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE);

        // Melee needs an enemy; healing needs a damaged ally and a Medkit; the morphine case needs
        // an incapacitated ally and Morphine. All three also need the given character to be
        // visible and not dead or sleeping.
        bool canExecuteMeleeAttack                                                  = (areFactionsDifferent == true) ? !isDeadAlready && isCharOnInteractorVisible : false;
        bool canHealInteractorChar                                                  = (areFactionsDifferent == false) ? hasBeenDamaged && (interactorInventory.GetItemCount("Medkit") > 0) && !isDeadAlready && isCharOnInteractorVisible : false;
        bool canBruceWillisWithMorphine                                             = (areFactionsDifferent == false) ? hasBeenIncapacitated && (interactorInventory.GetItemCount("Morphine") > 0) && !isDeadAlready && isCharOnInteractorVisible : false;
        bool canDoLootInteractionOnBody                                             = false;

        // handle some exceptions
        if(givenChar == interactorChar)
        {
            // Healing is not cleared for the interactor itself, so a damaged active character
            // holding a Medkit still counts as treatable here.
            canBruceWillisWithMorphine                                              = false;
            canExecuteMeleeAttack                                                   = false;
            canDoLootInteractionOnBody                                              = false;
        }

        ///
        /// So far so good, set conditions depending on the calculated results 
        /// and add the characters to the internal "buffer" lists depending on the results
        /// 
                
        if(setActiveCharConditions)
        {
            if (hasBeenDamaged)                                                     { CConditions.Set("InjuredCharNearActChar", true);              }
            if (hasBeenIncapacitated)                                               { CConditions.Set("IncapCharNearActChar", true);                }
            if (canDoLootInteractionOnBody)                                         { CConditions.Set("LootableObjNearActChar", true);              }                            
        }


        // The icon bits add up: 1 treat, 2 morphine, 4 melee. A visible, incapacitated ally with
        // max HP above 0, near an interactor holding both a Medkit and Morphine, gives 1 + 2 = 3.
        int iconValue                                                               = 0;
        // Membership in these two lists depends only on HP and death, not on items, visibility or
        // faction, so injured enemies are listed too.
        if (hasBeenDamaged)                                                         { s_NearInjuredChars.Add(givenChar); }
        if (hasBeenIncapacitated)                                                   { s_NearIncapacitatedChars.Add(givenChar); }

        if (canExecuteMeleeAttack)                                                  { s_NearMeleeAttackableChars.Add(givenChar); iconValue = iconValue + 0x00000004; }          // meele icon (SK_Melee)
        if (canHealInteractorChar)                                                  { iconValue = iconValue + 0x00000001; }    // SK_TR_Treat
        if (canBruceWillisWithMorphine)                                             { iconValue = iconValue + 0x00000002; }       // SK_MedicaKit without lock

        if (canExecuteMeleeAttack || canHealInteractorChar || canBruceWillisWithMorphine)
        {   
            if(!s_CharsWithInteractionIcons.Contains(givenChar))                    // Only Create new icon holder if it does not exist
            {
                // Added even when it is the interactor, so the removal comparison still tracks it.
                s_CharsWithInteractionIcons.Add(givenChar);
                
                if(givenChar != interactorChar)                                     // Nobody can interact with himself...dohr! 
                {
                    givenChar.GetCCharInteractionIconsComponent().CreateIcons((uint)iconValue, givenChar.gameObject);
                }
            }            
        }        
    }
}
