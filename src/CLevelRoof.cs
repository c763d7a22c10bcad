using UnityEngine;
using System.Collections.Generic;

/**
 * This component enables level regions to be hidden if
 * they appear between the roof and the camera. To be able
 * to hide the roof, add this component to the topmost level
 * region gameObject. Level region containing the roof will be
 * hidden when the camera is between the roof and the
 * actual characters.
 */
public class CLevelRoof : MonoBehaviour {
    /**
     * When static roofs are visible, character chambers are
     * displayed as well. When roofs are forced to be invisible,
     * the characters are visible even when the character
     * is in a character chamber.
     */
    private static bool s_RoofsVisible = true;
    
    // roof gameobjects may be part of a group inside level hierarchy
    private static List<GameObject> s_LvlRoofs = new List<GameObject>();

    void Awake() {
        s_LvlRoofs.Add(gameObject);
    }
    
    void OnDestroy () {
        s_LvlRoofs.Remove(gameObject);
        s_RoofsVisible = true;
    }

    /** debug */
    public static void ToggleLevelRoofs() {
        ShowLevelRoofs(!s_RoofsVisible);
    }
    
    // Note: the logic doesn't compose nicely, invisible roofs may be made visible
    public static void ShowLevelRoofs(bool show) {
        Debug.Log("ShowLevelRoofs " + show);
        s_RoofsVisible = show;

        foreach(GameObject roof in s_LvlRoofs) {
            // but don't show roofs that are covered by scripted characters
            if (! CCharacter.IsGOHiddenByAnyChar(roof, null)) {
                roof.SetActive(show);
            }
        }
    }
    
    public static bool LevelRoofsAreVisible() {
        return s_RoofsVisible;
    }
} // end of class CLevelRoof
