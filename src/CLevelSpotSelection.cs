/*
 * Drives a grenade target picker. Activate seeds a virtual screen point at the active character,
 * registers with the camera manager for on-demand updates and hides the gizmos until UpdatePos
 * finds a target. UpdatePos is called with a touch position directly or through UpdatePosGamePad;
 * it raycasts the level, checks the trajectory and throw range, recolours the radius sphere, moves
 * the gizmo and tracks trigger zone entry and exit. UpdateOnDemand keeps the distance label over
 * the spot. Every public static member except ResetStaticVars works through the single s_Instance
 * set in Awake, so none of them may run before that Awake.
 */
using UnityEngine;

public class CLevelSpotSelection : MonoBehaviour, IOnDemandUpdate
{
	////////////////////////////////////////////////////////////////
	// static stuff
	//
	////////////////////////////////////////////////////////////////	
	private static CLevelSpotSelection  s_Instance      = null;

	private ESpotSelType                m_CurrLevelSpotType = ESpotSelType.GRENADE_THROW;
	private Material                    m_ValidSpotMat      = null;
	private Material                    m_InvalidSpotMat    = null;

	private bool                        m_LevelSpotSelActive    = false;
	private bool                        m_CurrSpotPosIsValid    = true;
	private Vector3                     m_CurrSpotPos           = Vector3.zero;
	private GameObject			        m_ShowGizmo             = null;
	private GameObject                  m_ShowGizmoRadius       = null;
	private Transform			        m_GizmoTransform        = null;
	private Transform                   m_ActiveCharTransform	= null;

	/// <summary>
	/// Screen-space point moved by gamepad deltas; Activate seeds it at the character's screen
	/// position and ResetVirtTouchPos seeds it at the gizmo.
	/// </summary>
	private Vector2                     m_TouchSpotInLvlVirtPos         = Vector2.zero;
	private bool                        m_ResetVirtTouchOnNextPosUpdate = false;

	private float                       m_CurrDistance  = 0f;
	private int                         m_Parameter     = -1;

	/// <summary>
	/// Zone under the current spot and zone from the previous UpdatePos, kept so enter and leave
	/// callbacks fire only on a change; ResetStaticVars and Deactivate clear both.
	/// </summary>
	private static CTriggerZone         s_InsideTriggetZone;
	private static CTriggerZone         s_PrevInsideTriggerZone;
	private Transform	                m_ActiveCamTransform	= null; 

	private CGrenadeTrajectory          m_GrenadeTrajectory     = null;

	/// <summary>
	/// Builds the gizmos once: the radius sphere is parented at local zero under the spot gizmo so
	/// it follows every move, and everything starts hidden with the invalid material.
	/// </summary>
	private void Awake()
	{
        s_Instance = this;
        m_ShowGizmo 		= Instantiate( Resources.Load( "Prefabs/VisualEffects/SpotSelectionGizmo" ) ) as GameObject;
		m_ShowGizmoRadius   = Instantiate(Resources.Load("Prefabs/VisualEffects/RadiusSpereGizmo")) as GameObject;
        m_InvalidSpotMat    = Instantiate( Resources.Load( "Materials/RadiusSphereGizmoInvalid" ) ) as Material;
        m_ValidSpotMat      = Instantiate(Resources.Load("Materials/RadiusSphereGizmoValid")) as Material;

        m_ShowGizmo.name    = "LevelSpotSelectionGizmo";
		m_GizmoTransform    = m_ShowGizmo.transform;
        m_ShowGizmoRadius.transform.parent              = m_GizmoTransform;
        m_ShowGizmoRadius.transform.localPosition       = Vector3.zero;
        // Sphere width is twice the frag grenade base radius less 0.15, and its height is doubled
        // again; a base radius of 3 gives 5.85 and a scale of (5.85, 11.7, 5.85).
        float radius        = CAreaDamage.GetBaseExplosionRadius( CAreaDamage.EExplosionType.FRAG_GRENADE ) * 2F - 0.15f;
        m_ShowGizmoRadius.transform.localScale = new Vector3( radius , radius * 2f, radius);
        m_ShowGizmo.SetActive(false);
        m_ShowGizmoRadius.SetActive(false);
        enabled = false;

        m_GrenadeTrajectory = CGrenadeTrajectory.GetInstance();

        ShowGizmos(false);

        m_ShowGizmoRadius.GetComponent<Renderer>().material = m_InvalidSpotMat;
    }

    public static void ResetStaticVars()
    {
        s_InsideTriggetZone         = null;
        s_PrevInsideTriggerZone     = null;
    }

    /// <summary>
    /// Places the distance label over a point half a metre above the current spot and prints the
    /// current distance against the max throw distance to one decimal, e.g. "7.3m / 15.0m".
    /// </summary>
    public void UpdateOnDemand()
    {
        Camera cam 		    = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 hintContPos = Vector3.zero;
        hintContPos         = cam.WorldToScreenPoint(s_Instance.m_CurrSpotPos + Vector3.up * 0.5f);
        // Screen y counts up from the bottom, so subtracting the screen height gives a negative
        // offset: y 800 on a 1080-high screen becomes -280.
        hintContPos.y 		= -CTools.GetScreenHeight(cam) + hintContPos.y;

        CGUIPlacementGhostLabel.GetPlacementGhostLblTransform().localPosition = new Vector3(hintContPos.x, hintContPos.y, hintContPos.z);
        CGUIPlacementGhostLabel.GetPlacementGHostLbl().text = "" + m_CurrDistance.ToString("F1") + "m" + " / " + CGrenade.GetBasicMaxThrowDistance(CCharacterManager.GetActiveChar()).ToString("F1") + "m";
    }

    /// <summary>
    /// The delta is scaled by 1.5 here and again when added, 2.25 overall, so a (2, 0) delta moves
    /// the virtual point by (4.5, 0). A pending reset re-seeds the point at the gizmo before the
    /// move.
    /// </summary>
    public static void UpdatePosGamePad( Vector2 delta )
    {
        delta                               *= 1.5f;
        if( s_Instance.m_ResetVirtTouchOnNextPosUpdate ) { ResetVirtTouchPos(); }
        s_Instance.m_TouchSpotInLvlVirtPos  += delta * 1.5f;
        UpdatePos(s_Instance.m_TouchSpotInLvlVirtPos);
    }


    /// <summary>
    /// Needs Activate to have run first, since the distance is measured from m_ActiveCharTransform.
    /// </summary>
    public static void UpdatePos(Vector2 touch_pos )
	{		
		// The camera transform is fetched on the first call and then reused.
		if( !s_Instance.m_ActiveCamTransform )	{ s_Instance.m_ActiveCamTransform = CCameraManager.GetActCamera().transform; }

		RaycastHit hit;
        hit = new RaycastHit();
        // Keeps the hit closest to the strategy camera, roofs first, among colliders on the mask's
        // layers.
        CLevelTapSolver.GetClosestTappedLevelObject(out hit, touch_pos, 0xFFFFF9FFu, CCameraManager.GetStrategyCamera().GetCameraComponent().transform.position);
        s_Instance.m_CurrDistance = Vector3.Distance(hit.point, s_Instance.m_ActiveCharTransform.position);

        if ( hit.collider != null )
		{
            // Activate and misses leave the spot invalid with the gizmos hidden, so the next hit
            // shows them again.
            if (!s_Instance.m_CurrSpotPosIsValid)
            {
                ShowGizmos(true);
            }

            
            Vector3 grenadeStartPos = CCharacterManager.GetActiveChar().GetMovementComponent().GetGrenadeStartPos();
            bool allClear = s_Instance.m_GrenadeTrajectory.UpdateTrajectory(grenadeStartPos, hit.point);

            // A valid spot needs a clear trajectory and a distance strictly between min and max
            // throw distance; with min 2 and max 15, a distance of 2 fails and 8 passes.
            bool validPosition = allClear && s_Instance.m_CurrDistance > CGrenade.GetBasicMinThrowDistance(CCharacterManager.GetActiveChar()) && s_Instance.m_CurrDistance < CGrenade.GetBasicMaxThrowDistance(CCharacterManager.GetActiveChar());
            if (validPosition)
            {
                s_Instance.m_CurrSpotPosIsValid = true;
                s_Instance.m_ShowGizmoRadius.GetComponent<Renderer>().material = s_Instance.m_ValidSpotMat;
                
            }
            else
            {
                s_Instance.m_CurrSpotPosIsValid = false;
                s_Instance.m_ShowGizmoRadius.GetComponent<Renderer>().material = s_Instance.m_InvalidSpotMat;
            }
            s_Instance.m_CurrSpotPos = hit.point;
            s_Instance.m_GizmoTransform.position = s_Instance.m_CurrSpotPos;
        }
		else 
		{
			// A miss hides the gizmos only if the last state was valid; the spot position keeps
			// the last hit.
			if( s_Instance.m_CurrSpotPosIsValid ) { ShowGizmos( false ); }
			s_Instance.m_CurrSpotPosIsValid = false;
		}

		// Zero-radius overlap at the hit point; the old zone gets its leave before the new zone
		// gets its enter, and both fire only when the zone changed.
		IsNearTiggerZone( hit.point, 0f, out s_InsideTriggetZone );
		if( s_PrevInsideTriggerZone && s_PrevInsideTriggerZone != s_InsideTriggetZone ) { s_PrevInsideTriggerZone.GhostDestLeftZone(); }
		if( s_InsideTriggetZone && s_PrevInsideTriggerZone != s_InsideTriggetZone )	{ s_InsideTriggetZone.GhostDestEnteredZone(); }
		s_PrevInsideTriggerZone = s_InsideTriggetZone;
	}


	/// <summary>
	/// Returns the first overlapping collider that carries a CTriggerZone; when none does, zone is
	/// null and the result is false.
	/// </summary>
	private static bool IsNearTiggerZone( Vector3 origin, float radius, out CTriggerZone zone )
	{
		Collider[] colliders = Physics.OverlapSphere(origin, radius);
		zone = null;
		foreach( Collider c in colliders )
		{			
			if( c.GetComponent<CTriggerZone>() )
			{
				zone = c.GetComponent<CTriggerZone>();
				return true;
			}
		}
		return false;
	}


	public static void ShowGizmos( bool show )
	{		
		s_Instance.m_ShowGizmo.SetActive(show);
		s_Instance.m_ShowGizmoRadius.SetActive(show);
        s_Instance.m_GrenadeTrajectory.Show(show);
	}
    

    /// <summary>
    /// Starts invalid and hidden with the gizmo at the character, so nothing shows until UpdatePos
    /// gets a hit.
    /// </summary>
    public static void Activate( ESpotSelType type , int parameter )
    {
        s_Instance.m_Parameter                          = parameter;
        s_Instance.m_CurrLevelSpotType                  = type;
        s_Instance.m_CurrSpotPosIsValid                 = false;
        s_Instance.m_LevelSpotSelActive                 = true;
        s_Instance.m_ActiveCharTransform                = CCharacterManager.GetActiveCharGO().transform;

        Vector3 tmp = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(CCharacterManager.GetActiveCharGO().transform.position);
        s_Instance.m_TouchSpotInLvlVirtPos = new Vector2( tmp.x, tmp.y );

        s_Instance.m_ShowGizmoRadius.GetComponent<Renderer>().material  = s_Instance.m_InvalidSpotMat;
        
        s_Instance.m_GizmoTransform.transform.position                  = CCharacterManager.GetActiveCharGO().transform.position;
        ShowGizmos(false);

		CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = true;

        CCameraManager.AddUpdateAfter(s_Instance);
    }

    /// <summary>
    /// Sends a leave to any zone still under the spot and clears both zone fields, so the next
    /// session starts without a previous zone.
    /// </summary>
    public static void Deactivate( bool resetStoredAPCost = false )
    {
        CCameraManager.RemoveUpdateAfter(s_Instance);
        CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = false;
        if (resetStoredAPCost) CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost();
        
		if(s_InsideTriggetZone)
		{
			s_InsideTriggetZone.GhostDestLeftZone();
			}	
		s_InsideTriggetZone				= null;
		s_PrevInsideTriggerZone			= null;

        s_Instance.m_CurrSpotPosIsValid     = false;
        s_Instance.m_LevelSpotSelActive     = false;
        ShowGizmos(false);
    }     

    public static bool IsActive()
    { return s_Instance.m_LevelSpotSelActive; }

    public static ESpotSelType GetCurrType()
    { return s_Instance.m_CurrLevelSpotType; }

    public static Vector3 GetCurrPos()
    { return s_Instance.m_CurrSpotPos; }

    public static bool IsCurrPosValid()
    { return s_Instance.m_CurrSpotPosIsValid; }

    public static int GetParameter() { return s_Instance.m_Parameter; }

    public enum ESpotSelType
    {
        GRENADE_THROW,
    };
    
    /// <summary>
    /// Re-seeds the virtual point at the radius sphere's screen position, which is the last spot
    /// because the sphere sits at the gizmo's origin.
    /// </summary>
    private static void ResetVirtTouchPos()
    {
        s_Instance.m_ResetVirtTouchOnNextPosUpdate = false;
        Vector3 tmp = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(s_Instance.m_ShowGizmoRadius.transform.position);
        s_Instance.m_TouchSpotInLvlVirtPos = new Vector2(tmp.x, tmp.y);
    }

    /// <summary>
    /// Defers re-seeding to the next UpdatePosGamePad call.
    /// </summary>
    public static void ResetVirtTouchOnNextPosUpdate() { s_Instance.m_ResetVirtTouchOnNextPosUpdate = true; }
}
