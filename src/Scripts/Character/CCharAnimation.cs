/*
 * Drives a character's legacy Animation component: movement blending, idle and peek clip choice by
 * cover envelope, grenade-throw choice, and shooting with additive aiming overlays. Awake starts a
 * coroutine that, after the first fixed-update step, looks up sibling components and, in playable
 * levels, calls InitAnimations, which fills the per-type shooting table and, once per character
 * tag, adds step-sound events that call back into PlayStepSound. InitMovementBlendMix starts
 * UpdateMoveAnimationBlend, which each frame scales the run and walk clip speeds from the
 * NavMeshAgent velocity and crossfades to the destination idle near the end. PlayShootingAnimation
 * reads the table filled at init, so InitAnimations must have run before any shot.
 * ForceMovementBlendMixQuit stops every coroutine on the component, so jerks, spine bending and
 * aiming overlays end with the blend loop.
 */
using System.Collections;
using UnityEngine;

public enum EAimingDirection
{
    NoAiming = 0,
    NormalAiming,
    Up,
    Down,
    Left,
    Right,
    UNKNOWN
};

/// <summary>
/// Values 0 to 7 are used directly as indices into the eight-slot m_ShootingAnimations; UNKNOWN
/// (-1) is only a result, as from GetPeekShootAnim, and not a valid index.
/// </summary>
public enum EShootAnimType
{
    UNKNOWN = -1,
    NormalStand = 0,
    NormalDuck,
    OverObstacleLeft,
    OverObstacleRight,
    AroundCornerLeft,
    AroundCornerRight,
    AroundCornerLeftDuck,
    AroundCornerRightDuck
};

public class CCharAnimation : MonoBehaviour
{
    /// <summary>
    /// Aiming overlays sit on their own layers; left/right and up/down use different layers so one
    /// of each can play at once, while PlayAimingAnimation's StopSameLayer lets a Right overlay
    /// replace a Left one and an Up replace a Down.
    /// </summary>
    const int c_AimingLeftRightAnimLayer = 10;
    const int c_AimingUpDownAnimLayer = 20;
	const float c_AroundCornerStandPropability = 0.4f;

	/// <summary>
	/// Step-sound events are added to clip assets shared by every character of the same tag, so
	/// these flags keep InitAnimations from adding them once per instance, which would stack
	/// duplicate events; ResetStaticVars clears them.
	/// </summary>
	static bool s_AnimEventsOperatorInited = false;
	static bool s_AnimEventsTerroristInited = false;

	static string[] m_EnvelopeIdleAnims = 
	{
		"duckAware",
		"idleAware",
		"duckAware",
		"idleAware",
		"duckAware",
		"duckAware"
	};

    /// <summary>
    /// Found in StoreComponentPtrs, so it is null until the first fixed-update step has passed.
    /// </summary>
    private Transform m_BodyShakeTransform; // Used for character shaking animation

    private NavMeshAgent m_NavMeshAgent;
    private CCharacter m_CCharacter;
    private CCharMovement m_CCharMovement;
    /// <summary>
    /// True while UpdateMoveAnimationBlend is running; ForceMovementBlendMixQuit stops coroutines
    /// only when it is set.
    /// </summary>
    private bool m_MovementAnimBlendingRuns;
    /// <summary>
    /// Set each blend frame: under 0.5 m to the destination when running, under 0.25 m otherwise;
    /// while true the loop fades to the destination idle instead of walk or run.
    /// </summary>
    private bool m_IsNearDest = false;
    /// <summary>
    /// Clip crossfaded by PlayCheckForEnemyPeek; it can be empty when no peek applies, and it stays
    /// unset until one of the setters runs.
    /// </summary>
    private string m_CheckForEnemyPeekAnimation;
    private bool m_ForcedPeekAnimActive = false;

    private Transform m_SpineCorrTrans; // Used for bending spine while shooting
    private bool m_SpineCorrActive = false;
    private float m_SpineCorrInitAngle;

    /// <summary>
    /// Reset to false whenever a movement blend starts, so a pause never carries over into a new
    /// blend.
    /// </summary>
    private bool m_AnimationPaused = false;

    /// <summary>
    /// False means the next PlayStepSound event is swallowed and the flag flipped back to true, so
    /// one footstep sound is skipped; it is set false when a blend starts from a non-run move type
    /// and on every frame near the destination.
    /// </summary>
    private bool m_PlayFirstStepSound = false;

    // Contains references to all anims belonging to the particular EShootAnimType 
    private TShootingAnimations[] m_ShootingAnimations = new TShootingAnimations[8];

    /// <summary>
    /// Only stored and handed back through SetReturnFromIncapAnim and GetReturnFromIncapAnim;
    /// nothing in this class plays it.
    /// </summary>
    private string m_ReturnFromIncapAnimation = string.Empty;


    /// <summary>
    /// Shoot clip plus its four optional additive aiming overlays for one EShootAnimType; an
    /// overlay stays null when SetupShootingAnimations got an empty name for it. Entries read out
    /// of m_ShootingAnimations are struct copies, but their AnimationState members still refer to
    /// the live states, so changing speed on them affects playback.
    /// </summary>
    private struct TShootingAnimations
    {
        /// <summary>
        /// Seconds used by FadeoutAimingAnimations (plus 0.5 s) and reported by
        /// GetShootingFireTime; every configured type uses 1.75.
        /// </summary>
        public float FireTime;
        public AnimationState ShootAnim;

        public AnimationState Left;
        public AnimationState Right;
        public AnimationState Up;
        public AnimationState Down;
    }


    /// <summary>
    /// Component lookups are deferred to StoreComponentPtrs, so during the first fixed-update step
    /// m_CCharacter, m_CCharMovement and m_NavMeshAgent are still null. The component then disables
    /// itself; the class has no per-frame callbacks and does its work through coroutines and calls
    /// from other components.
    /// </summary>
    void Awake()
    {
        StartCoroutine( StoreComponentPtrs() );

        // The spine transform is looked up under Hips/Spine here; EnableSpineShootingCorrection
        // and its coroutine use it directly.
        m_SpineCorrTrans = this.transform.FindChild( "Hips/Spine" );

        enabled = false;
    }

	/// <summary>
	/// Clears the once-per-tag flags so the next InitAnimations for each tag adds its step events
	/// again.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_AnimEventsOperatorInited = false;
		s_AnimEventsTerroristInited = false;
	}

    /// <summary>
    /// Waits one fixed-update step before looking up siblings; a missing NavMeshAgent is only
    /// logged and the remaining lookups go on. Animations are set up only when CLevelInit reports a
    /// playable level, so elsewhere the shooting table keeps its default, empty entries.
    /// </summary>
    private IEnumerator StoreComponentPtrs()
    {
        yield return new WaitForFixedUpdate();

        m_NavMeshAgent = GetComponent<NavMeshAgent>();
        if( m_NavMeshAgent == null )
        {
            Debug.LogError( "Character " + gameObject.name + " has no NavMeshAgent component" );
        }
        m_CCharacter = gameObject.GetComponent<CCharacter>();
        m_CCharMovement = gameObject.GetComponent<CCharMovement>();

        m_BodyShakeTransform = transform.Find( "Hips/Spine/Spine1" );

		if( CLevelInit.IsPlayableLvl() )
		{
			InitAnimations();
		}
    }

    /// <summary>
    /// Enabling captures the current spine pitch as the angle to return to and starts
    /// EnableSpineShootingCorr; disabling only clears the flag, which lets that coroutine leave its
    /// first loop and ease the spine back.
    /// </summary>
    public void EnableSpineShootingCorrection( bool enable )
    {
        if( enable ) // bend spine while shooting
        {
            m_SpineCorrInitAngle = m_SpineCorrTrans.localEulerAngles.x;

            m_SpineCorrActive = true;
            StartCoroutine( EnableSpineShootingCorr() );
        }
        else
        {
            m_SpineCorrActive = false;
        }
    }

    private IEnumerator EnableSpineShootingCorr()
    {
        // i grows by 2 per second, so the pitch reaches -3 degrees after 0.5 s and Lerp's clamping
        // holds it there while the flag stays set; e.g. at 60 fps i is about 0.5 after 15 frames,
        // halfway between the start angle and -3.
        float finalXCorr = -3.0f;
        float i = 0.0f;
        while( m_SpineCorrActive )
        {
            Vector3 rot = m_SpineCorrTrans.localEulerAngles;
            i += Time.deltaTime * 2.0f;
            rot.x = Mathf.Lerp(m_SpineCorrInitAngle, finalXCorr, i);

            m_SpineCorrTrans.localEulerAngles = rot;

            yield return 0;
        }

        // After the flag clears, i restarts at 0 and grows by 1 per second, so the spine returns
        // to the captured angle over about 1 s before the coroutine ends.
        i = 0.0f;
        while( i <= 1.0f )
        {
            Vector3 rot = m_SpineCorrTrans.localEulerAngles;
            i += Time.deltaTime * 1.0f;
            rot.x = Mathf.Lerp( finalXCorr, m_SpineCorrInitAngle, i);

            m_SpineCorrTrans.localEulerAngles = rot;

            yield return 0;
        }
    }

    /// <summary>
    /// Stops a running blend first through ForceMovementBlendMixQuit, so at most one
    /// UpdateMoveAnimationBlend loop drives the clips; that stop ends every coroutine on this
    /// component. useSlowRun picks the slow run clip only when the character is aware of an enemy
    /// and not impaired.
    /// </summary>
    public void InitMovementBlendMix(bool useSlowRun = false)
    {
        ForceMovementBlendMixQuit();
        StartCoroutine( UpdateMoveAnimationBlend( useSlowRun ) );
    }

    /// <summary>
    /// The string form of StartCoroutine is used so StopCoroutine("ReturnFromJerk") can cancel a
    /// jerk in progress before the next one starts. The shoot jerk pitches the spine by -2 degrees,
    /// which ReturnFromJerk undoes in about 0.04 s.
    /// </summary>
    public void ShowShootJerk()
    {
         StopCoroutine( "ReturnFromJerk" );
         StartCoroutine( "ReturnFromJerk", new Vector3( -2f, 0.0f, 0.0f ) );
    }

    /// <summary>
    /// Turns the hit direction into a 25-degree tilt about the horizontal axis perpendicular to it:
    /// normalized (x, y, z) becomes (z, 0, -x) * 25, so a hit along world +X gives (0, 0, -25).
    /// That world-space vector is moved into the character's local frame before being applied as an
    /// Euler offset.
    /// </summary>
    public void ShowHitJerk( Vector3 hitDirection )
    {
        StopCoroutine("ReturnFromJerk");

        Vector3 worldAngle = hitDirection.normalized;
        Vector3 worldAngleRot = new Vector3(worldAngle.z, 0f, -worldAngle.x) *25f;
        Vector3 localAngle = this.transform.InverseTransformDirection(worldAngleRot);

        StartCoroutine("ReturnFromJerk", localAngle);
    }

    /// <summary>
    /// Adds the offset to the rotation captured on entry and shrinks it toward zero at 50 degrees
    /// per second; MoveTowards lands exactly on zero, which ends the loop, e.g. a 25-degree hit
    /// jerk takes 0.5 s.
    /// </summary>
    private IEnumerator ReturnFromJerk( Vector3 jerkDelta )
    {
        Vector3 initRot = m_BodyShakeTransform.localEulerAngles;

        while( jerkDelta != Vector3.zero )
        {
            jerkDelta = Vector3.MoveTowards(jerkDelta, Vector3.zero, Time.deltaTime *50.0f);
            m_BodyShakeTransform.localEulerAngles = initRot + jerkDelta;

            yield return 0;
        }
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine this component started, not only the blend loop:
    /// spine correction, jerks and aiming overlays stop too, wherever they were. Nothing happens
    /// when no blend is running.
    /// </summary>
    public void ForceMovementBlendMixQuit()
    {
        if( m_MovementAnimBlendingRuns )
        {
            m_MovementAnimBlendingRuns = false;
            StopAllCoroutines();
        }
    }

	/// <summary>
	/// Only the left and right standing-corner types get their own idle clips; duck corners, middle
	/// stand and every other type, middle duck included, fall back to the crouch idle. chr is
	/// passed straight through to CCharAnimDefs.GetAnimName.
	/// </summary>
	public static string GetAnimNameForCoverEnv(CCoverEnvelope cover_env, CCharacter chr = null)
    {
        string cover_anim = string.Empty;

        ECoverEnvelopeType envType = cover_env.m_CoverType;
		switch( envType )
		{
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, chr );
				break;
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_LEFT_CORNER, chr );
				break;
			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_RIGHT_CORNER, chr );
				break;
			case ECoverEnvelopeType.CET_MIDDLE_STAND:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, chr );
				break;
            default:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, chr );
				break;
        }

        return cover_anim;
    }

    public void PlayCheckForEnemyPeek()
    {
        // Uses whatever the last setter stored; with PlayMode.StopAll every other clip fades out
        // over 0.45 s.
        GetComponent<Animation>().CrossFade( m_CheckForEnemyPeekAnimation, 0.45f, PlayMode.StopAll );
    }

    public void PlayDeadAnim()
    {
        // Uses the literal clip name dead rather than a CCharAnimDefs lookup, with the same 0.45 s
        // StopAll fade as the peek.
        GetComponent<Animation>().CrossFade( "dead", 0.45f, PlayMode.StopAll );
    }

    public void PauseAnimation( bool pause )
    {
        m_AnimationPaused = pause;
    }


    /// <summary>
    /// A clip plays at agent speed divided by its reference speed, so at 2.5 m/s the normal run
    /// (5.0) plays at 0.5 and the walk (0.9) at about 2.8. Impaired movement uses the impaired run
    /// with reference 2.1; an enemy-aware character uses the fast run at 7.0 or, with
    /// useSlowRunSpeed, the slow run at the default 5.0; otherwise the normal run is used.
    /// </summary>
    private IEnumerator UpdateMoveAnimationBlend( bool useSlowRunSpeed = false)
    {
        float walkAnimationSpeed = 0.9f; // needs to be adjusted to FADE_WALK_END on the end
        float runAnimationSpeed = 5.0f; // needs to be adjusted to FADE_IDLE_END on the end
		float dist_to_dest = float.PositiveInfinity;
        float runSpeedTreshold = 1.0f;
        bool stopSoundPlayed = false;

        ECharMoveType move_type = ECharMoveType.MOVE_WALK;

        string runAnimName = string.Empty;
        string walkAnimName = string.Empty;

        m_AnimationPaused = false;

        walkAnimName = CCharAnimDefs.GetAnimName( ECharAnimations.WALK, m_CCharacter );

        if( m_CCharMovement.m_IsImpaired )
        {
            runAnimName = CCharAnimDefs.GetAnimName( ECharAnimations.RUN_IMPAIRED, m_CCharacter );
            runAnimationSpeed = 2.1f;
        }
        else if( m_CCharacter.IsAwareOfEnemy() ) // apply fast run anim
        {
            if( useSlowRunSpeed )
            {
                runAnimName = CCharAnimDefs.GetAnimName( ECharAnimations.RUN_SLOW, m_CCharacter );
            }
            else
            {
                runAnimName = CCharAnimDefs.GetAnimName( ECharAnimations.RUN_FAST, m_CCharacter );
                runAnimationSpeed = 7.0f;
            }
            
        }
        else
        {
            runAnimName = CCharAnimDefs.GetAnimName( ECharAnimations.RUN, m_CCharacter );
        }

        // Marks the loop as running before the first frame, so ForceMovementBlendMixQuit can stop
        // it. A blend starting while already in run mode keeps its first footstep sound; any other
        // move type skips the first step event.
        m_MovementAnimBlendingRuns = true;
        m_PlayFirstStepSound = m_CCharMovement.GetMoveType() != ECharMoveType.MOVE_RUN;

        // Counts frames whose agent speed is zero; it is not reset when the character moves again,
        // so any four such frames in one blend, consecutive or not, log a warning, turn off
        // interrupt mode through CTurnManager and restart the count.
        int freezeCounter = 0;
        while( true )
        {
            float speed = m_NavMeshAgent.velocity.magnitude;

            move_type = m_CCharMovement.GetMoveType();
            dist_to_dest = m_CCharMovement.GetDistanceToDestination();

            if (move_type == ECharMoveType.MOVE_RUN)
            {
                m_IsNearDest = (dist_to_dest < 0.5f);
            }
            else
            {
                m_IsNearDest = (dist_to_dest < 0.25f);
            }

            if( speed <= 0.0f )
            {
                ++freezeCounter;
                if( freezeCounter > 3 )
                {
                    Debug.LogWarning( "Potential freeze detected. Fixing now." );
                    CTurnManager.EnableInterruptMode( false );
                    freezeCounter = 0;
                }
            }

            // Both clip speeds are set every frame, even for the clip not playing, so a crossfade
            // between run and walk starts at the matching tempo.
            GetComponent<Animation>()[runAnimName].speed = speed / runAnimationSpeed;
            GetComponent<Animation>()[walkAnimName].speed = speed / walkAnimationSpeed;

            if (!m_IsNearDest)  // we are in fading process near end pos, dont fade back to walk/run
            {
                // handle animations
                if( speed >= runSpeedTreshold && move_type == ECharMoveType.MOVE_RUN )
                {
                    // Reached only when the agent moves at 1 m/s or more and the move type is run;
                    // a slower run falls to the walk clip below.
                    GetComponent<Animation>().CrossFade( runAnimName, 0.25f, PlayMode.StopAll );
                }
                else
                {
                    GetComponent<Animation>().CrossFade(walkAnimName, 0.25f, PlayMode.StopAll);
                }
            }
            else // character is near dest pos, idle animation is playing
            {
                // The end-of-move sound plays once per blend and only for the character
                // CCharacterManager reports as active.
                if( !stopSoundPlayed && CCharacterManager.GetActiveCharGO() == gameObject )
                {
                    stopSoundPlayed = true;
                    CGameSounds.PlayGameSound( EGameSounds.CHAR_MOVE_END, gameObject );
                }

                // Re-issued every frame near the destination with a 0.75 s fade to the idle chosen
                // by CCharMovement. Clearing m_PlayFirstStepSound swallows the next footstep event
                // from the fading clips.
                GetComponent<Animation>().CrossFade( m_CCharMovement.GetIdleAnimAtDestPos(), 0.75f, PlayMode.StopAll );
                m_PlayFirstStepSound = false;
            }

            // loop ends here 
            yield return null;

            // Break so we can fade to idle at the end of the loop above
            if (dist_to_dest <= 0.001f || !m_CCharMovement.IsMoving())
            {
                // The exit test runs after the yield, so the idle crossfade issued this frame is
                // already underway; dist_to_dest is the value read before the yield, while
                // IsMoving is queried fresh.
                break;
            }

            // Pausing saves both clip speeds, zeroes them and waits frame by frame; on resume the
            // saved speeds are restored, and the next iteration recomputes them from the agent
            // anyway. A pause is noticed only after the current frame's yield.
            if (m_AnimationPaused)
            {
                float runAnimSpeed = GetComponent<Animation>()[runAnimName].speed;
                float walkAnimSpeed = GetComponent<Animation>()[walkAnimName].speed;

                GetComponent<Animation>()[runAnimName].speed = 0.0f;
                GetComponent<Animation>()[walkAnimName].speed = 0.0f;
                while (m_AnimationPaused)
                {
                    yield return null;
                }
                GetComponent<Animation>()[runAnimName].speed = runAnimSpeed;
                GetComponent<Animation>()[walkAnimName].speed = walkAnimSpeed;
            }
        }

        // Reached only through the break; a loop stopped from outside is marked finished by
        // ForceMovementBlendMixQuit instead.
        m_MovementAnimBlendingRuns = false;
    }

    // Used by enemy AI only
    public void SetCheckForEnemyPeekAnim(string anim_name)
    {
        m_CheckForEnemyPeekAnimation = anim_name;
    }

    public string GetCheckForEnemyPeekAnim()
    {
        return m_CheckForEnemyPeekAnimation;
    }

    /// <summary>
    /// Chooses, stores and returns the peek clip from the current cover envelope and the requested
    /// direction. Duck envelopes (both corners and middle) peek over the obstacle toward the
    /// direction, standing corners peek around it, a middle stand gets the crouch idle, and a front
    /// direction, another envelope type or no envelope gives an empty name. Unlike
    /// GetCoverEnvelopeAnim, the corner side comes from the direction, not the envelope type.
    /// </summary>
    public string SetCheckForEnemyPeekAnim(ECoverDirection direction)
    {
        bool forcePeek = false;
        CCoverEnvelope currCovEnv = m_CCharMovement.GetCurrCoverEnv();

        if( currCovEnv == null )
        {
            // Default/Standing idle
            m_CheckForEnemyPeekAnimation = string.Empty;
        }
        else
        {
			ECoverEnvelopeType envType = currCovEnv.GetEnvelopeType();
            switch (envType)
            {
            // ====================================
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:
				{
	                if (direction == ECoverDirection.EMODLeft)
	                {
						m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, m_CCharacter );
	                }
	                else if (direction == ECoverDirection.EMODRight)
	                {
						m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, m_CCharacter );
	                }
	                else
	                {
						m_CheckForEnemyPeekAnimation = string.Empty;
	                }
				}
                break;

            // ====================================
            case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
            case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
            {
                if (direction == ECoverDirection.EMODLeft)
                {
					m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_AROUND_CORNER_LEFT, m_CCharacter );
                }
                else if (direction == ECoverDirection.EMODRight)
                {
					m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_AROUND_CORNER_RIGHT, m_CCharacter );
                }
                else
                {
					m_CheckForEnemyPeekAnimation = string.Empty;
                }
            }
            break;

            // ====================================
            case ECoverEnvelopeType.CET_MIDDLE_STAND:
                m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, m_CCharacter ); ;
                forcePeek = false;
                break;

            default:
                // User-controlled aiming
                m_CheckForEnemyPeekAnimation = string.Empty;
                break;
            }

            if(forcePeek)
            {
                if (m_CheckForEnemyPeekAnimation != string.Empty && !m_ForcedPeekAnimActive)
                {
                    ForceCharacterAnimPose(m_CheckForEnemyPeekAnimation);
                    m_ForcedPeekAnimActive = true;
                }
                else if (m_CheckForEnemyPeekAnimation == string.Empty && m_ForcedPeekAnimActive)
                {
                    m_ForcedPeekAnimActive = false;

                    if (envType == ECoverEnvelopeType.CET_MIDDLE_DUCK)
                    {
						GetComponent<Animation>().Play( CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, m_CCharacter ) );
                    }
                    else
                    {
						GetComponent<Animation>().Play( CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND, m_CCharacter ) );
                    }
                }
            }
        }
        
        return m_CheckForEnemyPeekAnimation;
    }

	// NOTE: This function is static because it gets called by CCharMovement which needs
	// to find the right animation name without accessing CCharAnimation
	public static string GetCoverEnvelopeAnim( CCoverEnvelope envelope, ECoverDirection coverDirection, CCharacter chr )
	{
		string cover_anim = string.Empty;
		if( !envelope )
		{
			return cover_anim;
		}

		ECoverEnvelopeType envType = envelope.m_CoverType;
		switch( envType )
		{
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, chr );
				break;
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, chr );
				break;
        	case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_AROUND_CORNER_LEFT, chr );
				break;
        	case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_AROUND_CORNER_RIGHT, chr );
				break;
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:
        	    if( coverDirection == ECoverDirection.EMODLeft )
	            {
					cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, chr );
	            }
	            else if( coverDirection == ECoverDirection.EMODRight )
	            {
					cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, chr );
	            }
        	    else
        	    {
					cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, chr );
				}
				break;
        	case ECoverEnvelopeType.CET_MIDDLE_STAND:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, chr );
				break;
        	default:
				cover_anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH, chr );
				break;
		}

		return cover_anim;
	}

    /// <summary>
    /// idx picks one of three variants: 0 gives EXT1, 1 gives EXT2 and any other value, negatives
    /// included, gives EXT3. is_aware_of_enemy matters only without an envelope and when standing.
    /// With an envelope, is_standing is ignored and the envelope type alone decides the pose; an
    /// unlisted envelope type returns IDLE_STAND_EXT1 whatever idx is.
    /// </summary>
    public static string GetIdleExtAnim(bool is_standing, int idx, CCoverEnvelope envelope, ECharType charType, bool is_aware_of_enemy, CCharacter chr)
    {
        string anim = string.Empty;

        if (!envelope)
        {
            if (!is_standing)
            {
                if( idx == 0 )
                {
                    anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH_EXT1, chr );
                }
                else if( idx == 1 )
                {
                    anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH_EXT2, chr );
                }
                else
                {
                    anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH_EXT3, chr );
                }
            }
            else 
            {
                if (is_aware_of_enemy)
                {
                    if( idx == 0 )
                    {
                        anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_AWARE_EXT1, chr );
                    }
                    else if( idx == 1 )
                    {
                        anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_AWARE_EXT2, chr );
                    }
                    else
                    {
                        anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_AWARE_EXT3, chr );
                    }
                }
                else
                {
                    // ECharType.OPERATOR gets the plain IDLE_STAND_EXT names and every other type
                    // the _OP ones; the middle-stand envelope branch below uses the same split.
                    if (charType == ECharType.OPERATOR)
                    {
                        if( idx == 0 )
                        {
                            anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT1, chr );
                        }
                        else if( idx == 1 )
                        {
                            anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT2, chr );
                        }
                        else
                        {
                            anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT3, chr );
                        }
                    }
                    else
                    {
                        if( idx == 0 )
                        {
                            anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT1_OP, chr );
                        }
                        else if( idx == 1 )
                        {
                            anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT2_OP, chr );
                        }
                        else
                        {
                            anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT3_OP, chr );
                        }
                    }
                }
            }
        }
        else
        {
			ECoverEnvelopeType envType = envelope.m_CoverType;
			switch( envType )
            {
			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
			case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
			case ECoverEnvelopeType.CET_MIDDLE_DUCK:
				if( idx == 0 )
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH_EXT1, chr );
				}
				else if( idx == 1 )
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH_EXT2, chr );
				}
				else
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH_EXT3, chr );
				}
				break;
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
				if( idx == 0 )
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_LEFT_CORNER_EXT1, chr );
				}
				else if( idx == 1 )
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_LEFT_CORNER_EXT2, chr );
				}
				else
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_LEFT_CORNER_EXT3, chr );
				}
				break;
			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
				if( idx == 0 )
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT1, chr );
				}
				else if( idx == 1 )
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT2, chr );
				}
				else
				{
					anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT3, chr );
				}
				break;
			case ECoverEnvelopeType.CET_MIDDLE_STAND:
				if( charType == ECharType.OPERATOR )
				{
					if( idx == 0 )
					{
						anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT1, chr );
					}
					else if( idx == 1 )
					{
						anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT2, chr );
					}
					else
					{
						anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT3, chr );
					}
				}
				else
				{
					if( idx == 0 )
					{
						anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT1_OP, chr );
					}
					else if( idx == 1 )
					{
						anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT2_OP, chr );
					}
					else
					{
						anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT3_OP, chr );
					}
				}
				break;
			default:
				anim = CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_STAND_EXT1, chr );
				break;
            }
        }

        return anim;
    }

    // Called by CCharMovement
    public string GetThrowGrenadeAnim(ref CCoverEnvelope envelope, Vector3 position, out float throw_time, out bool uses_right_hand, out float anim_speed_adjust, out bool hide_weapon, CCharacter chr )
    {
		// NOTE: Animation speed will influence the time when the grenade is thrown
		// which should be when the animation has come to its apex - the "power point".
		// Also - if the animation clip got changed - reset this paramter to the expected number
		throw_time = 1.3f;
        uses_right_hand = false;
        anim_speed_adjust = 1.0f;
        hide_weapon = false;

        string throw_anim = string.Empty;

		// See Ticket 4254 why we reduce smaller throw distances with 4 m
		bool close_throw = Vector3.Distance( position, gameObject.transform.position ) < 4.0f;

        if (envelope)
        {
            Quaternion dir;
            EShootAnimType shootAnimType;

            bool use_cover_throw_anim = envelope.NeedPeekForShooting(m_CCharacter, position - gameObject.transform.position, out shootAnimType, out dir);
            Debug.Log("use_cover_throw_anim " + use_cover_throw_anim);

            if (use_cover_throw_anim)
            {
                // A cover result of NormalStand, NormalDuck or UNKNOWN matches no case, so
                // throw_anim stays empty and, with the envelope still set, the fallback below is
                // skipped and an empty name is returned.
                switch (shootAnimType)
                {
                    case EShootAnimType.AroundCornerLeftDuck:
                    case EShootAnimType.AroundCornerLeft:
						if( close_throw )
						{
                            anim_speed_adjust = 1.3f;
                            throw_time = 1.0f;
                            uses_right_hand = false;
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_AROUND_CORNER_LEFT_SHORT, chr );
						}
						else
						{
                            anim_speed_adjust = 1.3f;
                            throw_time = 1.6f;
                            uses_right_hand = false;
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_AROUND_CORNER_LEFT_LONG, chr );
						}
                        break;	

                    case EShootAnimType.AroundCornerRightDuck:
                    case EShootAnimType.AroundCornerRight:
						if( close_throw )
						{
                            anim_speed_adjust = 1.1f;
                            throw_time = 1.2f;
                            uses_right_hand = true;
                            hide_weapon = true;
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_AROUND_CORNER_RIGHT_SHORT, chr );
						}
						else
						{
                            anim_speed_adjust = 1.3f;
                            throw_time = 1.3f;
                            uses_right_hand = true;
                            hide_weapon = true;
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_AROUND_CORNER_RIGHT_LONG, chr );
						}
                        break;

                    // OverObstacleLeft keeps the defaults: 1.3 s at speed 1.0, left hand, weapon
                    // shown.
                    case EShootAnimType.OverObstacleLeft:
						if( close_throw )
						{
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_LEFT, chr );
						}
						else
						{
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_LEFT, chr );
						}
                        break;

                    case EShootAnimType.OverObstacleRight:
                        anim_speed_adjust = 1.3f;
                        throw_time = 1.5f;
                        uses_right_hand = true;
						if( close_throw )
						{
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_RIGHT, chr );
						}
						else
						{
							throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_RIGHT, chr );
						}
                        break;
                }
            }
            else
            {
                envelope = null; // forget the currently used character cover direction, because we dont use it for grenade throwing
            }
        }

        // Standing throws keep the default 1.3 s at speed 1.0; crouched throws use a left-hand
        // clip for close targets and a right-hand clip, with the weapon hidden, otherwise.
        if (!envelope)
        {
            if (m_CCharMovement.IsStanding())
            {
                uses_right_hand = true;
                hide_weapon = true;
				throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_STAND, chr );
            }
            else
            {
				if( close_throw )
				{
                    anim_speed_adjust = 1.3f;
                    throw_time = 1.3f;
                    uses_right_hand = false;
					throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_CROUCH_SHORT, chr );
				}
				else
				{
                    anim_speed_adjust = 1.3f;
                    throw_time = 1.5f;
                    uses_right_hand = true;
                    hide_weapon = true;
					throw_anim = CCharAnimDefs.GetAnimName( ECharAnimations.GRENADE_THROW_CROUCH_LONG, chr );
				}
            }
        }

        // Converts the event time to real seconds for the sped-up clip, e.g. a long left-corner
        // throw gives 1.6 / 1.3 ≈ 1.23 s and a close crouched throw 1.3 / 1.3 = 1.0 s.
        throw_time /= anim_speed_adjust;
        return throw_anim;
    }

    public void SetReturnFromIncapAnim( string anim )
    {
        m_ReturnFromIncapAnimation = anim;
    }
    public string GetReturnFromIncapAnim()
    {
        return m_ReturnFromIncapAnimation;
    }

    /// <summary>
    /// Plays the clip and freezes it one second in by setting its time and zeroing its speed; the
    /// state keeps speed 0 until something else sets it.
    /// </summary>
    private void ForceCharacterAnimPose(string anim)
    {
        GetComponent<Animation>().Play( anim );
        AnimationState state = GetComponent<Animation>()[anim];

        state.time = 1.0f;
        state.speed = 0.0f;
    }

    /// <summary>
    /// Run as a coroutine; the caller waits for the clamped shoot length divided by speed, e.g. a
    /// 1.4 s clip at speed 2 clamps to 1.0 and waits 0.5 s. type must be one of the eight
    /// non-negative values, and InitAnimations must have filled its slot. The crossfade's
    /// StopSameLayer leaves the overlays on layers 10 and 20 alone.
    /// </summary>
    public IEnumerator PlayShootingAnimation( EShootAnimType type, Quaternion direction, float speed = 1.0f )
    {
        TShootingAnimations anims = m_ShootingAnimations[(int)type];
        anims.ShootAnim.speed = speed;

        float shootAnimLength = anims.ShootAnim.length;
        shootAnimLength = Mathf.Clamp(shootAnimLength, 0.75f, 1.0f); // do not allow to play too long shoot animations

        GetComponent<Animation>().CrossFade(anims.ShootAnim.name, 0.3f, PlayMode.StopSameLayer);

        if( type != EShootAnimType.NormalStand && type != EShootAnimType.NormalDuck ) // special type, needs aiming 
        {
            // Yaw and pitch are mapped from 0..360 to -180..180. Positive yaw selects the Right
            // overlay and positive pitch, which tilts the aim downward, the Down overlay. Strength
            // is the angle over 45 degrees for yaw and over 30 for pitch, capped at 1: a 30-degree
            // right yaw gives Right at about 0.67, a -45 pitch gives Up at 1.
            Vector3 euler = direction.eulerAngles;

            float leftRightAngle = euler.y; // normalize angles
            if (leftRightAngle > 180.0f)
                leftRightAngle -= 360.0f;

            float upDownAngle = direction.eulerAngles.x;
            if (upDownAngle > 180.0f)
                upDownAngle -= 360.0f;

            AnimationState leftRightAnim = (leftRightAngle > 0.0f) ? anims.Right : anims.Left;
            AnimationState upDownAnim = (upDownAngle > 0.0f) ? anims.Down : anims.Up;

            // Init angle strength factors
            float leftRightAnimFactor = Mathf.Abs( leftRightAngle ) / 45.0f;
            if (leftRightAnimFactor > 1.0f)
                leftRightAnimFactor = 1.0f;

            float upDownAnimFactor = Mathf.Abs( upDownAngle ) / 30.0f;
            if (upDownAnimFactor > 1.0f)
                upDownAnimFactor = 1.0f;

            // These three coroutines are started on this component and not awaited by the returned
            // enumerator, so they run on after it ends and are cut short by
            // ForceMovementBlendMixQuit's StopAllCoroutines.
            StartCoroutine( PlayAimingAnimation( leftRightAnim, leftRightAnimFactor ) ); // play overlays like shooting left and up etc
            StartCoroutine( PlayAimingAnimation( upDownAnim, upDownAnimFactor ) );
            StartCoroutine( FadeoutAimingAnimations( leftRightAnim, upDownAnim, anims.FireTime ) );
        }

        yield return new WaitForSeconds(shootAnimLength / speed);
    }

    /// <summary>
    /// Plays the overlay from its start, lets it run for factor of its length, then freezes it at
    /// that normalized time, so the held pose scales with the aim angle; e.g. a 1 s clip with
    /// factor 0.67 is held at 0.67 s.
    /// </summary>
    private IEnumerator PlayAimingAnimation( AnimationState anim, float factor )
    {
        GetComponent<Animation>().Play( anim.name, PlayMode.StopSameLayer );
        yield return new WaitForSeconds(anim.length * factor);

        anim.speed = 0.0f;
        anim.normalizedTime = factor;
    }

    /// <summary>
    /// Waits FireTime plus 0.5 s, 2.25 s for every configured type, then fades both overlay weights
    /// to zero over 0.3 s.
    /// </summary>
    private IEnumerator FadeoutAimingAnimations( AnimationState anim1, AnimationState anim2, float fireTime )
    {
        yield return new WaitForSeconds(fireTime + 0.5f);
        
        GetComponent<Animation>().Blend(anim1.name, 0.0f, 0.3f);
        GetComponent<Animation>().Blend(anim2.name, 0.0f, 0.3f);
    }

    public float GetShootingFireTime( EShootAnimType type )
    {
        // Indexes the table directly, so type carries the same precondition as in
        // PlayShootingAnimation.
        return m_ShootingAnimations[ (int)type].FireTime;
    }

    public EShootAnimType GetNormalShootAnim()
    {
        if( m_CCharMovement.IsStanding() )
        {
            return EShootAnimType.NormalStand;
        }

        return EShootAnimType.NormalDuck;
    }

    /// <summary>
    /// Front maps to the plain stand or duck shot; left and right map to around-corner shots when
    /// standing and over-obstacle shots when crouched. The duck around-corner types are never
    /// returned here, and any other direction gives UNKNOWN.
    /// </summary>
    public EShootAnimType GetPeekShootAnim(ECoverDirection coverDir )
    {
        switch( coverDir )
        {
            case ECoverDirection.EMODFront:
                {
                    if( m_CCharMovement.IsStanding() )
                    {
                        return EShootAnimType.NormalStand;
                    }

                    return EShootAnimType.NormalDuck;
                }

            case ECoverDirection.EMODLeft:
                {
                    if( m_CCharMovement.IsStanding() )
                    {
                        return EShootAnimType.AroundCornerLeft;
                    }

                    return EShootAnimType.OverObstacleLeft;
                }

            case ECoverDirection.EMODRight:
                {
                    if( m_CCharMovement.IsStanding() )
                    {
                        return EShootAnimType.AroundCornerRight;
                    }

                    return EShootAnimType.OverObstacleRight;
                }
        }

        return EShootAnimType.UNKNOWN;
    }

    /// <summary>
    /// Receiver for the step events added by the Init*AnimEvents methods. With sounds off it
    /// returns before touching m_PlayFirstStepSound, so a pending skip waits until sounds are on
    /// again.
    /// </summary>
    private void PlayStepSound( AnimationEvent animEvent )
    {
		if( !CGameSounds.AreSoundsEnabled() )
		{
			return;
		}

        if (!m_PlayFirstStepSound)
        {
            m_PlayFirstStepSound = true;
            return;
        }

        CStepSound.Play( gameObject );
    }

    /// <summary>
    /// The tag decides which set is configured; a tag other than CharacterOperator or
    /// CharacterTerrorist gets neither, leaving the shooting table empty. The shooting table is
    /// refilled per instance on each call; step events are added only for the first instance of
    /// each tag since the last ResetStaticVars.
    /// </summary>
    public void InitAnimations()
    {
        if (tag == "CharacterOperator")
        {
            InitOperatorShootingAnimations( m_CCharacter );
            if (!s_AnimEventsOperatorInited)
            {
                InitOperatorAnimEvents();
                s_AnimEventsOperatorInited = true;
            }
        }
        if (tag == "CharacterTerrorist")
        {
            InitTerroristShootingAnimations(m_CCharacter);
            if (!s_AnimEventsTerroristInited)
            {
                InitTerroristAnimEvents();
                s_AnimEventsTerroristInited = true;
            }
        }
    }

    /// <summary>
    /// Caches AnimationState references for one type and writes them to its slot, replacing any
    /// earlier entry. Overlays become additive, full-weight, clamp-forever states on their layer,
    /// so they add an offset on top of the shoot clip and hold their last frame; an empty name
    /// leaves that overlay null.
    /// </summary>
    private void SetupShootingAnimations(EShootAnimType type, string shootAnimName, string leftAnimName, string rightAnimName, string upAnimName, string downAnimName, float fireTime)
    {
        TShootingAnimations anims = new TShootingAnimations();

        anims.ShootAnim = GetComponent<Animation>()[shootAnimName];
        anims.FireTime = fireTime;

        if (leftAnimName != string.Empty)
        {
            anims.Left = GetComponent<Animation>()[leftAnimName];
            anims.Left.layer = c_AimingLeftRightAnimLayer;
            anims.Left.blendMode = AnimationBlendMode.Additive;
            anims.Left.wrapMode = WrapMode.ClampForever;
            anims.Left.weight = 1.0f;
        }
        if (rightAnimName != string.Empty)
        {
            anims.Right = GetComponent<Animation>()[rightAnimName];
            anims.Right.layer = c_AimingLeftRightAnimLayer;
            anims.Right.blendMode = AnimationBlendMode.Additive;
            anims.Right.wrapMode = WrapMode.ClampForever;
            anims.Right.weight = 1.0f;
        }
        if (upAnimName != string.Empty)
        {
            anims.Up = GetComponent<Animation>()[upAnimName];
            anims.Up.layer = c_AimingUpDownAnimLayer;
            anims.Up.blendMode = AnimationBlendMode.Additive;
            anims.Up.wrapMode = WrapMode.ClampForever;
            anims.Up.weight = 1.0f;
        }
        if (downAnimName != string.Empty)
        {
            anims.Down = GetComponent<Animation>()[downAnimName];
            anims.Down.layer = c_AimingUpDownAnimLayer;
            anims.Down.blendMode = AnimationBlendMode.Additive;
            anims.Down.wrapMode = WrapMode.ClampForever;
            anims.Down.weight = 1.0f;
        }

        m_ShootingAnimations[(int)type] = anims;
    }


    /// <summary>
    /// Every type gets a 1.75 s fire time. Stand and duck shots have no overlays; the six others
    /// look up overlay clips named after the shoot clip with _L, _R, _U and _D appended, and those
    /// states are configured right after lookup, so the clips have to exist on the Animation
    /// component.
    /// </summary>
    private void InitOperatorShootingAnimations( CCharacter chr )
    {
		string shoot_stand_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_STAND, chr );
		SetupShootingAnimations( EShootAnimType.NormalStand, shoot_stand_anim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

		string shoot_crouch_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_CROUCH, chr );
		SetupShootingAnimations( EShootAnimType.NormalDuck, shoot_crouch_anim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

		string peek_left_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_OVER_OBSTACLE_LEFT, chr );
        SetupShootingAnimations(EShootAnimType.OverObstacleLeft, peek_left_anim, peek_left_anim + "_L", peek_left_anim + "_R", peek_left_anim + "_U", peek_left_anim + "_D", 1.75f);

		string peek_right_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_OVER_OBSTACLE_RIGHT, chr );
		SetupShootingAnimations( EShootAnimType.OverObstacleRight, peek_right_anim, peek_right_anim + "_L", peek_right_anim + "_R", peek_right_anim + "_U", peek_right_anim + "_D", 1.75f);

		string aroundcorner_left_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_LEFT, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerLeft, aroundcorner_left_anim, aroundcorner_left_anim + "_L", aroundcorner_left_anim + "_R", aroundcorner_left_anim + "_U", aroundcorner_left_anim + "_D", 1.75f);

		string aroundcorner_right_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_RIGHT, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerRight, aroundcorner_right_anim, aroundcorner_right_anim + "_L", aroundcorner_right_anim + "_R", aroundcorner_right_anim + "_U", aroundcorner_right_anim + "_D", 1.75f);

		string aroundcorner_left_duck_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_LEFT_DUCK, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerLeftDuck, aroundcorner_left_duck_anim, aroundcorner_left_duck_anim + "_L", aroundcorner_left_duck_anim + "_R", aroundcorner_left_duck_anim + "_U", aroundcorner_left_duck_anim + "_D", 1.75f);

		string aroundcorner_right_duck_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_RIGHT_DUCK, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerRightDuck, aroundcorner_right_duck_anim, aroundcorner_right_duck_anim + "_L", aroundcorner_right_duck_anim + "_R", aroundcorner_right_duck_anim + "_U", aroundcorner_right_duck_anim + "_D", 1.75f);
    }

    /// <summary>
    /// Same mapping, fire times and overlay suffixes as for operators; the clip names differ only
    /// where CCharAnimDefs.GetAnimName returns different ones for chr.
    /// </summary>
    private void InitTerroristShootingAnimations( CCharacter chr)
    {
		string shoot_stand_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_STAND, chr );
		SetupShootingAnimations( EShootAnimType.NormalStand, shoot_stand_anim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

		string shoot_crouch_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_CROUCH, chr );
		SetupShootingAnimations( EShootAnimType.NormalDuck, shoot_crouch_anim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

		string peek_left_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_OVER_OBSTACLE_LEFT, chr );
		SetupShootingAnimations( EShootAnimType.OverObstacleLeft, peek_left_anim, peek_left_anim + "_L", peek_left_anim + "_R", peek_left_anim + "_U", peek_left_anim + "_D", 1.75f);

		string peek_right_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_OVER_OBSTACLE_RIGHT, chr );
		SetupShootingAnimations( EShootAnimType.OverObstacleRight, peek_right_anim, peek_right_anim + "_L", peek_right_anim + "_R", peek_right_anim + "_U", peek_right_anim + "_D", 1.75f);

		string aroundcorner_left_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_LEFT, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerLeft, aroundcorner_left_anim, aroundcorner_left_anim + "_L", aroundcorner_left_anim + "_R", aroundcorner_left_anim + "_U", aroundcorner_left_anim + "_D", 1.75f);

		string aroundcorner_right_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_RIGHT, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerRight, aroundcorner_right_anim, aroundcorner_right_anim + "_L", aroundcorner_right_anim + "_R", aroundcorner_right_anim + "_U", aroundcorner_right_anim + "_D", 1.75f);

		string aroundcorner_left_duck_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_LEFT_DUCK, chr );
		SetupShootingAnimations( EShootAnimType.AroundCornerLeftDuck, aroundcorner_left_duck_anim, aroundcorner_left_duck_anim + "_L", aroundcorner_left_duck_anim + "_R", aroundcorner_left_duck_anim + "_U", aroundcorner_left_duck_anim + "_D", 1.75f);

		string aroundcorner_right_duck_anim = CCharAnimDefs.GetAnimName( ECharAnimations.SHOOT_AROUND_CORNER_RIGHT_DUCK, chr);
		SetupShootingAnimations( EShootAnimType.AroundCornerRightDuck, aroundcorner_right_duck_anim, aroundcorner_right_duck_anim + "_L", aroundcorner_right_duck_anim + "_R", aroundcorner_right_duck_anim + "_U", aroundcorner_right_duck_anim + "_D", 1.75f);
    }

    /// <summary>
    /// One AnimationEvent is reused, with its time changed before each AddEvent; times are seconds
    /// into each clip. The run clips get four steps per cycle and the injured walk nine. Clip names
    /// are used literally here rather than through CCharAnimDefs.
    /// </summary>
    private void InitOperatorAnimEvents()
    {
        // Add animation events
        AnimationEvent stepSoundEvent = new AnimationEvent();
        stepSoundEvent.functionName = "PlayStepSound";

        // Run Slow animation
        stepSoundEvent.time = 0.00f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.30f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.63f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.96f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        // Run Fast animation
        stepSoundEvent.time = 0.00f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.23f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.56f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.83f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        // Walk Injured animation
		stepSoundEvent.time = 0.00f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

		stepSoundEvent.time = 0.36f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.80f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 1.36f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 1.80f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 2.36f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 3.00f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 3.50f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 4.00f;
        GetComponent<Animation>()["F_walk_injured"].clip.AddEvent(stepSoundEvent);
    }

    /// <summary>
    /// Terrorists get the same run step events as operators but none on the injured walk clip.
    /// </summary>
    private void InitTerroristAnimEvents()
    {
        AnimationEvent stepSoundEvent = new AnimationEvent();
        stepSoundEvent.functionName = "PlayStepSound";

        // Run Slow animation
        stepSoundEvent.time = 0.00f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.30f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.63f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.96f;
        GetComponent<Animation>()["F_run_slow"].clip.AddEvent(stepSoundEvent);

        // Run Fast animation
        stepSoundEvent.time = 0.00f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.23f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.56f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);

        stepSoundEvent.time = 0.83f;
        GetComponent<Animation>()["F_run_fast"].clip.AddEvent(stepSoundEvent);
    }
}
