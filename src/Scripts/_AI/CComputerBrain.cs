/*
 * Runs the computer side's turn as a coroutine. Each round rebuilds the doers (alive terrorists
 * that are aware of an enemy, have action points and are active), Think builds tasks and the
 * doer–task pairs suited to them, and ProcessMostImportantTask runs the highest-scoring pair. The
 * character that just acted gets a second pick limited to itself while it still has action points.
 * When no doers remain, terrorists that still have action points patrol. GetDoersList must run
 * before Think, and Think before each pick, because the picks read the lists they fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CComputerBrain : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; ProcessTurn and GetLastProcessedCharacter read it without a check, so a brain
    /// must exist first.
    /// </summary>
    private static CComputerBrain s_Instance = null;
    private List<CAITask> m_TasksList = new List<CAITask>();
    private List<CAIPossibleAssignment> m_PossibleAssignmentsList = new List<CAIPossibleAssignment>();
	private List<CCharacter> m_DoersList = null;
	private CCharacter m_LastProcessedCharacter = null;
	/////////////////////////////////////////////////////////////////////	
	void Awake()
	{
        s_Instance = this;
	}
	/////////////////////////////////////////////////////////////////////	
	public static IEnumerator ProcessTurn()
	{
        s_Instance.m_LastProcessedCharacter = null;
        s_Instance.GetDoersList();
		int processedDoersAPCount = 0;
		List<CCharacter> terroristList = CCharacterManager.GetAliveTerroristsList();
		// The progress total counts two steps per terrorist alive at turn start; e.g. 4 terrorists
		// give 8, and each step adds 1/8.
		int totalDoersAPCount = terroristList.Count * 2;
        foreach(CCharacter t in terroristList)
		{
			CCharAI aiComp = t.GetAIComponent();
			aiComp.ResetStartTurnStates();
		}
		while(s_Instance.GetDoersCount() > 0)
		{
            s_Instance.Think();
            yield return s_Instance.StartCoroutine(s_Instance.ProcessMostImportantTask(null));
            // Pauses only when the acting character can be seen, so hidden actions do not slow the
            // turn.
            if(CCharacterManager.IsCharacterVisibleGlobally(s_Instance.m_LastProcessedCharacter))
			    yield return new WaitForSeconds(1);
			processedDoersAPCount++;        
        	CGUITurnProgressBar.SetProgressBarValue((float)processedDoersAPCount / (float)totalDoersAPCount);
            // Stops the whole turn as soon as the mission has a result.
            if(CLevelInit.GetMissionDoneState() != EMissionDoneResult.NONE)
                yield break;

            CCharacter lastChar = s_Instance.m_LastProcessedCharacter;
            // Think runs again so the second pick reflects the first action's effects, and only
            // assignments of this same character are considered.
            if(lastChar.GetCharDataComponent().GetCurrAP() > 0 && lastChar.GetCharState() != ECharStates.DEAD)
            {
                s_Instance.Think();
                yield return s_Instance.StartCoroutine(s_Instance.ProcessMostImportantTask(s_Instance.m_LastProcessedCharacter)); 
                    
                if(CCharacterManager.IsCharacterVisibleGlobally(s_Instance.m_LastProcessedCharacter))
    			    yield return new WaitForSeconds(1);
            }
            s_Instance.GetDoersList();
			// The counter rises here even when the second action was skipped, so each round always
			// counts two steps.
			processedDoersAPCount++;
        	CGUITurnProgressBar.SetProgressBarValue((float)processedDoersAPCount / (float)totalDoersAPCount);
            if(CLevelInit.GetMissionDoneState() != EMissionDoneResult.NONE)
                yield break;
		}
        // After the loop, no alive terrorist is aware, has action points and is active at once, so
        // those still holding action points here are unaware or inactive.
        foreach(CCharacter chr in CCharacterManager.GetAliveTerroristsList())
        {
            if(chr.GetCharDataComponent().GetCurrAP() > 0)
            {
                yield return s_Instance.StartCoroutine(chr.GetAIComponent().ProcessPatrol());             
                processedDoersAPCount += 2;
        	    CGUITurnProgressBar.SetProgressBarValue((float)processedDoersAPCount / (float)totalDoersAPCount);
            }
        }	    
		// Forces a full bar, because the counted steps need not reach the total.
		CGUITurnProgressBar.SetProgressBarValue(1.0f);
	}
	/////////////////////////////////////////////////////////////////////	
    public static CCharacter GetLastProcessedCharacter()
    {   
        return s_Instance.m_LastProcessedCharacter;
    }
	/////////////////////////////////////////////////////////////////////	
	private void GetDoersList()
	{
		// Awareness is spread first so newly aware characters count as doers.
		UpdateAwareness();
		m_DoersList = CCharacterManager.GetAliveTerroristsList();
		// Iterating backwards keeps RemoveAt from skipping the element after each removal.
		for(int i = m_DoersList.Count - 1; i >= 0; i--)
		{
			if(!m_DoersList[i].GetAIComponent().IsAwareOfEnemy() ||
			   m_DoersList[i].GetCharDataComponent().GetCurrAP() == 0 ||
			   !m_DoersList[i].gameObject.activeInHierarchy)
			m_DoersList.RemoveAt(i);		
		}
	}
	/////////////////////////////////////////////////////////////////////	
	private int GetTotalAPsAvailable()
	{
		// Sum of current action points over the doers; 0 when there are none.
		int ret = 0;
		for(int i = 0; i < m_DoersList.Count; i++)
		{
			ret += m_DoersList[i].GetCharDataComponent().GetCurrAP();
		}
		return ret;
	}
	/////////////////////////////////////////////////////////////////////	
	private int GetDoersCount()
	{
		return m_DoersList.Count;	
	}
	/////////////////////////////////////////////////////////////////////	
	private void Think()
	{
		m_TasksList.Clear();
		m_PossibleAssignmentsList.Clear();
		for(int i = 0; i < m_DoersList.Count; i++)
		{
			// Each doer's task is cleared so one chosen in an earlier Think does not carry over.
			m_DoersList[i].GetAIComponent().ClearTask();
		}		
		GatherTasks();     
		GenerateAssignments();
	}
	/////////////////////////////////////////////////////////////////////	
	private void GatherTasks()
	{
		CCharacterVisDictionaryGlobal visibleEnemiesGlobal = CCharacterManager.GetComputersGlobalVisibility();
		// add all the doers as tasks, plus their last attackers that are not globally visible
		foreach(CCharacter doer in m_DoersList)
		{
			if(doer.GetCharState() == ECharStates.DEAD)
				continue;
			// Each living doer gets these six tasks targeting itself.
			m_TasksList.Add(new CAITask(EAITaskType.HEAL, doer));
			m_TasksList.Add(new CAITask(EAITaskType.RELOAD, doer));
			m_TasksList.Add(new CAITask(EAITaskType.GET_INTO_COVER, doer));
			m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_SHOOTING_SOURCE, doer));
			m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_EXPLOSION_SOURCE, doer));
            m_TasksList.Add(new CAITask(EAITaskType.OVERWATCH, doer));
			if(doer.GetAIComponent().m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
				m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_ENEMY, null));
			CCharacter lastAttacker = doer.GetAIComponent().GetLastAttacker();
			if(lastAttacker == null || lastAttacker.GetCharState() == ECharStates.INCAPACITATED)
				continue;
			// A last attacker not in the global visibility table gets its attack tasks here, since
			// the loop below covers only enemies in that table, so no attacker is added by both
			// loops.
			if(!visibleEnemiesGlobal.ContainsKey(lastAttacker))
			{
				m_TasksList.Add(new CAITask(EAITaskType.ATTACK_ENEMY, lastAttacker));
                m_TasksList.Add(new CAITask(EAITaskType.THROW_GRENADE, lastAttacker));
				m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_ENEMY, lastAttacker));
			}
		}

		// add all the enemies as tasks
		foreach(KeyValuePair<CCharacter, TCharacterVisGlobal> kvp in visibleEnemiesGlobal)
		{
			if(kvp.Key.GetCharState() == ECharStates.DEAD)
				continue;
			if(kvp.Key.GetCharState() == ECharStates.INCAPACITATED)
				continue;
			// Only enemies seen during the current turn become targets.
			if(kvp.Value.LastTurnSeen != CTurnManager.GetCurrentTurn())
				continue;
			else
			{
				m_TasksList.Add(new CAITask(EAITaskType.ATTACK_ENEMY, kvp.Key));
                m_TasksList.Add(new CAITask(EAITaskType.THROW_GRENADE, kvp.Key));
				m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_ENEMY, kvp.Key));
			}			
		}
	}
	/////////////////////////////////////////////////////////////////////		
	private void GenerateAssignments()
	{
		foreach(CCharacter doer in m_DoersList)
		{
			if(doer.GetAIComponent().m_AIBehaviourSpecialType == EAIBehaviourSpecialType.SCRIPT)
			{
                // Scripted doers get exactly one SCRIPTED assignment and skip the suitability
                // checks.
                m_PossibleAssignmentsList.Add(new CAIPossibleAssignment(new CAITask(EAITaskType.SCRIPTED, null), doer));
				continue;
			}            
			foreach(CAITask task in m_TasksList)
			{
				if(doer.GetAIComponent().IsTaskSuitable(task))
				{
					// One assignment per suitable doer–task pair; the same task object can appear
					// in several doers' assignments.
					m_PossibleAssignmentsList.Add(new CAIPossibleAssignment(task, doer));            
				}
			}
		}
	}
	/////////////////////////////////////////////////////////////////////	
	private IEnumerator ProcessMostImportantTask(CCharacter charImportant)
	{
		float maxScore = float.MinValue;
		int maxIndex = -1;
		for(int i = 0; i < m_PossibleAssignmentsList.Count; i++)
		{
			if(charImportant != null && m_PossibleAssignmentsList[i].GetPossibleTaskDoer() != charImportant)
				continue;
			float actScore = m_PossibleAssignmentsList[i].ComputeScore();
			// Strict comparison keeps the earliest assignment when scores tie.
			if(actScore > maxScore)
			{
				maxIndex = i;
				maxScore = actScore;
			}
		}
        // If no assignment matched, maxIndex stays -1 and this indexing throws.
        m_LastProcessedCharacter = m_PossibleAssignmentsList[maxIndex].Assign();
        yield return StartCoroutine(m_LastProcessedCharacter.GetAIComponent().ProcessTask());	
	}
	
	/////////////////////////////////////////////////////////////////////
	private void UpdateAwareness()
	{
		// Passes repeat until a full pass in which no UpdateAwareness call returns true, so one
		// character's change can affect others in the next pass.
		bool check = true;
		List<CCharacter> terroristList = CCharacterManager.GetAliveTerroristsList();
		while(check)
		{
			check = false;
			for(int i = 0; i < terroristList.Count; i++)
			{
				CCharacter ch = terroristList[i];
				if(ch.GetAIComponent().IsAwareOfEnemy())
					continue;
				if(ch.GetAIComponent().UpdateAwareness())
					check = true;
			}		
		}
	}
}
