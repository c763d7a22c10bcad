using UnityEngine;

/**
 * Tiny manager for circles that highlight selection of chosen characters - green circles for team members,
 * and red ones for enemies.
 */
public class CSelectionRings : MonoBehaviour
{
    void Awake()
    {

    }

    /// <summary>
    /// Both toggles are static, so callers need no instance of this component.
    /// </summary>
    public static void ToggleActiveSelection(CCharacter chr)
    {
    }

    public static void ToggleEnemySelection(CCharacter chr)
    {
    }
}
