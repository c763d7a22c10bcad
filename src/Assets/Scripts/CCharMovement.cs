/*
 * Drives one character across the navigation mesh and keeps the movement, rotation, roof and cover
 * state that other systems query. MoveTo picks the idle animation for the destination and stands
 * the character up. It then cancels every running coroutine on this behaviour and starts
 * MoveToDestLoop, which lets the NavMeshAgent steer until it is within the stop distance or bails
 * out. When the loop ends it records the end time, resets speed, refreshes the roof check, snaps
 * the stored angle and, if a cover envelope was reached without interruption, keeps it for the
 * head-peek, grenade and great-cover queries. Rotation is driven either by the agent during moves
 * or by TurnCharLoop and SetRotation, and UnlockCharForRotation switches between them. In turn
 * mode, the action point cost of a move comes from its path length.
 */
using UnityEngine;
using System.Collections;

public class CCharMovement : MonoBehaviour {
	const float CAM_DYN_TARG_STOP_DIST  =  2;
	/// <summary>
	/// Exposed only through the static GetMinMoveDist.
	/// </summary>
	const float MIN_DIST_TO_MOVE        =  0.75f;
	
	/// <summary>
	/// Set per character on the component. It is cleared for generated missions in
	/// StoreComponentPtrs, and while set it selects the slowest speed tier in UpdateAgentSpeed.
	/// </summary>
	public bool m_IsImpaired;
	
	private NavMeshAgent m_NavMeshAgent;
	/// <summary>
	/// Multiplier on the base agent speed. SetRotation lowers it to between 0.5 and 1 when turning
	/// while moving, and it is reset to 1 when a move ends.
	/// </summary>
	private float m_AgentSpeedFactor = 1;
	/// <summary>
	/// Smoothed value read through GetAimAccuracy; it rises while the character is moving and falls
	/// back to 0 when it stops.
	/// </summary>
	private float m_AimMovingFactor;
	private bool m_IsStanding = true;
	private Transform m_HeadTransform;
	private CCharacter m_CCharacter;
	private Transform m_Transform;
	private bool m_IsMoving;
	private float m_CurrCharRotAngle;
	/// <summary>
	/// UpdateAgentSpeed sets this to MOVE_RUN every time it runs, whatever the speed tier.
	/// </summary>
	private ECharMoveType m_MoveType;
	private Vector3 m_InitPosition;
	private Quaternion m_InitRotation;
	private bool m_CharIsTurning;
	private bool m_StopCharNow;
	private bool m_CurrentMoveInterrupted;
	private float m_StealthKillStopDist = 0.7f;
	private Transform m_HipsTransform;
	/// <summary>
	/// Stays -1 while a move is running (the loop resets it) and holds Time.time from the moment a
	/// move last ended or was stopped instantly.
	/// </summary>
	private float m_MovementEndTime = -1;
	private bool m_ShortDistanceMovement;
	/// <summary>
	/// Holds the result of CheckForTriggerZones, which is true when the start or the end position
	/// lies inside any trigger zone's renderer bounds.
	/// </summary>
	private bool m_StartAndEndNotInsideTriggerZone;
	private Vector3 m_CurrentDestination;
	private string  m_IdleAnimAtDestPos;
	private GameObject m_RoofCharStandsOn;
	private GameObject m_RoofCharStandsUnder;
	/// <summary>
	/// Each move clears this. It is set again only when a move to an envelope finishes without
	/// interruption, or through SetCurrCoverEnv.
	/// </summary>
	private CCoverEnvelope m_PositionedAtCoverEnv;
	
	void Awake()
	{
		// On non-playable levels every field stays unset, including the agent and the transforms.
		if (!CLevelInit.IsPlayableLvl())
			return;

		m_NavMeshAgent = GetComponent<NavMeshAgent>();
		
		if(m_NavMeshAgent == null)
			Debug.LogError("Character "+gameObject.name+" has no NavMeshAgent component");
		
		// The coroutine yields before doing anything, so the rest of Awake runs first and
		// m_Transform is assigned by the time it resumes.
		StartCoroutine(StoreComponentPtrs());

		m_Transform = gameObject.transform;
		
		m_CurrCharRotAngle = transform.localEulerAngles.y;
		
		m_HipsTransform = transform.Find("Hips");
		m_InitPosition = gameObject.transform.position;
		m_InitRotation = gameObject.transform.rotation;
		
		// Non persistent
		m_HeadTransform = transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head");
		
		m_CCharacter = gameObject.GetComponent<CCharacter>();
		
		// Initial roof check, so GetRoofCharStandsOn is valid before any move.
		StoretStandingOnRoof();
	}
	
	IEnumerator StoreComponentPtrs()
	{
		// Waits a physics step before changing the agent, and again before unlocking rotation and
		// setting the radius to 0.25.
		yield return new WaitForFixedUpdate();
		
		if (CLevelInit.IsGeneratedMission())
			m_IsImpaired = false;
		
		m_NavMeshAgent.baseOffset = 0;

		yield return new WaitForFixedUpdate();
		
		UnlockCharForRotation(true);
		m_NavMeshAgent.radius = 0.25f;
	}
	
	void Update()
	{
		float target_aim_factor;
		
		// With a speed factor of 1 the target is 0.5. A turn-slowed factor of 0.75 gives 0.75, so
		// sharper turns while moving raise the value.
		if(m_IsMoving) 
			target_aim_factor = 1.5f - m_AgentSpeedFactor;
		else
			target_aim_factor = 0;
		
		float diff = 0.0f;
		// The value rises four times faster than it falls: a rate of 20 when growing and 5 when
		// shrinking.
		if(target_aim_factor > m_AimMovingFactor)
			diff = 20.0f;
		else
			diff = 5.0f;
			
		// Exponential approach toward the target. For example, at deltaTime 0.02 the value closes
		// 40% of the gap per frame when rising and 10% when falling.
		m_AimMovingFactor += (target_aim_factor - m_AimMovingFactor) * Time.deltaTime * diff;
	}
		
	// Teleport char to the given position and rotation 
	public void SetPos(Vector3 pos, Quaternion rot)
	{
		// With the agent disabled, the transform can be placed directly without the agent holding
		// it at its own position.
		m_NavMeshAgent.enabled = false;
		m_Transform.position = pos;
		m_Transform.rotation = rot;
		m_NavMeshAgent.enabled = false;	// Workaround. See function CTools.KrCharMove
	}
	
	// move character to given end position
	// use "icon_level_designer_template" to place start and end positions
	public void MoveTo( Vector3 dest_pos, CCoverEnvelope dest_envelope, float stop_dist = 0 ) {
	
		// Reset stop flag
		m_StopCharNow = false;
		 
		// Determine idle anim at destination 
		if(dest_envelope != null) 
			SetIdleAnimAtDestPos(CCharAnimation.GetAnimNameForCoverEnv(dest_envelope, m_CCharacter)); // Keep current state
		else if(m_CCharacter.IsAwareOfEnemy() || m_CCharacter.GetCharType() == ECharType.OPERATOR)			
			SetIdleAnimAtDestPos(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter));
		else
			SetIdleAnimAtDestPos(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND, m_CCharacter));
		
		// Base character's rotation on actual path direction
		m_NavMeshAgent.updateRotation = true;
		
		// The start sound plays only for the character that is currently active.
		if(CCharacterManager.GetActiveCharGO() == gameObject)
			CGameSounds.PlayGameSound(EGameSounds.CHAR_MOVE_START, gameObject); 
	
		SetCurrentMoveWasInterrupted(false);
		
		// Start and end position not in TriggerZone
		m_StartAndEndNotInsideTriggerZone = CheckForTriggerZones(gameObject.transform.position, dest_pos);
		
		// Stand up
		SetIsStanding(true);
		
		m_CurrentDestination = dest_pos;
		
		// A move shorter than 5 units selects the middle speed tier and the short-distance blend
		// mix.
		m_ShortDistanceMovement = Vector3.Distance(dest_pos, m_Transform.position) < 5;
		
		m_CCharacter.GetAnimationComponent().InitMovementBlendMix(m_ShortDistanceMovement);
		
		// Cancels any earlier MoveToDestLoop and TurnCharLoop, and also StoreComponentPtrs if it
		// has not finished. The turn flag has to be cleared by hand because TurnCharLoop never
		// reaches its own reset.
		StopAllCoroutines();
		m_CharIsTurning = false;
		
		StartCoroutine(MoveToDestLoop(dest_pos, dest_envelope, stop_dist));
	}
	
	public void PauseMovement(bool pause)
	{
		// Stop and Resume are only called on an active, enabled agent.
		if(!m_NavMeshAgent.isActiveAndEnabled)
			return;
		
		if(pause)
			m_NavMeshAgent.Stop();
		else
			m_NavMeshAgent.Resume();
	}
	
	public void UpdateAgentSpeed()
	{
		// Three speed tiers: impaired 2, short move 4, normal 6, each scaled by
		// m_AgentSpeedFactor. For example, a factor of 0.75 on a normal move gives 4.5.
		if(m_IsImpaired)
		{
			m_NavMeshAgent.speed = 2.0f * m_AgentSpeedFactor;
			m_NavMeshAgent.acceleration = 3;
		}
		else if(m_ShortDistanceMovement)
		{
			m_NavMeshAgent.speed = 4.0f * m_AgentSpeedFactor;
			m_NavMeshAgent.acceleration = 6;
		}
		else
		{
			m_NavMeshAgent.speed = 6 * m_AgentSpeedFactor;
			m_NavMeshAgent.acceleration = 12;
		}
		
		// Whichever branch ran, acceleration ends at 9999; only the speed differs between the
		// tiers.
		m_NavMeshAgent.acceleration = 9999; // Highly responsive
		
		m_MoveType = ECharMoveType.MOVE_RUN;
	}
	
	public ECharMoveType GetMoveType()
	{
		return m_MoveType;
	}
	
	public Vector3 GetRandomMovementPos(float min_dist, float max_dist)
	{
		// The random position is sampled around the character's initial position, not its current
		// one.
		return CTools.GetRandomReachablePos(m_NavMeshAgent, GetCharInitPos(), min_dist, max_dist);
	}
		
	/// <summary>
	/// The squared form skips the square root when only comparisons are needed.
	/// </summary>
	public float GetDistanceToDestinationSqr()
	{
		// The destination is levelled out with the y-height of the character
		return Vector3.SqrMagnitude(m_Transform.position
			- new Vector3(m_CurrentDestination.x, m_Transform.position.y, m_CurrentDestination.z));
	}
	
	public float GetDistanceToDestination()
	{
		// The destination is levelled out with the y-height of the character
		return Vector3.Distance(m_Transform.position, 
			new Vector3(m_CurrentDestination.x, m_Transform.position.y, m_CurrentDestination.z));
	}
	
	public void ToggleNavMeshAgent(bool state)
	{
		m_NavMeshAgent.enabled = state;
	}
	
	public string GetIdleAnimAtDestPos() 
	{
		return m_IdleAnimAtDestPos;
	}
	
	public void SetIdleAnimAtDestPos(string anim_name)
	{
		m_IdleAnimAtDestPos = anim_name;
	}
	
	IEnumerator MoveToDestLoop(Vector3 destination_pos, CCoverEnvelope dest_envelope, float stop_dist = 0)
	{
		// Height adjuast
		m_CCharacter.GetCharRing().EnableHeightAdjust(true);
		
		UpdateAgentSpeed();
		
		m_NavMeshAgent.enabled = true;
		m_NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
	
		if(CCharacterManager.GetActiveCharGO() == gameObject)
			CCharacterManager.GetActiveChar().GetCharRing().EnableSpineLink(true);
		
		// A stop distance of 0 becomes 0.05, so the loop can end even though the agent never
		// reports exactly zero.
		if(stop_dist == 0)
			stop_dist = 0.05f;
		
		// During a stealth kill approach, 0.7 replaces whatever stop distance was passed in.
		if(m_CCharacter.GetCharState() == ECharStates.MOVING_TO_KILL)
		   stop_dist = m_StealthKillStopDist;
		
		m_MovementEndTime = -1;
		
		m_NavMeshAgent.updatePosition = true;
		m_NavMeshAgent.updateRotation = true;
		
		m_NavMeshAgent.SetDestination(destination_pos);
		
		m_PositionedAtCoverEnv = null;
		
		m_IsMoving = true;
				
		// Roof checks run at most every 0.3 s, and only while the character is higher than 2
		// units.
		float next_roof_check_time = Time.time + 0.3f;
		
		// Runs at least one frame. It continues while remainingDistance exceeds stop_dist, or
		// while the path is still pending and m_StopCharNow is not set.
		do
		{
			Vector3 char_pos = m_Transform.position;
			
			if(char_pos.y > 2.0f && Time.time > next_roof_check_time)
			{
				StoretStandingOnRoof();
				next_roof_check_time = Time.time + 0.3f;
			}
			
			// Prev. to work around a bug introduced by rocket blast 
			// but kept because it doesn't do anything harmful as long as the char finishes its run
			if(!m_NavMeshAgent.enabled)
			{
				// The agent was switched off mid-move: it is re-enabled and the loop ends as a
				// normal finish, without marking the move interrupted.
				m_NavMeshAgent.enabled = true;
				Debug.Log("RUNNING MOMVEMENT HACK");
				break;
			}
			
			// Unlike the branch above, this exit and the stale-path exit mark the move as
			// interrupted, which frees the destination cover and skips recording it.
			if(!m_NavMeshAgent.isActiveAndEnabled)
			{
				Debug.LogError("Character movement: navigation agent (somehow) become inactive, bailing out");
				m_CurrentMoveInterrupted = true;
				break;
			}
			
			if(m_NavMeshAgent.isPathStale)
			{
				Debug.LogError("Character movement: navigation path become stale, bailing out");
				m_CurrentMoveInterrupted = true;
				break;
			}
			
			yield return null;

		}while(m_NavMeshAgent.remainingDistance > stop_dist || (m_NavMeshAgent.pathPending && !m_StopCharNow));

		// Set before the cleanup, so GetMovementEndTime reflects the moment the loop left.
		m_MovementEndTime = Time.time;

		// If the move was interrupted i.e. by being attacked, free up cover that was occupied
		if(m_CurrentMoveInterrupted && dest_envelope)
			dest_envelope.UnoccupyByCharacter(m_CCharacter);
		
		// Standing still, must clear pathPending
		m_NavMeshAgent.SetDestination(transform.position);
		
		// Update speed value for to Animator
		m_AgentSpeedFactor = 1;
		// Resetting the factor to 1 makes the next move start at full speed.
		UpdateAgentSpeed();
		
		// Grounded from jump?
		StoretStandingOnRoof();
		
		// Move finished, let env. decide 
		UnlockCharForRotation(true);
		
		// m_IsMoving is still true here, so SetRotation takes its moving branch. The delta is 0,
		// giving a factor of 1, and only the stored angle is updated.
		SetRotation(m_Transform.localEulerAngles.y);

		// Only the active character keeps its agent enabled after a move.
		if(CCharacterManager.GetActiveCharGO() == gameObject)
			CCharacterManager.GetActiveChar().GetCharRing().EnableSpineLink(false);
		else
			m_NavMeshAgent.enabled = false; // Disable char. for cpu perf.
		
		// The envelope is recorded only when the move was not interrupted, and the level script is
		// notified only if the current level has one.
		if(dest_envelope != null && !m_CurrentMoveInterrupted)
		{
			m_PositionedAtCoverEnv = dest_envelope;
			CLevelSpecificLogic levelScript = CLevelSpecificLogic.GetScriptForCurrentLevel();
			if(levelScript != null)
			{
				levelScript.OnCharacterTakesCover(m_CCharacter, dest_envelope);
			}
		}
		else
		{
			m_PositionedAtCoverEnv = null;
		}
		
		// Cleared last, so the SetRotation call above still sees a moving character.
		m_IsMoving = false;
		
		m_CCharacter.GetCharRing().EnableHeightAdjust(false);
	}	
	
	public bool CheckGreatCover(Vector3 from_dir) {
		
		// False when no cover envelope is recorded; otherwise the envelope decides for the given
		// direction.
		return m_PositionedAtCoverEnv && m_PositionedAtCoverEnv.IsGreatCover(from_dir);
	}
	
	void UpdatePeekAnimation()
	{
	}
	
	public Vector3 GetHeadPos()
	{
		// A fixed 0.08 units above the head bone.
		return m_HeadTransform.position + new Vector3(0, 0.08f, 0);
	}
	
	// For: CLof::IsTargetHiddenByPartialCover()
	//      CLofAi::IsNmeAimTargetHiddenBehindCover()
	public Vector3 GetHeadPeekOffset(bool watcher = true)
	{
		Vector3 head_peek_offset = Vector3.zero;
				
		// The offset stays zero when the character is not positioned at a cover envelope.
		CCoverEnvelope cover_env = GetCurrCoverEnv();
		if(cover_env)
			head_peek_offset = cover_env.GetHeadInPeekOffset(watcher);
			
		return head_peek_offset;
	}
	
	public Vector3 GetGrenadeStartPos()
	{
		// Without cover the grenade starts one unit above the character's position.
		Vector3 grenade_start_pos = transform.position;
		Vector3 grenade_offset = Vector3.up;
		
		CCoverEnvelope cover_env = GetCurrCoverEnv();
		if(cover_env)
			grenade_offset = cover_env.GetGrenadeOffsetPosition();
		
		return grenade_start_pos + grenade_offset;
	}
	
	public Transform GetHeadTransform()
	{
		return m_HeadTransform;
	}
	
	public bool IsStanding()
	{
		return m_IsStanding;
	}
	public void SetIsStanding(bool state)
	{
		// Crouch / Stand
		m_IsStanding = state;

		// The capsule is adjusted after the flag is set, so it reads the new stance.
		m_CCharacter.AdjustCharCapsule();
	}
	
	public void TurnChar(Vector3 dest_position, float time, float delay = 0)
	{
		// Equal positions are skipped because LookRotation of a zero vector has no direction.
		if(dest_position != transform.position)
		{
			float angle = Quaternion.LookRotation(dest_position - transform.position).eulerAngles.y;
			TurnChar(angle, time, 0);
		}
	}
	
	public void TurnChar(float dest_angle, float time, float delay = 0)
	{
		// If a turn is already running, the new coroutine exits at once, so the first turn wins.
		StartCoroutine(TurnCharLoop(dest_angle, time, 0));
	}
	
	IEnumerator TurnCharLoop(float dest_angle, float rot_time, float delay = 0)
	{
		// Start new turn
		if(m_CharIsTurning)
			yield break;
		
		if(delay > 0.0f)
			yield return new WaitForSeconds(delay);
		
		m_CharIsTurning = true;
		
		Quaternion init_rot = transform.rotation;
		Quaternion target_rot = Quaternion.Euler(new Vector3(0, dest_angle, 0));
		// A rot_time of 0.2 gives a rate of 5. At 60 fps, i grows by about 0.083 per frame, so the
		// turn finishes in about 12 frames; Slerp clamps the final overshoot of i above 1.
		float rate = 1.0f/rot_time;
		for (float i = 0.0f; i < 1.0f; ) {
			i += Time.deltaTime * rate;
			transform.rotation = Quaternion.Slerp(init_rot, target_rot, i);
			yield return 0;
		}
		m_CharIsTurning = false;
	}
	
	public void StopChar(bool instant = false)
	{
		m_CCharacter.GetPatrollingComponent().ResetCurrWalkSpot();
		
		if(m_IsMoving)
		{
			if(instant)
			{
				// The instant stop cancels the move loop, so the end-of-move cleanup in
				// MoveToDestLoop does not run. The lines below do only part of it.
				StopAllCoroutines();
				m_CharIsTurning = false;
				m_NavMeshAgent.Stop();
				m_NavMeshAgent.speed = 0;
				m_NavMeshAgent.destination = transform.position; // Fix annoying spin-aroung-the-nav-dest-bug, when char ask to stop					
				m_CCharacter.GetAnimationComponent().ForceMovementBlendMixQuit();
				m_MovementEndTime = Time.time;
				m_IsMoving = false;
			}
			else
			{
				// Stop shortly ahead of the character
				Vector3 dest = gameObject.transform.TransformPoint(Vector3.forward * 0.5f);
				// The destination moves to half a unit ahead of the character; the running loop
				// then ends once the character is within stop_dist of that point.
				m_NavMeshAgent.destination = dest;
			}
		}
		
		// The move is marked interrupted even when the character was not moving. MoveTo clears the
		// flag again.
		SetCurrentMoveWasInterrupted(true);
	}
	private void SetCurrentMoveWasInterrupted(bool interrupted)
	{
		m_CurrentMoveInterrupted = interrupted;
	}
	public bool CurrentMoveWasInterrupted()
	{
		return m_CurrentMoveInterrupted;
	}
	
	public void UnlockCharForRotation(bool unlock)
	{
		// Passing true hands rotation to TurnCharLoop and SetRotation; passing false lets the
		// agent face along its path.
		m_NavMeshAgent.updateRotation = !unlock;
	}
	
	public void StopRotation()
	{
		if(m_CharIsTurning)
		{
			StopCoroutine("TurnCharLoop");
			m_CharIsTurning = false;
		}
	}
	
	public void SetRotation(Vector3 target_pos)
	{
		if(target_pos != Vector3.zero)
		{
			// The argument is used as a direction, not as a world position.
			float angle = Quaternion.LookRotation(target_pos).eulerAngles.y;
			SetRotation(angle);
		}
	}
	
	public void SetRotation(float angle)
	{
		if(m_IsMoving)
		{
			// Slow down moving when turning
			float abs_delta_angle = Mathf.Abs(Mathf.DeltaAngle(m_Transform.localEulerAngles.y, angle));

			// A 90 degree turn gives 1 - 0.25 = 0.75, and a 180 degree turn gives the minimum of
			// 0.5.
			m_AgentSpeedFactor = 1 - (abs_delta_angle/180)/2;
			
			UpdateAgentSpeed();
			
			m_CurrCharRotAngle = angle;
		}
		else
		{
			m_CurrCharRotAngle = angle;
			
			// When standing still, the angle is applied directly to the transform.
			m_Transform.localEulerAngles = new Vector3(0, m_CurrCharRotAngle, 0);
			
			UpdatePeekAnimation();
		}
	}
	
	public void FaceTarget(GameObject target)
	{
		FaceTarget(target.transform.position);
	}
	
	public IEnumerator FaceTargetDelayed(GameObject target, float delay)
	{
		yield return new WaitForSeconds(delay);
		FaceTarget(target);
	}
	
	public bool StoretStandingOnRoof()
	{
		// The ray starts 0.5 units above the position and is 1 unit long, so it reaches 0.5 units
		// below the feet. The first hit in the array whose collider name contains "roof" wins, and
		// RaycastAll does not sort hits by distance.
		RaycastHit[] char_raycast_hits = Physics.RaycastAll(transform.position + Vector3.up*0.5f, -transform.up, 1);

		foreach(RaycastHit roof in char_raycast_hits)
		{
			if(roof.collider.name.Contains("roof"))
			{
				m_RoofCharStandsOn = roof.collider.gameObject;
				return true;
			}
		}
		
		m_RoofCharStandsOn = null;
		
		return false;
	}
	
	public GameObject GetRoofCharStandsOn() 
	{
		return m_RoofCharStandsOn;
	}
	
	public void SetRoofCharStandsUnder(GameObject roof)
	{
		m_RoofCharStandsUnder = roof;
	}
	
	public GameObject GetRoofCharStandsUnder()
	{
		return m_RoofCharStandsUnder;
	}
	
	public void FaceTarget(Vector3 pos, bool flip = false)
	{
		// Agent rotation is disabled so it does not override the turn. With flip set, the facing
		// snaps at once instead of turning over 0.2 s.
		m_NavMeshAgent.updateRotation = false;
			
		if(!flip)
		{
			TurnChar(pos, 0.2f);
		}
		else
		{
			if(pos != transform.position)
			{
				float angle = Quaternion.LookRotation(pos - transform.position).eulerAngles.y;
				transform.eulerAngles = new Vector3(0, angle, 0);
			}
		}
	}
	
	public bool HasEnoughAPToMoveTo(Vector3 destination)
	{
		// Outside turn mode every move is affordable.
		if(!CTurnManager.IsTurnModeActive())
			return true;
		// Main character with infinite distance enabled
		if(m_CCharacter.GetCharType() == ECharType.OPERATOR && CLevelInit.InfiniteMoveDistEnabled())
			return true;
		
		int curr_ap = m_CCharacter.GetCharDataComponent().GetCurrAP();
		int walk_ap = GetWalkAPCost(destination);

		return curr_ap >= walk_ap;
	}

	public int GetWalkAPCost(Vector3 destination)
	{
		float distance = CTools.GetPathDistance(transform.position, destination) ;
		return GetWalkAPCost(distance);
	}
	
	public int GetWalkAPCost(float dist)
	{
		// -1 means no path was found, and the cost is then 999. Otherwise a distance below the
		// near limit costs 1, below the far limit 2, and anything else 3.
		if(dist == -1) // No path found.
			return 999;
		else if(dist < m_CCharacter.GetCharDataComponent().GetNearMaxWalkDist()) // Close enough to destination,
			return 1;
		else if(dist < m_CCharacter.GetCharDataComponent().GetFarMaxWalkDist())
			return 2;
		else 
			return 3;
	}
	
	private bool CheckForTriggerZones(Vector3 startPos, Vector3 endPos)
	{
		// Every CTriggerZone in the scene is scanned on each MoveTo, using its renderer bounds.
		CTriggerZone[] triggerZones = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
		foreach(CTriggerZone triggerZone in triggerZones)
		{
			Bounds bindingBox = triggerZone.GetComponent<Renderer>().bounds;
			
			if(bindingBox.Contains(startPos) || triggerZone.GetComponent<Renderer>().bounds.Contains(endPos))
				return true;
		}
		
		return false;
	}
	
	public bool IsStartOrEndInTriggerZone()
	{
		return m_StartAndEndNotInsideTriggerZone;
	}
	
	// Getter Setter Methods
	
	// Rotations getter.
	public float GetRotation()
	{
		return transform.rotation.eulerAngles.y;
	}
	
	//The NPC's postition.
	public Vector3 GetPosition()
	{
		return m_Transform.position;
	}
	
	// Aim factor while moving
	public float GetAimAccuracy()
	{
		return m_AimMovingFactor;
	}
	
	// Char hips postion
	public Vector3 GetCharHipsPostion()
	{
		return m_HipsTransform.position;
	}
	
	// Movement range static getters
	public static float GetMinMoveDist()
	{
		return MIN_DIST_TO_MOVE;
	}
	
	// Just a state flag
	public bool IsMoving()
	{
		return m_IsMoving;
	}
		
	// Checkers
	public CCoverEnvelope GetCurrCoverEnv()
	{
		return m_PositionedAtCoverEnv;
	}

	public void SetCurrCoverEnv(CCoverEnvelope env)
	{
		m_PositionedAtCoverEnv = env;
	}

	// Turning state
	public bool IsCharTurning()
	{
		return m_CharIsTurning;
	}
	
	// Init positions
	public Vector3 GetCharInitPos()
	{
		return m_InitPosition;
	}
	
	public Quaternion GetCharInitRot()
	{
		return m_InitRotation;
	}
	
	public void SetCharInitPos(Vector3 pos)
	{
		m_InitPosition = pos;
	}
	
	// Get state
	public float GetMovementEndTime()
	{
		return m_MovementEndTime;
	}

	public NavMeshAgent GetNavmeshAgent()
	{
		return m_NavMeshAgent;
	}
	
	public bool IsCharImpaired()
	{
		return m_IsImpaired;
	}
	
	public void SetIsCharImpaired(bool isImpaired)
	{
		m_IsImpaired = isImpaired;
	}
}
