/*
 * Sets up and runs one game character. Awake caches the sibling components, bone transforms, body
 * targets and collider lists. Start is a coroutine that waits for saved data, game loading and the
 * choice of active character, then sets the sleep, idle or forced starting state, the visual mode
 * and the start position. Other scripts reach the character's parts through its getters. Damage
 * enters through Hit, which changes HP through the data component and then, based on the result,
 * starts the death or incapacitated action and records kill statistics. Visibility goes through
 * SetCharacterVisualMode, which lays a forced mode over an unforced one and swaps the layers,
 * materials and renderers of the stored rendered children.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

// This has to exist because several GOs as well as this script itself are instantiated at runtime,
// as well as set as child to this transform. They call the 'get our parent script pointer' methods
// in their Awake methods, which can happen even before this script's Awake method.
// Now, when checking out prefabs and scripts in editors default awake method ordering, it can be seen
// that a script that sets the position/rotation of its object (like cover points) its Awake method is called before
// this one (CCharacter.Awake()). So when such a script calls a 'get our parent script pointer' and child/parent type methods,
// they will fail because parent (this script) is not fully inited at that point. This is not something that
// can be usually worked around simply by moving code to Start, because this Start call can be even after
// the other scripts Start method call, for this CCharacter instance. Thus it all up to the scripts at initing state
// as well as method requirement logic.

// Another DON'T: DON'T change these pos/dir/rot code executions to an Init() method or change any execution ordering
// and indeed most likely expect that new bugs appear (and not by nature of spaghetti code itself).

public class CCharacter : MonoBehaviour {

    /// <summary>
    /// Name given to the child object that GetSelectionRevealer creates the first time it is
    /// called.
    /// </summary>
    private const string c_SelectionRevealerGOName = "FOW selection revealer";
    /// <summary>
    /// Start reads this flag and gives a sleeping character a hidden ring and the SLEEPING state
    /// instead of IDLE. Start also forces it true for spawn-group members, and false for operators
    /// at the extended bootcamp or in generated missions.
    /// </summary>
    public bool m_StartInSleepMode;
    /// <summary>
    /// When set, Start ends by calling SetAwareOfEnemy(true, true, true) on the AI component.
    /// </summary>
    public bool m_StartInAwareMode;

    /// <summary>
    /// When set, Awake replaces this character's animation clips with those of the master character
    /// through GetAnimationsFromMasterChar.
    /// </summary>
    public bool m_CopyAnimsFromMaster;

    // attached camera script
    private CCameraGame m_AttachedCameraScript;

    /// <summary>
    /// Cover envelope the character starts at. Awake passes it to the movement component and moves
    /// the character onto the envelope's x and z.
    /// </summary>
    public CCoverEnvelope m_StartsAtEnvelope;

    /// <summary>
    /// Starting camera distance and horizontal angle, returned unchanged by GetInitCamDist and
    /// GetInitCamHorAngle.
    /// </summary>
    public float m_InitCamDist = 0.6f;
    public float m_InitCamHorAngle = 90.0f;

	private Transform m_Transform;
    private GameObject m_Body;
    private GameObject m_Head;
    private GameObject m_Helm;
    private GameObject m_HeadBone;
    private GameObject m_BlobShadow;
    private GameObject m_SpineBone;

    /// <summary>
    /// Spine and head bone transforms, found once in Awake. The bone position getters and
    /// RagdollHideCheck read them without looking them up again.
    /// </summary>
    private Transform m_HeadBoneTransform;
    private Transform m_SpineBoneTransform;
    /// <summary>
    /// Set only by SetOperatorFaces, which only runs for objects tagged as operators. Every other
    /// character keeps the default 0.
    /// </summary>
    private int m_OperatorIdx;

    /// <summary>
    /// Hand transforms, found by path once in Awake. GetCurrHandPos returns their world positions.
    /// </summary>
    private Transform m_RightHandTransform;
    private Transform m_LeftHandTransform;

    // c#/c#-ified js script type variables
    private CCharMovement m_CCharMovement;
    private CCharAnimation m_CCharAnimation;
    private CCharStateManager m_CCharStateManager;
    private CCharWeaponManager m_CCharWeaponManager;
    private CCharPatrolling m_CCharPatrolling;
	private CCharAI m_CCharAI;
    private CCharData m_CCharData;
    private CCharInventory m_CCharInv;
    private CCharTalk m_CCharTalk;
    private CCharVisAdjust m_CCharVisAdjust;
    private CCharSkills m_CCharSkills;
    private CCharInteractionIcons m_CCharInteractionIcons;
    private CCharActionShoot m_CCharActionShoot;
    private CCharActionKnifeAttack m_CCharActionKnifeAttack;
    private CCharActionThrowGrenade m_CCharActionThrowGrenade;
    private CCharIdleState m_CCharIdleState;
    private CCharActionManager m_CCharActionManager;
    private CCharActionCameras m_CCharActionCameras;
    private CCharRing m_CCharRing;

    /// <summary>
    /// Awake appends these paths to "_Characters/" plus the object name. The bones are found only
    /// while the character sits directly under that object. Awake moves the character there only
    /// when it had no parent.
    /// </summary>
    static private string s_SpinePath = "/Hips/Spine";
    static private string s_HeadPath = "/Hips/Spine/Spine1/Spine2/Neck/Head";

    /// <summary>
    /// Created lazily by GetSelectionRevealer and reused after that.
    /// </summary>
    private FOWRevealer m_SelectionRevealer = null;

    /// <summary>
    /// Materials each rendered child had before any visual mode change, filled by
    /// StoreBodyPartMaterials. NORMAL mode puts these back.
    /// </summary>
    private Dictionary<GameObject, Material> m_BodyPartDefMaterials = new Dictionary<GameObject, Material>();

    private NavMeshAgent m_NavMeshAgent;

    /// <summary>
    /// Set by WakeUpChar through SetHasSpawned. Start uses it to take an already spawned sleeper
    /// back out of the spawner.
    /// </summary>
    private bool m_HasSpawned = false;

    /// <summary>
    /// Set through SetCharActionInterrupted, which also pauses movement and animation. Hit reads it
    /// to stop a dying terrorist first.
    /// </summary>
    private bool m_CharActionInterrupted;

    /// <summary>
    /// -1 means no countdown is running. RefreshTurnsToSpawn only counts down values above zero.
    /// </summary>
    private int m_TurnsToSpawn = -1;

    public string m_SpawnGroupName;
    private GameObject m_HealingZone = null;

    /// <summary>
    /// Both start as INVISIBLE, so a first request for INVISIBLE changes nothing.
    /// ChangeCharacterVisualMode uses the previous mode to fade out a character that goes from
    /// GHOST to INVISIBLE.
    /// </summary>
    private ECharVisualMode m_CurrentVisualMode = ECharVisualMode.INVISIBLE; // Set normal/ghost character visability modes for this char
    private ECharVisualMode m_PrevVisualMode = ECharVisualMode.INVISIBLE; // Set normal/ghost character visability modes for this char

    /// <summary>
    /// Objects this character has deactivated. ReHideHiddenByMe, ShowGOsHiddenByChar and
    /// IsGOHiddenByAnyChar read this list. AddGOsHiddenByMe keeps duplicates out of it.
    /// </summary>
    private List<GameObject> m_GOsHiddenByMe = new List<GameObject>();
    /// <summary>
    /// Roof tied to this character through SetHasHiddenRoof. Null means there is none.
    /// </summary>
    private GameObject m_SetHasHiddenRoof = null;

    /// <summary>
    /// Rigidbody, direction and force of the final hit. They are only stored here and handed back
    /// by GetTerminalHitInfo.
    /// </summary>
    private Rigidbody m_TerminalHitRBHit = null;
    private Vector3 m_TerminalHitDir = Vector3.zero;
    private float m_TerminalHitForce = 0.0f;

	/// <summary>
	/// A forced mode other than NONE takes precedence over ordinary requests. The unforced mode
	/// holds the latest ordinary request, so ResetForcedVisMode can return to it.
	/// </summary>
	private ECharVisualMode m_ForcedVisMode = ECharVisualMode.NONE;
	private ECharVisualMode m_UnforcedVisMode = ECharVisualMode.NONE;

	/// <summary>
	/// State to apply once Start has set the initial state. NOT_DEF means none, and SetForcedState
	/// resets it to NOT_DEF after use.
	/// </summary>
	private ECharStates m_ForceInitState = ECharStates.NOT_DEF;

    /// <summary>
    /// Set at the end of StoreComponentPtrs. IsFullyInited therefore turns true once the component
    /// references exist, before Awake has found bones, body targets and colliders.
    /// </summary>
    private bool m_CharIsFullyInited = false;
    private bool m_HasBeenLooted = false;

    /// <summary>
    /// Seconds HideDeadBodyCor counts down before it starts waiting for the body to leave view.
    /// </summary>
    private float m_DeadBodyRemainsTime = 30.0f;
    /// <summary>
    /// Radius for random start spots in GetPossibleStatSpots. Zero or less turns off the random
    /// move in Start.
    /// </summary>
    public float m_UseRandomStartPosDist = 7.5f;

    private bool m_HasHandgun = false;

    /// <summary>
    /// Makes the first ChangeCharacterVisualMode call store the default materials, once.
    /// </summary>
    private bool m_ChildGOMatsStored = false;

    // Storage for all renderable child objects of char (body parts, weapon)
    private List<GameObject> m_RenderedChildren = new List<GameObject>();
    /// <summary>
    /// Filled once by FillColliderArrays. ToggleRagdollBasedColliders and
    /// ToggleHitZoneBasedColliders switch each list as a group.
    /// </summary>
    private List<Collider> m_RagdolBasedColliders = new List<Collider>();
    private List<Collider> m_HitZoneBasedColliders = new List<Collider>();

    // body target GOs for this char
    private List<CCharBodyTarget> m_BodyTargets = new List<CCharBodyTarget>();

    /// <summary>
    /// Public flag set from outside this class. FixedUpdate turns the character into a ragdoll on
    /// the next physics step and clears the flag.
    /// </summary>
    public bool m_deathRagdollPending = false;

    public CCameraGame GetAttachedCam() {
        return m_AttachedCameraScript;
    }

    public void SetAttachedCam(CCameraGame cam)
    {
        m_AttachedCameraScript = cam;
    }

    public CCharMovement GetMovementComponent() {
        return m_CCharMovement;
    }

    public CCharAnimation GetAnimationComponent() {
        return m_CCharAnimation;
    }

    public CCharStateManager GetStateManagerComponent() {
        return m_CCharStateManager;
    }

    public CCharTalk GetCharTalkComponent() {
        return m_CCharTalk;
    }

    public CCharWeaponManager GetWeaponManagerComponent() {
        return m_CCharWeaponManager;
    }

    public CCharPatrolling GetPatrollingComponent() {
        return m_CCharPatrolling;
    }
	
	public CCharAI GetAIComponent() {
		return m_CCharAI;
	}

    public CCharIdleState GetIdleStateComponent() {
        return m_CCharIdleState;
    }
	
	public CCharInventory GetInventoryComponent() {
		return m_CCharInv;
	}
	
	public CCharInteractionIcons GetCCharInteractionIconsComponent() {
		return m_CCharInteractionIcons;
	}

	/// <summary>
	/// Goes through the AI component, so it needs m_CCharAI, which StoreComponentPtrs sets.
	/// </summary>
	public CCharSenses GetSensesComponent()
    {
        return GetAIComponent().GetSenses();
    }

    public CCharActionThrowGrenade GetCharActionThrowGrenadeComponent() {
        return m_CCharActionThrowGrenade;
    }

    public CCharActionShoot GetCharActionShootComponent() {
        return m_CCharActionShoot;
    }

    public CCharActionKnifeAttack GetCharActionKnifeAttackComponent() {
        return m_CCharActionKnifeAttack;
    }

    public CCharSkills GetSkillComponent() {
        return m_CCharSkills;
    }

    public CCharVisAdjust GetVisAdjustComponent() {
        return m_CCharVisAdjust;
    }

    public CCharRing GetCharRing(){
        return m_CCharRing;
    }
    
    public CCharActionManager GetActionManagerComponent() {
        return m_CCharActionManager;
    }

    public CCharActionCameras GetActionGamerasComponent()
    {
        return m_CCharActionCameras;
    }

    public CCharData GetCharDataComponent(){
        return m_CCharData;
    }

    // Awake gets called before Start, but after AddComponent has been
    // called
    void Awake() {
        // The bone lookups below use paths under _Characters, so a parentless character is put
        // there first. A character that already has some other parent stays where it is.
        if (!transform.parent)
        {
            transform.parent = GameObject.Find("_Characters").transform;
        }

        // Outside playable levels Awake stops here, leaving component references, bones and
        // colliders unset. Start makes the same check before it uses them.
        if( !CLevelInit.IsPlayableLvl() ) {
            return;
        }
        // In the level whose name contains "2_4", the named characters are switched off, plus one
        // more only in the demo. They return before anything is cached.
        if (CLoaderScene.GetLoadedLevelName().Contains("2_4"))
        {
            if (gameObject.name == "Terrorist9" || gameObject.name == "Terrorist13")
            {
                gameObject.SetActive(false);
                return;
            }
            else if (CTools.IsDemo() && gameObject.name == "Terrorist16")
            {
                gameObject.SetActive(false);
                return;
            }
        }

        // Component references must come first, because the cover envelope step and
        // EquipStoredWeapon below use them.
        StoreComponentPtrs();
		
		m_Transform = transform; // Cache the transform!
		
		if( m_StartsAtEnvelope ) {
			m_CCharMovement.SetCurrCoverEnv( m_StartsAtEnvelope );
            // Only x and z come from the envelope. The character keeps its own height.
            transform.position = new Vector3( m_StartsAtEnvelope.transform.position.x, transform.position.y, m_StartsAtEnvelope.transform.position.z);
		}
			
		// Body and Heads must exist as direct children. Find returns null otherwise, and the
		// .gameObject access then fails.
		m_Body = transform.Find("Body").gameObject;
		m_Head = transform.Find("Heads").gameObject;

        // The helmet is optional. m_Helm is assigned only in the branch below, so where
        // PlayedOnComputer is true it stays null. The helmet checks in ToggleCharVisibility and
        // RagdollHideCheck then skip it.
        Transform helmetTransform = transform.Find("Helmet");
        
        // On the other platforms, body, head and helmet stop receiving shadows.
        if( !CTools.PlayedOnComputer() ) {
            if (helmetTransform) {
				m_Helm = helmetTransform.gameObject;
				m_Helm.GetComponent<Renderer>().receiveShadows = false;
            }
            m_Body.GetComponent<Renderer>().receiveShadows = false;
            m_Head.GetComponent<Renderer>().receiveShadows = false;
        }
        
        // get a ptr to character's shadow
        Transform shadowTr = transform.Find("BlobShadow");
        
        // Two child names are tried. If neither exists, m_BlobShadow stays null.
        if( shadowTr != null ) {
            m_BlobShadow = shadowTr.gameObject;
        } else {			
            shadowTr = transform.Find("Soldier_shadow_fixed(Clone)"); // terrs have diff names
			if( shadowTr != null ) {
				m_BlobShadow = shadowTr.gameObject;
			}
        }
        
        m_SpineBone = GameObject.Find( "_Characters/" + gameObject.name + CCharacter.s_SpinePath);
		m_SpineBoneTransform = m_SpineBone.transform;

		m_HeadBone = GameObject.Find("_Characters/" + gameObject.name + CCharacter.s_HeadPath);
        m_HeadBoneTransform = m_HeadBone.transform;

        m_RightHandTransform = transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand");
        m_LeftHandTransform = transform.Find("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand");

		// Body targets are created before the collider scan so that their colliders land in the
		// hit-zone list.
		CreateBodyTarget(ECharBodyTargetTypes.HEAD);
		CreateBodyTarget(ECharBodyTargetTypes.CHEST);

        // The rigidbody goes on the root, which carries CCharacter, so FillColliderArrays skips
        // it.
        AddRigidBodyComponent();

        // Body part colliders must exist before FillColliderArrays runs, because it only sees
        // colliders that exist at that moment.
        CBodyPartsCreator.Create(gameObject);

        FillColliderArrays();

		// The weapon is equipped here, before Start collects rendered children, so the weapon is
		// part of that set.
		m_CCharWeaponManager.EquipStoredWeapon();

		if( m_CopyAnimsFromMaster ) {
			GetAnimationsFromMasterChar();
		}
	}

    /// <summary>
    /// Runs as a coroutine. Each while loop yields until a global condition holds, so setup across
    /// characters follows those conditions rather than the order in which scripts run.
    /// </summary>
    IEnumerator Start() {
        while (!CLevelInit.storedDataRestored) { // security checks
            yield return 0;
        }

        // Members of a spawn group register with the spawner and start asleep.
        if (!string.IsNullOrEmpty(m_SpawnGroupName))
        {
            CCharacterSpawner.AddChar(this);
            m_StartInSleepMode = true;
        }
        
        // When a saved game loads on init, this waits until loading is done before setting the
        // states below.
        if (CTransLevelData.ShouldLoadeSavedGameOnInit())
        {
            while (!CLoadGame.IsLoadingDone())
            {
                yield return 0;
            }
        }

        // Polls on each physics step until CCharacterManager has picked an active character.
        while (CCharacterManager.GetActiveCharIdx() == -1) {
            yield return new WaitForFixedUpdate(); // after CCharacterManager.Start (where active char is set)
        }
        
        if (!CLevelInit.IsPlayableLvl())
        {
            yield break;
        }

        // A character already woken through WakeUpChar leaves the spawner list and skips the sleep
        // setup.
        if (m_StartInSleepMode && m_HasSpawned) {
            CCharacterSpawner.RemoveChar(this);
            m_StartInSleepMode = false;
        }

        // Collected only now, after Awake equipped the weapon, so the weapon and its attachments
        // are included.
        StoreRenderedChildren();
        gameObject.GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
        
        // Operator-only setup: sleep overrides, equipped items copied to the inventory, the face
        // texture and a standing stance.
        if( gameObject.tag == "CharacterOperator" ) {

            if (CLevelInit.IsLevelExtendedBootcamp()) {
                m_StartInSleepMode = false; // never sleep at extended bootcamp!
            }
            if( m_StartInSleepMode && CLevelInit.IsGeneratedMission()) {
                m_StartInSleepMode = false; // don't start asleep at generated missions
            }

            m_CCharData.GetEquippedItemsToInv();
            SetOperatorFaces();
		
            GetMovementComponent().SetIsStanding(true);
        }
		
        // Only awake operators start out shown. Sleepers and all other characters start invisible.
        if(gameObject.tag == "CharacterOperator" && !m_StartInSleepMode ) { // operators are shown by default
            SetCharacterVisualMode(ECharVisualMode.NORMAL);
        } else {
            SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
        }
        
        if(m_StartInSleepMode) {
            
            m_CCharRing.ForceRingType(CCharRing.ECharRingType.HIDDEN);
            m_CCharStateManager.InitState(ECharStates.SLEEPING);

            CGUIHUD.RefreshOperatorButtons();
        } else {
            m_CCharStateManager.InitState(ECharStates.IDLE);
            m_CCharIdleState.InitIdleState();
        }

        CCharacterManager.ToggleCharColliders(this, false, false);
		
		// Terrorists start in the overwatch special state.
		if( IsTerrorist() ) {
			m_CCharStateManager.SetCurrentSpecialState( ESpecialStates.OVERWATCH ); // default for terrs
		}

        // Applies a state queued through ForceStateAfterInit, only when it differs from the state
        // just set.
        if (m_ForceInitState != ECharStates.NOT_DEF && m_ForceInitState != m_CCharStateManager.GetCharState()) { // toggle char visibility etc, just in case..
            SetForcedState(m_ForceInitState);
        }
        
        // Wait here to see whether or not we should switch to
        // Pasive state, this call can take a lot of time probably because of the flood of events after awake/start
        // methods.
        
        yield return new WaitForSeconds(0.5f);

        // A dead character, for example one forced dead above, leaves the kill trigger list and
        // stops here. The start move, ring, equipment and shadow steps below never run for it, so
        // ToggleBlobShadow never sees the shadow SetForcedState destroyed.
        if(m_CCharStateManager.GetCharState() == ECharStates.DEAD) {
            CKillTrigger.RemoveCharFromList(this);
            yield break;
        }
        
        // Only terrorists move, and not while a save is loading, so saved positions are kept.
        if (m_UseRandomStartPosDist > 0.0f && gameObject.tag == "CharacterTerrorist" && !CTransLevelData.ShouldLoadeSavedGameOnInit()) {
            MoveToRandomOtherStartPos();
        }

        // Only the active character keeps its NavMeshAgent enabled.
        if( CCharacterManager.GetActiveCharGO() != gameObject ) {
            this.m_NavMeshAgent.enabled = false;
        }

        m_CCharRing.Refresh(false, false);
        m_CCharWeaponManager.SetMaxSpotDistance();

        if (IsTerrorist()) {
            m_CCharInv.SetEnemyInitalEquipment();
        }

        ToggleBlobShadow();

        if (m_StartInAwareMode) {
            m_CCharAI.SetAwareOfEnemy(true, true, true);
        }
    }

    /// <summary>
    /// Caches sibling components with GetComponent; a missing one stays null. It also instantiates
    /// the ActionCameras prefab as a child at the root's local origin and takes its
    /// CCharActionCameras, so each character owns its own action cameras. It ends by marking the
    /// character as inited.
    /// </summary>
    private void StoreComponentPtrs() {

        m_CCharMovement = gameObject.GetComponent<CCharMovement>();
        m_CCharStateManager = gameObject.GetComponent<CCharStateManager>();
        m_CCharInv = gameObject.GetComponent<CCharInventory>();
        m_CCharAnimation = gameObject.GetComponent<CCharAnimation>();
        m_CCharData = gameObject.GetComponent<CCharData>();
        m_CCharWeaponManager = gameObject.GetComponent<CCharWeaponManager>();
        m_CCharInteractionIcons = gameObject.GetComponent<CCharInteractionIcons>();
        m_CCharAI = gameObject.GetComponent < CCharAI>();
        m_CCharPatrolling = gameObject.GetComponent<CCharPatrolling>();
        m_CCharTalk = gameObject.GetComponent<CCharTalk>();

        m_CCharSkills = gameObject.GetComponent<CCharSkills>();
        m_CCharVisAdjust = gameObject.GetComponent<CCharVisAdjust>();
        m_CCharRing = gameObject.GetComponent<CCharRing>();
        m_CCharActionManager = gameObject.GetComponent<CCharActionManager>();
        GameObject cameraContainer = (GameObject)Instantiate(Resources.Load("Prefabs/Characters/ActionCameras"));
        cameraContainer.transform.parent = this.transform;
        cameraContainer.transform.localPosition = Vector3.zero;
        cameraContainer.transform.localRotation = Quaternion.identity;
        cameraContainer.name = "ActionCameras";
        cameraContainer.SetActive(true);
        m_CCharActionCameras = cameraContainer.GetComponent<CCharActionCameras>();
        m_CCharIdleState = gameObject.GetComponent<CCharIdleState>();
        m_CCharActionShoot = gameObject.GetComponent<CCharActionShoot>();
        m_CCharActionKnifeAttack = gameObject.GetComponent<CCharActionKnifeAttack>();
        m_CCharActionThrowGrenade = gameObject.GetComponent<CCharActionThrowGrenade>();

        m_NavMeshAgent = gameObject.GetComponent<NavMeshAgent>();

        m_CharIsFullyInited = true;
    }

    /// <summary>
    /// Starts a turn countdown. RefreshTurnsToSpawn wakes the character when the countdown reaches
    /// zero.
    /// </summary>
    public void WakeUpAfterTurns(int turns) {
        m_TurnsToSpawn = turns;
    }

    /// <summary>
    /// Example: after WakeUpAfterTurns(2), the first call leaves 1, and the second leaves 0 and
    /// calls WakeUpChar. Later calls do nothing, because only positive counts are decremented. A
    /// value of 1 wakes the character on the next call.
    /// </summary>
    public void RefreshTurnsToSpawn() {
        if (m_TurnsToSpawn > 0) {
            m_TurnsToSpawn--;
            if (m_TurnsToSpawn == 0) {
                WakeUpChar();
            }
        }
    }

    /// <summary>
    /// Moves a terrorist to one of the free walk spots within m_UseRandomStartPosDist, or leaves it
    /// where it is.
    /// </summary>
    private void MoveToRandomOtherStartPos() {
        List<CCharWalkSpot> startspots = GetPossibleStatSpots(this);
        if (startspots.Count == 0) {
            return;
        }

        // Random.Range with ints excludes its upper bound, giving Count + 3 outcomes. Only the
        // value Count keeps the character in place: with 2 spots that is 1 chance in 5. The values
        // Count + 1 and Count + 2 still fall through to a move.
        if (UnityEngine.Random.Range(0, startspots.Count + 3) == startspots.Count) { // (set dont use at all missions, setting in extras)
            return;
        }

        // A random spot takes over position and rotation. Marking it used keeps
        // GetPossibleStatSpots from offering it to later characters.
        int move_idx = UnityEngine.Random.Range(0, startspots.Count);
        gameObject.transform.position = startspots[move_idx].transform.position;
        gameObject.transform.rotation = startspots[move_idx].transform.rotation;
        startspots[move_idx].m_HasBeenUsedAsStartPosition = true;

        // Equip a random wpn from correct weapon group (setting set in extras)
        if (startspots[move_idx].m_UseWithWeapon != EWeaponGroup.NOT_DEF) {
            // A spot may name a weapon group. A random weapon from that group is then set through
            // CCharData.
            gameObject.GetComponent<CCharData>().SetWeapon(CWeaponList.GetRandWeaponFromWeaponGroup(startspots[move_idx].m_UseWithWeapon));
        }
        
        CCharacterManager.ClearGlobalVisibilities();
    }

    /// <summary>
    /// Scans every CCharWalkSpot in the scene. It keeps spots that are neither flagged as excluded
    /// nor already used, and whose straight-line distance to chr is below
    /// chr.m_UseRandomStartPosDist. With the default 7.5, a spot 7.4 units away is kept and one 7.5
    /// away is not. The list is empty when nothing qualifies.
    /// </summary>
    public static List<CCharWalkSpot> GetPossibleStatSpots(CCharacter chr) {
        Vector3 terrPos = chr.transform.position; // Check by distance now, so check heights and layers can mess up distance cheching
        CCharWalkSpot[] stateSpots = GameObject.FindObjectsOfType(typeof(CCharWalkSpot)) as CCharWalkSpot[];
        List<CCharWalkSpot> startspots = new List<CCharWalkSpot>();

        for (int i = 0; i < stateSpots.Length; i++) { // get the spots that have closer positions than m_UseRandomStartPosDist
            if (stateSpots[i].m_DontUseAsTerroristRandStartSpot || stateSpots[i].m_HasBeenUsedAsStartPosition) { // if this spot is not to be used for moving around
                continue;
            }
            if (Vector3.Distance(terrPos, stateSpots[i].transform.position) < chr.m_UseRandomStartPosDist ) {
                startspots.Add(stateSpots[i]);
            }
        }

        return startspots;
    }

    /// <summary>
    /// The spawned flag is set before the sleep check, so it is set even when the character wasn't
    /// sleeping and the rest is skipped with a warning.
    /// </summary>
    public void WakeUpChar() {
        SetHasSpawned(true);

        if (GetCurrState() != ECharStates.SLEEPING) {
            Debug.LogWarning("CCharacter.WakeUpChar(): character '" + gameObject.name + "' is not sleeping");
            return;
        }
        // Same state setup Start uses for characters that don't begin asleep.
        m_CCharStateManager.InitState(ECharStates.IDLE);
        m_CCharIdleState.InitIdleState();

        // Only operators are made visible here. Other characters keep their current visual mode.
        if (IsOperator()) {
            SetCharacterVisualMode(ECharVisualMode.NORMAL);
            CGUIHUD.RefreshOperatorButtons( false, false );
        }

        m_CCharRing.ForceRingType(CCharRing.ECharRingType.BASIC_PASIVE);
    }

    /// <summary>
    /// Iterating a Transform visits only its direct children. Those with a renderer and not tagged
    /// WalkArea or CharRing are kept, followed by the current weapon and its attachments.
    /// AddToRenderedChildren keeps duplicates out.
    /// </summary>
    private void StoreRenderedChildren() {
        // Layers have to be applied to visible (at least to have rendering) children too
        foreach (Transform child in transform) {
            if (child.GetComponent<Renderer>() != null && child.tag != "WalkArea" && child.tag != "CharRing") {
                AddToRenderedChildren(child.gameObject);
            }
        }
        AddToRenderedChildren(GetCurrWeaponGO()); // add this wpn's gameobject to our eq child list too
        List<GameObject> wpnAttachments = m_CCharWeaponManager.GetWeaponGOAttachments();
        foreach (GameObject attachment in wpnAttachments) {
            AddToRenderedChildren(attachment);
        }
    }

    public void AddToRenderedChildren(GameObject go) {
        if (!m_RenderedChildren.Contains(go)) {
            m_RenderedChildren.Add(go);
        }
    }

    public void RemoveFromRenderedChildren(GameObject go) {
        m_RenderedChildren.Remove(go);
    }

    /// <summary>
    /// Scans every collider in the scene, so each character's Awake costs time in proportion to the
    /// total number of colliders.
    /// </summary>
    private void FillColliderArrays() {
        Collider[] colliders = GameObject.FindObjectsOfType(typeof(Collider)) as Collider[];
       // go through all colliders, add all body target colliders to m_HitZoneBasedColliders, add all ragdoll related to m_RagdolBasedColliders
        for (int i = 0; i < colliders.Length; i++) {

            // Colliders owned by other characters are skipped, and so are those on this
            // character's root object.
            CCharacter collOwnerChr = CTools.GetGOParentCharacter(colliders[i].gameObject);

            if (collOwnerChr != this) {
                continue; // not this char's collider
            }

            if (colliders[i].gameObject.GetComponent<CCharacter>() != null) {
                continue; // collider of a char
            }

            // Body-target and body-part colliders count as hit zones even if they also have a
            // rigidbody, since this check comes first. Remaining colliders with a rigidbody count
            // as ragdoll parts, and the rest are ignored.
            if (colliders[i].gameObject.GetComponent<CCharBodyTarget>() != null || colliders[i].gameObject.GetComponent<CBodyPartCollider>() != null) { // body target collider or custom body part colliders
                m_HitZoneBasedColliders.Add(colliders[i]);
                continue;
            }
            if (colliders[i].gameObject.GetComponent<Rigidbody>() != null) { // DeathRagdoll
                m_RagdolBasedColliders.Add(colliders[i]);
                continue;
            }
        }
    }

	// Body targets are used by CLevelSpecificLogic terrorist walking (to target walking spots to them),
	// and hit location finding in CCharacterManager.LineCheck, and CCharacter.WeaponManager.AttackWithCurrWeapon
	public void CreateBodyTarget( ECharBodyTargetTypes type ) {
		// Instantiates the BodyTarget prefab, which must carry CCharBodyTarget, and parents it to
		// a bone at a fixed local offset so it follows the animation. For HEAD the target sits 0.1
		// above the head bone's origin in the bone's own space. For CHEST it hangs from Spine2.
		GameObject newGO = (GameObject)Instantiate( Resources.Load("Prefabs/Characters/BodyTarget") );
		GameObject parentBodyPartGameObject = null;

		Vector3 pos = Vector3.zero;

		newGO.name = "BodyTarget(" + type + ") - " +gameObject.name;
		
		// Only HEAD and CHEST are placed. Any other type returns before parenting or registering.
		switch(type) {
			case ECharBodyTargetTypes.HEAD:
				parentBodyPartGameObject = transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head").gameObject;
				pos = new Vector3(0.0f, 0.1f, 0f);
			break;
			case ECharBodyTargetTypes.CHEST:
				parentBodyPartGameObject = transform.Find("Hips/Spine/Spine1/Spine2").gameObject;
				pos = new Vector3(-0.013f, 0.098f, 0.093f);
			break;
			default:
				return;
		}
		
		newGO.transform.parent = parentBodyPartGameObject.transform;
		newGO.transform.localPosition = pos;

		CCharBodyTarget cCharBodyTarget = newGO.GetComponent<CCharBodyTarget>();
		cCharBodyTarget.m_TargetType = type;

		m_BodyTargets.Add(cCharBodyTarget);
	}	

	/// <summary>
	/// Registers an existing target with no duplicate check.
	/// </summary>
	public void AddBodyTarget( CCharBodyTarget go ) {
		m_BodyTargets.Add(go);
	}
	
	public Vector3 GetBodyTargetPosition( ECharBodyTargetTypes type ) {
		return GetBodyTarget( type ).transform.position;
	}
	
	/// <summary>
	/// Returns the first registered target of that type, or null. GetBodyTargetPosition
	/// dereferences the result directly, so it needs a target of that type to exist.
	/// </summary>
	public GameObject GetBodyTarget( ECharBodyTargetTypes type ) {
		foreach(CCharBodyTarget target in m_BodyTargets) {
			if (target.m_TargetType == type) {
				return target.gameObject;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Waits delay seconds in a coroutine, then runs the immediate overload. That overload's return
	/// value is dropped, and the hit applies to whatever state the character is in by then.
	/// </summary>
	public void Hit(int dmg, GameObject attacker, float delay, Vector3 direction, bool isCrit = false, EHitDamageType dmgType = EHitDamageType.NOT_DEF ) {
		StartCoroutine( HitDelayed(dmg, attacker, delay, direction, isCrit, dmgType ) );		
	}
	
	IEnumerator HitDelayed(int dmg, GameObject attacker, float delay, Vector3 direction, bool isCrit, EHitDamageType dmgType ) {
		yield return new WaitForSeconds(delay);
		Hit(dmg, attacker, direction, isCrit, dmgType );
	}
	
	public bool IsDead() {
		return GetCharState() == ECharStates.DEAD;
	}

	public bool IsDeadOrIncapacitated() {
		return (GetCharState() == ECharStates.DEAD || GetCharState() == ECharStates.INCAPACITATED);
	}

	/// <summary>
	/// "In play" means not dead, incapacitated or sleeping. Hit ignores characters that aren't in
	/// play.
	/// </summary>
	public bool IsInPlay() {
		return GetCharState() != ECharStates.DEAD && GetCharState() != ECharStates.INCAPACITATED && GetCharState() != ECharStates.SLEEPING;
	}

	public bool IsIdle() {
		return GetCharState() == ECharStates.IDLE;
	}
        
#region Hit()
	/// <summary>
	/// Returns false when the character isn't in play or immortality absorbs the hit. Otherwise it
	/// returns the negation of the flag AdjustHP returns.
	/// </summary>
	public bool Hit(int dmg, GameObject attacker, Vector3 direction, bool isCrit = false, EHitDamageType dmgType = EHitDamageType.NOT_DEF ) {
		if( !IsInPlay() ) { // security check
    		return false;
    	}

		ECharType charType = m_CCharData.GetCharType();

        // Operators take no damage while training is in effect, unless the damage is scripted
		if (charType == ECharType.OPERATOR && TrainingFlag.InEffect() && dmgType != EHitDamageType.SCRIPTED) {
            dmg = 0;
        } 

        // Immortality returns before HP changes, so no sound, state change or notification
        // follows. A positive damage value still shows as flyout text.
        if (charType == ECharType.OPERATOR && Cheat.IsImmortalityActive()) {
            if (dmg > 0) {
                CGUIFlyOutText.CreateFlyOutText( this, CText.GetText("IMMORTAL") + " (" + dmg + ")", CGUIFlyOutText.EFlyOutTextType.INFO_TEXT);
            }
            return false;
        }

        // Zero damage shows no number but still goes through AdjustHP, the hit sound and the
        // branches below.
        if( dmg != 0 ) {
            if( isCrit ) {
                CGUIFlyOutText.CreateFlyOutText( this, string.Empty + dmg + " (" + CText.GetText("INGAME_CRIT_HIT") + ")", CGUIFlyOutText.EFlyOutTextType.DAMAGE_DEALT_CRIT);
            } else {
                CGUIFlyOutText.CreateFlyOutText( this, "" + dmg, CGUIFlyOutText.EFlyOutTextType.DAMAGE_DEALT);
            }
        }
		
		// The returned flag decides what follows. True plays the hit jerk and, for operators, the
		// HUD hit effect. False takes the character out of play.
		bool dead = m_CCharData.AdjustHP(-dmg);
		
		if (dead) {
			GetAnimationComponent().ShowHitJerk(direction);
		}
		
		if (charType == ECharType.OPERATOR) {
			// Random.Range(1, 4) with ints picks 1, 2 or 3, choosing one of three hit speech clips
			// for this operator's name.
			CSpeech.PlaySpeech( "ingame_talk_hit_" + UnityEngine.Random.Range(1, 4) + "_" + CCharacterManager.GetNameForGO(gameObject), null, 0.4f );
		} else {
			CGameSounds.PlayGameSound(EGameSounds.CHAR_HIT, gameObject);
		}
		
		// Enemies react each other when one is hit by some reason
		if( charType == ECharType.TERRORIST ) {
			CCharacterManager.NotifyCharactersAboutCharacterHurt( charType, this );
		}

		// Takes the character out of play: terrorists run the DEAD action and any other type goes
		// to INCAPACITATED. The ring is hidden in both cases.
		if (!dead) {
			m_CCharRing.ForceRingType(CCharRing.ECharRingType.HIDDEN);

            if (charType == ECharType.TERRORIST) {
				if( m_CharActionInterrupted ) {
					m_CCharMovement.StopChar(true); // make him fall to face instead of having legs walk on air
				}

				// CanInterruptCurrAction lets the death action replace whatever the character is
				// doing.
				TCharAction charAction = new TCharAction();
				charAction.Action = ECharActions.DEAD;
				charAction.CanInterruptCurrAction = true;
				
				m_CCharActionManager.InitAction( charAction );

				if( CCharacterManager.GetSelectedEnemy() == this ) { // Remove opponent selector icon and send him to floor behing cover point
					CCharacterManager.SetSelectedEnemy( null, false );
				}
                
                // Kill achievements need an attacker of operator type and a damage type other than
                // NOT_DEF, and mortar kills are left out. The attacker is expected to carry a
                // CCharacter.
                if (attacker && attacker.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR && dmgType != EHitDamageType.NOT_DEF) { // 'delayed damage' sources set dmgType to NOT_DEF
                    if (dmgType != EHitDamageType.MORTAR_SHELL) {
                    CAchievements.AchievementEventActivated( CAchievements.EAchievement.KILLER );
                    CAchievements.AchievementEventActivated( CAchievements.EAchievement.MASTER_KILLER );
                    CAchievements.AchievementEventActivated( CAchievements.EAchievement.UBER_MASTER_KILLER );
                    }
				}
				    // Kill statistics depend only on dmgType, whoever the attacker was. Shot and
				    // scripted count as shot kills. Both mine types share the mine statistic but
				    // raise different achievements. Unlisted types record nothing. Each case turns
				    // the enum into its name and parses it back, which yields the same EStats
				    // value.
				    String statStr;
				    switch( dmgType ) {
					    case EHitDamageType.SHOT:
                        case EHitDamageType.SCRIPTED:
						    statStr = EStats.OPERATORS_ENEMIES_KILLED_SHOT.ToString();
						    CStats.AdjValue( (EStats)System.Enum.Parse( typeof(EStats), statStr), 1, 0.0f, string.Empty, false, true);
					    break;
					    case EHitDamageType.GRENADE_EXPLOSION:
						    statStr = EStats.OPERATORS_ENEMIES_KILLED_GRENADE.ToString();
						    CStats.AdjValue( (EStats)System.Enum.Parse( typeof(EStats), statStr), 1, 0.0f, string.Empty , false, true);
					    break;
					    case EHitDamageType.MINE_EXPLOSION:
						    statStr = EStats.OPERATORS_ENEMIES_KILLED_MINE.ToString();
						    CStats.AdjValue( (EStats)System.Enum.Parse( typeof(EStats), statStr), 1, 0.0f, string.Empty , false, true);
                            
                            CAchievements.AchievementEventActivated(CAchievements.EAchievement.MINE_KILL);
					    break;
                        case EHitDamageType.REMOTE_MINE_EXPLOSION:
                            statStr = EStats.OPERATORS_ENEMIES_KILLED_MINE.ToString();
                            CStats.AdjValue((EStats)System.Enum.Parse(typeof(EStats), statStr), 1, 0.0f, string.Empty, false, true);

                            CAchievements.AchievementEventActivated(CAchievements.EAchievement.REMOTE_MINE_KILL);
                        break;
					    case EHitDamageType.CLOSE_COMBAT:
						    statStr = EStats.OPERATORS_ENEMIES_KILLED_KNIFE.ToString();
						    CStats.AdjValue( (EStats)System.Enum.Parse( typeof(EStats), statStr), 1, 0.0f, string.Empty, false, true);
                            if (attacker && attacker.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR) {
                            CAchievements.AchievementEventActivated(CAchievements.EAchievement.ASSASSIN);
                            CAchievements.AchievementEventActivated(CAchievements.EAchievement.MASTER_ASSASSIN);
                            }
						break;
				    }
				    
                // Level logic hears about the kill only when both a level script and an attacker
                // exist.
                CLevelSpecificLogic script = CLevelSpecificLogic.GetScriptForCurrentLevel();
                if (script != null && attacker != null) {
                    script.OnOpponentKilled(this, attacker.GetComponent<CCharacter>(), dmgType);
                }

			} else {
				// The INCAPACITATED state is set before the matching action starts.
				m_CCharStateManager.InitState(ECharStates.INCAPACITATED);
				
				TCharAction charAction = new TCharAction();
				charAction.Action = ECharActions.INCAPACITATED;
				charAction.CanInterruptCurrAction = true;
				
				m_CCharActionManager.InitAction( charAction );
			}
		} else {
			// Operators who stay in play flash their HUD button, found by operator index.
			if(charType == ECharType.OPERATOR) {
				CGUIHUD.ShowOperatorButtonHitEffect( CCharacterManager.GetOperatorIdxForGO(gameObject) );
			}
		}
		
		return !dead;
	}
    #endregion
	
	// Terminal hit handling
    public void SetTerminalHitInfo(Rigidbody rb_hit, Vector3 hit_direction, float force) {
        // Only stores the values. GetTerminalHitInfo hands back the last ones set, which default
        // to null, the zero vector and zero force.
        m_TerminalHitRBHit = rb_hit;
        m_TerminalHitDir = hit_direction;
        m_TerminalHitForce = force;
    }

    public void GetTerminalHitInfo(out Rigidbody rb_hit, out Vector3 hit_direction, out float force) {
        rb_hit = m_TerminalHitRBHit;
        hit_direction = m_TerminalHitDir;
        force = m_TerminalHitForce;
    }
	
	/// <summary>
	/// Cached in Awake. It stays null before that, and on levels where Awake returns early.
	/// </summary>
	public Transform GetTransform() {
		return m_Transform;	
	}

    public GameObject GetHead() {
        return m_Head;
    }

    public GameObject GetHelm() {
        return m_Helm;
    }

    public GameObject GetHeadBone() {
        return m_HeadBone;
    }
    
    public GameObject GetSpineBone() {
        return m_SpineBone;
    }
    
    public Vector3 GetHeadBonePosition() {
        // Reads the bone transform cached in Awake.
        return m_HeadBoneTransform.position;
    }

	public Vector3 GetSpineBonePosition() {
		return m_SpineBoneTransform.position;
	}

    /// <summary>
    /// Does nothing without both body and head. Helmet and shadow are optional, but the current
    /// weapon and each attachment must have a renderer. It also switches the Animation component,
    /// so hidden characters stop animating.
    /// </summary>
    public void ToggleCharVisibility(bool visible) {
	    if(! m_Body || ! m_Head ) {
		    return;
	    }

	    m_Body.GetComponent<Renderer>().enabled = visible;
	    m_Head.GetComponent<Renderer>().enabled = visible;
		if( m_Helm ) {
        	m_Helm.GetComponent<Renderer>().enabled = visible;
		}
		
		this.GetComponent<Animation>().enabled = visible;
		
		if( m_BlobShadow != null ) {
        	m_BlobShadow.GetComponent<Renderer>().enabled = visible;
		}
		
		this.GetCurrWeaponGO().GetComponent<Renderer>().enabled = visible;
		
		foreach( GameObject go in this.GetCurrWeaponGOAttachments() ) {
			go.GetComponent<Renderer>().enabled = visible;
		}
	}

    /// <summary>
    /// Destroy takes effect at the end of the frame. Nulling the field at once makes the shadow
    /// checks in ToggleCharVisibility skip it from now on.
    /// </summary>
    public void DestroyBlobShadow() {
        GameObject.Destroy(m_BlobShadow);
        m_BlobShadow = null;
    }
    
    public ECharType GetCharType() {
        return m_CCharData.GetCharType();
    }

    public bool IsOperator() {
        return m_CCharData.GetCharType() == ECharType.OPERATOR;
    }

    public bool IsTerrorist() {
        return m_CCharData.GetCharType() == ECharType.TERRORIST;
    }

    public EWeaponType GetWeaponType() {
        return GetWeaponManagerComponent().GetWeaponType();
    }

    /// <summary>
    /// The index comes from CCharacterManager. -1 means the object isn't a known operator, and no
    /// face is set.
    /// </summary>
    private void SetOperatorFaces() {
        m_OperatorIdx = CCharacterManager.GetOperatorIdxForGO( gameObject );
        
        if (m_OperatorIdx != -1) {
			SetHeadTexture(m_OperatorIdx);
        }
    }
	
	/// <summary>
	/// Looks only at direct children named SoldierHead and loads a face material for indices 0 to
	/// 3. Any other index leaves textureName at "none" and changes nothing.
	/// </summary>
	public void SetHeadTexture(int operator_idx) {
		string textureName = "none";
		
		foreach( Transform child in transform ) {
            if (child.gameObject.name == "SoldierHead"){
				switch(operator_idx) {
					case 0: textureName = "Armafinity_Marco"; break;
					case 1: textureName = "Armafinity_Ian"; break;
					case 2: textureName = "Armafinity_Derek"; break;
					case 3: textureName = "Armafinity_Stanley"; break;
				}
				if(textureName != "none") {
					child.gameObject.GetComponent<Renderer>().material = (Material)Resources.Load("Prefabs/Characters/Materials/"+textureName, typeof(Material));
				}
            }
        }
	}
	
	/// <summary>
	/// Added only when no rigidbody exists yet. It is kinematic and has gravity off, so physics
	/// doesn't move the root.
	/// </summary>
	public void AddRigidBodyComponent() {
		if( !gameObject.GetComponent<Rigidbody>() ) {
			Rigidbody rbody = gameObject.AddComponent<Rigidbody>();
			rbody.useGravity = false;
			rbody.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Applies to every operator and terrorist in the manager lists. Each of them must have a
	/// CapsuleCollider.
	/// </summary>
	public static void ToggleCharsCapsuleIsTrigger(bool enable){
        List<CCharacter> array = CCharacterManager.GetOperatorsList();
        foreach(CCharacter chr in array){
			chr.gameObject.GetComponent<CapsuleCollider>().isTrigger = enable;
		}
        List<CCharacter> array2 = CCharacterManager.GetTerroristsList();
        foreach(CCharacter chr in array2){
			chr.gameObject.GetComponent<CapsuleCollider>().isTrigger = enable;
		}
	}
	
    /// <summary>
    /// Reports only the body renderer's state. Head, helmet and weapon aren't checked.
    /// </summary>
    public bool GetCharVisibility()
    {
        return m_Body.GetComponent<Renderer>().enabled;
    }

    public GameObject GetCurrWeaponGO() {
        return m_CCharWeaponManager.GetWeaponGO();
    }

	public List<GameObject> GetCurrWeaponGOAttachments() {
		return m_CCharWeaponManager.GetWeaponGOAttachments();
	}

    /// <summary>
    /// Gives the same result as GetCharState.
    /// </summary>
    public ECharStates GetCurrState() {
        return m_CCharStateManager.GetCharState();
    }

	public ECharStates GetCharState() {
		return m_CCharStateManager.GetCharState();
	}

    /// <summary>
    /// Does nothing when there is no capsule. EnableCharSelectCollider below expects one to exist.
    /// </summary>
    public void ToggleCharCollision(bool enable)
    {
        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();
        if (capsuleCollider != null)
        {
            capsuleCollider.enabled = enable;
        }
    }

    public void EnableCharSelectCollider(bool enable)
    {
        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();
        capsuleCollider.enabled = enable;
    }

    /// <summary>
    /// Switches the listed behaviours and the NavMeshAgent together. Inventory, talk, skills,
    /// actions and the other cached components stay as they are.
    /// </summary>
    public void EnableCharScripts(bool enable)
    {
        m_CCharAnimation.enabled = enable;
        m_CCharData.enabled = enable;
        m_CCharAI.enabled = enable;
        m_CCharMovement.enabled = enable;
        m_CCharPatrolling.enabled = enable;
        m_CCharStateManager.enabled = enable;
        m_CCharWeaponManager.enabled = enable;
        m_NavMeshAgent.enabled = enable;
    }

    /// <summary>
    /// An incapacitated operator first gets a zero-AP return action, and level logic is told about
    /// the revival. Morphine then sets AP to 2. HP is added last, in every case.
    /// </summary>
    public void HealOperator(int addHP, bool usingMorphine = false) {
        if (GetCurrState() == ECharStates.INCAPACITATED) {
            TCharAction charAction = new TCharAction();
            charAction.Action = ECharActions.RETURN_FROM_INCAPACITATED;
            charAction.APCost = 0;

            m_CCharActionManager.InitAction(charAction);
			
			CLevelSpecificLogic charS = CLevelSpecificLogic.Get();
			if( charS != null ) {
				charS.OnOperatorRevived(this);
			}
        }

        if (usingMorphine) {
            GetCharDataComponent().SetAP(2); // morhine always gives op AP to play this turn too
        }

        GetCharDataComponent().AdjustHP(addHP);
    }

	/// <summary>
	/// Handles a pending ragdoll once: ragdoll on, weapon released, and the flag cleared so the
	/// next step doesn't repeat it.
	/// </summary>
	public void FixedUpdate() { // Moved to fixeddupdate because forces are correct that way
		if ( m_deathRagdollPending ) { // Death ragdoll delayed because of dying inside a door (otherway door mover stops after ragdoll collides with a wall..)
			TurnToRagdoll();
            GetWeaponManagerComponent().ReleaseWeapon();
            m_deathRagdollPending = false;
		}
	}
	
    /// <summary>
    /// Switches the character colliders and stops the agent writing position and rotation, so the
    /// ragdoll bodies move the bones. Then it enables the ragdoll; a coroutine turns it off again
    /// 10 seconds later.
    /// </summary>
    public void TurnToRagdoll() {
        NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
        
        CCharacterManager.ToggleCharColliders(this, true, false); // no collisions during ragdoll, toggle only char colliders, not bullet ones
		
		agent.updateRotation = false;
		agent.updatePosition = false;

        CRagdollCreator.ToggleRagdoll(this, true);

        StartCoroutine(DisableRigidBodyCor()); // start disableing rigidbody in 10 secs
    }

    IEnumerator DisableRigidBodyCor() {
        yield return new WaitForSeconds(10.0f);

        CRagdollCreator.ToggleRagdoll(this, false);
    }

    /// <summary>
    /// Stores the roof and has the manager set normal visual mode for characters under it. Passing
    /// null makes GetHasHiddenRoof return false.
    /// </summary>
    public void SetHasHiddenRoof(GameObject roofGO) {
        m_SetHasHiddenRoof = roofGO;
        CCharacterManager.SetNormalVisModeToCharsUnderRoof(roofGO);
    }

    public bool GetHasHiddenRoof() {
        return m_SetHasHiddenRoof != null;
    }

    public GameObject GetHiddenRoof() {
        return m_SetHasHiddenRoof;
    }

    public void SetHealingZone(GameObject healingzone) {
        m_HealingZone = healingzone;
    }

    /// <summary>
    /// Removes the zone through its CTriggerZone and forgets it. Nothing happens when no zone is
    /// set.
    /// </summary>
    public void RemoveHealingZone() {
        if (m_HealingZone != null) {
            m_HealingZone.GetComponent<CTriggerZone>().Remove();
            m_HealingZone = null;
        }
    }
	
	public void HideDeadBodyTimer() { // Maximum time for dead char remaining at the floor
		StartCoroutine( HideDeadBodyCor() );
	}	
	
	/// <summary>
	/// Counts down m_DeadBodyRemainsTime in one-second steps. Once looted, whenever the count drops
	/// below 5 it is raised back to 5. After the countdown it polls each physics step until no
	/// camera sees the body renderer, then hides the character only if it is still DEAD. An
	/// unlooted body with the default 30 waits 30 seconds, then until it is off screen.
	/// </summary>
	public IEnumerator HideDeadBodyCor() {
		float time_to_stay_looted = 5.0f; // define min time to stay looted
		float remaining_time = m_DeadBodyRemainsTime;
		while( remaining_time > 0.0f ) { // wait until out of time
			yield return new WaitForSeconds(1.0f);
			remaining_time -= 1.0f;
			if (m_HasBeenLooted && remaining_time < time_to_stay_looted) {
                remaining_time = time_to_stay_looted;
            }
		}

		while(m_Body.GetComponent<Renderer>().isVisible) { // wait dead char is not visible
			yield return new WaitForFixedUpdate();
		}
        if (m_CCharStateManager.GetCharState() == ECharStates.DEAD) {
            ToggleCharVisibility(false);
        }
	}

    /// <summary>
    /// Toggles the colliders that FillColliderArrays collected. Colliders added later aren't in
    /// these lists.
    /// </summary>
    public void ToggleRagdollBasedColliders(bool state) {
        foreach (Collider coll in m_RagdolBasedColliders) {
            coll.enabled = state;
        }
    }
    public void ToggleHitZoneBasedColliders(bool state) {
        foreach (Collider coll in m_HitZoneBasedColliders) {
            coll.enabled = state;
        }
    }

    /// <summary>
    /// Runs AdjustCharCapsule for every operator and terrorist in the manager lists.
    /// </summary>
    public static void AdjustAllCharCapsules() {
        List<CCharacter> array = CCharacterManager.GetOperatorsList();
        foreach(CCharacter chr in array){
            chr.AdjustCharCapsule();
        }
        List<CCharacter> array2 = CCharacterManager.GetTerroristsList();
        foreach(CCharacter chr in array2){
            chr.AdjustCharCapsule();
        }
    }

	/// <summary>
	/// A short capsule is used while a destination ghost is active; otherwise the stance decides.
	/// Standing uses height 2.14 centred 0.81 up, spanning about -0.26 to 1.88. Crouching uses 1.6
	/// at 0.43, spanning -0.37 to 1.23.
	/// </summary>
	public void AdjustCharCapsule() {
        CapsuleCollider capsColl = gameObject.GetComponent<CapsuleCollider>();

        if (CCharDestGhost.GhostActive()) {
            capsColl.height = 0.7f;
            capsColl.center = new Vector3(0f, 0f, 0.05f);
            return;
        }

		if( m_CCharMovement.IsStanding() ) { // standing capsule values
            capsColl.height = 2.14f;
            capsColl.center = new Vector3(0f, 0.81f, 0.05f);
		} else { // Crouching capsule values
            capsColl.height = 1.6f;
            capsColl.center = new Vector3(0f, 0.43f, 0.05f);
		}
	}

    public ECharVisualMode GetCurrenCharVisMode() {
        return m_CurrentVisualMode; // Set normal/ghost character visability modes for this char
    }

    public ECharVisualMode GetPrevCharVisMode() {
        return m_PrevVisualMode;
    }
	
	public void RefreshCharConditions() { // needed for reload knife hilite in hud
		// The ActCharCanReload condition is true exactly when the current ammo count is below its
		// maximum.
		if( m_CCharWeaponManager.GetAmmoCount() < m_CCharWeaponManager.GetAmmoMaxCount() ) {
			CConditions.Set( "ActCharCanReload", true);
		} else {
			CConditions.Set( "ActCharCanReload", false);
		}
	}
	
	public static void ResetAllForcedVisModes() {
        List<CCharacter> charList = CCharacterManager.GetOperatorsList();
        foreach (CCharacter chr in charList) {
			chr.ResetForcedVisMode();
		}
        List<CCharacter> charList2 = CCharacterManager.GetTerroristsList();
        foreach (CCharacter chr in charList2) {
            chr.ResetForcedVisMode();
        }
	}
	
	/// <summary>
	/// Clears the forced mode, then reapplies the last ordinary request. That request now gets
	/// through because no mode is forced.
	/// </summary>
	public void ResetForcedVisMode() {
		m_ForcedVisMode = ECharVisualMode.NONE;
		SetCharacterVisualMode(m_UnforcedVisMode);
	}
	
	public ECharVisualMode GetForcedVisMode() {
		return m_ForcedVisMode;
	}

	// Change visibility of the character
	public void SetCharacterVisualMode(ECharVisualMode mode, bool forced = false) {
		// Cutscene mode turns every request, forced ones included, into INVISIBLE before any other
		// rule applies.
		if( CCutscenesManager.IsCutsceneModeActive() ) {
			mode = ECharVisualMode.INVISIBLE;
		}
		
		if( forced ) {
			if( m_ForcedVisMode == mode ) {
				return;
			}
			if( m_ForcedVisMode == ECharVisualMode.NONE ) {
				m_UnforcedVisMode = m_CurrentVisualMode;
			}
			m_ForcedVisMode = mode;
		} else {
			m_UnforcedVisMode = mode;
			if( m_ForcedVisMode != ECharVisualMode.NONE ) { // ignore input unless current mode is forcibly changed
				return;
			}
		}

		if(m_CCharStateManager.GetCharState() == ECharStates.DEAD && mode != ECharVisualMode.INVISIBLE ) {
			return; // Do not allow visual mode changes for dead characters unless they are totally invisible
		}

		// Returns early when nothing changes, so ChangeCharacterVisualMode runs only on an actual
		// change.
		if(m_CurrentVisualMode == mode) {
			return;
		}

		m_PrevVisualMode = m_CurrentVisualMode;
		m_CurrentVisualMode = mode;
		
		ChangeCharacterVisualMode( mode );
	}

    /// <summary>
    /// Stores the default materials on first use, then refuses non-invisible modes for dead or
    /// sleeping characters. It moves every rendered child to the GhostOverlay or Character layer
    /// and, depending on the mode, swaps materials, renderers and the Animation component.
    /// </summary>
    private void ChangeCharacterVisualMode(ECharVisualMode mode) {
        if (!m_ChildGOMatsStored) {
            StoreBodyPartMaterials();
        }
		if( GetCharState() == ECharStates.DEAD || GetCharState() == ECharStates.SLEEPING ) { // special case for ragdoll
			if( mode != ECharVisualMode.INVISIBLE ) {
				return;
			}
		}
		// Stopping by name only affects coroutines started by name, which is how this method
		// starts FadeOutGhostOverlay. A running fade is therefore cut off before the new mode
		// applies.
		StopCoroutine("FadeOutGhostOverlay");
        
        int charLayer = 0;

        if (mode == ECharVisualMode.GHOST) {
            charLayer = LayerMask.NameToLayer("GhostOverlay");
        } else {
            charLayer = LayerMask.NameToLayer("Character");
        }
        
        // Children that carry both CCharRing and a ParticleSystem are left untouched, and null
        // entries are skipped.
        foreach (GameObject child in m_RenderedChildren) {
			// hmm, brute force char ring hiliting hiding and switch it to shown above
            if ( child && child.GetComponent<CCharRing>() != null && child.GetComponent<ParticleSystem>() != null) {
            } else {
                if( child ) {
					child.layer = charLayer;
					
					// Particle children are active only in NORMAL mode.
					ParticleSystem item_particles = child.GetComponent<ParticleSystem>();
					if( item_particles ) {
						child.gameObject.SetActive( mode == ECharVisualMode.NORMAL );
					}
		
					switch ( mode ) {
					// GHOST instantiates a fresh overlay material for each child, operator or
					// terrorist variant. It shows every renderer except the BlobShadow child.
					case ECharVisualMode.GHOST:
						this.gameObject.GetComponent<Animation>().enabled = true;
						if(this.GetCharType() == ECharType.OPERATOR) {
							child.GetComponent<Renderer>().material = (Material)Instantiate( Resources.Load("Materials/CharGhosOverlayOperator") );
						} else {
							child.GetComponent<Renderer>().material = (Material)Instantiate( Resources.Load("Materials/CharGhosOverlayTerrorist") );
						}
						if(child.name == "BlobShadow") {
							child.GetComponent<Renderer>().enabled = false;
						}else {
							child.GetComponent<Renderer>().enabled = true;
						}
						break;
					case ECharVisualMode.NORMAL:
						if( GetCharState() != ECharStates.DEAD ) { // Special case for ragdoll (keep animations off at that case)
							this.gameObject.GetComponent<Animation>().enabled = true;
						}
						Material mat;
						// A child without a stored material gets null from TryGetValue. Anything
						// added to m_RenderedChildren later also needs an entry in
						// m_BodyPartDefMaterials.
						m_BodyPartDefMaterials.TryGetValue(child, out mat);
						child.GetComponent<Renderer>().material = mat;
						child.GetComponent<Renderer>().enabled = true;
						break;
					case ECharVisualMode.INVISIBLE:
						// Going from GHOST to INVISIBLE starts a fade instead of hiding at once.
						// This holds unless the debug display of invisible characters is on, or
						// the level has run 3 seconds or less. The break leaves the switch, so
						// this child's renderer stays on for the fade.
						if( m_PrevVisualMode == ECharVisualMode.GHOST ) {
							if( ! CLevelInit.ShowInvisibleChars() || !Debug.isDebugBuild) {
								if( CLevelInit.GetLevelRunTime() > 3.0f ) {
									StartCoroutine("FadeOutGhostOverlay");
									break;
								}
							}
						}
						// In debug builds with ShowInvisibleChars on, invisible characters get a
						// debug overlay material instead of being hidden.
						if( CLevelInit.ShowInvisibleChars() && Debug.isDebugBuild ) {
							child.GetComponent<Renderer>().material = (Material)Instantiate( Resources.Load("Materials/CharGhosOverlayTerrDebug") );
						} else {
							child.GetComponent<Renderer>().enabled = false;
							this.gameObject.GetComponent<Animation>().enabled = false;
						}
						break;
					}
				}

	            // These two calls run once for each processed child, not once per call of this
	            // method.
	            m_CCharMovement.UpdateAgentSpeed();

	            m_CCharRing.Refresh(false, false);
            }
        }
    }

	IEnumerator FadeOutGhostOverlay() { // Called for GhostOverlay mode chars when they are switched to 'hidden' mode after all, used for hit/shot char effects
		
		Color color = Color.white;
		float alpha = 1.0f;
		
		// Alpha drops by the frame time each frame, starting from 1, so the fade lasts about one
		// second. Only materials with a _Color property fade.
		while( alpha > 0.0f ) {
			alpha -= Time.deltaTime;
			foreach (GameObject child in m_RenderedChildren) {
	            if (child != null) {
					Material material = child.GetComponent<Renderer>().material;
					if (material.HasProperty("_Color")) {
						color = material.color;
	                    color.a = alpha;
	                    material.color = color;
					}
				}
			}
			yield return 0;
		}
		// After the fade, every rendered child's renderer is off, and so is the Animation
		// component.
		foreach (GameObject child in m_RenderedChildren) {
			if (child != null) {
				child.GetComponent<Renderer>().enabled = false; // Disable rendering completely when no ghost effect is seen any more
			}
		}
		this.gameObject.GetComponent<Animation>().enabled = false;
		
        m_CCharRing.Refresh(false, false);
	}

    /// <summary>
    /// Looked up by path on every call. This chest position is Spine1, not the Spine2 bone the
    /// CHEST body target hangs from.
    /// </summary>
    public Vector3 GetChestPos() {
    	return transform.Find("Hips/Spine/Spine1").position;
    }

    public Rigidbody GetChestRigidBody() 
        {
    	return transform.Find("Hips/Spine/Spine1").gameObject.GetComponent<Rigidbody>();
    }
    
    public Vector3 GetCurrHandPos( bool get_right_hand ) {
        if (get_right_hand) {
			return m_RightHandTransform.position;
        }else {
			return m_LeftHandTransform.position;
		}
    }
    
    /// <summary>
    /// Outside playable levels the shadow is switched off. Otherwise it shows only when enhanced
    /// graphics mode is off, or on the PS3 platform. Either way it sits 0.06 above the root.
    /// </summary>
    public void ToggleBlobShadow() {
        if( !CLevelInit.IsPlayableLvl() ) {
            m_BlobShadow.SetActive(false);
        } else {
            m_BlobShadow.SetActive( !CLevelInit.IsEnhGFXModeEnabled() || Application.platform == RuntimePlatform.PS3 ); 
        }
        m_BlobShadow.transform.localPosition = new Vector3(0.0f, 0.06f, 0.0f);
    }
    
    /// <summary>
    /// Rebuilds the map from direct children with renderers, the current weapon, and weapon
    /// attachments that have renderers. Reading .material stores each renderer's own instance, the
    /// same objects NORMAL mode assigns back.
    /// </summary>
    public void StoreBodyPartMaterials() {
        m_BodyPartDefMaterials.Clear();

        foreach( Transform child in transform ) {
            if( child.GetComponent<Renderer>() != null && !m_BodyPartDefMaterials.ContainsKey(child.gameObject) ) {
                m_BodyPartDefMaterials.Add(child.gameObject, child.GetComponent<Renderer>().material);
            }
        } // add the weapon body part too
        if (!m_BodyPartDefMaterials.ContainsKey(GetCurrWeaponGO())) {
            m_BodyPartDefMaterials.Add(GetCurrWeaponGO(), GetCurrWeaponGO().GetComponent<Renderer>().material);
        }

		// add weapon attachment materials
		List<GameObject> wpnAttachments = m_CCharWeaponManager.GetWeaponGOAttachments();
		foreach(GameObject att in wpnAttachments) {
			if( att.GetComponent<Renderer>() && !m_BodyPartDefMaterials.ContainsKey(att)  ) {
				m_BodyPartDefMaterials.Add(att, att.GetComponent<Renderer>().material);
			}
		}

        m_ChildGOMatsStored = true;
    }

    // Switches the shaders of the stored body part materials to their given equivalents
    public void SwitchStoredBodyPartsShaders(Dictionary<string, Shader> fowEquivalents) {
        // go through chars stored body part materials, switch their shaders according to fowEquivalents
        foreach (KeyValuePair<GameObject, Material> entry in m_BodyPartDefMaterials) {
            // Looks materials up by shader name; materials whose shader has no entry keep it.
            // Changes apply to the stored materials in place, so NORMAL mode restores them with
            // the new shaders.
            if (fowEquivalents.ContainsKey(entry.Value.shader.name)) {
                entry.Value.shader = fowEquivalents[entry.Value.shader.name];
            }
        }
    }

    /// <summary>
    /// Needs a selected enemy. Measures straight-line distance from the cached transform.
    /// </summary>
    public float GetDistToSelEnemy() {
        return Vector3.Distance(CCharacterManager.GetSelectedEnemyTrans().position, m_Transform.position);
    }

    public void AddGOsHiddenByMe(GameObject go) { //used by operators only.
        if( !m_GOsHiddenByMe.Contains(go) ) {
            m_GOsHiddenByMe.Add(go);
        }
    }

    public void RemoveGOsHiddenByMe(GameObject go) { // used by operators only. This is done when terrorist goes near the door
        m_GOsHiddenByMe.Remove(go);
    }

    public void ReHideHiddenByMe() {
        // Deactivates every object in m_GOsHiddenByMe.
        foreach (GameObject go in m_GOsHiddenByMe) {
            go.SetActive(false);
        }
    }

    public string GetCharacterTypeScreenName() {
        return m_CCharVisAdjust.GetCharTypeScreenName();
    }

    /// <summary>
    /// Checks only operators. Returns the first one other than char_to_ignore whose list holds the
    /// object, or null when there is none, including when only the ignored character hides it.
    /// </summary>
    public static CCharacter IsGOHiddenByAnyChar(GameObject go, CCharacter char_to_ignore = null) {
        foreach (CCharacter chr in CCharacterManager.GetOperatorsList()) {
            if (chr.m_GOsHiddenByMe.Contains(go)) {
                if (chr != char_to_ignore) {
                    return chr;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Shows or hides every object in chr's list.
    /// </summary>
    public static void ShowGOsHiddenByChar(bool show, CCharacter chr) {
        foreach (GameObject go in chr.m_GOsHiddenByMe) {
            go.SetActive(show);
        }
    }

    /// <summary>
    /// Adds and initialises a CCharVisionVisual only when showing and none exists yet. Passing
    /// false changes nothing.
    /// </summary>
    public void ShowCharVision(bool show) {
        CCharVisionVisual charVisionVis = gameObject.GetComponent<CCharVisionVisual>();
        if (show && !charVisionVis) {
            gameObject.AddComponent<CCharVisionVisual>().Init();
        }
    }

    public void SetCanKnifeKillSelEnemyFlag() {
    }

	public ECharStates GetForcedInitState() {
		return m_ForceInitState;
	}

	/// <summary>
	/// Start applies the queued state after the initial state, and only when the two differ.
	/// </summary>
	public void ForceStateAfterInit( ECharStates forcedInitState ) {
		m_ForceInitState = forcedInitState;
	}

	/// <summary>
	/// DEAD: the character is hidden, its shadow destroyed, its state set to DEAD, agent and
	/// colliders switched off, and it is removed from terrorist visibility and the terrorist list.
	/// SLEEPING hides the character and sets the state. IDLE sets up idle. INCAPACITATED goes
	/// through the action manager. Any other state only clears the queued value.
	/// </summary>
	public void SetForcedState( ECharStates forcedInitState ) {
		if( forcedInitState == ECharStates.DEAD ) {
			SetCharacterVisualMode(ECharVisualMode.INVISIBLE);

            DestroyBlobShadow();

            m_CCharStateManager.InitState(ECharStates.DEAD);
			gameObject.GetComponent<NavMeshAgent>().enabled = false;
            CCharacterManager.ToggleCharColliders( this, false, false );

            // Switches off the first Collider on the root object.
            GetComponent<Collider>().enabled = false;
            CCharacterManager.RemoveTerroristFromGlobVis(this);
			CCharacterManager.RemoveTerroristFromCharList(this);
			CCharacterManager.RefreshTerroristList();
		} else if( forcedInitState == ECharStates.SLEEPING ) {
			SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
			m_CCharStateManager.InitState(ECharStates.SLEEPING);
		} else if( forcedInitState == ECharStates.IDLE ) {
			m_CCharStateManager.InitState(ECharStates.IDLE);
			m_CCharIdleState.InitIdleState();
		} else if( forcedInitState == ECharStates.INCAPACITATED ) {
			m_CCharActionManager.CreateAndInitAction( ECharActions.INCAPACITATED );
		}
		m_ForceInitState = ECharStates.NOT_DEF;
	}

	/// <summary>
	/// Removes every clip from this Animation, then adds each clip of _Characters/Operator1 under
	/// the same state name. The master character must exist at that path.
	/// </summary>
	public void GetAnimationsFromMasterChar() {

		GameObject master = GameObject.Find("_Characters/Operator1");
		
		foreach( AnimationState state in GetComponent<Animation>()) {
            gameObject.GetComponent<Animation>().RemoveClip(state.name);
		}
		
		foreach( AnimationState state in master.GetComponent<Animation>()) {
			gameObject.GetComponent<Animation>().AddClip( master.GetComponent<Animation>() [ state.name ].clip, state.name);
		}
	}
	
	/// <summary>
	/// Creates the revealer once as a child 1.7 units above the root, so it moves with the
	/// character. It gets range 2 to 5, a single line-of-sight check, and starts inactive for
	/// callers to switch on.
	/// </summary>
	public FOWRevealer GetSelectionRevealer() {
		if( m_SelectionRevealer != null ) {
			return m_SelectionRevealer;
		} else {
			GameObject selRevealer = new GameObject( c_SelectionRevealerGOName );
			selRevealer.transform.position = this.transform.position + 1.7f * Vector3.up;
			selRevealer.transform.parent = this.transform;
			
			m_SelectionRevealer = selRevealer.AddComponent<FOWRevealer>();
			m_SelectionRevealer.range = new Vector2( 2.0f, 5.0f );
			m_SelectionRevealer.lineOfSightCheck = FOWSystem.LOSChecks.OnlyOnce;
			m_SelectionRevealer.isActive = false;
			
			return m_SelectionRevealer;
		}
	}
	
	// just in case this gets called when there is no such gameobject in level, check that
	// it actually exists, if so add it.
	public void SetHiddingGosFromLoad(string objFullName) {
		// Unlike AddGOsHiddenByMe, this has no duplicate check. A name that matches nothing is
		// ignored.
		GameObject go = GameObject.Find(objFullName);
		if(go) {
			m_GOsHiddenByMe.Add(go);
		}
	}

	// checks ragdoll position coninuosly few secs, and hides body if it changes over 5m (ragdoll went fukup)
	public void InitRagdollHideCheck() {
		StartCoroutine(RagdollHideCheck());
	}

    /// <summary>
    /// Samples the head bone every 0.25 seconds, up to 50 times (12.5 seconds). It hides the
    /// character when the bone hasn't moved since the last sample, also didn't move between the two
    /// samples before, and is over 5 units from its start. Body, head, helmet, both head variants
    /// and the weapon are then hidden, and the check ends. The earliest possible trigger is on the
    /// third sample.
    /// </summary>
    IEnumerator RagdollHideCheck() {
        Vector3 initPos = m_HeadBoneTransform.position;
		Vector3 lastPos = initPos;
		
		bool positionAlreadyChanged = false;

        for (int i = 0; i < 50; i++) {
            yield return new WaitForSeconds(0.25f);

            if (m_HeadBoneTransform.position == lastPos) {
                if (positionAlreadyChanged && Vector3.Distance(m_HeadBoneTransform.position, initPos) > 5.0f) {
                    if (m_Body) {
                        m_Body.GetComponent<Renderer>().enabled = false;
                    }
                    if (m_Head) {
                        m_Head.GetComponent<Renderer>().enabled = false;
                    }
                    if (m_Helm) {
                        m_Helm.GetComponent<Renderer>().enabled = false;
                    }
                    Transform headTr = transform.Find("Heads");
                    if (headTr) {
                        headTr.gameObject.GetComponent<Renderer>().enabled = false;
                    }
                    headTr = transform.Find("Heads_v2");
                    if (headTr) {
                        headTr.gameObject.GetComponent<Renderer>().enabled = false;
                    }
                    if (m_CCharWeaponManager.GetWeaponGO()) {
                        m_CCharWeaponManager.GetWeaponGO().GetComponent<Renderer>().enabled = false;
                    }
                    break;
                }
            }
            positionAlreadyChanged = lastPos == m_HeadBoneTransform.position;
			lastPos = m_HeadBoneTransform.position;
        }
    }

    /// <summary>
    /// Pauses movement and animation together with setting the flag.
    /// </summary>
    public void SetCharActionInterrupted(bool state) {
        m_CharActionInterrupted = state;
		m_CCharMovement.PauseMovement(state);
        m_CCharAnimation.PauseAnimation(state);
    }

	/// <summary>
	/// Returns the live list, so callers' changes affect this character.
	/// </summary>
	public List<GameObject> GetGOsHiddenByChar() {
		return m_GOsHiddenByMe;
	}

	public bool GetCharActionInterrupted() {
		return m_CharActionInterrupted;
	}

	public GameObject GetBlobShadow() {
		return m_BlobShadow;
	}
	
	public static string GetHeadPath() {
		return s_HeadPath;
	}

    public void SetTurnsToSpawn(int turns) {
        m_TurnsToSpawn = turns;
    }

    public int GetTurnsToSpawn() {
        return m_TurnsToSpawn;
    }

    public bool IsAwareOfEnemy() {
        return m_CCharAI.IsAwareOfEnemy();
    }

    /// <summary>
    /// Only sets the flag. HideDeadBodyCor reads it to keep a looted body around.
    /// </summary>
    public void SetHasBeenLooted() {
        m_HasBeenLooted = true;
    }

    public bool GetHasBeenLooted() {
        return m_HasBeenLooted;
    }

    public bool IsFullyInited() {
        return m_CharIsFullyInited;
    }

    public int GetOperatorIdx() {
        return m_OperatorIdx;
    }

    /// <summary>
    /// Drops the helmet reference only. The helmet object itself stays in the scene.
    /// </summary>
    public void NullHelmet() {
        m_Helm = null;
    }

    public float GetInitCamDist() {
        return m_InitCamDist;
    }

    public float GetInitCamHorAngle() {
        return m_InitCamHorAngle;
    }

    public bool StartsInSleepMode() {
        return m_StartInSleepMode;
    }

    public string GetSpawnGroupName() {
        return m_SpawnGroupName;
    }

    /// <summary>
    /// Plain flag set from outside. Nothing in this class derives it from the weapon.
    /// </summary>
    public bool HasHandgun() {
        return m_HasHandgun;
    }

    public void SetHasHandgun(bool hasHandGun) {
        m_HasHandgun = hasHandGun;
    }

    public void SetHasSpawned(bool hasSpawned) {
        m_HasSpawned = hasSpawned;
    }

    public bool HasSpawned() {
        return m_HasSpawned;
    }
}
