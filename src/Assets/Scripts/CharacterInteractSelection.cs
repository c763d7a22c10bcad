/*
 * Keeps one static target-choosing session. InitSelection stores the action and candidates, spawns
 * a marker and selects the first candidate. Next and previous cycle with wraparound, moving the
 * marker above the chosen head. ConfirmSelection writes the target into the action, hands it to
 * the active character's action manager and ends the session.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterInteractSelection : MonoBehaviour {

    private static bool s_SelectionActive = false;
    private static GameObject s_SelectorObject;

    private static TCharAction s_Action;

    /// <summary>
    /// -1 means nothing is selected, so the first SelectNextItem lands on index 0.
    /// </summary>
    private static int s_SelectedCharIdx = -1;
    private static List<CCharacter> s_List = new List<CCharacter>();

    public static void Reset() {

        // The list and action are kept, so IsCharInCurrSelectionList still answers from the last
        // list after a session ends.
        s_SelectionActive = false;
        s_SelectorObject = null;
        s_SelectedCharIdx = -1;
    }

    public static void InitSelection(List<CCharacter> characters, TCharAction action) {

        s_Action = action;

        //Show help hint
        CGUICtrlHints.ShowCtrlHint(string.Empty, "INGAME_HINT_CHAR_SELECT");

        //Start selection mode
        s_SelectionActive = true;

        // The list must be non-empty: SelectNextItem below reads index 0, and the List indexer
        // throws on an empty list.
        s_List = characters;

        s_SelectorObject = CreateSelectorObject();
        SelectNextItem();
    }

    public static void ConfirmSelection( CCharacter selectedChar = null  ) {

        // With no argument the highlighted candidate is used, which needs a valid index from an
        // active session.
        if (!selectedChar)
            selectedChar = s_List[s_SelectedCharIdx];
        s_Action.TargetCharacter = selectedChar;

        //Adjust destination in case of healing
        if (s_Action.Action == ECharActions.HEAL || s_Action.FollowingAction == ECharActions.HEAL) {

            // Healing aims at the chosen character's chest with a destination distance of 1.0.
            s_Action.Destination = selectedChar.GetChestPos();
            s_Action.DestinationDist = 1.0f;
        }

        //Init next action
        CCharacterManager.GetActiveChar().GetActionManagerComponent().InitAction(s_Action);

        //act
        EndSelection();
    }

    public static void EndSelection() {

        //Hide help hint
        CGUICtrlHints.HideCtrlHint();

        //Destroy selection gameobject
        Destroy(s_SelectorObject);
        s_SelectorObject = null;

        Reset();
    }

    public static void SelectNextItem() {

        s_SelectedCharIdx++;
        // Wraps around: with 3 candidates, next from 2 goes to 0 and previous from 0 goes to 2.
        if (s_SelectedCharIdx >= s_List.Count) s_SelectedCharIdx = 0;

        SelectItem(s_SelectedCharIdx);
    }

    public static void SelectPrevItem() {

        s_SelectedCharIdx--;
        if (s_SelectedCharIdx < 0) s_SelectedCharIdx = s_List.Count - 1;

        SelectItem(s_SelectedCharIdx);
    }

    private static void SelectItem(int idx) {

        s_SelectorObject.transform.position = s_List[idx].GetHeadBonePosition() + new Vector3(0, 0.5f, 0);

    }

    /// <summary>
    /// Returns active character for interaction
    /// </summary>
    public static CCharacter GetCurrentSelection() {

        return s_List[s_SelectedCharIdx];
    }

    private static GameObject CreateSelectorObject() {

        GameObject selector = Instantiate(Resources.Load("Prefabs/Props/LevelSpotSelectOK")) as GameObject;
        selector.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        return selector;
    }

    public static bool IsActive() { return s_SelectionActive; }

    /// <summary>
    /// Is param char selectable
    /// </summary>
    public static bool IsCharInCurrSelectionList( CCharacter chr ) { return s_List.Contains(chr); }


}
