using UnityEngine;

/// <summary>
/// The part of a character's body a body target marks (CCharBodyTarget.m_TargetType).
/// </summary>
public enum ECharBodyTargetTypes
{
    HEAD,
    CHEST
}

/// <summary>
/// A point on a character's body that shots and sight lines aim at (the BodyTarget prefab, attached by
/// CCharacter.CreateBodyTarget to the bone of its part).
/// </summary>
public class CCharBodyTarget : MonoBehaviour
{
    public ECharBodyTargetTypes m_TargetType = ECharBodyTargetTypes.CHEST;
}
