/*
 * Turns screen taps into level actions through strategy-camera raycasts. ProcessLevelTap sorts the
 * hits by distance and picks a ghost character or the first valid object. ResolveLevelTap then
 * uses the object's physical layer to pick cover, switch character, select an enemy or move the
 * destination ghost. GetClosestTappedLevelObject gives the grenade spot selector a roof-first
 * nearest hit. A separate spot mode, run by ToggleGetSpotMode and ShowCurrTouchSpotInLvl, keeps
 * one static gizmo on the tapped surface and swaps its material when a line-of-sight check from
 * the character changes result.
 */
using System;
using UnityEngine;

public class CLevelTapSolver : MonoBehaviour {
    const bool c_UseDoubleTapToMove = true;

	
    /// <summary>
    /// Taps handled by ProcessLevelTap only see the cover generator, cover envelope and character
    /// layers.
    /// </summary>
    private static uint										    s_TapLayerMask			    = CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR) | 
                                                                                              CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_ENVELOPE)  | 
                                                                                              CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CHARACTER);
	private static RaycastHit[]								    s_TappedObjects;
    private static bool										    s_SelectingLevelSpot	    = false;
    private static GameObject                                   s_inner_SelectLevelSpotGizmo= null;
    private static bool                                         s_CurrSelectLevelSpotValid  = true;

    /// <summary>
    /// Assigning null destroys the existing gizmo object, so ResetStaticVars frees it rather than
    /// only dropping the reference.
    /// </summary>
    public static GameObject s_SelectLevelSpotGizmo
    {
        get { return s_inner_SelectLevelSpotGizmo; }
        set
        {
            if (s_inner_SelectLevelSpotGizmo != null && value == null)
                Destroy(s_inner_SelectLevelSpotGizmo);

            s_inner_SelectLevelSpotGizmo = value;
        }
    }

    private static Vector3                                      s_LastShownLvlSelTouchSpot  = Vector3.zero;
    private static bool                                         s_DebugMe                   = false;

    public static void ResetStaticVars()
    {
        s_SelectingLevelSpot            = false;
        s_SelectLevelSpotGizmo          = null;
        s_LastShownLvlSelTouchSpot      = Vector3.zero;
    }


    /// <summary>
    /// The first enable creates the gizmo, later enables reactivate it and move it to a fixed
    /// position until ShowCurrTouchSpotInLvl places it, and disable hides it; the gizmo is kept
    /// between sessions.
    /// </summary>
    public static void ToggleGetSpotMode(bool state, ESelectSpotMode mode = ESelectSpotMode.GRENADE)
    {        
        s_SelectingLevelSpot    = state;
        
        if (state && s_SelectLevelSpotGizmo == null)    { CreateSelectLvlSpotGizmos(); }
        else if (state)                                 { ShowSelectLvlSpotGizmos();   }
        else if (!state && s_SelectLevelSpotGizmo != null)    { HideSelectLvlSpotGizmos();   }
    }
    

    public static bool GettingSpotActive() { return s_SelectingLevelSpot; }
    

    private static GameObject CreateSelectLvlSpotGizmos()
	{
		if( s_SelectLevelSpotGizmo == null )
		{
            s_SelectLevelSpotGizmo = Instantiate(Resources.Load("Prefabs/Props/LevelSpotSelectOK")) as GameObject;
		}
        s_SelectLevelSpotGizmo.SetActive(true);
        return s_SelectLevelSpotGizmo;
	}


    private static void ShowSelectLvlSpotGizmos()
    {
        if (s_SelectLevelSpotGizmo != null)
        {
            s_SelectLevelSpotGizmo.SetActive(true);
            s_SelectLevelSpotGizmo.transform.position = new Vector3(9999999f, 999999f, 99999f);
        }
    }


    private static void HideSelectLvlSpotGizmos()
    {
        if (s_SelectLevelSpotGizmo != null)
        {
            s_SelectLevelSpotGizmo.SetActive(false);
        }
    }
    

    /// <summary>
    /// Needs the gizmo to exist, and loads the material on every call; ShowCurrTouchSpotInLvl calls
    /// it only when validity flips.
    /// </summary>
    public static void ToggleSelectLvlSpotValidState(bool is_valid)
    {
        if( is_valid ) { s_SelectLevelSpotGizmo.GetComponent<Renderer>().material = (Material)Resources.Load( "Prefabs/Characters/Materials/SpotSelectOk" ); }
        else { s_SelectLevelSpotGizmo.GetComponent<Renderer>().material = (Material)Resources.Load("Prefabs/Characters/Materials/SpotSelectBad"); }
        s_CurrSelectLevelSpotValid = is_valid;
    }


    public static bool IsCurrSelectLvlSpotValid() { return s_CurrSelectLevelSpotValid; }
    public static Vector3 GetLastShownLvlSelTouchSpot() { return s_LastShownLvlSelTouchSpot; }
    

    public static void Evaluate_LvlSpotSet()
    {
        CGUICtrlHints.HideCtrlHint();
        ToggleGetSpotMode(false, ESelectSpotMode.GRENADE);
	}


    /// <summary>
    /// Casts against all layers and takes the hit nearest the active character's attached camera,
    /// skipping character colliders. If nothing qualifies, the last spot becomes zero but the gizmo
    /// keeps its old position, and validity is still rechecked there.
    /// </summary>
    public static void ShowCurrTouchSpotInLvl(Vector2 screen_touch_pos)
    {
        RaycastHit[] hits = GetTappedLevelObjects(screen_touch_pos, 0xffffffff, false);
        int closestIndex  = -1;
        float closestDist = float.PositiveInfinity;
        
        Camera cam = CCharacterManager.GetActiveChar().GetAttachedCam().GetCamera();

        if (hits.Length > 0 && hits[0].collider != null)
        {
            for (int i = 0; i < hits.Length; ++i)
            {
                float dist  = Vector3.Distance(hits[i].point, cam.gameObject.transform.position);
                var tapped  = hits[i].collider.gameObject.GetComponent<CCharacter>();
                if (dist < closestDist && tapped == null)
                {
                    closestDist  = dist;
                    closestIndex = i;
                }
            }

            if (closestIndex != -1)
            {
                // Lifted 0.5 above the surface and turned so its up axis follows the surface
                // normal.
                s_SelectLevelSpotGizmo.transform.position = new Vector3(hits[closestIndex].point.x, hits[closestIndex].point.y + 0.5f, hits[closestIndex].point.z);
                s_SelectLevelSpotGizmo.transform.rotation = Quaternion.FromToRotation(Vector3.up, hits[closestIndex].normal);
                s_LastShownLvlSelTouchSpot = hits[closestIndex].point;
            }
            else
            {
                s_LastShownLvlSelTouchSpot = Vector3.zero;
            }
        }
        else { s_LastShownLvlSelTouchSpot = Vector3.zero; }

        //check for whether selected pos is valid
        bool valid = IsCurrSelectLvlSpotPosValid();
        // Compares with the stored state so the material changes only on a flip.
        if( valid && !s_CurrSelectLevelSpotValid ) { ToggleSelectLvlSpotValidState(true); }
        else if( !valid && s_CurrSelectLevelSpotValid ) { ToggleSelectLvlSpotValidState(false); }
    }


    /// <summary>
    /// Measures from 1.6 above the character's position to the gizmo. Targets under 2.5 away fail;
    /// otherwise a ray stopping 0.05 short of the gizmo must hit nothing. A gizmo 2 m away fails at
    /// once, and one 6 m away passes only with a clear line.
    /// </summary>
    public static bool IsCurrSelectLvlSpotPosValid()
    {
        RaycastHit hit;
        Vector3 org = CCharacterManager.GetActiveCharGO().transform.position + new Vector3(0f, 1.6f, 0f);
        Vector3 to  = s_SelectLevelSpotGizmo.transform.position;
        Vector3 dir = Vector3.Normalize(to - org);
        float dist  = Vector3.Distance(org, to);
        if( dist < 2.5f ) { return false; }
        bool test_hit   = CTools.Raycast(org, dir, out hit, dist - 0.05f, 0xffffffff,CCharacterManager.GetActiveCharGO() );

        return !test_hit;
    }


    /// <summary>
    /// Casts from the strategy camera through the screen point, 50 units long; the sphere variant
    /// widens it to a 0.05 radius. ProcessLevelTap sorts the result itself.
    /// </summary>
    public static RaycastHit[] GetTappedLevelObjects(Vector2 screen_touch_pos, uint layerMask = 0xffffffff, bool use_sphere = false)
    {
        Camera cam      = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Ray touchRay    = cam.ScreenPointToRay(new Vector3(screen_touch_pos.x, screen_touch_pos.y, 0));

        RaycastHit[] hits;
        if (use_sphere) { hits = CTools.SphereCastAll(touchRay, 0.05f, 50.0f, layerMask); }
        else { hits = CTools.RaycastAll(touchRay, 50.0f, layerMask); }

        return hits;
    }


    /// <summary>
    /// Roof colliders, found by a case-sensitive "roof" in the name, beat the others. Before any
    /// roof is found, a hit is taken if it is closer or is a roof; after that, only closer roofs
    /// replace it. Hits of floor at 10, roof at 20 and roof at 15 end on the roof at 15. Returns
    /// false with a default hit when nothing is hit.
    /// </summary>
    public static bool GetClosestTappedLevelObject(out RaycastHit hit, Vector2 screen_touch_pos, uint layerMask, Vector3 origin_pos)
    {
        float closestDist   =  float.PositiveInfinity;
        int   hitIndex      = -1;
        hit                 = new RaycastHit();
        bool roofFound      = false;

        RaycastHit[] hits   = GetTappedLevelObjects(screen_touch_pos, layerMask);
        for (int i = 0; i < hits.Length; ++i)
        {
            bool isRoof             = hits[i].collider.name.Contains("roof");
            float dist              = Vector3.Distance(hits[i].point, origin_pos);
            bool prioritizeNewRoof  = (!roofFound && (dist < closestDist || isRoof));
            bool prioritizeOtherHit = (roofFound && dist < closestDist && isRoof == roofFound);
            
            if( prioritizeNewRoof || prioritizeOtherHit )
            {
                if (isRoof) { roofFound = true; }
                closestDist = dist;
                hitIndex    = i;
            }
        }

        if (hitIndex != -1) { hit = hits[hitIndex]; return true; }
        else { return false; }
    }


    public static void ProcessLevelTap(Vector2 screen_touch_pos)
	{
		CCharacter actChar = CCharacterManager.GetActiveChar();
		s_TappedObjects = GetTappedLevelObjects( screen_touch_pos, s_TapLayerMask );		        
		actChar.ToggleCharCollision( true );

        // Sorting by distance makes the first match in each of the two scans below the nearest
        // one.
        Array.Sort(s_TappedObjects, delegate(RaycastHit hit1, RaycastHit hit2) { return hit1.distance.CompareTo(hit2.distance); });

        //get closest valid object that isn't an ignorablle cover tile
        int foundCoverObject = -1;
        CCharacter chrtr = null;
        // A ghost character anywhere along the ray wins over nearer objects.
        for (int i = 0; i < s_TappedObjects.Length; ++i)    //if a ghost is near then give it priority
        {
            chrtr = s_TappedObjects[i].collider.gameObject.GetComponent<CCharacter>();
            if (chrtr && chrtr.GetCurrenCharVisMode() == ECharVisualMode.GHOST) { foundCoverObject = i; break; }                
        }

        // When no object passes, the index ends at the array length and ResolveLevelTap returns
        // without acting.
        if (foundCoverObject == -1)
        {
            for (foundCoverObject = 0; foundCoverObject < s_TappedObjects.Length; ++foundCoverObject)
            {
                if (IsValidTapObject(s_TappedObjects[foundCoverObject].collider.gameObject)) { break; }
            }
        }

        ResolveLevelTap(actChar, foundCoverObject, screen_touch_pos);
    }

    

	/// <summary>
	/// When the character is under a hidden roof or roofs are hidden, covers whose transform is
	/// more than 1.5 above the character are skipped. With the character at y 0, a cover at y 2 is
	/// skipped and one at y 1 is kept. The test uses the object's position, not the hit point.
	/// </summary>
	private static bool IsValidTapObject( GameObject go )
    {
        bool isCover = go.name.Contains("Cover");
        bool charIsHidden = CCharacterManager.GetActiveChar().GetHasHiddenRoof();
        bool roofIsVisible = CLevelRoof.LevelRoofsAreVisible();
        if (charIsHidden || !roofIsVisible)
        {
            if (isCover)
            {
                Vector3 hitPos = go.transform.position;
                if (hitPos.y - CCharacterManager.GetActiveCharGO().transform.position.y > 1.5f) { return false; }
            }
        }
        return true;
    }


    /// <summary>
    /// Also ends early and uses up the tap when the character panel is open, or when the contact
    /// lies in an unclickable area, where any destination ghost is hidden.
    /// </summary>
    private static void ResolveLevelTap( CCharacter actChar , int tappedObjectIndex , Vector2 screenTapPos )
	{        
		if( tappedObjectIndex >= s_TappedObjects.Length ) { return; }
        if ( CGUIActCharPanel.IsPanelVisible()  ) { CGUIActCharPanel.ToggleActiveCharPanel( false, 0 ); return; }

		RaycastHit tappedObject = s_TappedObjects[tappedObjectIndex];
		GameObject tappedGO		= null;
		Vector3	   contactPos	= new Vector3(0f,0f,0f);
		bool	   doCharMove	= false;
		if( tappedObject.collider != null ) {
			tappedGO		= tappedObject.collider.gameObject;
			contactPos		= tappedObject.point;
		}      
        if (CUnclickableArea.IsInArea(contactPos))
        {
            if (CCharDestGhost.GhostActive()) CCharDestGhost.ShowGhost(false, Vector2.zero);
            return;
        }
        if ( tappedGO ) {

            CCoverEnvelope currEnv  = actChar.GetMovementComponent().GetCurrCoverEnv();
            int currCoverPos        = -1;
            if (currEnv) { currCoverPos = currEnv.GetOccupyPosByChar(actChar); }
            CCoverEnvelope ce       = null;

            //----------------------------------  is it a cover envelop, character or actual "bare" level object ------------------------------------
            CPhysicalLayers tappedGOPhysLayers		= tappedGO.GetComponent<CPhysicalLayers>();			
			// Needs a CPhysicalLayers on the tapped object. The branches test, in order, a cover
			// envelope, a live and visible character, walkable navmesh and a fallback.
			if( tappedGOPhysLayers.TestLayers( CPhysicalLayers.LayerToUInt( CPhysicalLayers.EPhysicalLayers.PL_COVER_ENVELOPE ) ) ) {
				if( CharacterInteractSelection.IsActive()  ) { CharacterInteractSelection.EndSelection(); return; }
				// Envelope colliders sit under a CCoverEnvelope parent; a locked envelope or the
				// one already occupied ends the tap.
				ce = tappedGO.transform.parent.gameObject.GetComponent<CCoverEnvelope>();
                if( ce.IsLocked()) return;
                if( ce == currEnv   ) { return; }
                float dot = Vector3.Dot(tappedObject.normal, ce.GetForwardVector());
                if (dot < 0.999f) { ce = tappedGO.transform.parent.gameObject.GetComponent<CCoverEnvelope>(); if (!ce) return; }
                if (currEnv == ce && currCoverPos == ce.GetOccupyIndexByHitPos(contactPos)) 
                { return; } 
                // The current envelope is freed before the destination ghost is placed.
                if (currEnv) { currEnv.UnoccupyByCharacter(actChar); }
                doCharMove = true;
                if ( Debug.isDebugBuild && s_DebugMe ) { Debug.Log("CControls::ProcessLevelTap hit cover envelope " + tappedGO + "(" + ce.GetEnvelopeType() + ")" ); }
            }

			else if( tappedGOPhysLayers.TestLayers( CPhysicalLayers.LayerToUInt( CPhysicalLayers.EPhysicalLayers.PL_CHARACTER ) ) && 
				tappedGO.GetComponent<CCharacter>().GetCurrState() != ECharStates.DEAD &&
				tappedGO.GetComponent<CCharacter>().GetCharVisibility() ) {
				// While interaction selection runs, a tap on a listed character confirms it and
				// any other tap ends the selection.
				if( CharacterInteractSelection.IsActive() ) {
					if( CharacterInteractSelection.IsCharInCurrSelectionList( tappedGO.GetComponent<CCharacter>() ) ) { CharacterInteractSelection.ConfirmSelection( tappedGO.GetComponent<CCharacter>() ); }
					else { CharacterInteractSelection.EndSelection(); }
					return;
				}
                else if( !CCharDestGhost.GhostActive()  ) { 
					// Another operator becomes active only if it is not incapacitated or dead and
					// still has AP; otherwise a warning fly-out shows. Tapping the active operator
					// toggles its panel, and characters without the operator tag become the
					// selected enemy.
					if( tappedGO.tag == "CharacterOperator" ) {
						if( tappedGO != CCharacterManager.GetActiveCharGO() )
						{
                            if (tappedGO.GetComponent<CCharacter>().GetCurrState() != ECharStates.INCAPACITATED &&
                                tappedGO.GetComponent<CCharacter>().GetCurrState() != ECharStates.DEAD)
                            {
                                if (tappedGO.GetComponent<CCharacter>().GetCharDataComponent().GetCurrAP() > 0)
                                {
                                    CCharacterManager.SetActiveChar(tappedGO, false);
                                }
                                else
                                {
                                    CGUIFlyOutText.CreateFlyOutText(tappedGO.GetComponent<CCharacter>(), CText.GetText("NO_AP_LEFT"), 
                                        CGUIFlyOutText.EFlyOutTextType.WARNING, 1f);
                                }            
                            }
                        }
						else { CGUIActCharPanel.ToggleActiveCharPanel( 0 ); }
					}
					else {
						CCharacterManager.SetSelectedEnemy( tappedGO.GetComponent<CCharacter>(), false);
					}
				} else { CCharDestGhost.ShowGhost( false , Vector2.zero ); }
            }
			else if( CTools.IsPointOnNavMesh( contactPos, false ) ) {
				// On walkable ground a selected enemy is cleared first and that tap does nothing
				// more; a move also needs at least the minimum move distance.
				if( CharacterInteractSelection.IsActive() ) { CharacterInteractSelection.EndSelection(); return; }
				if( Debug.isDebugBuild && s_DebugMe ) { Debug.Log("CControls::ProcessLevelTap hit empty walkable space "         ); }
				if( CCharacterManager.GetSelectedEnemy() ) { CCharacterManager.SetSelectedEnemy( null, false ); return; }
				if( Vector3.Distance( contactPos, CCharacterManager.GetActiveCharGO().transform.position ) >= CCharMovement.GetMinMoveDist() ) { doCharMove = true; }
			} 
			else {
				if( CCharacterManager.GetSelectedEnemy() ) { CCharacterManager.SetSelectedEnemy( null, false ); return; }
				CCoverEnvelope close_cover_env;
				// Fallback looks for cover within 0.5 of the contact, measured at the character's
				// height.
				close_cover_env = CCoverEnvelope.GetClosestCoverEnv( new Vector3( contactPos.x , actChar.transform.position.y , contactPos.z ) , 0.5f );
				if( close_cover_env ) { 
                    ce = close_cover_env; 
                    if (close_cover_env == currEnv) { return; } 
                    doCharMove = true; 
                }
				else {
					// Otherwise steps 0.25 back toward the character and searches the navmesh
					// within 5. The move is accepted if that point lies under 3.5 from the
					// contact; a contact 10 m away is searched from 9.75 m.
					Vector3 origin		= contactPos - ( contactPos - CCharacterManager.GetActiveCharGO().transform.position ).normalized * 0.25f;
					Vector3 closest_nav	= CTools.GetClosestNavMeshPoint( origin, 5.0f );
					if( Vector3.Distance( closest_nav, contactPos ) < 3.5f ) {
                        if (currEnv) { currEnv.UnoccupyByCharacter(actChar); }
						doCharMove = true; }
                    else {
                        return;
                    }
				}
            }
            if (doCharMove)
            {
                // The destination ghost gets the screen tap position, not the contact point.
                CCharDestGhost.TappedInScene(screenTapPos); 
            }
		} else if( Debug.isDebugBuild && s_DebugMe   ) { Debug.Log("CControls::ProcessLevelTap hit nothing "  ); }
	}
}
