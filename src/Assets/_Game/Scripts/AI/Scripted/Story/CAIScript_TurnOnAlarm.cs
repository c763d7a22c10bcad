/*
 * Scripted behaviour that walks its owner to m_TargetDestination and then reaches for
 * m_AlarmObject, run as a state machine across successive GetAction calls. START and MOVING issue
 * MoveTo toward the destination, or wait when no path exists, until the path distance drops below
 * the tolerance. ON_TARGET then waits while a move was made this turn, and on a later turn returns
 * REACH_FOR_ITEM and clears the owner's scripted behaviour. InitScript must run first and jumps
 * straight to ON_TARGET if the owner already stands at the destination.
 */
using UnityEngine;


public class CAIScript_TurnOnAlarm : AAIScriptedBehaviour
{
	//----------------------------------------------------------------------------
	// Nested Types
	//----------------------------------------------------------------------------
	private enum EState
	{
		START,
		MOVING,
		ON_TARGET,
		FINISHED
	}


	//----------------------------------------------------------------------------
	// Members
	//----------------------------------------------------------------------------
	private const float c_DestinationTolerance = 0.2f;

	public GameObject m_TargetDestination;

	public GameObject m_AlarmObject;

	private EState m_State;


	//----------------------------------------------------------------------------
	// Public Methods
	//----------------------------------------------------------------------------
	public override void InitScript(CCharacter scriptOwner)
	{
		m_State = EState.START;
		m_ScriptOwner = scriptOwner;

		float distance = CTools.GetPathDistance(scriptOwner.transform.position, m_TargetDestination.transform.position);
		// A negative distance means no path, so only a non-negative distance below 0.2 counts as
		// arrived.
		if (distance >= 0f && distance < c_DestinationTolerance)
			m_State = EState.ON_TARGET;
	}

	public override TCharAction GetAction()
	{
		TCharAction action = new TCharAction();

		switch (m_State)
		{
			case EState.START:
			{
				// Set before moving, so the next call checks for arrival even when this move fails
				// and a wait is returned.
				m_State = EState.MOVING;

				bool hasPath;
				action = MoveTo(m_TargetDestination.transform.position, out hasPath);

				if (!hasPath)
					action = Wait();

				break;
			}

			case EState.MOVING:
			{
				// check if we reached target
				float currDistance = CTools.GetPathDistance(m_ScriptOwner.transform.position, m_TargetDestination.transform.position);
				if (currDistance >= 0f && currDistance < c_DestinationTolerance)
				{
					m_State = EState.ON_TARGET;
					// Recurses once into ON_TARGET, which waits if the last move was this turn and
					// otherwise reaches for the alarm at once.
					action = GetAction();		// should return WAIT action - so don't move anymore
				}
				else
				{
					bool hasPath;
					action = MoveTo(m_TargetDestination.transform.position, out hasPath);

					// Without a path the owner waits and stays in MOVING, so the move is retried
					// on the next call.
					if (!hasPath)
						action = Wait();
				}

				break;
			}

			case EState.ON_TARGET:
			{
				// standing on target destination spent another AP to reach target
				if (m_TurnOfLastMove == CTurnManager.GetCurrentTurn())
				{
					action = Wait();
					break;
				}

				// turn alarm on
				m_State = EState.FINISHED;
				action.Action = ECharActions.REACH_FOR_ITEM;
				action.TargetObject = m_AlarmObject;

				// After this final action the owner no longer runs this script; FINISHED covers
				// any further calls.
				m_ScriptOwner.GetAIComponent().SetScriptedBehaviour(null);

				break;
			}

			case EState.FINISHED:
			{
				// Returns the default action created at the top.
				break;
			}
		}

		return action;
	}
}
