/*
 * Base for per-character scripted AI, in which subclasses set up state in InitScript and return
 * one TCharAction per GetAction call, built with the shared Wait and MoveTo helpers. MoveTo asks
 * GetWaypointPos for a point along the path toward the destination, capped at the near or far walk
 * distance by the owner's current AP, then prices it at 1 or 2 AP and stamps the turn.
 * m_ScriptOwner must be set before MoveTo runs.
 */
using UnityEngine;


public abstract class AAIScriptedBehaviour : MonoBehaviour
{
	//----------------------------------------------------------------------------
	// Members
	//----------------------------------------------------------------------------
	protected CCharacter m_ScriptOwner = null;
	/// <summary>
	/// Stamped with the current turn by each successful MoveTo, so a subclass can tell whether its
	/// owner already moved this turn.
	/// </summary>
	protected int m_TurnOfLastMove;


	//----------------------------------------------------------------------------
	// Public Methods
	//----------------------------------------------------------------------------
	public abstract void InitScript(CCharacter scriptOwner);
	public abstract TCharAction GetAction();


	//----------------------------------------------------------------------------
	// Protected Methods
	//----------------------------------------------------------------------------
	protected TCharAction Wait()
	{
		TCharAction action = new TCharAction();
		action.Action = ECharActions.WAIT;
		action.APCost = 1;
		return action;
	}

	protected TCharAction MoveTo(Vector3 destination, out bool pathExists)
	{
		TCharAction action = new TCharAction();

		Vector3 waypoint;
		// On failure the returned action is a fresh TCharAction with nothing set here, so callers
		// must check pathExists.
		pathExists = GetWaypointPos(m_ScriptOwner.GetCharDataComponent().GetCurrAP(), destination, out waypoint);
		if (!pathExists)
			return action;

		float distance = CTools.GetPathDistance(m_ScriptOwner.transform.position, waypoint);
		float maxShortWalk = m_ScriptOwner.GetCharDataComponent().GetNearMaxWalkDist();

		m_TurnOfLastMove = CTurnManager.GetCurrentTurn();
		action.Action = ECharActions.MOVE;
		// Cost follows the path length to the waypoint: beyond the near walk distance it costs 2
		// AP, otherwise 1.
		action.APCost = (distance > maxShortWalk ? 2 : 1);
		action.Destination = waypoint;

		return action;
	}


	//----------------------------------------------------------------------------
	// Private Methods
	//----------------------------------------------------------------------------
	private bool GetWaypointPos(int APCount, Vector3 finalTargetPos, out Vector3 waypointPos)
	{
		waypointPos = Vector3.zero;

		float distance = CTools.GetPathDistance(m_ScriptOwner.transform.position, finalTargetPos);
		if (distance < 0f)
			return false;

		float maxWalkDist = m_ScriptOwner.GetCharDataComponent().GetNearMaxWalkDist();
		// Only exactly 2 AP selects the far walk distance; any other count uses the near one.
		if (APCount == 2)
			maxWalkDist = m_ScriptOwner.GetCharDataComponent().GetFarMaxWalkDist();

		// Example: a target 20 away with a walk cap of 6 gives a waypoint 6 along the path, while
		// a target 3 away is kept as is.
		distance = Mathf.Min(distance, maxWalkDist);
		if (!CTools.GetPointOnPathAtDistance(m_ScriptOwner.transform.position, finalTargetPos, distance, out waypointPos))
			return false;

		return true;
	}
}
