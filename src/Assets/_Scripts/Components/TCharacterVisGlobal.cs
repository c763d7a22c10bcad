using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What one side knows of an enemy character (CCharacterManager's global visibility dictionaries): the turn it was
/// last seen, where, and by whom.
/// </summary>
public struct TCharacterVisGlobal
{
    public int              LastTurnSeen;
    public Vector3          LastKnownPosition;
    public List<CCharacter> SeenByEnemies;
}
