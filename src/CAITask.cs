/*
 * Holds one AI task aimed at a character target, with a base priority taken from its task type and
 * a modifier that depends on the doer. A scorer calls ComputePriorityModifier for a candidate doer
 * and then adds GetPriority and GetPriorityModifier, so the stored modifier always belongs to the
 * last doer computed. Assign marks the task as taken so that later assignments are refused.
 */
using UnityEngine;

public class CAITask 
{
    private EAITaskType m_TaskType;

    private bool m_Assigned;
    private float m_Priority;
    private float m_PriorityModifier;

    private CCharacter m_CharacterTarget;

    public CAITask(EAITaskType taskType, CCharacter target)
    {
        m_TaskType = taskType;

        m_CharacterTarget = target;

        // The base priority is the enum's integer value, so a type whose value is 3 starts at 3.0.
        m_Priority = (float)(int)(m_TaskType);
    }

    /// <summary>
    /// Only the flag is set; the doer argument is not stored.
    /// </summary>
    public void Assign( CCharacter doer )
    {
        if(m_Assigned == true)
            return;
        
        m_Assigned = true;
    }

    public bool IsAssigned()
    {
        return m_Assigned;
    }

    public EAITaskType GetTaskType()
    {
        return m_TaskType;
    }

    public CCharacter GetCharacterTarget()
    {
        return m_CharacterTarget;
    }

    public float GetPriority()
    {
        return m_Priority;
    }

    public float GetPriorityModifier()
    {
        return m_PriorityModifier;
    }

    /// <summary>
    /// Calculates the priority modifier.
    /// </summary>
    /// <param name="doer">The character that gets the task.</param>
    public void ComputePriorityModifier(CCharacter doer)
    {
        // The modifier is reset first, so a type without a computing case, such as cover, scores
        // with a zero modifier.
        m_PriorityModifier = 0.0f;
        
        switch( m_TaskType )
        {
            case EAITaskType.ATTACK_ENEMY:
                m_PriorityModifier = doer.GetAIComponent().ComputeAttackPriorityModifier(m_CharacterTarget);
                break;
            case EAITaskType.MOVE_TO_ENEMY:
                m_PriorityModifier = doer.GetAIComponent().ComputeMovePriorityModifier(m_CharacterTarget);
                break;
            case EAITaskType.GET_INTO_COVER:
                
                break;
            case EAITaskType.THROW_GRENADE:
                m_PriorityModifier = doer.GetAIComponent().ComputeThrowGrenadePriorityModifier(m_CharacterTarget);
                break;	
        }       
    }
}
