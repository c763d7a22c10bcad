/// <summary>
/// How clever a terrorist is (CCharAI.m_AIBehaviourType, picks the CAIBehaviourBase rules).
/// </summary>
public enum EAIBehaviourType
{
    NORMAL,
    SMART
}
