/*
 * Places and validates a move-destination marker for the active character. Screen input from a
 * touch drag, a tap or a gamepad virtual cursor is raycast into the level and snapped to a nearby
 * cover envelope when one is close. The hit point is classified into an ESpotValidity, and that
 * value picks the green or red marker, decides whether a path is drawn, and sets the AP cost label
 * and ring. All state is static and shared between the static entry points and the single
 * instance, whose enabled flag doubles as the "ghost shown" flag. On touch, a first tap previews
 * the destination, and a second tap near it commits the move through MoveToCurrDest.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Start stores the one instance in s_Instance, and the static methods reach instance members such
/// as the cursor sprite and coroutines through it. ShowGhost returns early while no instance
/// exists.
/// </summary>
public class CCharDestGhost : MonoBehaviour, IOnDemandUpdate
{
    // PRIVATE

    private UILabel m_DebugText;

    private static CCharDestGhost s_Instance;
    /// <summary>
    /// Red marker prefab instance. Update and UpdateGhostVisibility expect it to exist once
    /// CreateObjects has run.
    /// </summary>
    private static GameObject s_InvalidWalkPosSign;
    private static Transform s_InvalidWalkPosSignTransform;
    /// <summary>
    /// Green marker prefab instance. The AP ring is parented to its transform, and the label and
    /// virtual cursor are placed relative to its position.
    /// </summary>
    private static GameObject s_ValidWalkPosSign;
    private static Transform s_ValidWalkPosSignTransform;
    private static GameObject s_APring;
    /// <summary>
    /// Remaining-AP value the current ring was built for. It is -1 when no ring is shown, and
    /// ShowAPRing uses it to skip rebuilding the same ring.
    /// </summary>
    private static int s_APringCurrCost = -1;
    /// <summary>
    /// Last touch position with the device drag delta subtracted. The border coroutine adds the
    /// delta back to rebuild the screen position.
    /// </summary>
    private static Vector2 s_LastScreenPos;
    /// <summary>
    /// World-space destination currently under the cursor. It is the raw ray hit point, or the
    /// envelope position after a tap snaps to cover.
    /// </summary>
    private static Vector3 s_CurrentSpot;
    private static ESpotValidity s_CurrentSpotValidity;

    /// <summary>
    /// Only VALID and VALID_ENVELOPE count as a usable destination; every other value shows the red
    /// marker.
    /// </summary>
    private enum ESpotValidity
    {
        NOT_CALCULATED,
        VALID,
        VALID_ENVELOPE,
        CLOSE_TO_ACTIVE_CHAR,
        CLOSE_TO_OTHER_CHAR,
        TOO_FAR_FROM_NAVMESH,
        NOT_ENOUGH_AP,
        INACESSIBLE_NAVMESH_AREA,
        INACESSIBLE_AREA,
        NEAR_SCREEN_BORDER,
        INVALID_AREA
    }

    /// <summary>
    /// Path length in metres from the last CalcPath. It is set to 0 when the spot is off the
    /// navmesh.
    /// </summary>
    private static float s_CurrentSpotPathDist;
    private static int s_CurrentSpotWalkAPCost;
    /// <summary>
    /// Position object taken from the trigger zone under a valid spot. MoveToCurrDest prefers it to
    /// the raw spot and clears it after use.
    /// </summary>
    private static GameObject s_ActiveOverridePosObject;

    /// <summary>
    /// Semi-transparent white is used for the 1 and 2 AP labels, and full white for the too-far
    /// text.
    /// </summary>
    private static Color s_GhostLabelColorTransp = new Color(1.0f, 1.0f, 1.0f, 0.65f);
    private static Color s_GhostLabelColorFull = Color.white;

    /// <summary>
    /// Gamepad cursor position in screen pixels, built by adding stick deltas each update and
    /// clamped by CorrectPosOnScreenBorder.
    /// </summary>
    private static Vector2 s_VirtualPos;
    private static bool s_ResetVirtTouchOnNextPosUpdate;

    /// <summary>
    /// Cover envelope found near the cursor, and the position the character would take in it. It is
    /// cleared when the envelope costs more AP than the character has.
    /// </summary>
    private static CCoverEnvelope s_NearCoverEnvelope;
    private static Vector3 s_NearCoverEnvelopPos;

    /// <summary>
    /// Frame of the last near-character interaction check. Update and UpdateGhostPos both use it,
    /// so the checks are spread out instead of repeated.
    /// </summary>
    private static int s_InteractionLastCheckedFrame = 0;

    /// <summary>
    /// True between the first and second tap of the touch flow. s_TappedPosition holds the
    /// destination chosen by the first tap.
    /// </summary>
    private static bool s_TappedPositionVisible;
    private static Vector3 s_TappedPosition;

    /// <summary>
    /// Passed to CCharPath.CalcPath. It is false only for a non-gamepad tap and true for drags and
    /// gamepad movement.
    /// </summary>
    private static bool s_DrawPath;

    /// <summary>
    /// Zone under the current spot and under the previous one. UpdateGhostPos compares them so the
    /// enter and leave events fire only when the zone changes.
    /// </summary>
    private static CTriggerZone s_InsideTriggetZone;
    private static CTriggerZone s_PrevInsideTriggerZone;

    /// <summary>
    /// AP abbreviation text, fetched once each time the ghost is shown, so the per-update label
    /// building does no text lookup.
    /// </summary>
    private static string s_APAbbrevCached;

    /// <summary>
    /// Whether the last touch input was inside the border margin. Its false-to-true change starts
    /// the camera coroutine, and the coroutine runs while it stays true.
    /// </summary>
    private static bool s_MovedOnBorder = false;
    /// <summary>
    /// Last non-zero camera pan step computed by MoveCameraWithCursorTouch. The coroutine applies
    /// it every frame.
    /// </summary>
    private static Vector2 s_CamNeedsToMoveDelta = Vector2.zero;

    /// <summary>
    /// Set when the spot is off the navmesh and the ray hit nothing. It hides both markers and, on
    /// gamepad, shows the placeholder cursor instead.
    /// </summary>
    private static bool s_IndicatorLost;
    /// <summary>
    /// Optional GUI references found by path in Start. TogglePlaceholderCursor does nothing while
    /// either is missing.
    /// </summary>
    private UnityEngine.Camera m_GuiCamera;
    private UISprite m_CursorSprite;

    // PUBLIC

    private void Start()
    {
        // On non-playable levels the component stays disabled and s_Instance is not set, so the
        // static show and update calls have no instance to work with.
        if (!CLevelInit.IsPlayableLvl())
        {
            enabled = false;
            return;
        }

        s_Instance = this;

        // The markers must exist before the first Update, because Update moves their transforms
        // without a null check.
        CreateObjects();

        // The component starts disabled so that Update runs only after ShowGhost(true) enables it.
        enabled = false;

        // The debug label is optional. It is looked up by its full hierarchy path and switched on
        // only when found.
        GameObject debut_go = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor TL/DebugText");
        if (debut_go != null)
        {
            m_DebugText = debut_go.GetComponent<UILabel>();
            m_DebugText.enabled = true;
        }

        GameObject guiCamGO = GameObject.Find("_GUIHUD/GUICamera");
        if (guiCamGO)
        {
            m_GuiCamera = guiCamGO.GetComponent<UnityEngine.Camera>();
        }

        GameObject cursorGO = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/CursorSprite");
        if (cursorGO)
        {
            m_CursorSprite = cursorGO.GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// Clears static references and flags, which would otherwise outlive the scene. s_CurrentSpot,
    /// the validity, the virtual position, the cached path distance and cost, and the envelope
    /// fields keep their values.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance = null;
        s_InvalidWalkPosSign = null;
        s_InvalidWalkPosSignTransform = null;
        s_ValidWalkPosSign = null;
        s_ValidWalkPosSignTransform = null;
        s_TappedPositionVisible = false;
        s_DrawPath = false;
        s_InsideTriggetZone = null;
        s_PrevInsideTriggerZone = null;
        s_APring = null;
        s_APringCurrCost = -1;
        s_ActiveOverridePosObject = null;
        s_InteractionLastCheckedFrame = 0;
        s_MovedOnBorder = false;
        s_CamNeedsToMoveDelta = Vector2.zero;
    }

    /// <summary>
    /// Both markers are created once, start hidden, and are then only moved and toggled with
    /// SetActive. They are not rebuilt per update.
    /// </summary>
    private void CreateObjects()
    {
        s_InvalidWalkPosSign = Instantiate(Resources.Load("Prefabs/Particles/Char_position_R")) as GameObject;
        s_ValidWalkPosSign = Instantiate(Resources.Load("Prefabs/Particles/Char_position_G")) as GameObject;

        s_InvalidWalkPosSignTransform = s_InvalidWalkPosSign.transform;
        s_ValidWalkPosSignTransform = s_ValidWalkPosSign.transform;

        s_InvalidWalkPosSign.SetActive(false);
        s_ValidWalkPosSign.SetActive(false);
    }

    /// <summary>
    /// Unity calls Update only while the component is enabled, so this runs only while the ghost is
    /// shown.
    /// </summary>
    private void Update()
    {
        UpdateGhostVisibility();

        // Both markers follow the spot, lifted 0.07 units; UpdateGhostVisibility decides which one
        // is active.
        s_InvalidWalkPosSignTransform.position = s_CurrentSpot + Vector3.up * 0.07f;
        s_ValidWalkPosSignTransform.position = s_CurrentSpot + Vector3.up * 0.07f;

        // Throttled near-character check. With the last check at frame 100, the next one here runs
        // at frame 107, unless UpdateGhostPos records a newer frame first.
        if (Time.frameCount - s_InteractionLastCheckedFrame > 6)
        {
            CCharToCharInteraction.EvaluateNearCharsInteractions(s_CurrentSpot, CCharacterManager.GetActiveChar(), false, false);
            s_InteractionLastCheckedFrame = Time.frameCount;
        }
    }

    /// <summary>
    /// Called from UpdateGhostPos only when the location passed its checks. It refreshes the path
    /// distance, the walk AP cost and the AP ring for the current spot or envelope.
    /// </summary>
    private void DrawPath()
    {
        int pathLength = 0;

        // The validity was already assigned for this update before this call, so the flag matches
        // the spot being drawn.
        bool invalidsSpot = s_CurrentSpotValidity == ESpotValidity.VALID ||
                            s_CurrentSpotValidity == ESpotValidity.VALID_ENVELOPE ?
		                    false : true;

        // Find out whether we have a nearby available cover envelope. If so, use the envelope position for path calc.
        Vector3 finalPath = s_CurrentSpot;
        bool placeOnNavMesh = true;

        // An envelope position is used as given rather than projected onto the navmesh.
        if (s_NearCoverEnvelope)
        {
            finalPath = s_NearCoverEnvelopPos;
            placeOnNavMesh = false;
        }

        CCharPath.CalcPath(s_DrawPath, CCharacterManager.GetActiveChar(), finalPath, 
                           invalidsSpot, out pathLength, out s_CurrentSpotPathDist, placeOnNavMesh);

        // The walk cost is derived from the path length, so CalcPath must have written
        // s_CurrentSpotPathDist first.
        s_CurrentSpotWalkAPCost = CCharacterManager.GetActiveChar().GetMovementComponent().GetWalkAPCost(s_CurrentSpotPathDist);

        // With infinite move distance the cost is fixed at 1 whatever the path length.
        if (CLevelInit.InfiniteMoveDistEnabled())
        {
            s_CurrentSpotWalkAPCost = 1;
        }

        // The ring shows the AP left after the move. For example, 3 AP with a cost of 1 gives
        // ShowAPRing(2), which builds the two-point ring.
        if (CCharacterManager.GetActiveCharAP() - s_CurrentSpotWalkAPCost != s_APringCurrCost)
        {
            ShowAPRing(CCharacterManager.GetActiveCharAP() - s_CurrentSpotWalkAPCost);
        }
    }

    /// <summary>
    /// Runs through the camera manager's after-update registration made in ShowGhost. It places the
    /// label 2 units above the green marker and fills in the cost text.
    /// </summary>
    public void UpdateOnDemand()
    {
        UnityEngine.Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 guiLabelPos = Vector3.zero;
        guiLabelPos = cam.WorldToScreenPoint(s_ValidWalkPosSignTransform.position + Vector3.up * 2.0f);
        // Screen y is shifted down by the screen height. For example, with a height of 1080, a
        // projected y of 700 becomes -380.
        guiLabelPos.y = -CTools.GetScreenHeight(cam) + guiLabelPos.y;

        CGUIPlacementGhostLabel.GetPlacementGhostLblTransform().localPosition = new Vector3(guiLabelPos.x, guiLabelPos.y, guiLabelPos.z);
        
        // No text is shown for very short paths under 0.5 m, spots next to characters, or
        // unclickable areas.
        if (s_CurrentSpotPathDist < 0.5f || 
            s_CurrentSpotValidity == ESpotValidity.CLOSE_TO_ACTIVE_CHAR        || 
            s_CurrentSpotValidity == ESpotValidity.CLOSE_TO_OTHER_CHAR         ||
            s_CurrentSpotValidity == ESpotValidity.INACESSIBLE_AREA)
        {
            CGUIPlacementGhostLabel.GetPlacementGHostLbl().text = string.Empty;
        }
        else
        {
            string text = string.Empty;

            UILabel lbl = CGUIPlacementGhostLabel.GetPlacementGHostLbl();

            if (s_CurrentSpotPathDist > 0.0f)
            {
                // Affordable moves show "cost AP (distance m)". The colour tag in front of the
                // cost differs for 1 and 2 AP, and [-] ends the last colour. A cost of 0 leaves
                // the text empty.
                if (s_CurrentSpotWalkAPCost < 3)
                {
                    // The colour is compared first so it is not reassigned on every update.
                    if (lbl.color != s_GhostLabelColorTransp)
                        lbl.color = s_GhostLabelColorTransp;

                    if (s_CurrentSpotWalkAPCost == 1)
                    {
                        text = "[2BFF00]" + s_CurrentSpotWalkAPCost + " " + s_APAbbrevCached + "[BCCCBC] (" + s_CurrentSpotPathDist.ToString("F2") + "m)[-]";
                    }
                    else if (s_CurrentSpotWalkAPCost == 2)
                    {
                        text = "[FFDD00]" + s_CurrentSpotWalkAPCost + " " + s_APAbbrevCached + "[BCCCBC] (" + s_CurrentSpotPathDist.ToString("F2") + "m)[-]";
                    }
                }
                else
                {
                    if (lbl.color != s_GhostLabelColorFull)
                        lbl.color = s_GhostLabelColorFull;

                    // For a cost of 3 or more, the text reports how far the path goes beyond the
                    // character's far walk limit. For example, a 14.3 m path with a 12 m limit
                    // shows "(+2.3m)".
                    text = CText.GetText("GUI_CHAR_PANEL_TOO_FAT") + "[A8A8A8] (+" +
                        (s_CurrentSpotPathDist - CCharacterManager.GetActiveChar().GetCharDataComponent().GetFarMaxWalkDist()).ToString("F1") + "m)";
                }
            }

            lbl.text = text;
        }
    }

    /// <summary>
    /// The green marker shows for VALID and VALID_ENVELOPE. All other states use red, including
    /// NOT_ENOUGH_AP and TOO_FAR_FROM_NAVMESH through the default branch. s_IndicatorLost hides
    /// whichever marker would show.
    /// </summary>
    private static void UpdateGhostVisibility()
    {
        switch (s_CurrentSpotValidity)
        {
            case ESpotValidity.NOT_CALCULATED:
            case ESpotValidity.CLOSE_TO_ACTIVE_CHAR:
            case ESpotValidity.CLOSE_TO_OTHER_CHAR:
            case ESpotValidity.INACESSIBLE_NAVMESH_AREA:
            case ESpotValidity.INACESSIBLE_AREA:
            case ESpotValidity.NEAR_SCREEN_BORDER:
            case ESpotValidity.INVALID_AREA:
                s_ValidWalkPosSign.SetActive(false);
                s_InvalidWalkPosSign.SetActive(!s_IndicatorLost);
                break;

            case ESpotValidity.VALID:
            case ESpotValidity.VALID_ENVELOPE:
                s_ValidWalkPosSign.SetActive(!s_IndicatorLost);
                s_InvalidWalkPosSign.SetActive(false);
                break;

            default:
                s_ValidWalkPosSign.SetActive(false);
                s_InvalidWalkPosSign.SetActive(!s_IndicatorLost);
                break;
        }
    }

    /// <summary>
    /// NOT_ENOUGH_AP replaces a valid state after the path cost is known, so a spot that is too
    /// expensive reports false here.
    /// </summary>
    public static bool IsCurrDestValid()
    {
        if (s_CurrentSpotValidity == ESpotValidity.VALID ||
           s_CurrentSpotValidity == ESpotValidity.VALID_ENVELOPE)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Two-tap touch flow. The first tap previews the spot and stores it; the second tap commits
    /// only if it lands within 0.75 m of the first. The ghost is hidden after the second tap
    /// whether or not the move starts.
    /// </summary>
    public static void TappedInScene(Vector2 screen_pos)
    {
        ShowGhost(true, screen_pos, false);
        // As a non-gamepad tap, this update sets s_DrawPath to false. A tap near an affordable
        // envelope snaps s_CurrentSpot to the envelope position.
        UpdateGhostPos(screen_pos, false, true);
        
        if (s_TappedPositionVisible)
        {
            s_TappedPositionVisible = false;

            // For example, a first tap at (10,0,5) and a second at (10.5,0,5) are 0.5 m apart,
            // under 0.75, so the move starts when AP allows.
            float distanceToDest = Vector3.Distance(s_TappedPosition, s_CurrentSpot);

            if (distanceToDest < 0.75f && 
                s_CurrentSpotValidity != ESpotValidity.TOO_FAR_FROM_NAVMESH &&
                CCharacterManager.GetActiveChar().GetMovementComponent().HasEnoughAPToMoveTo(s_CurrentSpot))
            {
                MoveToCurrDest();
            }

            ShowGhost(false, Vector3.zero, false);
        }
        else
        {
            // A first tap outside the allowed perimeter shows a fly-out message and hides the
            // ghost, so no preview is stored.
            if (CLevelInit.GetMoveOnlyInsideArea() && 
                Vector3.Distance(s_CurrentSpot, CLevelInit.GetMoveAreaCenter()) > CLevelInit.GetMoveAreaMaxDistFromCenter())
            {
                CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("LEAVING_PERIMETER"),
                                                CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
                ShowGhost(false, Vector3.zero, false);
            }
            else
            {
                s_TappedPositionVisible = true;
                s_TappedPosition = s_CurrentSpot;

                int pathLength = 0;
                // The path distance and cost are recomputed for the stored spot without navmesh
                // placement, so the second tap's AP check and the label use this tap's values.
                CCharPath.CalcPath(s_DrawPath, CCharacterManager.GetActiveChar(), s_CurrentSpot, 
		                           false, out pathLength, out s_CurrentSpotPathDist, false);
		        s_CurrentSpotWalkAPCost = CCharacterManager.GetActiveChar().GetMovementComponent().GetWalkAPCost(s_CurrentSpotPathDist);
	        }
        }
    }

    /// <summary>
    /// True only while a first tap is waiting for its confirming second tap.
    /// </summary>
    public static bool FirstSceneTapActive()
    {
        return s_TappedPositionVisible;
    }

    /// <summary>
    /// Rings exist only for 1 or 2 remaining AP; any other value is stored as -1 with no ring. The
    /// old ring is destroyed before a new one is created, so at most one exists.
    /// </summary>
    public static void ShowAPRing(int APcost)
    {
        if (s_APringCurrCost == APcost)
        {
            return;
        }

        if (s_APring)
        {
            Destroy(s_APring);
        }

        s_APring = null;

        if (APcost < 1 || APcost > 2)
        {
            APcost = -1;
        }
        else if (APcost == 1)
        {
            s_APring = Instantiate(Resources.Load("Prefabs/VisualEffects/AP1_green")) as GameObject;
        }
        else if (APcost == 2)
        {
            s_APring = Instantiate(Resources.Load("Prefabs/VisualEffects/AP2_green")) as GameObject;
        }

        s_APringCurrCost = APcost;

        if (s_APring)
        {
            // The ring is parented to the green marker so it follows the spot. It is turned 90
            // degrees about X relative to the marker and centred on it.
            s_APring.AddComponent<CGhostAPring>();
            s_APring.transform.parent = s_ValidWalkPosSignTransform;
            s_APring.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
            s_APring.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Returns the first overlapping collider that has a CTriggerZone. With the radius of 0 used by
    /// UpdateGhostPos, this means a zone containing the point. When several match, the result
    /// follows the order Physics returns them in.
    /// </summary>
    private static bool IsNearTiggerZone(Vector3 origin, float radius, out CTriggerZone zone)
    {
        Collider[] overlaping_cols = Physics.OverlapSphere(origin, radius);
        zone = null;

        foreach (Collider col in overlaping_cols)
        {
            if (col.GetComponent<CTriggerZone>())
            {
                zone = col.GetComponent<CTriggerZone>();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The instance's enabled flag is the shown state.
    /// </summary>
    public static bool GhostActive()
    {
        return s_Instance.enabled;
    }

    /// <summary>
    /// A show request is ignored while any menu, datapad, equip screen, idle fly-through or
    /// character or enemy panel is up. A hide request always proceeds.
    /// </summary>
    public static void ShowGhost(bool show, Vector2 screen_pos = default(Vector2), bool is_gamepad = false)
    {
        if (!s_Instance) return;

        // Check if character panel's already opened
        if (show)
        {
            if (CGUIIngameMenu.IsInGameMenuActive() || 
                CGUIDatapad.IsDatapadActive()       ||
                CGUIEquipScreen.IsEquipScreenActive() ||
                CCameraIdleFlyThru.IsActive() || 
		        CGUIActCharPanel.IsPanelVisible() ||
                CGUIEnemyPanel.IsPanelVisible())
            {
                return;
            }
        }

        // Tap and border state are reset on every hide request, even when the ghost is already
        // hidden. This also ends a running border coroutine at its next loop check.
        if (show == false)
        {
            s_TappedPositionVisible = false;
            s_MovedOnBorder = false;
            s_CamNeedsToMoveDelta = Vector2.zero;
            CCharToCharInteraction.HideAllInteractionIcons();
        }

        // Nothing more happens when the requested state matches the current one. Repeated show
        // calls therefore do not register again or reset the gamepad cursor.
        if (show == s_Instance.enabled)
            return;

        // The agent is switched on for both show and hide. UpdateGhostPos passes this agent to
        // CTools.CanGetToPos for its reachability check.
        CCharacterManager.GetActiveCharMoveComp().GetNavmeshAgent().enabled = true;

        s_Instance.enabled = show;
        UnityEngine.Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();

        if (show)
        {
            CCharSenses.SetEnemyDetectionActive(false);

            s_APAbbrevCached = CText.GetText("ACTION_POINTS_ABBREV");

            CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = true;

            CCameraManager.AddUpdateAfter(s_Instance);

            // The gamepad cursor starts at the active character's screen position, so stick deltas
            // move it from there.
            if (is_gamepad)
            {
                s_CurrentSpot = CCharacterManager.GetActiveCharGO().transform.position;
                s_VirtualPos = cam.ViewportToScreenPoint(cam.WorldToViewportPoint(s_CurrentSpot));
            }

            return;
        }

        // Hiding reverses each step of showing: enemy detection back on, leave event for the
        // current zone, label off, unregister, path, markers and silhouettes hidden.
        CCharSenses.SetEnemyDetectionActive(true);

        if (s_InsideTriggetZone)
        {
            s_InsideTriggetZone.GhostDestLeftZone();
        }

        s_InsideTriggetZone = null;
        s_PrevInsideTriggerZone = null;

        CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = false;

        CCameraManager.RemoveUpdateAfter(s_Instance);
        CCharPath.HidePath();

        s_ValidWalkPosSign.SetActive(false);
        s_InvalidWalkPosSign.SetActive(false);

        CCoverEnvSilhouette.HideAllSilhouettes();

        // Reset so that IsCurrDestValid reports false until the next position update.
        s_CurrentSpotValidity = ESpotValidity.NOT_CALCULATED;

        // Interactions are evaluated again at the character's real position instead of the ghost's
        // spot.
        if (CCharacterManager.GetActiveChar())
        {
            CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().transform.position,
                                                                 CCharacterManager.GetActiveChar(), false, false);
        }
    }

    /// <summary>
    /// Main recalculation for one input. For gamepad, screen_pos is a stick delta; otherwise it is
    /// an absolute position. The spot's validity is set by checks whose later results override
    /// earlier ones: near character, navmesh, envelope, perimeter, unclickable area, and last AP.
    /// </summary>
    public static void UpdateGhostPos(Vector2 screen_pos, bool is_gamepad = false, bool is_tap = false, bool dontMoveCam = false)
    {
        // Check if character panel's already opened
        if (CGUIIngameMenu.IsInGameMenuActive() || 
            CGUIDatapad.IsDatapadActive()       ||
            CGUIEquipScreen.IsEquipScreenActive() || 
            CCameraIdleFlyThru.IsActive() ||
	        CGUIActCharPanel.IsPanelVisible() ||
            CGUIEnemyPanel.IsPanelVisible())
        {
            return;
        }

        // A pending reset recentres the gamepad cursor on the green marker before the new delta is
        // added.
        if (s_ResetVirtTouchOnNextPosUpdate)
        {
            s_ResetVirtTouchOnNextPosUpdate = false;
            ResetVirtTouchPos();
        }

        bool location_not_valid = false;
        ESpotValidity spot_validity = ESpotValidity.VALID;

        if (is_gamepad == false && is_tap)
        {
            s_DrawPath = false;
        }
        else
        {
            s_DrawPath = true;
        }

        // The border coroutine passes dontMoveCam so its own position updates do not start more
        // camera movement.
        if (!dontMoveCam)
        {
            if (is_gamepad)
            {
                s_VirtualPos += screen_pos;
                s_VirtualPos = CorrectPosOnScreenBorder(s_VirtualPos);
                MoveCameraWithCursorGamepad(s_VirtualPos, screen_pos);

                screen_pos = s_VirtualPos;
            }
            else if (CControls.draggingInEffect)
            {
                Vector2 actualScreenDrag = screen_pos - CControls.s_DeviceDragDelta;

                // The direction passed is opposite to the finger's movement since the last update,
                // and the camera pans only when it points toward the border.
                MoveCameraWithCursorTouch(actualScreenDrag, -(actualScreenDrag - s_LastScreenPos).normalized);

                s_LastScreenPos = actualScreenDrag;
            }
        }

        bool is_roof = false;
        RaycastHit rhit = GetClosestObjectInRay(screen_pos, out is_roof);

        // Find Nearby Snap Envelopes
        float virtual_position_offset = 0.4f;
        if (is_tap) virtual_position_offset = 0.75f;

        CCoverEnvSilhouette.EvaluateNearCoverEnvelopes(rhit.point, 0.75f, virtual_position_offset, out s_NearCoverEnvelope, out s_NearCoverEnvelopPos);

        // If a cover envelope's being tapped and we have enough AP, move straight
        if (is_tap && s_NearCoverEnvelope && (s_CurrentSpotWalkAPCost <= CCharacterManager.GetActiveCharAP()))
        {
            s_CurrentSpot = s_NearCoverEnvelopPos;
            s_CurrentSpotValidity = ESpotValidity.VALID_ENVELOPE;

            CCoverEnvSilhouette.RefreshEnvHilite(s_NearCoverEnvelope);
            return;
        }
        else
        {
            CCoverEnvSilhouette.RefreshEnvHilite(s_NearCoverEnvelope);
        }

        bool is_near_char = IsNearChar(rhit.point, 0.3f);
        // Enter and leave events fire only on a change. Moving from zone A to zone B fires A's
        // leave and then B's enter; moving from A to no zone fires only A's leave.
        IsNearTiggerZone(rhit.point, 0.0f, out s_InsideTriggetZone);

        if (s_PrevInsideTriggerZone && s_PrevInsideTriggerZone != s_InsideTriggetZone)
        {
            s_PrevInsideTriggerZone.GhostDestLeftZone();
        }

        if (s_InsideTriggetZone && s_PrevInsideTriggerZone != s_InsideTriggetZone)
        {
            s_InsideTriggetZone.GhostDestEnteredZone();
        }

        s_PrevInsideTriggerZone = s_InsideTriggetZone;

        if (is_near_char)
        {
            spot_validity = ESpotValidity.CLOSE_TO_OTHER_CHAR;
            location_not_valid = true;
        }
        else
        {
            Vector3 closestPointInMesh = Vector3.zero;
            // A result of Vector3.zero is read as "no navmesh point within 0.2", which marks the
            // spot too far from the navmesh.
            closestPointInMesh = CTools.GetClosestNavMeshPoint(rhit.point, 0.2f);

            bool far_from_navmesh = closestPointInMesh == Vector3.zero;
            bool inaccesible_location = false;

            if (far_from_navmesh)
            {
                spot_validity = ESpotValidity.TOO_FAR_FROM_NAVMESH;
                // A zero distance makes UpdateOnDemand leave the label empty.
                s_CurrentSpotPathDist = 0;
                location_not_valid = true;
            }
            else
            {
                inaccesible_location = !CTools.CanGetToPos(CCharacterManager.GetActiveChar().GetMovementComponent().GetNavmeshAgent(), closestPointInMesh);

                if (inaccesible_location)
                {
                    spot_validity = ESpotValidity.INACESSIBLE_NAVMESH_AREA;
                    location_not_valid = true;
                }
            }
        }

        // The raw hit point is kept as the spot even when the navmesh point was found. An envelope
        // is used only at move time through s_NearCoverEnvelope.
        s_CurrentSpot = rhit.point;

        // An affordable envelope makes the spot valid even after a near-character or navmesh
        // failure. An envelope that is too expensive is dropped, so MoveToCurrDest will not use
        // it.
        if (s_NearCoverEnvelope)
        {
            if (CCharacterManager.GetActiveCharMoveComp().GetWalkAPCost(s_NearCoverEnvelopPos) <= CCharacterManager.GetActiveCharAP())
            {
                spot_validity = ESpotValidity.VALID_ENVELOPE;

                CCoverEnvSilhouette.RefreshEnvHilite(s_NearCoverEnvelope);

                location_not_valid = false;
            }
            else
            {
                s_NearCoverEnvelope = null;
            }
        }

        // Check if move-destination is valid (CLevelInit.GetMoveOnlyInsideArea())
        if (CLevelInit.GetMoveOnlyInsideArea() &&
	        Vector3.Distance(s_CurrentSpot, CLevelInit.GetMoveAreaCenter()) > CLevelInit.GetMoveAreaMaxDistFromCenter())
        {
            spot_validity = ESpotValidity.INVALID_AREA;
            location_not_valid = true;
        }

		if (CUnclickableArea.IsInArea(s_CurrentSpot))
		{
			spot_validity = ESpotValidity.INACESSIBLE_AREA;
			location_not_valid = true;
		}

        s_CurrentSpotValidity = spot_validity;

        s_ActiveOverridePosObject = null;

        // An override position is taken only for valid spots, and it is cleared first on every
        // update.
        if (s_CurrentSpotValidity == ESpotValidity.VALID || s_CurrentSpotValidity == ESpotValidity.VALID_ENVELOPE)
        {
            if (s_InsideTriggetZone && s_InsideTriggetZone.HasOverridePosObject())
            {
                s_ActiveOverridePosObject = s_InsideTriggetZone.GetOverridePosObject();
            }
        }

        // When the path is hidden, the walk cost keeps its last computed value, and that value is
        // used in the AP check below.
        if (location_not_valid)
        {
            CCharPath.HidePath();
        }
        else
        {
            s_Instance.DrawPath();
        }

        // Stored after DrawPath because it needs the fresh cost. The local spot_validity keeps the
        // earlier state for the indicator check.
        if (s_CurrentSpotWalkAPCost > CCharacterManager.GetActiveCharAP())
        {
            s_CurrentSpotValidity = ESpotValidity.NOT_ENOUGH_AP;
        }

        // Every fifth frame the interaction check runs here, and recording the frame restarts
        // Update's 6-frame wait.
        if ((Time.frameCount % 5) == 0)
        {
            s_InteractionLastCheckedFrame = Time.frameCount;
            CCharToCharInteraction.EvaluateNearCharsInteractions(s_CurrentSpot, CCharacterManager.GetActiveChar(), false, false);
        }
        
        // A default RaycastHit has no transform, so this is true only when the spot is off the
        // navmesh and nothing was hit. Only gamepad then shows the placeholder cursor; every other
        // case hides it.
        s_IndicatorLost = (spot_validity == ESpotValidity.TOO_FAR_FROM_NAVMESH && !rhit.transform);
        TogglePlaceholderCursor(screen_pos, is_gamepad && s_IndicatorLost);
    }

    private static void TogglePlaceholderCursor(Vector2 screenPos, bool visible)
    {
        if (!s_Instance.m_CursorSprite || !s_Instance.m_GuiCamera)
        {
            return;
        }

        s_Instance.m_CursorSprite.gameObject.SetActive(visible);
        // The screen position is converted with the GUI camera, and the Vector2 gives a z of 0.
        s_Instance.m_CursorSprite.transform.position = 
            s_Instance.m_GuiCamera.ScreenToWorldPoint(screenPos);
    }
   
    private static RaycastHit GetClosestObjectInRay(Vector2 screen_pos, out bool best_is_roof)
    {
        best_is_roof = false;
        RaycastHit rh = new RaycastHit();
        GetClosestValidGOToCamera(out rh, screen_pos, out best_is_roof);

        return rh;
    }

    /// <summary>
    /// Picks a hit among the tapped level objects: all layer bits are set, and grenade obstacles,
    /// transparent buildings, smoke zones and objects without an enabled Renderer are skipped.
    /// Roofs, matched by a collider name containing "roof", take priority. Returns false with a
    /// default hit when nothing qualifies.
    /// </summary>
    public static bool GetClosestValidGOToCamera(out RaycastHit hit, Vector2 screen_touch_pos, out bool best_is_roof)
    {
        float best_dist = float.PositiveInfinity;
        int best_i = -1;
        uint layer = uint.MaxValue;
        best_is_roof = false;
        hit = new RaycastHit();

        Vector3 cam_pos = CCameraManager.GetStrategyCamera().GetCameraComponent().transform.position;

        RaycastHit[] valid_hits = CLevelTapSolver.GetTappedLevelObjects(screen_touch_pos, layer, false);

        for (int i = 0; i < valid_hits.Length; i++)
        {
            bool collider_is_roof = valid_hits[i].collider.name.Contains("roof");
            bool collider_is_char = valid_hits[i].collider.GetComponent<CCharacter>() != null;

            float collider_dist = Vector3.Distance(valid_hits[i].point, cam_pos);

            CPhysicalLayers phy_layers = valid_hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            // Make sure neither explosions nor smoke collide with the char dest ghost
            if (phy_layers &&
                (phy_layers.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_GRENADE_OBSTACLE)) ||
                phy_layers.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_TRANSPARENT_BUILDING)) || 
                phy_layers.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_SMOKE_ZONE))) )
            {
                continue;
            }

            if (!valid_hits[i].collider.gameObject.GetComponent<Renderer>() || !valid_hits[i].collider.gameObject.GetComponent<Renderer>().enabled)
            {
                continue;
            }

            // Until a roof is chosen, any roof or any nearer hit wins; after that, only a nearer
            // roof replaces it. For hits at ground 20 m, roof 25 m and wall 18 m in that order,
            // the roof is chosen. Character hits never become the choice.
            bool better_prioritized_obj = false;
            if (!best_is_roof)
            {
                if (collider_dist < best_dist || collider_is_roof == true)
                {
                    better_prioritized_obj = true;
                }
            }
            else if (best_is_roof && collider_dist < best_dist && collider_is_roof != false)
            {
                better_prioritized_obj = true;
            }           

            if (better_prioritized_obj)
            {
                if (!collider_is_char)
                {
                    if (collider_is_roof)
                        best_is_roof = true;
                    else
                        best_is_roof = false;

                    best_dist = collider_dist;
                    best_i = i;
                }
            }
        }

        if (best_i != -1)
        {
            hit = valid_hits[best_i];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any CCharacter collider inside the sphere counts, including the active character's own.
    /// </summary>
    private static bool IsNearChar(Vector3 origin, float radius)
    {
        Collider[] overlaping_cols = Physics.OverlapSphere(origin, radius);

        foreach (Collider col in overlaping_cols)
        {
            if (col.GetComponent<CCharacter>())
                return true;
        }

        return false;
    }

    /// <summary>
    /// Looks for the envelope on the parent of the hit collider and returns the position for occupy
    /// index 0.
    /// </summary>
    private static bool IsValidEnvelope(RaycastHit rhit, out CCoverEnvelope cover_envelope, out Vector3 envelope_pos)
    {
        cover_envelope = null;
        envelope_pos = Vector3.zero;

        GameObject go_env_container = rhit.collider.transform.parent.gameObject;
        if (go_env_container)
        {
            cover_envelope = go_env_container.GetComponent<CCoverEnvelope>();

            if (cover_envelope)
            {
                envelope_pos = cover_envelope.GetPositionByOccupyIndex(0);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Defers recentring to the next UpdateGhostPos, which calls ResetVirtTouchPos before it
    /// applies the new delta.
    /// </summary>
    public static void ResetVirtTouchOnNextPosUpdate()
    {
        s_ResetVirtTouchOnNextPosUpdate = true;
    }

    private static void ResetVirtTouchPos()
    {
        // The green marker's position is projected to the screen, and depth is dropped.
        Vector3 s_validPos = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(s_ValidWalkPosSignTransform.position);
        s_VirtualPos = new Vector2(s_validPos.x, s_validPos.y);
    }

    /// <summary>
    /// The destination is chosen in this order: the near envelope, then the zone's override object
    /// (used once, then cleared), then the raw spot. The AP cost is computed for the destination
    /// actually chosen.
    /// </summary>
    public static void MoveToCurrDest()
    {
        TCharAction action = new TCharAction();
        
        if (s_NearCoverEnvelope)
        {
            action.Destination = s_NearCoverEnvelopPos;
            action.DestCoverEnv = s_NearCoverEnvelope;
        }
        else if (s_ActiveOverridePosObject)
        {
            action.Destination = s_ActiveOverridePosObject.transform.position;
            s_ActiveOverridePosObject = null;
        }
        else
        {
            action.Destination = s_CurrentSpot;
        }

        action.Action = ECharActions.MOVE;
        action.FocusCameraFirst = true;
        action.APCost = CCharacterManager.GetActiveCharMoveComp().GetWalkAPCost(action.Destination);

        CCharacterManager.GetActiveCharActionManagerComp().InitAction(action);
    }

    /// <summary>
    /// Pans the camera when the gamepad cursor is inside the margin, 8% of the screen width, so
    /// 153.6 px on a 1920 px screen. Speed rises toward 2 at the edge. The cursor is clamped at 48
    /// px, which gives 2*(1-48/153.6) ≈ 1.375.
    /// </summary>
    public static void MoveCameraWithCursorGamepad(Vector2 virtualPos, Vector2 dir)
    {
        UnityEngine.Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();

        float screenPosClampMarginInPixels = CTools.GetScreenWidth(cam) * 0.08f;
        float maxPxMoveDelta = 2.0f;

        Vector2 moveCameraWithCursor = Vector2.zero;
        float moveSpeed = 0.0f;

        //Make sure we're pushing the screen in the right direction
        Vector2 moveCamDir = Vector2.zero;

        if (virtualPos.x < screenPosClampMarginInPixels)
        {
            moveSpeed = maxPxMoveDelta * (1.0f - (virtualPos.x / screenPosClampMarginInPixels));
            moveCamDir += Vector2.right;
        }
        else if (virtualPos.x > CTools.GetScreenWidth(cam) - screenPosClampMarginInPixels)
        {
            moveSpeed = maxPxMoveDelta * (1.0f - ((CTools.GetScreenWidth(cam) - virtualPos.x) / screenPosClampMarginInPixels));
            moveCamDir -= Vector2.right;
        }

        // A vertical margin hit replaces the horizontal speed rather than adding to it. The
        // direction vector still combines both.
        if (virtualPos.y < screenPosClampMarginInPixels)
        {
            moveSpeed = maxPxMoveDelta * (1.0f - (virtualPos.y / screenPosClampMarginInPixels));
            moveCamDir += Vector2.up;
        }
        else if (virtualPos.y > CTools.GetScreenHeight(cam) - screenPosClampMarginInPixels)
        {
            moveSpeed = maxPxMoveDelta * (1.0f - ((CTools.GetScreenHeight(cam) - virtualPos.y) / screenPosClampMarginInPixels));
            moveCamDir -= Vector2.up;
        }

        if (moveSpeed > maxPxMoveDelta) moveSpeed = maxPxMoveDelta;

        if (virtualPos.x < screenPosClampMarginInPixels || virtualPos.x > CTools.GetScreenWidth(cam) - screenPosClampMarginInPixels ||
            virtualPos.y < screenPosClampMarginInPixels || virtualPos.y > CTools.GetScreenHeight(cam) - screenPosClampMarginInPixels)
        {
            // The pan is opposite to the stick delta. Pushing left at the left edge gives a
            // positive x pan, which matches moveCamDir's rightward direction.
            moveCameraWithCursor = -moveSpeed * dir;
        }

        Vector2 normalizedDir = moveCamDir.normalized;

        // A pan is applied only when it is within about 85 degrees of the border direction, since
        // 0.0872 is roughly cos 85°. Pushing back toward the centre therefore does not pan.
        if (Vector2.Dot(moveCameraWithCursor.normalized, normalizedDir) < 0.0872f)
        {
            moveCameraWithCursor = Vector3.zero;
        }

        if (moveCameraWithCursor != Vector2.zero)
        {
            CCameraManager.GetStrategyCamera().MoveV2(moveCameraWithCursor);
        }
    }

    /// <summary>
    /// Touch border panning uses a margin of 5% of Screen.width on every side, with up to 6 px per
    /// axis scaled linearly. For width 1000 the margin is 50, and x=10 gives 6*(1-10/50)=4.8.
    /// </summary>
    public static void MoveCameraWithCursorTouch(Vector2 screenPos, Vector2 dir)
    {
        float screenBorderMarginInPixels = Screen.width * 0.05f;

        Vector2 deltaX = new Vector2(6.0f, 0.0f);
        Vector2 deltaY = new Vector2(0.0f, 6.0f);

        Vector2 cursor_border_cam_move = new Vector2();
        bool input_on_border = screenPos.x < screenBorderMarginInPixels ||
                               screenPos.x > Screen.width - screenBorderMarginInPixels ||
                               screenPos.y < screenBorderMarginInPixels ||
                               screenPos.y > Screen.height - screenBorderMarginInPixels;

        if (screenPos.x < screenBorderMarginInPixels)
        {
            cursor_border_cam_move += deltaX * (1.0f - (screenPos.x / screenBorderMarginInPixels));
        }
        else if (screenPos.x > Screen.width - screenBorderMarginInPixels)
        {
            cursor_border_cam_move -= deltaX * (1.0f - ((Screen.width - screenPos.x) / screenBorderMarginInPixels));
        }

        if (screenPos.y < screenBorderMarginInPixels)
        {
            cursor_border_cam_move += deltaY * (1.0f - (screenPos.y / screenBorderMarginInPixels));
        }
        else if (screenPos.y > Screen.height - screenBorderMarginInPixels)
        {
            cursor_border_cam_move -= deltaY * (1.0f - ((Screen.height - screenPos.y) / screenBorderMarginInPixels));
        }

        Vector2 normalizedDir = cursor_border_cam_move.normalized;

        if (Vector2.Dot(dir, normalizedDir) < 0.0872f)
        {
            cursor_border_cam_move = Vector2.zero;
        }

        // Only a non-zero step is stored, so the coroutine keeps the last useful step while the
        // finger rests at the border.
        if (cursor_border_cam_move != Vector2.zero)
        {
            s_CamNeedsToMoveDelta = cursor_border_cam_move;
        }

        // move only once if we be touching the screen border
        if (!s_MovedOnBorder)
        {
            if (input_on_border)
            {
                s_Instance.StartCoroutine("MoveCameraTouchCoroutine");
            }
        }

        s_MovedOnBorder = input_on_border;
    }

    /// <summary>
    /// Each frame it pans by the stored step and recomputes the ghost at the rebuilt touch
    /// position, so the marker tracks the scrolling ground. dontMoveCam stops the update from
    /// panning again. The do-while gives at least one step.
    /// </summary>
    private IEnumerator MoveCameraTouchCoroutine()
    {
        do
        {
            CCameraManager.GetStrategyCamera().MoveV2(s_CamNeedsToMoveDelta);
            UpdateGhostPos(s_LastScreenPos + CControls.s_DeviceDragDelta, false, false, true);
            yield return 0;
        }
        while (s_MovedOnBorder);
    }

    /// <summary>
    /// Clamps the gamepad cursor to a band 2.5% of the screen width from each edge on both axes, so
    /// 48 px on a 1920 px screen.
    /// </summary>
    private static Vector2 CorrectPosOnScreenBorder(Vector2 screenPos)
    {
        UnityEngine.Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        float screenBorderMarginInPixels = CTools.GetScreenWidth(cam) * 0.025f;

        if (screenPos.x < screenBorderMarginInPixels) screenPos.x = screenBorderMarginInPixels;
        if (screenPos.x > CTools.GetScreenWidth(cam) - screenBorderMarginInPixels) screenPos.x = CTools.GetScreenWidth(cam) - screenBorderMarginInPixels;
        if (screenPos.y < screenBorderMarginInPixels) screenPos.y = screenBorderMarginInPixels;
        if (screenPos.y > CTools.GetScreenHeight(cam) - screenBorderMarginInPixels) screenPos.y = CTools.GetScreenHeight(cam) - screenBorderMarginInPixels;

        return screenPos;
    }
}
