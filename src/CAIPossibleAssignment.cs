using UnityEngine;

/// <summary>
/// Possible AI assignment class, used by AI controller to process post state of enemy
/// </summary>
public class CAIPossibleAssignment 
{
    CAITask m_Task;
    CCharacter m_PossibleTaskDoer;

    /// <summary>
    /// AI possible assignment constructor.
    /// </summary>
    /// <param name="task">AI task.</param>
    /// <param name="doer">Assignee.</param>
    public CAIPossibleAssignment(CAITask task, CCharacter doer)
    {
        m_Task = task;
        m_PossibleTaskDoer = doer;
    }

    /// <summary>
    /// Assign current assignment to assignee.
    /// </summary>
    /// <returns>AI possible assignee, whose character component is linked with CCharacter.</returns>
    public CCharacter Assign()
    {
        // Returns null when the task was already claimed by another assignment, so callers must
        // check for null before using the doer.
        if(m_Task.IsAssigned() == true)
            return null;

        m_PossibleTaskDoer.GetAIComponent().AssignAIAssignment(this);

        return m_PossibleTaskDoer;
    }

    /// <summary>
    /// Computes assignment score of AI assignment.
    /// </summary>
    /// <returns>Assignment score.</returns>
    public float ComputeScore()
    {
        // The modifier is stored on the shared task, so it must be recomputed for this doer before
        // reading it. Score is the base priority plus that modifier.
        m_Task.ComputePriorityModifier(m_PossibleTaskDoer);
        return m_Task.GetPriority() + m_Task.GetPriorityModifier();
    }

    /// <summary>
    /// Get AI assignment task.
    /// </summary>
    /// <returns>AI assignment task.</returns>
    public CAITask GetTask()
    {
        return m_Task;
    }

    /// <summary>
    /// Get assignee.
    /// </summary>
    /// <returns>Assignee.</returns>
    public CCharacter GetPossibleTaskDoer()
    {
        // A dead doer is reported as null so callers skip it.
        if(m_PossibleTaskDoer)
        {
            if (m_PossibleTaskDoer.GetCharState() == ECharStates.DEAD)
                return null;
        }

        return m_PossibleTaskDoer;
    }
}
