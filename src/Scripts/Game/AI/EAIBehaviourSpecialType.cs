/// <summary>
/// A special order a terrorist follows instead of the usual rules (CCharAI.m_AIBehaviourSpecialType): hold its
/// place, attack in a wave, or follow a script.
/// </summary>
public enum EAIBehaviourSpecialType
{
    NONE,
    DEFEND,
    ATTACK_WAVE,
    SCRIPT
}
