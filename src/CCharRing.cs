/*
 * Shows a selection ring under a character and, for operators, an action-point ring on top of it.
 * Refresh picks a ring type, swaps the ring material, calls Init to re-link and ground the ring,
 * then calls RefreshAPRing to show the one- or two-AP ring. LateUpdate grounds the ring while the
 * character moves and turns the AP ring to the camera's yaw. Awake disables the component, so
 * LateUpdate only runs once an AP ring is shown or height adjust is enabled. The spine-follow loop
 * and the delayed disable both live under StopAllCoroutines, so starting either cancels the other.
 */
using UnityEngine;
using System.Collections;


public class CCharRing : MonoBehaviour
{
	public enum ECharRingType
	{
		NONE,
		BASIC_PASIVE,
		BASIC_ACTIVE,
		OPERATOR_ACTIVE,
		OPERATOR_UNDER_FIRE,
		ENEMY_ACTIVE,
		HIDDEN,
	}

	private ECharRingType		m_CurrentRingType;
	/// <summary>
	/// Refresh clears this after using it, so a forced type lasts one refresh, except HIDDEN, which
	/// returns before the clear and stays in effect.
	/// </summary>
	private ECharRingType		m_ForcedRingType;
	private Transform			m_ParentCharTransform;
	private Transform			m_ParentCharSpineTransform;
	private Transform			m_RingTransform;
	private Transform			m_CameraTransform;
	private GameObject			m_RingGO;
	private GameObject			m_APRingGO;
	private Transform			m_APRingTransform;
	private CCharacter			m_Character;
	/// <summary>
	/// While set, EnableSpineLink(false) and EnableHeightAdjust do nothing, which keeps a running
	/// SpineLinkLoop alive.
	/// </summary>
	private bool				m_ForceSpineLink;

	// For Ops
	private GameObject			m_APRingGO1;
	private GameObject			m_APRingGO2;

	void Awake()
	{
		m_Character = gameObject.GetComponent<CCharacter>();

		// Keeps LateUpdate off until RefreshAPRing or EnableHeightAdjust(true) turns it on.
		enabled = false;

		if(gameObject.name.Contains("Operator"))
		{
			m_APRingGO1 = Instantiate(Resources.Load("Prefabs/VisualEffects/AP1_green")) as GameObject;
			m_APRingGO1.SetActive(false);
			m_APRingGO2 = Instantiate(Resources.Load("Prefabs/VisualEffects/AP2_green")) as GameObject;
			m_APRingGO2.SetActive(false);		
		}

		CreatRingGO ();
	}

	private void CreatRingGO()
	{
		if(m_RingGO == null)
		{
			m_RingGO = Instantiate(Resources.Load("Prefabs/Particles/Select_char_Grey")) as GameObject;
			m_RingGO.transform.parent = m_Character.transform;
			m_RingGO.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Refresh always passes true, which turns the spine link off and parents the ring to the
	/// character root. A forced spine link overrides this.
	/// </summary>
	private void Init (bool useBasicLink)
	{
		if (!m_RingGO)
			return;
		
		m_RingGO.tag			 = "CharRing";
		m_ParentCharTransform	 = gameObject.transform;
		m_RingTransform			 = m_RingGO.transform;
		// LateUpdate reads this camera transform, so AP-ring rotation depends on Init having run
		// first.
		m_CameraTransform		 = CCameraManager.GetStrategyCamera().GetCameraComponent().transform;
		m_ParentCharSpineTransform = gameObject.transform.Find("Hips/Spine");

		EnableSpineLink			(!useBasicLink);
		AdjustRingHeight		();
			}
	
	void LateUpdate()
	{
		ECharStates sCurrChar = m_Character.GetCharState();

		if (m_RingGO)
		{
			if (sCurrChar == ECharStates.MOVING_TO_DEST || sCurrChar == ECharStates.MOVING_TO_KILL) {
				AdjustRingHeight	();
			}
		}
		
		if (m_APRingGO)
		{
			// Only the camera's yaw is kept, so the AP ring stays flat on the ground while turning
			// with the view.
			m_APRingTransform.rotation = Quaternion.Euler(0.0f, m_CameraTransform.rotation.eulerAngles.y, 0.0f);
		}
	}

	public void EnableSpineLink (bool enable)
	{
		if (!enable && m_ForceSpineLink) {
			return;
		}

		// Also cancels a pending DisableComponentDelayed.
		StopAllCoroutines ();
		
		if (enable)
		{
			StartCoroutine(SpineLinkLoop());
		}
		else
		{
			if (!m_RingTransform)
				return;
		
			m_RingTransform.parent			= m_ParentCharTransform;
			m_RingTransform.localPosition	= new Vector3 (0.0f, 0.08f, 0.0f);
		}
	}

	IEnumerator SpineLinkLoop()
	{
		while (true) {
			if (!m_RingTransform) {
				yield break;
			}

			// Horizontal position comes from the spine and height from the root plus 0.05.
			// AdjustRingHeight then replaces the whole position whenever its ray hits.
			m_RingTransform.position = new Vector3 (m_ParentCharSpineTransform.position.x, m_ParentCharTransform.position.y+0.05f, m_ParentCharSpineTransform.position.z);

			AdjustRingHeight();
			// Yielding 0 resumes on the next frame.
			yield return 0;
		}
	}

	public void ForceRingType(ECharRingType type)
	{
		m_ForcedRingType = type;
		Refresh (false, false);
	}

	public void Remove()
	{
		if (m_APRingGO) {
			m_APRingGO.SetActive(false);
		}

		if (m_RingGO) {
			m_RingGO.SetActive(false);
		}

		// The objects are hidden, not destroyed. Only Awake creates the ring, so most later calls
		// early-out.
		m_RingGO = null;
		m_APRingGO = null;
	}

	public void Refresh (bool resetForcedRingType = false, bool recreate = false)
	{
		if (resetForcedRingType) {
			m_ForcedRingType = ECharRingType.NONE;
		}

		ECharRingType newRingType = m_CurrentRingType;

		if (!m_Character.GetCharVisibility()) {
			newRingType = ECharRingType.HIDDEN;
		}

		// A forced HIDDEN state hides every ring regardless of visibility and stops before the
		// forced type is cleared.
		if (m_ForcedRingType == ECharRingType.HIDDEN) {
			if (m_RingGO)
				m_RingGO.SetActive(false);
			
			if (m_APRingGO1)
				m_APRingGO1.SetActive(false);
			
			if (m_APRingGO2)
				m_APRingGO2.SetActive(false);

			return;
		}
		
		// A hidden character loses its main ring, but the AP ring is still refreshed.
		if (!m_Character.GetCharVisibility()) {

			if (m_RingGO)
				m_RingGO.SetActive(false);
			
			if (m_APRingGO)
				RefreshAPRing ();

			m_CurrentRingType = ECharRingType.HIDDEN;
			return;
		}
		
		// Priority order is: invisible, dead or sleeping gives NONE; then the forced type; then
		// the active character, which is green unless incapacitated or during enemy action.
		// Example: an inactive operator with 2 AP while an enemy action is underway falls through
		// to BASIC_PASIVE.
		if (m_Character.GetCurrenCharVisMode () == ECharVisualMode.INVISIBLE || m_Character.GetCurrState () == ECharStates.DEAD || m_Character.GetCurrState () == ECharStates.SLEEPING) {
			newRingType					= ECharRingType.NONE;
		}else if (m_ForcedRingType != ECharRingType.NONE) {
			newRingType					= m_ForcedRingType;
		} else if (CCharacterManager.GetActiveCharGO () == gameObject &&
				   m_Character.GetCurrState() != ECharStates.INCAPACITATED &&
					CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY) {
			newRingType					= ECharRingType.OPERATOR_ACTIVE;
		} else if (m_Character.GetCharType() == ECharType.OPERATOR) {

			if(m_Character.GetCharDataComponent().GetCurrAP () > 0 && 
				m_Character.GetCurrState() != ECharStates.INCAPACITATED &&
			   CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY) {
				newRingType						= ECharRingType.BASIC_ACTIVE;
			} else {
				newRingType						= ECharRingType.BASIC_PASIVE;
			}
		} else if (CCharacterManager.GetSelectedEnemy () == m_Character) {
			newRingType							= ECharRingType.ENEMY_ACTIVE;			
		} else {
			newRingType							= ECharRingType.BASIC_PASIVE;
		}
		
		m_ForcedRingType = ECharRingType.NONE;

		// AP can change without the ring type changing, so the AP ring is still updated here.
		if (m_CurrentRingType == newRingType && !recreate) {
			if (m_APRingGO) {
				RefreshAPRing ();
			}
			return;
		}

		m_CurrentRingType = newRingType;
		
		// NONE has no case, so the ring keeps its previous material.
		switch (m_CurrentRingType) {
		case ECharRingType.BASIC_ACTIVE:
			m_RingGO.GetComponent<Renderer>().sharedMaterial = CCharacterManager.s_Instance.ActorSelMatGrey;
			break;				
		case ECharRingType.BASIC_PASIVE:
			m_RingGO.GetComponent<Renderer>().sharedMaterial = CCharacterManager.s_Instance.ActorSelMatUnselected;
			break;
		case ECharRingType.ENEMY_ACTIVE:
			m_RingGO.GetComponent<Renderer>().sharedMaterial = CCharacterManager.s_Instance.ActorSelMatRed;
			break;
		case ECharRingType.OPERATOR_ACTIVE:
			m_RingGO.GetComponent<Renderer>().sharedMaterial = CCharacterManager.s_Instance.ActorSelMatGreen;
			break;
		case ECharRingType.OPERATOR_UNDER_FIRE:
			m_RingGO.GetComponent<Renderer>().sharedMaterial = CCharacterManager.s_Instance.ActorSelMatYellow;
			break;
		}

		if (!m_RingGO)
			return;

		if (m_CurrentRingType != ECharRingType.HIDDEN) {
			m_RingGO.SetActive(true);
		}

		if (m_RingGO) {
			Init(true);
		}

		if (m_Character.GetCharType () == ECharType.OPERATOR) {
			RefreshAPRing();
		}
	}
	
	public void RefreshAPRing()
	{
		if (!m_RingGO)
			return;
		
		// Check if AP state is unchanged
		int level = gameObject.GetComponent<CCharData>().GetCurrAP();
		
		// If AP state has changed, hide current AP ring GO
		if (m_APRingGO)
		{
			// The AP ring is identified by the name given below. Any level above 1 uses ring 2,
			// but level 3 fails this check, so the ring is hidden and shown again on each call.
			if ((level == 1 && m_APRingGO.name == "APRing1") || (level == 2 && m_APRingGO.name == "APRing2"))
				return;
			else
				m_APRingGO.SetActive(false);
		}
		
		// With no AP, or when incapacitated or sleeping, no AP ring is shown. m_APRingGO still
		// points at the hidden one.
		if (level == 0 || 
			m_Character.GetCurrState() == ECharStates.INCAPACITATED ||
			m_Character.GetCurrState() == ECharStates.SLEEPING) {
			return;
		}
		
		if (level == 1)
		{
			m_APRingGO = m_APRingGO1;
			m_APRingGO1.SetActive(true);
			m_APRingGO2.SetActive(false);
			m_APRingGO.name = "APRing1";
		}
		else
		{
			m_APRingGO = m_APRingGO2;
			m_APRingGO1.SetActive(false);
			m_APRingGO2.SetActive(true);
			m_APRingGO.name = "APRing2";
		}
		
		// Parenting makes the AP ring follow the main ring's grounded position.
		m_APRingGO.transform.parent	= m_RingGO.transform;
		m_APRingGO.transform.localPosition = Vector3.zero;
		m_APRingTransform = m_APRingGO.transform;
		
		enabled = true;
	}
	
	public void AdjustRingHeight()
	{
		// This is only set by Init, so nothing happens before the first Refresh.
		if(m_ParentCharTransform == null)
		{
			return;
		}

		RaycastHit objHit;

		uint iIgnoreLayerMask = CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR);
		// The ray starts 0.5 above the root and is 2.0 long, so it finds ground from 0.5 above to
		// 1.5 below the root. On a hit, the ring sits 0.03 above the hit point; on a miss, its
		// position is unchanged.
		bool bHitDetected = CTools.Raycast(m_ParentCharTransform.position+(Vector3.up*.5f), Vector3.down, out objHit, 2.0f, iIgnoreLayerMask);

		if (bHitDetected) {
			m_RingTransform.position = (objHit.point) + (Vector3.up)*.03f;
		}
	}

	public void EnableHeightAdjust (bool enable)
	{
		if (m_ForceSpineLink) {
			return;
		}

		StopAllCoroutines ();
		
		if (enable)
		{
			enabled = true;
		}
		else
		{
			// After 0.5 s the component is disabled only if no AP ring exists, because LateUpdate
			// must keep rotating one.
			StartCoroutine(DisableComponentDelayed(.5f));
		}
	}
	
	IEnumerator DisableComponentDelayed (float delay)
	{
		yield return new WaitForSeconds(delay);
		if(m_APRingGO == null)
			enabled = false;
	}

	public void ForceSpineLink (bool force)
	{
		// Only stores the flag; the spine loop starts only through EnableSpineLink(true).
		m_ForceSpineLink = force;
	}
}
