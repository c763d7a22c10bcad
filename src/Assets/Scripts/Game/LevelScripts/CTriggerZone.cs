/*
 * Runs level logic when characters enter or leave a collider volume, subject to who may trigger
 * it, named conditions and nearby enemies. OnTriggerEnter filters the entrant, then either calls
 * InitTriggerEntryActions directly or first waits in WaitForCharStop until a roof-zone entrant
 * stops moving. InitTriggerEntryActions tracks who is inside, swaps roof and camera state, shows
 * and hides objects, sets conditions and, if the zone is still active, runs the configured events
 * after a delay through OnTriggerEnteredDelayed and RunEvents. ConditionCheckLoop keeps m_IsActive
 * in step with the conditions, and EnemyActivityCheckLoop holds the collider off while enemies
 * attack nearby. Load code restores state through ForceSetZone and SetFromLoad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTriggerZone : MonoBehaviour
{
	/// <summary>
	/// Shared by every zone; when set, entries outside a level load are dropped, and entries during
	/// a load do their bookkeeping but run no events.
	/// </summary>
	private static bool	s_IgnoreTriggerEntriesEvents = false;

	public ETriggerStarterType	m_InitedBy;	// an entering character has to match this
	public bool					ActivatesWithNoActiveEnemies;
	public string[]				m_ActiveOnConditions;	// all have to be true
	public CTransLevelData.ELevelMode
								m_ActiveInLevelmode;
	public EGameEvent[]			m_RunEventsOnInit;
	public string[]				m_RunEventsOnInitPar;	// optional
	public CMissionObjective[]	m_TiedToObjective;	// informational so far
	public bool					m_ShowObjectiveText = false;
	public float				m_EventDelay = 0f;
	public GameObject			m_GroupParent;
	public bool					m_UseOnce = true;	// single-shot?
	public bool					m_OnlyBeforeTeamIsDetected = false;	// implies single-shot
	public GameObject[] 		m_ShowGOs;
	public GameObject[]			m_HideGOs;
	public GameObject[]			m_ShowGOsOnLeave;
	public GameObject[]			m_HideGOsOnLeave;
	public string				m_CutsceneName;
	public string[] 			m_ConditionsToSetFalse;
	public string[]				m_ConditionsToSetTrue;
	public bool					m_StopCharOnEnter = false;
	public bool					m_QuickStateRefresh = false;
	
	/// <summary>
	/// Recomputed by ConditionCheckLoop when that loop runs; otherwise changed only by entry
	/// handling and the ForceSetZone, ForceSetZoneActive and SetActiveState setters.
	/// </summary>
	private bool				m_IsActive = true;
	private bool				m_UsedUp = false;
	private bool				m_CenterInEditorWindow;
	public bool 				m_IsInsideHouse = false;
	private GameObject			m_HidesRoofGO;
	public GameObject			m_ParentObject;			// the floor building this ties to
	public List<CCharacter>		m_CharsInsideList = new List<CCharacter>();	// for info purposes so far
	public bool					m_CreatePOI = false;	// create map marker?
	public string				m_POIText;				// marker text
	public bool					m_ShowAreaInDatapad;	// show zone area in map?
	private GameObject			m_AreaGO;				// map representation
	private float				m_CurrGizmoAlpha = 0.25f;
	/// <summary>
	/// Cached by OnDrawGizmos: -1 not yet known, 1 box, 2 sphere.
	/// </summary>
	private int					m_ColliderType = -1;

	/// <summary>
	/// Set while WaitForCharStop polls this character; OnTriggerExit clears it to cancel the wait.
	/// </summary>
	private CCharacter			m_WaitForCharStopChar;
	public GameObject			m_ValueStorage;			// optional GO where we can store a position vector
	public GameObject			m_PositionOverride;
	
	public static void ResetStaticVars()
	{
		s_IgnoreTriggerEntriesEvents = false;
	}

	void Awake()
	{
		// Awake resets every listed condition to false before any Start runs, so conditions begin
		// false when the level starts.
		m_CharsInsideList.Clear();
		InitConditions();
	}
	
	void Start()
	{
		// A zone meant for another level mode is switched off here and does none of the setup
		// below.
		if (m_ActiveInLevelmode != CTransLevelData.GetLevelMode())
		{
			Debug.Log("CTriggerZone.Start(): this trigger zone is meant for mode " + m_ActiveInLevelmode
					  + ", current level mode is " + CTransLevelData.GetLevelMode()
					  + ", deactivating " + name);
			gameObject.SetActive(false);
			return;
		}

		// The first hidden object with a "roof" match makes this a roof zone; m_HidesRoofGO then
		// drives the indoor and outdoor camera switching and the wait-for-stop entry path.
		foreach (GameObject go in m_HideGOs)
		{
			GameObject	roof = CTools.GetGOContainText(go.gameObject, "roof", false);
			if (roof)
			{
				if (!go.gameObject.GetComponent<CLevelRoof>())
					go.gameObject.AddComponent<CLevelRoof>();
				m_HidesRoofGO = roof;
				break;
			}
		}

		if (m_ShowAreaInDatapad)
		{
			if (gameObject.GetComponent<BoxCollider>())
			{
				m_AreaGO = Instantiate(Resources.Load("Prefabs/GUI/GUIDatapadZoneCube")) as GameObject;
				m_AreaGO.transform.localScale = gameObject.transform.localScale;
			}
			else
			{
				m_AreaGO = Instantiate(Resources.Load("Prefabs/GUI/GUIDatapadZoneSphere")) as GameObject;
				float		radius = gameObject.GetComponent<SphereCollider>().radius;
				// A sphere marker is scaled from the collider radius: radius 1 gives a marker
				// scale of 4.
				m_AreaGO.transform.localScale = Vector3.one * radius * 4f;
			}
			m_AreaGO.transform.rotation = gameObject.transform.rotation;
			m_AreaGO.transform.parent = gameObject.transform;
			m_AreaGO.transform.localPosition = Vector3.zero;
		}
		
		GetComponent<Collider>().isTrigger = true;

		// The condition loop only starts when the first condition entry is non-empty; otherwise
		// m_IsActive stays as set by the other code.
		if (m_ActiveOnConditions.Length > 0
			&& m_ActiveOnConditions[0] != string.Empty
			&& m_ActiveOnConditions[0] != "")
		{
			StartCoroutine(ConditionCheckLoop());
		}

		if (m_TiedToObjective.Length > 0 && m_ShowObjectiveText)
		{
			if (m_TiedToObjective[0] != null)
			{
				m_CreatePOI = true;
				m_POIText = m_TiedToObjective[0].GetObjectiveNameTextId();
			}
		}
	}
	
	/// <summary>
	/// Started by InitTriggerEntryActions when enemies block activation. It polls attacking enemies
	/// within 10 units every 0.25 to 0.75 seconds, turning the collider off while any are active
	/// and back on when none are. On re-enabling it calls ForceTrigger so operators already
	/// standing inside get a fresh entry. The list is cleared first so the Contains check in
	/// OnTriggerEnter does not reject them.
	/// </summary>
	IEnumerator EnemyActivityCheckLoop()
	{
		bool	zoneIsActive = false;
		
		m_CharsInsideList.Clear();

		while (true)
		{
			bool	enemiesActiveNearby = CCharacterManager.GetAttackingEnemiesCount(transform.position, 10f) > 0;
			
			if (enemiesActiveNearby && zoneIsActive)
			{
				// enemies are active, disable this zone
				m_CharsInsideList.Clear();
				GetComponent<Collider>().enabled = false;
				zoneIsActive = false;
			}
			else if (!enemiesActiveNearby && !zoneIsActive)
			{
				// no enemies nearby, enable zone
				GetComponent<Collider>().enabled = true;
				zoneIsActive = true;
				ForceTrigger();
			}

			yield return new WaitForSeconds(0.25f + (Random.value * 0.50f));	// vary them a little
		}
	}
	
	private IEnumerator ConditionCheckLoop()
	{
		// Starting from the opposite value makes the first pass always set the target particle to
		// match the initial state.
		bool	prevIsActive = !m_IsActive;
		float	wait_time = 0f;
		
		while (true)
		{
			if (prevIsActive != m_IsActive)
			{
				EnableTargetParticle(m_IsActive);
			}
			if (m_AreaGO
				&& m_AreaGO.activeInHierarchy != m_IsActive)
			{
				m_AreaGO.SetActive(m_IsActive);
			}
			prevIsActive = m_IsActive;
			// The new value is shown on the next pass, so the particle and marker lag the
			// conditions by one wait.
			m_IsActive = !m_UsedUp && AreConditionsTrue();
			
			if (m_QuickStateRefresh)
				wait_time = Random.Range(0.1f, 0.2f);
			else
				wait_time = Random.Range(0.5f, 1.0f);
			yield return new WaitForSeconds(wait_time);	// vary this a little
		}
	}
	
	/// <summary>
	/// Returns true when the condition list is empty; any single false condition stops the scan.
	/// </summary>
	bool AreConditionsTrue()
	{
		for (int i = 0 ; i < m_ActiveOnConditions.Length ; i++)
		{
			if (!CConditions.IsTrue(m_ActiveOnConditions[i]))
				return false;
		}
		
		return true;
	}

	void OnTriggerExit(Collider other)
	{
		CCharacter	otherChar = other.gameObject.GetComponent<CCharacter>();
		
		// A character that leaves while its entry is still waiting for it to stop never completed
		// entry, so only the wait is cancelled and no leave actions run.
		if (other.GetComponent<CCharacter>() == m_WaitForCharStopChar)
		{
			m_WaitForCharStopChar = null;
			StopCoroutine("WaitForCharStop");
			return;
		}
		
		if (otherChar == null || CCharacterManager.GetActiveCharGO() == null)
			return;
		
		// The same starter filter as OnTriggerEnter, but operators and terrorists are matched by
		// character type here rather than by IsOperator and IsTerrorist. ANYONE and ALL_OPERATORS
		// accept every character, and the remaining named types depend only on the active
		// character index (0 to 3), not on the character that left.
		if ((m_InitedBy == ETriggerStarterType.PLAYER && CCharacterManager.GetActiveCharGO() == other.gameObject)
			|| (m_InitedBy == ETriggerStarterType.OPERATOR && otherChar.GetCharType() == ECharType.OPERATOR)
			|| (m_InitedBy == ETriggerStarterType.TERRORIST && otherChar.GetCharType() == ECharType.TERRORIST)
			|| (m_InitedBy == ETriggerStarterType.ANYONE
			|| m_InitedBy == ETriggerStarterType.ALL_OPERATORS)
			|| (m_InitedBy == ETriggerStarterType.DEREK && CCharacterManager.GetActiveCharIdx() == 3)
			|| (m_InitedBy == ETriggerStarterType.MARCO && CCharacterManager.GetActiveCharIdx() == 1)
			|| (m_InitedBy == ETriggerStarterType.IAN && CCharacterManager.GetActiveCharIdx() == 0)
			|| (m_InitedBy == ETriggerStarterType.STAN && CCharacterManager.GetActiveCharIdx() == 2)
			)
		{
			// While the active character is still inside a sibling zone of the same group, leaving
			// this one does nothing.
			if (IsActCharInConnectedZone(other.gameObject))
				return;
			
			if (m_HidesRoofGO)
			{
				otherChar.GetMovementComponent().SetRoofCharStandsUnder(null);
				CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.OUTDOOR);
			}
			
			if (m_HidesRoofGO)
				other.gameObject.GetComponent<CCharacter>().SetHasHiddenRoof(null);
			
			SetmGizmoAlpha();
			ShowGOsOnLeave(otherChar);
			HideGOsOnLeave(otherChar);
			
			m_CharsInsideList.Remove(otherChar);
		}
			
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
	
	public void ClearCharsInsideList()
	{
		m_CharsInsideList.Clear();
	}
	
	/// <summary>
	/// Brightens the editor gizmo (0.75 alpha) while anyone is tracked inside, else 0.25.
	/// </summary>
	void SetmGizmoAlpha()
	{
		if (GetCharsInside() > 0)
			m_CurrGizmoAlpha = 0.75f;
		else
			m_CurrGizmoAlpha = 0.25f;
	}
	
	public void CenterInEditorWindow()
	{
		m_CenterInEditorWindow = true;
	}
	
	/// <summary>
	/// Runs the leave show and hide lists with no character, so no hidden-by records change. It
	/// does nothing when the active character's current or hidden roof is this zone's roof.
	/// </summary>
	public void GhostDestLeftZone()
	{
		GameObject roofStandsUnder = CCharacterManager.GetActiveChar().GetMovementComponent().GetRoofCharStandsUnder();
		GameObject roofTriggeredBy = CCharacterManager.GetActiveChar().GetHiddenRoof();
		
		if (roofStandsUnder && roofStandsUnder == m_HidesRoofGO)
			return;
		if (roofTriggeredBy == m_HidesRoofGO)
			return;

		ShowGOsOnLeave(null);
		HideGOsOnLeave(null);
	}

	/// <summary>
	/// Runs the enter show and hide lists with no character unless the active character already
	/// stands under this zone's roof.
	/// </summary>
	public void GhostDestEnteredZone()
	{
		GameObject roofStandsUnder = CCharacterManager.GetActiveChar().GetMovementComponent().GetRoofCharStandsUnder();
		if (roofStandsUnder && roofStandsUnder == m_HidesRoofGO)
			return;
		
		ShowGOs(null);
		HideGOs(null);
	}
	
	void OnTriggerEnter(Collider other)
	{
		bool	ignoreTriggerEvents = false;
		CCharacter	otherChar = other.gameObject.GetComponent<CCharacter>();
		
		if (otherChar == null)
			return;
		
		if (!AreConditionsTrue())
			return;
		
		// Duplicate entries from a character already tracked inside are ignored.
		if (m_CharsInsideList.Contains(otherChar))
			return;
		
		if ((m_InitedBy == ETriggerStarterType.PLAYER && CCharacterManager.GetActiveCharGO() == other.gameObject)
			|| (m_InitedBy == ETriggerStarterType.OPERATOR && otherChar.IsOperator())
			|| (m_InitedBy == ETriggerStarterType.TERRORIST && otherChar.IsTerrorist())
			|| (m_InitedBy == ETriggerStarterType.ANYONE
			|| m_InitedBy == ETriggerStarterType.ALL_OPERATORS)
			|| (m_InitedBy == ETriggerStarterType.DEREK && CCharacterManager.GetActiveCharIdx() == 3)
			|| (m_InitedBy == ETriggerStarterType.MARCO && CCharacterManager.GetActiveCharIdx() == 1)
			|| (m_InitedBy == ETriggerStarterType.IAN && CCharacterManager.GetActiveCharIdx() == 0)
			|| (m_InitedBy == ETriggerStarterType.STAN && CCharacterManager.GetActiveCharIdx() == 2)
			)
		{
			// Once the team is detected, a zone with this flag never fires again, even though it
			// is not marked used up.
			if (m_OnlyBeforeTeamIsDetected && CCharacterManager.HasTeamBeenDetected())
				return;

			if (s_IgnoreTriggerEntriesEvents)
			{
				ignoreTriggerEvents = true;
				if (!CLevelInit.ProcessingLoad())
					return;	// don't play events, just activate the trigger
			}

			// During a level load, or when the movement component reports that the path starts or
			// ends in a trigger zone, entry runs immediately instead of waiting for the character
			// to stop.
			if (m_HidesRoofGO && !otherChar.GetMovementComponent().IsStartOrEndInTriggerZone() && !CLevelInit.ProcessingLoad())
			{
				// this is about 'entering' a building, so we want to wait til the dude actually stops in the building before changing roofs
				m_WaitForCharStopChar = other.GetComponent<CCharacter>();
				// Started by name so OnTriggerExit can stop it with StopCoroutine using the same
				// string.
				StartCoroutine("WaitForCharStop");
			}
			else
			{
				InitTriggerEntryActions(other, ignoreTriggerEvents);
			}
		}
	}
	
	/// <summary>
	/// Entry work, in order: roof and camera switch, connected-zone check, tracking, roof marking,
	/// all-operators gate, load bail-out, enemy gate, cutscene, show and hide, and condition
	/// writes. Only the delayed events depend on m_IsActive, so a zone that is no longer active
	/// still shows, hides and sets conditions on every entry.
	/// </summary>
	void InitTriggerEntryActions(Collider other, bool ignoreTriggerEvents = false)
	{
		CCharacter	otherChar = other.gameObject.GetComponent<CCharacter>();
		bool		enemiesActiveNearby = CCharacterManager.GetAttackingEnemiesCount(transform.position, 10f) > 0;

		Debug.Log("TriggerZone.InitTriggerEntryActions(): enemiesActiveNearby = " + enemiesActiveNearby);
		
		if (m_HidesRoofGO && m_IsInsideHouse)
		{
			otherChar.GetMovementComponent().SetRoofCharStandsUnder(m_HidesRoofGO);
			CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.INDOOR);
		}
		
		// The character is deliberately left off the list when the active character is already
		// inside a sibling zone.
		if (IsActCharInConnectedZone(other.gameObject))
			return;
		
		m_CharsInsideList.Add(otherChar);	// don't add connected zones or it's gonna get messy
		Debug.Log("TriggerZone.InitTriggerEntryActions(): now have " + m_CharsInsideList.Count + " characters inside");

		
		if (m_HidesRoofGO)
			other.gameObject.GetComponent<CCharacter>().SetHasHiddenRoof(m_HidesRoofGO);
		
		// For ALL_OPERATORS, each entrant is tracked but nothing further happens until every
		// operator is on the list.
		if (m_InitedBy == ETriggerStarterType.ALL_OPERATORS && !AllOperatorsInside())
			return;
		
		if (m_HidesRoofGO)
			CCharacterManager.RemoveDeadCharsFromRoof(m_HidesRoofGO);
		
		if (ignoreTriggerEvents)
		{
			Debug.Log("TriggerZone.InitTriggerEntryActions(): ignoreTriggerEvents is set to true, bailing out");
			return;
		}
		
		if (ActivatesWithNoActiveEnemies)
		{
			if (enemiesActiveNearby)
			{
				Debug.Log("TriggerZone.InitTriggerEntryActions(): nearby enemies prevent activation");
				CGUICharIngameTalk.PlayDialog("DlgNeedToKillEnemies", other.GetComponent<Collider>().gameObject, true);

				// Stops ConditionCheckLoop and any pending wait too; EnemyActivityCheckLoop then
				// owns the collider until it re-enables it.
				StopAllCoroutines();
				GetComponent<Collider>().enabled = false;
				StartCoroutine(EnemyActivityCheckLoop());
				return;
			}
		}
		
		if (!string.IsNullOrEmpty(m_CutsceneName))
		{
			Debug.Log("TriggerZone.InitTriggerEntryActions(): playing cutscene");
			CControlEvents.ProcessControlEvents("StartCutscene", -1, false, Vector3.zero, -1,
												m_CutsceneName);
		}

		SetmGizmoAlpha();
		ShowGOs(otherChar);
		HideGOs(otherChar);
		SetConditionsFalse();
		SetConditionsTrue();
		
		if (!m_IsActive)
		{
			Debug.Log("TriggerZone.InitTriggerEntryActions(): not m_IsActive, bailing out early");
			return;
		}
		
		// Used up before the delay, so ConditionCheckLoop keeps m_IsActive false, and the object
		// is destroyed after the events run.
		if (m_UseOnce)
		{
			Debug.Log("TriggerZone.InitTriggerEntryActions(): single-shot zone used up, disabling");
			m_IsActive = false;
			m_UsedUp = true;
		}

		StartCoroutine(OnTriggerEnteredDelayed(other));
	}

	/// <summary>
	/// Polls once per frame; the default ignoreTriggerEvents of false applies because load-time
	/// entries never reach this path.
	/// </summary>
	private IEnumerator WaitForCharStop()
	{
		while (m_WaitForCharStopChar.GetMovementComponent().IsMoving())
		{
			yield return 0;
		}

		InitTriggerEntryActions(m_WaitForCharStopChar.gameObject.GetComponent<Collider>());
		m_WaitForCharStopChar = null;
	}

	/// <summary>
	/// Returns false when there are no operators, so an empty team never satisfies an ALL_OPERATORS
	/// zone.
	/// </summary>
	private bool AllOperatorsInside()
	{
		if (CCharacterManager.GetOperatorCount() <= 0)
			return false;
		
		for (int i = 0 ; i < CCharacterManager.GetOperatorCount() ; i++)
		{
			if (!m_CharsInsideList.Contains(CCharacterManager.GetOperatorForIdx(i)))
				return false;
		}

		return true;
	}

	void ShowGOs(CCharacter chr)
	{
		for (int i = 0 ; i < m_ShowGOs.Length ; i++)
		{
			CCharacter charScript = m_ShowGOs[i].GetComponent<CCharacter>();
			if (charScript != null)
			{
				// resurrect dead characters if any
				CCharacterManager.StoreAllExistingCharacters(true);
			}
			
			m_ShowGOs[i].gameObject.SetActive(true);
		}
	}
	void HideGOs(CCharacter chr)
	{
		for (int i = 0 ; i < m_HideGOs.Length ; i++)
		{
			CCharacterManager.RemoveDeadCharsFromRoof(m_HideGOs[i].gameObject);
			
			m_HideGOs[i].gameObject.SetActive(false);

			// Recording the hidden objects on the character lets ShowGOsOnLeave undo the record
			// when a character leaves.
			if (chr)
				chr.AddGOsHiddenByMe(m_HideGOs[i].gameObject);
		}
	}
	void ShowGOsOnLeave(CCharacter chr)
	{
		for (int i = 0 ; i < m_ShowGOsOnLeave.Length ; i++)
		{
			if (chr)
				chr.RemoveGOsHiddenByMe(m_ShowGOsOnLeave[i].gameObject);
			
			GameObject	roof = CTools.GetGOContainText(m_ShowGOsOnLeave[i].gameObject, "roof", true);
			// When an entry matches "roof" and level roofs are hidden, the loop stops, so that
			// entry and all later ones stay hidden.
			if (roof && !CLevelRoof.LevelRoofsAreVisible())
				break;
			
			
			CCharacter c = m_ShowGOsOnLeave[i].GetComponent<CCharacter>();
			if (c != null)
			{
				// resurrect dead characters if any
				CCharacterManager.StoreAllExistingCharacters(true);
			}
			m_ShowGOsOnLeave[i].gameObject.SetActive(true);
		}
	}
	void HideGOsOnLeave(CCharacter chr)
	{
		for (int i = 0; i < m_HideGOsOnLeave.Length; i++)
		{
			m_HideGOsOnLeave[i].gameObject.SetActive(false);
		}
	}
	
	void SetConditionsFalse()
	{
		for (int i = 0 ; i < m_ConditionsToSetFalse.Length ; i++)
		{
			CConditions.Set(m_ConditionsToSetFalse[i], false);
		}
	}
	
	void SetConditionsTrue()
	{
		for (int i = 0 ; i < m_ConditionsToSetTrue.Length ; i++)
		{
			CConditions.Set(m_ConditionsToSetTrue[i], true);
		}
	}
	
	/// <summary>
	/// Waits at least one fixed update even with no delay, so events never run in the same step as
	/// the entry.
	/// </summary>
	IEnumerator OnTriggerEnteredDelayed(Collider other)
	{
		if (m_StopCharOnEnter)
		{
			Debug.Log("CTriggerZone.OnTriggerEnteredDelayed(): stopping character that entered");
			other.gameObject.GetComponent<CCharMovement>().StopChar(false);
		}

		if (m_EventDelay > 0f)
		{
			yield return new WaitForSeconds(m_EventDelay);
		}
		else
		{
			yield return new WaitForFixedUpdate();
		}
		
		Debug.Log("CTriggerZone.OnTriggerEnteredDelayed(): executing events");
		RunEvents(other.gameObject);
		
		if (m_UseOnce)
		{
			Debug.Log("CTriggerZone: destroying the once-only trigger zone");
			Destroy(gameObject);
		}
	}
	
	void RunEvents(GameObject instigator)
	{
		CLevelSpecificLogic scr = CLevelSpecificLogic.GetScriptForCurrentLevel();
		if (scr != null)
		{
			Debug.Log("CTriggerZone: calling level-specific script's OnTrigger (our name is " + name + ")");
			// Runs before the event loop so the level script can alter this zone's event fields
			// first.
			scr.OnTrigger(this);	// may change parameters
		}
		
		for (int i = 0 ; i < m_RunEventsOnInit.Length ; i++)
		{
			// Missing parameters become empty strings: with three events and one parameter, events
			// 2 and 3 get "".
			Debug.Log("trigger zone " + m_POIText + " executing event #" + m_RunEventsOnInit[i] + "(" + (i < m_RunEventsOnInitPar.Length ? m_RunEventsOnInitPar[i] : string.Empty) + ")");
			
			if (m_RunEventsOnInit[i] != EGameEvent.NONE)
			{
				string	eventPar = string.Empty;
				if (i < m_RunEventsOnInitPar.Length)
					eventPar = m_RunEventsOnInitPar[i];
				
				if (m_RunEventsOnInit[i] == EGameEvent.ACTIVATE_XP_GAIN_SPOT)
					instigator = m_ValueStorage;
				
				CGameEvents.ProcessGameEvents(m_RunEventsOnInit[i], eventPar, instigator);
			}
		}
	}
	
	/// <summary>
	/// Re-runs entry for living, awake operators already inside: a box zone tests its axis-aligned
	/// collider bounds, and a sphere zone tests distance against localScale.x, the world radius
	/// once OnDrawGizmos has set the collider radius to 1.
	/// </summary>
	void ForceTrigger()
	{
		Debug.Log("TriggerZone.ForceTrigger(): called");
		
		bool	isBoxed = gameObject.GetComponent<BoxCollider>() != null;
		
		foreach (CCharacter team in CCharacterManager.GetOperatorsList())
		{
			if (team.GetCurrState() != ECharStates.DEAD && team.GetCurrState() != ECharStates.SLEEPING)
			{
				if (isBoxed)
				{
					if (GetComponent<Collider>().bounds.Contains(team.transform.position))
						OnTriggerEnter(team.GetComponent<Collider>());
				}
				else
				{	// sphere
					if (Vector3.Distance(transform.position, team.transform.position) < transform.localScale.x)
					{
						Debug.Log("TriggerZone.ForceTrigger(): operator entered: " + team);
						OnTriggerEnter(team.GetComponent<Collider>());
					}
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		if (m_CenterInEditorWindow && Camera.current != null)
		{
			m_CenterInEditorWindow = false;
			
			Ray			ray = Camera.current.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			RaycastHit	hit;
			
			if (Physics.Raycast(ray, out hit))
			{
				gameObject.transform.position = hit.point;
			}
		}

		if (m_ColliderType == -1)
		{
			if (gameObject.GetComponent<BoxCollider>() != null)
				m_ColliderType = 1;
			else
			{
				m_ColliderType = 2;
				
				// scale hasn't been working, force sphere radius to 1
				gameObject.GetComponent<SphereCollider>().radius = 1f;		// cannot be set under Awake()?!
			}
		}
		
		if (gameObject.GetComponent<Renderer>().enabled)
			gameObject.GetComponent<Renderer>().enabled = false;	// Meshless colliders are a pain
		
		// Colours in play mode: green when active, orange for an inside-house zone, red otherwise.
		if (m_IsActive && Application.isPlaying)
			Gizmos.color = new Color(0, 1f, 0, m_CurrGizmoAlpha);
		else if (m_IsInsideHouse)
			Gizmos.color = new Color(1f, 0.5f, 0, m_CurrGizmoAlpha);
		else
			Gizmos.color = new Color(1f, 0, 0, m_CurrGizmoAlpha);
		
		if (m_ColliderType == 1)
		{
			Gizmos.matrix = this.transform.localToWorldMatrix;
			Gizmos.DrawCube(Vector3.zero, Vector3.one);
		}
		else
			Gizmos.DrawSphere(transform.position, transform.localScale.x);	// radius 1 user-scaled
	}
	
	/// <summary>
	/// Every listed name, including those this zone later sets true, starts as false.
	/// </summary>
	private void InitConditions()
	{
		foreach (string s in m_ConditionsToSetFalse)
		{
			CConditions.Set(s, false);
		}
		foreach (string s in m_ConditionsToSetTrue)
		{
			CConditions.Set(s, false);
		}
		foreach (string s in m_ActiveOnConditions)
		{
			CConditions.Set(s, false);
		}
	}
	
	/// <summary>
	/// Expects every child of m_GroupParent to carry a CTriggerZone. It tests the active
	/// character's position against the axis-aligned bounds of each sibling zone's collider.
	/// </summary>
	private bool IsActCharInConnectedZone(GameObject CharGO)
	{
		if (m_GroupParent == null)
			return false;
		
		foreach (Transform child in m_GroupParent.transform)
		{
			CTriggerZone	zone = child.gameObject.GetComponent<CTriggerZone>();
			if (zone != this)
			{
				if (zone.gameObject.GetComponent<Collider>().bounds.Contains(CCharacterManager.GetActiveCharGO().gameObject.transform.position))
					return true;
			}
		}

		return false;
	}
	
	public void EnableMapGO(bool enable)
	{
		if (m_AreaGO)
		{
			m_AreaGO.SetActive(enable);
		}
	}
	
	/// <summary>
	/// The particle is only created on demand for zones whose name contains the exit-zone text;
	/// other zones toggle it only if it already exists as a child.
	/// </summary>
	private void EnableTargetParticle(bool enable)
	{
		Transform	tp = transform.Find("Target_Particle");
		if (!tp && name.Contains("Gen Mission Exit Zone"))
		{
			// create on demand
			tp = Instantiate<Transform>(Resources.Load<Transform>("Prefabs/Particles/Target_Particle"));
			tp.name = "Target_Particle";
			tp.SetParent(transform);
			tp.localPosition = Vector3.up * 0.2f;
			tp.localScale = Vector3.one;
			tp.localRotation = Quaternion.identity;
		}
		if (tp)
			tp.gameObject.SetActive(enable);
	}
	
	public bool IsActive()
	{
		return m_IsActive;
	}
	
	public void ForceSetZoneActive(bool isActive)
	{
		m_IsActive = isActive;
		
		if (!isActive && m_AreaGO)
			m_AreaGO.SetActive(false);	// deactivate top-side zone marker
	}

	public int GetCharsInside()
	{
		return m_CharsInsideList.Count;
	}
	
	public List<CCharacter> GetCharsInsideList()
	{
		return m_CharsInsideList;
	}

	/// <summary>
	/// Restores load state. Characters whose names cannot be resolved are skipped with a warning,
	/// so the restored list can be shorter than the saved one.
	/// </summary>
	public void SetFromLoad(bool trigZoneIsActive, int trigZoneInsideCharCount, List<string> triggerZoneListChars)
	{
		ClearCharsInsideList();
		ForceSetZoneActive(trigZoneIsActive);
		
		foreach (string name in triggerZoneListChars)
		{
			CCharacter chr = CCharacterManager.GetAnyCharForName(name);
			if (chr == null || !chr)
			{
				Debug.LogWarning("CTriggerZone.ForceSetZone(): character not found or not valid: " + name);
				continue;
			}
			
			m_CharsInsideList.Add(chr);
		}
		
		// Enable the target particle (if there's one)
		if (trigZoneIsActive)
			EnableTargetParticle(true);
	}
	
	public static void ForceSetZone(string trigZoneName, bool trigZoneIsActive, int trigZoneInsideCharCount, List<string> triggerZoneListChars)
	{
		// GameObject.Find only returns active objects, so a zone deactivated in Start for another
		// level mode is reported as not found.
		GameObject		go = GameObject.Find(trigZoneName);
		
		if (go == null || !go)
		{
			Debug.LogWarning("CTriggerZone.ForceSetZone(): trigger zone GO not found/not valid: " + trigZoneName);
			return;
		}
		
		CTriggerZone	trigZone = go.GetComponent<CTriggerZone>();
		
		if (trigZone == null || !trigZone)
		{
			Debug.LogWarning("CTriggerZone.ForceSetZone(): trigger zone not found or not valid: " + trigZoneName);
			return;
		}
		
		trigZone.SetFromLoad(trigZoneIsActive, trigZoneInsideCharCount, triggerZoneListChars);
	}
	
	public static void SetIgnoreEntriesEvents(bool state)
	{
		s_IgnoreTriggerEntriesEvents = state;
	}

	public GameObject GetOverridePosObject()
	{
		return m_PositionOverride;
	}

	public bool HasOverridePosObject()
	{
		return m_PositionOverride != null;
	}

	public void SetActiveState(bool isActive)
	{
		m_IsActive = isActive;
		if (!isActive)
		{
			if (m_AreaGO)
				m_AreaGO.SetActive(false);
			EnableTargetParticle(false);
		}
	}
}
