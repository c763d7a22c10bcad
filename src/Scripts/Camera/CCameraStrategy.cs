/*
 * Drives the tactical overhead camera: a pivot transform that is moved, rotated and zoomed, with
 * an active child camera kept looking at it. Each Update applies pivot motion from linking,
 * rotation inertia and collision clamping, then applies zoom changes and places the camera along
 * its offset from the pivot, pulling it in where geometry blocks the line from the pivot.
 * Coroutines animate moves, zooms, snapped rotations, indoor/outdoor switches and transitions into
 * and out of an action camera, and they share flags such as m_Moving, m_Interpolating and
 * m_InActionCamera that Update and other methods check. LateUpdate raycasts from the camera toward
 * characters to reveal camera colliders and turn blocked characters into ghosts. Zoom is a field
 * of view plus a pull-back: FOV between m_MinFOV and m_MaxFOV maps linearly onto 0 to
 * m_MaxZoomDistance units of extra distance from the pivot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCameraStrategy : MonoBehaviour
{
	/// <summary>
	/// Pivot yaw angles in degrees; the level's start rotation is one of these, and the static
	/// constructor copies them into the snap angles used by Rotate.
	/// </summary>
	public enum EInitialCameraRot
	{
		DEG_65 = 65,
		DEG_155 = 155,
		DEG_245 = 245,
		DEG_335 = 335
	}

	/// <summary>
	/// NONE is the default value of m_CameraObjType before any camera has been chosen.
	/// </summary>
	public enum ECameraType
	{
		NONE = 0,
		BASIC,
		ENHANCED
	}

	/// <summary>
	/// Snap angles for Rotate, filled once by the static constructor.
	/// </summary>
	private static float[] s_RotationIndents;


	/// <summary>
	/// The touch buffer is a ring of recent drag deltas with their frame times; FreeRotate averages
	/// it over a sliding window of TOUCHDELTABUFFER_MAXTIME seconds.
	/// </summary>
	private const int TOUCHDELTABUFFER_MAXITEMS = 60;
	private const float TOUCHDELTABUFFER_MAXTIME = 0.15f;
	private bool m_PinchRotation;
	private float m_PreviousPinchAngle;
	private bool m_DynamicRotation;
	private int m_TouchDeltaBufferCtr;
	private int m_TouchDeltaBufferCtr_Last;
	private Vector2 m_TouchDeltaCtr;
	private Vector2[] m_TouchBuffer_Pos = new Vector2[TOUCHDELTABUFFER_MAXITEMS];
	private float[] m_TouchBuffer_Time = new float[TOUCHDELTABUFFER_MAXITEMS];
	private float m_TouchTimeCtr;
	/// <summary>
	/// Cap on the frame time counted for one drag sample, so one slow frame cannot dominate the
	/// averaged rotation speed.
	/// </summary>
	private const float TOUCH_MAX_DELTA_TIME = 0.05f;
	/// <summary>
	/// Yaw change applied in the last rotation frame; after FinishFreeRotate it becomes the inertia
	/// that Update decays.
	/// </summary>
	private float m_LastDeltaAngle;

	/// <summary>
	/// Camera offsets in pivot-local space for outdoor and indoor modes; zooming out pushes the
	/// camera further along the direction of the active offset.
	/// </summary>
	public Vector3 m_PositionFromPivot;
	public Vector3 m_PositionFromPivotIndoor;

	/// <summary>
	/// Set for the duration of a Move so ClampPivotPos does not push the pivot while it is being
	/// animated.
	/// </summary>
	private bool m_IgnoreAllCamCollisions;
	/// <summary>
	/// While set, SwitchCameraMode refuses to go back to OUTDOOR.
	/// </summary>
	private bool m_ForceIndoorCamMode;


	// Camera objects
	private AudioListener m_Listener;
	private Camera m_CameraBasic;
	private Camera m_CameraEnh;
	/// <summary>
	/// The live one of m_CameraBasic and m_CameraEnh; InitCam assigns it and caches its transform
	/// in m_Transform.
	/// </summary>
	private Camera m_Camera;
	private Transform m_Transform;
	/// <summary>
	/// Reparented under the active camera by InitCam so it follows that camera's pose; Update
	/// copies the FOV each frame.
	/// </summary>
	private Camera m_GhostCamera;


	// Pivot point state
	private Vector3 m_PivotPosition;
	/// <summary>
	/// Pivot yaw in degrees, not wrapped; Update writes it into the transform each frame.
	/// </summary>
	private float m_PivotRotation;
	private CCameraStrategy.ECameraType m_CameraObjType;

	// Collider state
	private const float c_CollisionCheckTimeDelayBasic = 0.25f;
	private const float c_CollisionCheckTimeDelayShort = 0.1f;
	/// <summary>
	/// Rebuilt every LateUpdate; holds at most one hit per collider GameObject.
	/// </summary>
	private List<RaycastHit> m_CollisionHits = new List<RaycastHit>();

	// Camera state
	private ECameraStrategyMode m_CameraMode = ECameraStrategyMode.OUTDOOR;
	/// <summary>
	/// True while SwitchCameraModeCoroutine runs; ClampCameraPos skips itself so the two do not
	/// fight over the camera position.
	/// </summary>
	private bool m_SwitchCameraMode = false;
	private bool m_Moving = false;
	/// <summary>
	/// Set by the zoom and rotation coroutines; RotationInterpolation skips snapping to indents
	/// while it is set.
	/// </summary>
	private bool m_Interpolating = false;
	/// <summary>
	/// FOV range for normal zoom; Awake raises the upper bound to m_MaxFOVHigh in the editor and
	/// the Windows player.
	/// </summary>
	private float m_MinFOV = 30.0f;
	private float m_MaxFOV = 45.0f;
	private float m_MaxFOVHigh = 50.0f;

	/// <summary>
	/// Pull-back distance at maximum FOV; UpdateMaxZoomDist picks the low or high value by
	/// platform.
	/// </summary>
	private float m_MaxZoomDistance = 3.0f;
	private float m_MaxZoomDistanceLow = 3.0f;
	private float m_MaxZoomDistanceHigh = 13.0f;
	/// <summary>
	/// Target FOV that UpdatePinchPosition eases toward while m_PinchReturn is set.
	/// </summary>
	private float m_DesiredFOV;
	/// <summary>
	/// FOV change queued by AddZoom and applied once by AddZoomUpdate on the next Update.
	/// </summary>
	private float m_DesiredDeltaFOV;
	private float m_LastFOV;
	/// <summary>
	/// When set, the next Move also animates the FOV back to m_LastFOV.
	/// </summary>
	private bool m_ReturnToLastFOV;
	public Vector2 m_CameraDragFactor = new Vector2(0.2f, 0.2f);

	public float m_CameraZoomFactor = 2.0f;
	/// <summary>
	/// While true, UpdatePinchPosition eases the FOV toward m_DesiredFOV each frame.
	/// </summary>
	private bool m_PinchReturn;
	private float m_PinchReturnSpeed = 20.0f;
	private bool m_ZoomUpdate = false;
	private bool c_CamRotInverted = false;

	// Pivot linking
	private GameObject m_PivotLinkedTo;
	private Vector3 m_LinkedToLastPos;

	// Focus state
	private Vector3 m_ScreenCenterPos;
	private float m_EllipseHalfAxisX;
	private float m_EllipseHalfAxisY;
	private const float c_DistanceFriction = 5.0f;

	// Rotation constants
	private const float c_RotationTime = 0.5f;

	// Speed constants
	private const float c_MoveSpeedShortDistance = 5.0f;
	private const float c_MoveSpeedMiddleDistance = 10.0f;
	private const float c_MoveSpeedLongDistance = 30.0f;

	// Focus on 2 pts constants
	private const float c_ZoomBetweenTwoPointsMinDistance = 3.0f;
	private const float c_ZoomBetweenTwoPointsMaxDistance = 15.0f;
	private const float c_PointScreenDistMinY = 4.0f;
	private const float c_PointScreenDistMaxY = 10.0f;
	private const float c_MoveBetweenPointsOffset = 3.0f;
	private const float c_MinDistBetweenPointsOutdoor = 15.0f;
	private const float c_MinDistBetweenPointsIndoor = 5.0f;

	// OnPinch constants
	private const float c_PinchReturnNormalSpeed = 20.0f;
	private const float c_PinchReturnSlowSpeed = 2.5f;

	// Action camera state
	private bool m_InActionCamera = false;

	#region CameraShake
	/// <summary>
	/// Shake flag, and the camera pose and FOV captured when entering the action camera, which
	/// InterpolateBackFromActionCamera restores.
	/// </summary>
	private bool m_DoCameraShake;
	private Vector3 m_BeforeActionCameraPosition;
	private Quaternion m_BeforeActionCameraRotation;
	private float m_BeforeActionCameraFOV;
	private Vector3 m_ActionShakeBasePosition;
	private const float c_ActionShakeAmplitudeX = 0.02f;
	private const float c_ActionShakeAmplitudeY = 0.02f;
	private const float c_ActionShakePeriodX = 4.0f;
	private const float c_ActionShakePeriodY = 3.0f;


	#endregion


	/// <summary>
	/// Camera colliders currently shown, characters blocked this frame, characters currently
	/// ghosted, and characters always kept in normal visual mode.
	/// </summary>
	private List<CCameraCollider> m_ActiveCollisions = new List<CCameraCollider>();
	private List<CCharacter> m_CharsInCollision = new List<CCharacter>();
	private List<CCharacter> m_ActiveCharsCollisions = new List<CCharacter>();
	private List<CCharacter> m_IgnoreCharsCollisions = new List<CCharacter>();

	#region INTERPOLATION_TIMES
	private const float c_InterpolateToActCamTime = 1.0f;
	private const float c_InterpolateFromActCamTime = 1.0f;
	private const float c_SwitchModeTime = 0.5f;
	#endregion

	/// <summary>
	/// Copies the enum values in the order GetValues returns them (sorted by value: 65, 155, 245,
	/// 335); the array size of four matches the enum's member count.
	/// </summary>
	static CCameraStrategy()
	{
		s_RotationIndents = new float[4];
		int index = 0;
		foreach (EInitialCameraRot rot in System.Enum.GetValues(typeof(EInitialCameraRot)))
		{
			s_RotationIndents[index] = (int)rot;
			index++;
		}
	}

	private void Awake()
	{
		// Outside playable levels the component disables itself, so Update and LateUpdate never
		// run.
		if (!CLevelInit.IsPlayableLvl())
		{
			enabled = false;
			return;
		}

		// InitCam, reached through SetCameraObjType below, recomputes m_MaxZoomDistance via
		// UpdateMaxZoomDist, so the FOV cap set here is what lasts.
		if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			m_MaxFOV = m_MaxFOVHigh;
			m_MaxZoomDistance = m_MaxZoomDistanceHigh;
		}

		CLevelInit levelInit = GameObject.Find("_GeneralManager").GetComponent<CLevelInit>();
		// Starting yaw comes from the level settings; the transform is rotated at once, and Update
		// keeps writing m_PivotRotation into it afterwards.
		m_PivotRotation = ((int)levelInit.m_StrategyCameraInitialRotation);
		transform.Rotate(Vector3.up, m_PivotRotation, Space.World);

		// Start the third-person camera
		m_CameraBasic = transform.Find("Camera").GetComponent<Camera>();
		// Both cameras start inactive so that only the one InitCam activates is live.
		m_CameraBasic.gameObject.SetActive(false);

		m_CameraEnh = transform.Find("CameraEnh").GetComponent<Camera>();
		m_CameraEnh.gameObject.SetActive(false);

		m_GhostCamera = transform.Find("GhostOverlayCamera").GetComponent<Camera>();

		// m_Camera is still null here, so InitCam takes its first-time path and places the camera
		// at m_PositionFromPivot looking at the pivot.
		SetCameraObjType(ECameraType.BASIC);

		m_LastFOV = m_Camera.fieldOfView;
		// Converts the starting FOV to a pull-back; for example FOV 40 in a 30 to 45 range with
		// distance 3 gives (10 / 15) * 3 = 2 units backward in world space.
		float distance = (m_Camera.fieldOfView - m_MinFOV) / (m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;
		m_Camera.transform.Translate(distance * Vector3.back, Space.World);

		// Pixel sizes are halved in integer arithmetic; for 1920x1080 the centre is (960, 540) and
		// the ellipse half axes are 768 and 432, i.e. 80% of the half sizes.
		m_ScreenCenterPos = new Vector3(m_Camera.GetComponent<Camera>().pixelWidth / 2, m_Camera.GetComponent<Camera>().pixelHeight / 2, 0.0f);
		m_EllipseHalfAxisX = m_Camera.GetComponent<Camera>().pixelWidth / 2 * 0.8f;
		m_EllipseHalfAxisY = m_Camera.GetComponent<Camera>().pixelHeight / 2 * 0.8f;

		m_PivotPosition = transform.position;
		m_CameraMode = ECameraStrategyMode.OUTDOOR;

		Transform audioExtender = transform.Find("AudioListener");
		// The AudioListener child takes the basic camera's orientation.
		audioExtender.rotation = m_CameraBasic.transform.rotation;
	}

	/// <summary>
	/// Activates the given camera as m_Camera; if a camera was already active, its local pose and
	/// FOV and the ghost camera's local pose carry over, so switching camera objects does not jump
	/// the view.
	/// </summary>
	private void InitCam(Camera cam)
	{
		bool prevSceneIni = (m_Camera != null);
		Vector3 prevCamPos = Vector3.zero;
		Quaternion prevCamRot = Quaternion.identity;
		Vector3 prevGhostCamPos = Vector3.zero;
		Quaternion prevGhostCamRot = Quaternion.identity;
		float prevFov = 0.0f;

		if (prevSceneIni)
		{//lets store previous scene settings in case we are changing cams on scene

			prevFov = m_Camera.fieldOfView;
			prevCamPos = m_Camera.transform.localPosition;
			prevCamRot = m_Camera.transform.localRotation;
			prevGhostCamPos = m_GhostCamera.transform.localPosition;
			prevGhostCamRot = m_GhostCamera.transform.localRotation;
			m_Camera.gameObject.SetActive(false);
		}
		

		// Refreshes the pull-back distance before the new camera takes over.
		UpdateMaxZoomDist();

		cam.gameObject.SetActive(true);
		m_Camera = cam;
		m_Camera.enabled = true;
		StoreListener();
		m_Transform = m_Camera.transform;

		if (prevSceneIni)
		{
			m_Camera.transform.localPosition = prevCamPos;
			m_Camera.transform.localRotation = prevCamRot;
			m_Camera.fieldOfView = prevFov;

			// The ghost camera is moved under the new camera and keeps its previous local pose and
			// FOV.
			m_GhostCamera.transform.parent = m_Camera.transform;
			m_GhostCamera.transform.localPosition = prevGhostCamPos;
			m_GhostCamera.transform.localRotation = prevGhostCamRot;
			m_GhostCamera.fieldOfView = prevFov;

		}else
		{
			// First-time setup: outdoor offset from the pivot, aimed at the pivot, ghost camera
			// aligned with the camera.
			m_Camera.transform.localPosition = m_PositionFromPivot;
			m_Camera.transform.LookAt(transform);
			m_GhostCamera.transform.parent = m_Camera.transform;
			m_GhostCamera.transform.localPosition = Vector3.zero;
			m_GhostCamera.transform.localRotation = Quaternion.identity;

		}

		// Turns the ghost camera component off and on again, leaving it enabled under its new
		// parent.
		m_GhostCamera.enabled = false;
		m_GhostCamera.enabled = true;

	}


	/// <summary>
	/// Order each frame: rotation inertia, linking, pivot clamp, pivot transform write, zoom or
	/// shake, camera clamp, aim at the pivot, ghost FOV sync, pinch rotation.
	/// </summary>
	private void Update()
	{
		// Handle dynamic rotation
		if (m_DynamicRotation)
		{
			// Inertia decays by a factor of (1 - 10 * dt) per frame; at 60 fps that is about 0.83,
			// so a 3 degree step becomes 2.5 and then about 2.08, and it stops once the step is
			// under 0.1 degrees.
			m_LastDeltaAngle -= m_LastDeltaAngle * CRealtimeTiming.realTimeDelta * 10;
			m_PivotRotation += m_LastDeltaAngle;
			if (Mathf.Abs(m_LastDeltaAngle) < 0.1f)
			{
				m_DynamicRotation = false;
			}
		}

		// Linking and clamping change m_PivotPosition before it is written to the transform, so
		// both take effect this frame.
		UpdateLinking();

		// Position correction needs to be before the final pos set
		ClampPivotPos();

		transform.position = m_PivotPosition;


		// Only yaw is applied to the pivot; pitch comes from the camera's offset and LookAt.
		transform.rotation = Quaternion.Euler(m_PivotRotation * Vector3.up);

		if (!m_InActionCamera)
		{
			// Zoom changes apply only outside the action camera.
			AddZoomUpdate();
			UpdatePinchPosition();
		}
		else
		{
			if (m_DoCameraShake)
			{
				// Shake adds sine offsets of 0.02 units on world X and Y with periods of 4 s and 3
				// s around the pose reached at the end of InterpolateToActionCamera.
				m_Camera.transform.position = m_ActionShakeBasePosition + new Vector3(c_ActionShakeAmplitudeX*Mathf.Sin(2.0f * Mathf.PI * Time.time / c_ActionShakePeriodX), c_ActionShakeAmplitudeY * Mathf.Sin(2.0f * Mathf.PI * Time.time / c_ActionShakePeriodY), 0.0f);
			}
		}

		// Runs after zoom so the collision pull-in and smoothing see this frame's FOV.
		ClampCameraPos();
		if (!m_InActionCamera)
		{
			// Aiming happens after clamping so the camera looks at the pivot from its corrected
			// position; the action camera keeps its own rotation.
			m_Camera.transform.LookAt(transform);
		}
		m_GhostCamera.fieldOfView = m_Camera.fieldOfView;

		// Handle pinching
		PinchRotation();
	}

	/// <summary>
	/// Collision checks run after every Update has moved pivots and characters, and only once the
	/// level reports it is ready to run.
	/// </summary>
	void LateUpdate()
	{
		if (!CLevelInit.IsLevelReadyToRun())
		{
			return;
		}

		CheckForCollisions();
	}

	public void EnableDoF(bool enable)
	{
		// Does nothing if the active camera has no DepthOfFieldScatter component.
		DepthOfFieldScatter dof = m_Camera.GetComponent<DepthOfFieldScatter>();
		if (dof)
			dof.enabled = enable;
	}

	public Camera GetCameraComponent()
	{
		return m_Camera;
	}

	public Vector3 GetCameraPos()
	{
		// m_Transform is the active camera's transform cached by InitCam, so these return the
		// camera pose, not the pivot.
		return m_Transform.position;
	}

	public Quaternion GetCameraRot()
	{
		return m_Transform.rotation;
	}

	public void SetEnabled( bool state )
	{
		m_Camera.enabled = state;
	}

	public Vector3 GetForward()
	{
		return m_Camera.transform.forward;
	}

	public void SwitchCameraMode(ECameraStrategyMode mode)
	{
		// Asking for the current mode does nothing, and OUTDOOR is refused while indoor mode is
		// forced.
		if (m_CameraMode == mode)
			return;

		if (mode == ECameraStrategyMode.OUTDOOR && m_ForceIndoorCamMode)
			return;

		// The coroutine is started by name, so StopCoroutine can cancel an unfinished transition
		// before the new one starts.
		StopCoroutine("SwitchCameraModeCoroutine");
		StartCoroutine("SwitchCameraModeCoroutine", mode);

		// The mode changes at once; RefreshCameraLocalPos reads it to choose the offset once the
		// transition finishes.
		m_CameraMode = mode;
	}
	public ECameraStrategyMode GetCameraMode()
	{
		return m_CameraMode;
	}

	/// <summary>
	/// Turns the ghost camera's GameObject off and on again.
	/// </summary>
	public void RefreshGhostCam()
	{
		m_GhostCamera.gameObject.SetActive(false);
		m_GhostCamera.gameObject.SetActive(true);

	}

	/// <summary>
	/// Rebuilds the camera's local position from the mode offset and FOV; with an offset of length
	/// 10 and FOV 40 in a 30 to 45 range with distance 3, the camera lands 2 units further out, at
	/// length 12.
	/// </summary>
	private void RefreshCameraLocalPos()
	{
		float distance = (m_Camera.fieldOfView - m_MinFOV) / (m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;

		Vector3 cameraPos = m_PositionFromPivot;
		if (m_CameraMode == ECameraStrategyMode.INDOOR)
		{
			cameraPos = m_PositionFromPivotIndoor;
		}
		cameraPos += cameraPos.normalized*distance;

		m_Camera.transform.localPosition = cameraPos;
	}

	/// <summary>
	/// Moves the camera linearly from its current local position to the new mode's offset over
	/// c_SwitchModeTime seconds, aiming at the pivot each frame; the zoom distance is captured once
	/// at the start.
	/// </summary>
	private IEnumerator SwitchCameraModeCoroutine(ECameraStrategyMode mode)
	{
		float startTime = Time.time;
		Vector3 startPos = m_Camera.transform.localPosition;
		Vector3 endPos = m_PositionFromPivotIndoor;
		float zoomDist = (m_Camera.fieldOfView - m_MinFOV) / (m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;

		if (mode == ECameraStrategyMode.OUTDOOR)
			endPos = m_PositionFromPivot;

		endPos += endPos.normalized*zoomDist;

		m_SwitchCameraMode = true;
		float phase;
		do
		{
			phase = Mathf.Clamp01((Time.time - startTime) / c_SwitchModeTime);
			m_Camera.transform.localPosition = startPos + (endPos-startPos) * phase;
			m_Camera.transform.LookAt(transform);
			yield return 0;
		}
		while (phase < 1.0f);
		m_SwitchCameraMode = false;
	}

	public void SetPivotPosition(Vector3 pos)
	{
		// Writes both the transform and the field, so the next Update keeps the new position.
		Vector3 pivotPos = pos;
		transform.position = pivotPos;
		m_PivotPosition = pivotPos;
	}

	/// <summary>
	/// Passing null unlinks; the linked object's position is stored with y = 0 so the first Update
	/// adds no displacement.
	/// </summary>
	public void LinkPivotTo(GameObject linkTo)
	{
		m_PivotLinkedTo = linkTo;
		if (linkTo)
		{
			m_LinkedToLastPos = linkTo.transform.position;
			m_LinkedToLastPos.y = 0.0f;
		}
	}

	/// <summary>
	/// Turns a screen drag into a ground-plane move: scales by m_CameraDragFactor, negates so the
	/// scene follows the drag, rotates into the camera's orientation and drops y. A delta of (10,
	/// 0) with factor 0.2 gives local (-2, 0, 0), a 2 unit move along the camera's left; when the
	/// camera is pitched, vertical drags lose part of their length when y is dropped.
	/// </summary>
	public Vector3 SpeculateMoveV2(Vector3 pivot, Vector2 delta)
	{
		Vector3 distDeltaPinch = new Vector3(delta.x * m_CameraDragFactor.x, 0.0f, delta.y * m_CameraDragFactor.y);
		distDeltaPinch *= -1;
		Vector3 targetPos = m_Camera.transform.TransformDirection(distDeltaPinch);
		targetPos.y = 0.0f;
		Vector3 targetPivotPos = pivot + targetPos;

		return targetPivotPos;
	}

	public Vector3 SpeculateMoveV2(Vector2 delta)
	{
		return SpeculateMoveV2(m_PivotPosition, delta);
	}

	public void MoveV2(Vector2 delta)
	{
		// A drag in progress cancels any animated Move before the pivot is moved.
		if (CControls.draggingInEffect == true)
		{
			StopMoving();
		}
		m_PivotPosition = SpeculateMoveV2(delta);
	}

	/// <summary>
	/// Cancels a running move, then animates to the target, or jumps there when the GameObject is
	/// inactive because coroutines cannot start on it.
	/// </summary>
	public void Move(Vector3 targetPos, bool ignoreCollisions=true)
	{
		if (m_Moving)
		{
			StopMoving();
		}

		// Stays set until MoveInterpolation finishes or StopMoving runs.
		m_IgnoreAllCamCollisions = ignoreCollisions;

		if (gameObject.activeSelf)
		{
			StartCoroutine("MoveInterpolation", targetPos);
		}
		else
		{
			m_PivotPosition = targetPos;
		}

		// Set by FocusOnTarget or MoveBetweenTwoPoints: the move after a focus restores the FOV
		// stored there, over the same time GetTimeForMove gives for the remaining distance.
		if (m_ReturnToLastFOV)
		{
			m_ReturnToLastFOV = false;
			float dist = (targetPos - m_PivotPosition).magnitude;
			float timeForMove = GetTimeForMove(dist);
			if (gameObject.activeSelf)
			{
				StartCoroutine(ZoomInterpolation(m_LastFOV, timeForMove, true));
			}
			else
			{
				SetZoom(m_LastFOV, true,false);
			}

		}
	}

	public bool IsMoving()
	{
		return m_Moving && gameObject.activeSelf;
	}

	/// <summary>
	/// Moves only when the target lies outside the centre ellipse, unless forced; a move in
	/// progress also forces it so the new target replaces the old one.
	/// </summary>
	public void CenterTo(Vector3 targetPos, bool ignoreCenterTest = false)
	{
		if (m_Moving)
		{
			ignoreCenterTest = true; // Essentially same as StopMoving + command
		}

		if (ignoreCenterTest || !IsPointNearScreenCenter(targetPos))
		{
			Move(targetPos, ignoreCollisions: true);
		}
	}

	/// <summary>
	/// Close pairs are framed together, distant ones focus on the target. Outdoors 10 units apart
	/// goes to MoveBetweenTwoPoints and 20 to FocusOnTarget; in any other mode the threshold stays
	/// 0, so it always focuses on the target.
	/// </summary>
	public void FocusOnShootAction(Vector3 shooterPos, Vector3 targetPos)
	{
		float distBetweenPoints = Vector3.Distance(shooterPos, targetPos);
		float minDistBetweenPointsForCurrentMode = 0.0f;
		switch(m_CameraMode)
		{
		case ECameraStrategyMode.OUTDOOR: minDistBetweenPointsForCurrentMode = c_MinDistBetweenPointsOutdoor; break;
		case ECameraStrategyMode.INDOOR: minDistBetweenPointsForCurrentMode = c_MinDistBetweenPointsIndoor; break;
		}

		if (distBetweenPoints < minDistBetweenPointsForCurrentMode)
		{
			MoveBetweenTwoPoints(shooterPos, targetPos);
		}
		else
		{
			FocusOnTarget(targetPos);
		}
	}

	/// <summary>
	/// Zooms in to 30% of the FOV range while moving: 30 + 0.3 * (45 - 30) = 34.5. The flag is
	/// cleared before Move so this move does not restore the old FOV, then set so the next Move
	/// does.
	/// </summary>
	private void FocusOnTarget(Vector3 targetPos)
	{
		float fMinZoomFactorOnEnemyTurn = 0.3f;
		float zoomTarget = m_MinFOV + (fMinZoomFactorOnEnemyTurn * (m_MaxFOV - m_MinFOV));


		float dist = (targetPos - m_PivotPosition).magnitude;
		float timeForMove = GetTimeForMove(dist);
		m_LastFOV = m_Camera.fieldOfView;
		m_ReturnToLastFOV = false;
		Move(targetPos);
		// Only zooms in; a camera already narrower than the target keeps its FOV.
		if (m_LastFOV > zoomTarget)
		{
			if (gameObject.activeSelf)
			{
				StartCoroutine(ZoomInterpolation(zoomTarget, timeForMove,true));
			}
			else
			{
				SetZoom(zoomTarget,true,false);
			}
		}
		m_ReturnToLastFOV = true;
	}

	private void MoveBetweenTwoPoints(Vector3 p1, Vector3 p2)
	{
		// Nothing to do when both points are already on screen.
		if (IsPointInViewport(p1, false) && IsPointInViewport(p2, false))
		{
			return;
		}

		// Make sure that the first point is on the left
		Vector3 tmp;
		// Orders the points so that p2 - p1 points up or is level in camera space.
		if (m_Camera.transform.InverseTransformDirection(p2 - p1).y < 0)
		{
			tmp = p1;
			p1 = p2;
			p2 = tmp;
		}

		// Try to calculate the zoom parameter so we can see both points
		// View zoom is calculated according to middle screenspace point, soooo... meh
		float length = Vector3.Distance(p1, p2);
		length = (length > c_ZoomBetweenTwoPointsMaxDistance) ? c_ZoomBetweenTwoPointsMaxDistance : length;
		length = (length < c_ZoomBetweenTwoPointsMinDistance) ? c_ZoomBetweenTwoPointsMinDistance : length;
		float divider = (c_ZoomBetweenTwoPointsMaxDistance - c_ZoomBetweenTwoPointsMinDistance);
		float zoomFactor = (c_ZoomBetweenTwoPointsMaxDistance - length) / divider;
		float scaleFactorOnMinZoom = (1.1f*m_MaxFOV);
		float scaleFactor = scaleFactorOnMinZoom - m_MinFOV;
		float zoomTarget = m_MinFOV + ((scaleFactor) * (1.0f - zoomFactor));

		// Calculate the new pivot position by checking the screen distance between points
		Vector3 orig = p1-p2;
		Vector3 origNorm = orig.normalized;
		Vector3 localPos = m_Camera.transform.InverseTransformDirection(orig);

		float distY = Mathf.Abs(localPos.y);
		distY = (distY > c_PointScreenDistMaxY) ? c_PointScreenDistMaxY : distY;
		distY = (distY < c_PointScreenDistMinY) ? c_PointScreenDistMinY : distY;
		float maxPercent = (c_PointScreenDistMaxY - distY) / (c_PointScreenDistMaxY - c_PointScreenDistMinY);

		Vector3 distDelta = origNorm * (1.0f - maxPercent) * c_MoveBetweenPointsOffset;
		Vector3 targetPivotPos = p1 + ((p2 - p1) / 2.0f) + distDelta;

		// Calculate delay according target position relative to pivot
		float dist = (targetPivotPos - m_PivotPosition).magnitude;
		float timeForMove = GetTimeForMove(dist);

		// Store FOV
		m_LastFOV = m_Camera.fieldOfView;
		m_ReturnToLastFOV = false;

		// Move to the point
		Move(targetPivotPos);

		// Calculate the new zoom factor
		StartCoroutine(ZoomInterpolation(zoomTarget, timeForMove,true));
		m_ReturnToLastFOV = true;
	}

	public void Rotate(int dir)
	{
		// dir is +1 or -1 in the snapping math; started by name.
		StartCoroutine("RotationInterpolation", dir);
	}

	public void StartFreeRotate()
	{
		// Cancels any inertia and seeds the ring with zero deltas at slots 0 to 5, each 0.02 s,
		// with a window time of 0.1 s, so the first drag samples are averaged against stillness.
		m_DynamicRotation = false;
		m_TouchDeltaBufferCtr_Last = 0;
		m_TouchDeltaBufferCtr = 5;
		m_TouchTimeCtr = 0.1f;
		m_TouchDeltaCtr.Set(0.0f, 0.0f);
		for (int i = 0; i <= m_TouchDeltaBufferCtr; i++)
		{
			m_TouchBuffer_Pos[i].Set(0.0f, 0.0f);
			m_TouchBuffer_Time[i] = m_TouchTimeCtr / (float)m_TouchDeltaBufferCtr;
		}
	}

	public void FreeRotate(Vector2 touchDelta)
	{
		// A long frame is scaled down to the cap: at dt 0.1 the delta is halved and counted as
		// 0.05 s.
		float realDeltaTime = CRealtimeTiming.realTimeDelta;
		if (realDeltaTime > TOUCH_MAX_DELTA_TIME)
		{
			touchDelta *= TOUCH_MAX_DELTA_TIME / realDeltaTime;
			realDeltaTime = TOUCH_MAX_DELTA_TIME;
		}

		// Add input
		m_TouchBuffer_Pos[m_TouchDeltaBufferCtr] = touchDelta;
		m_TouchBuffer_Time[m_TouchDeltaBufferCtr] = realDeltaTime;
		m_TouchDeltaBufferCtr++;
		if (m_TouchDeltaBufferCtr >= TOUCHDELTABUFFER_MAXITEMS)
		{
			m_TouchDeltaBufferCtr = 0;
		}

		// Add counters
		m_TouchDeltaCtr += touchDelta * realDeltaTime;
		m_TouchTimeCtr += realDeltaTime;
		while ((m_TouchTimeCtr >= TOUCHDELTABUFFER_MAXTIME) || (m_TouchDeltaBufferCtr == m_TouchDeltaBufferCtr_Last))
		{
			m_TouchDeltaCtr -= m_TouchBuffer_Pos[m_TouchDeltaBufferCtr_Last] * m_TouchBuffer_Time[m_TouchDeltaBufferCtr_Last];
			m_TouchTimeCtr -= m_TouchBuffer_Time[m_TouchDeltaBufferCtr_Last];
			m_TouchDeltaBufferCtr_Last++;
			if (m_TouchDeltaBufferCtr_Last >= TOUCHDELTABUFFER_MAXITEMS)
			{
				m_TouchDeltaBufferCtr_Last = 0;
			}
		}

		// Time-weighted mean of horizontal drag, used as the yaw change in degrees for this frame
		// and negated unless rotation is inverted; a steady 6 px per frame drag turns the pivot by
		// -6 degrees per frame.
		m_LastDeltaAngle = (m_TouchDeltaCtr / m_TouchTimeCtr).x * (!c_CamRotInverted ? -1 : 1);
		m_PivotRotation += m_LastDeltaAngle;
	}

	public void FinishFreeRotate()
	{
		// Hands the last yaw step to Update, which decays it to a stop.
		m_DynamicRotation = true;
	}

	/// <summary>
	/// Clamps to the FOV range unless overridden; non-instant calls only set the target that
	/// UpdatePinchPosition eases toward while m_PinchReturn is set.
	/// </summary>
	public void SetZoom(float val, bool instant = false, bool minmaxZoomOverride = false)
	{
		if (!minmaxZoomOverride)
		{
			if (val < m_MinFOV) val = m_MinFOV;
			else if (val > m_MaxFOV) val = m_MaxFOV;
		}

		m_DesiredFOV = val;
		if (instant)
		{
			// Instant changes move the camera backward in proportion to the FOV change: 35 to 45
			// over a range of 15 with distance 3 is 2 units back.
			float distance = (val - m_Camera.fieldOfView) / (m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;
			m_Camera.transform.Translate(distance * Vector3.back, Space.World);
			m_Camera.fieldOfView = val;
			m_PinchReturn = false;
		}
	}

	/// <summary>
	/// Queues a FOV change scaled by m_CameraZoomFactor. With crop, the result is clamped to the
	/// range; without it, movement past a limit runs at one fifth speed, with a hard cap of min /
	/// 1.2 to max * 1.2 (25 to 54 for 30 and 45). A second call in the same frame replaces the
	/// pending change rather than adding to it.
	/// </summary>
	public void AddZoom(float val, bool withCrop)
	{
		float prevFov = m_Camera.fieldOfView;
		float desiredFov = m_Camera.fieldOfView;
		val *= m_CameraZoomFactor;

		if (withCrop)
		{
			if (desiredFov + val < m_MinFOV) //Zooming IN
			{
				desiredFov = m_MinFOV;
			}
			else if (desiredFov + val > m_MaxFOV)	//Zooming OUT
			{
				desiredFov = m_MaxFOV;
			}
			else
			{
				desiredFov += val;
			}
		}
		else
		{
			if (desiredFov + val < m_MinFOV)
			{
				desiredFov += val / 5.0f;
			}
			else if (desiredFov + val > m_MaxFOV)
			{
				desiredFov += val / 5.0f;
			}
			else
			{
				desiredFov += val;
			}
		}
			if (desiredFov < m_MinFOV / 1.2f)
			{
				desiredFov = m_MinFOV / 1.2f;
			}
			else if (desiredFov > m_MaxFOV * 1.2f)
			{
				desiredFov = m_MaxFOV * 1.2f;
			}

		m_DesiredDeltaFOV = desiredFov - prevFov;
		m_PinchReturn = false;
		m_ZoomUpdate = true;
	}

	/// <summary>
	/// Applies the queued FOV change once, with the matching pull-back and a HUD resize for the new
	/// view.
	/// </summary>
	private void AddZoomUpdate()
	{
		if(!m_ZoomUpdate)
		{
			return;
		}

		m_Camera.fieldOfView += m_DesiredDeltaFOV;
		float distance = (m_DesiredDeltaFOV ) / (m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;
		m_Camera.transform.Translate(distance * Vector3.back, Space.World);
		CGUIHUD.UpdateFloatingHUDSize();

		m_ZoomUpdate = false;
	}

	// Works only on mobile devices
	public void Pinch()
	{
		// Records the starting angle between the two touches and resets the rotation ring;
		// PinchRotation then turns angle changes into rotation each Update.
		m_PreviousPinchAngle = GetPinchAngle();
		m_PinchRotation = true;
		StartFreeRotate();
	}

	/// <summary>
	/// Runs every Update but does nothing until Pinch is called.
	/// </summary>
	public void PinchRotation()
	{
		if (!m_PinchRotation)
			return;

		float pinchAngle = GetPinchAngle();
		// The angle change is wrapped into -PI..PI and multiplied by the finger spacing to get a
		// drag-like length; 0.05 rad at 400 px apart feeds 20 into FreeRotate.
		float deltaAngle = m_PreviousPinchAngle - pinchAngle;

		// Make sure that angles are constrained to PI
		if (deltaAngle < -Mathf.PI)
			deltaAngle += 2.0f * Mathf.PI;
		else if (deltaAngle > Mathf.PI)
			deltaAngle -= 2.0f * Mathf.PI;
		FreeRotate(new Vector2(deltaAngle * GetPinchDistance(), 0.0f));

		m_PreviousPinchAngle = pinchAngle;
	}

	public float GetPinchAngle()
	{
		// Returns 0 unless exactly two touches are down, so a lifted finger yields a zero angle.
		if (Input.touchCount != 2)
		{
			return 0.0f;
		}

		Vector2 offset = Input.GetTouch(0).position - Input.GetTouch(1).position;
		return Mathf.Atan2(offset.y, offset.x);
	}

	public float GetPinchDistance()
	{
		if (Input.touchCount != 2)
		{
			return 0.0f;
		}

		return Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
	}

	/// <summary>
	/// Ends the pinch, leaves the last rotation step to decay, and if the unclamped zoom left the
	/// FOV outside the range, sets a non-instant target at the nearest limit that
	/// UpdatePinchPosition eases back to.
	/// </summary>
	public void PinchRelease()
	{
		FinishFreeRotate();

		m_PinchRotation = false;

		m_PinchReturnSpeed = c_PinchReturnNormalSpeed;

		// Not sure if this is the correct behaviour but whatever
		if (m_Camera.fieldOfView > m_MaxFOV)
		{
			m_PinchReturn = true;
			SetZoom(m_MaxFOV);
		}
		else if (m_Camera.fieldOfView < m_MinFOV)
		{
			m_PinchReturn = true;
			SetZoom(m_MinFOV);
		}
	}

	public float GetScreenDistanceFromCenter(Vector3 pos)
	{
		// Screen-space distance in pixels, with depth dropped.
		Vector3 delta = m_Camera.gameObject.GetComponent<Camera>().WorldToScreenPoint(pos);
		delta.z = 0.0f;

		return (delta - m_ScreenCenterPos).magnitude;
	}

	/// <summary>
	/// Tests the projected point against the pixel rectangle; with addMore the bounds grow on each
	/// side by 0.1 of the width and height, e.g. 192 px on a 1920 wide screen.
	/// </summary>
	public bool IsPointInViewport(Vector3 pos, bool addMore = false)
	{
		Vector3 viewportPos = m_Camera.WorldToScreenPoint(pos);
		
		float extraOnX = 0.0f;
		float extraOnY = 0.0f;

		if (addMore)
		{
			extraOnX = m_Camera.gameObject.GetComponent<Camera>().pixelWidth * c_CollisionCheckTimeDelayShort;
			extraOnY = m_Camera.gameObject.GetComponent<Camera>().pixelHeight * c_CollisionCheckTimeDelayShort;
		}

		return !(viewportPos.x < -extraOnX ||
			viewportPos.x > m_Camera.gameObject.GetComponent<Camera>().pixelWidth + extraOnX ||
			viewportPos.y < -extraOnY ||
			viewportPos.y > m_Camera.gameObject.GetComponent<Camera>().pixelHeight + extraOnY);
	}

	public bool IsPointNearScreenCenter(Vector3 pos)
	{
		// Ellipse test (dx / ax)^2 + (dy / ay)^2 <= 1; on 1920x1080 a point at (1728, 540) gives
		// exactly 1 and counts as near the centre.
		Vector2 delta = m_Camera.WorldToScreenPoint(pos);
		float percentageX = ((float)delta.x - (float)m_ScreenCenterPos.x) * (float)(delta.x - m_ScreenCenterPos.x) / (m_EllipseHalfAxisX * m_EllipseHalfAxisX);
		float percentageY = ((float)delta.y - (float)m_ScreenCenterPos.y) * (float)(delta.y - m_ScreenCenterPos.y) / (m_EllipseHalfAxisY * m_EllipseHalfAxisY);

		return (percentageX + percentageY) <= 1.0f;
	}

	private void UpdateLinking()
	{
		// Paused during the action camera; the last position is not updated then, so the
		// displacement collected during the pause is applied in one step on the first frame
		// afterwards.
		if (!m_PivotLinkedTo || m_InActionCamera)
		{
			return;
		}

		Vector3 linkedToPos = m_PivotLinkedTo.transform.position;
		linkedToPos.y = 0.0f;
		// Only the horizontal displacement is applied, so the pivot stays at its own height.
		m_PivotPosition += linkedToPos - m_LinkedToLastPos;
		m_LinkedToLastPos = linkedToPos;
	}

	/// <summary>
	/// Piecewise speed with a 0.5 s floor: under 4 units at 5 units/s, under 20 at 10 units/s,
	/// otherwise 30 units/s. 2 units gives 0.4 then 0.5, 10 gives 1.0, 30 gives 1.0.
	/// </summary>
	private float GetTimeForMove(float dist)
	{
		float timeForMove;
		if (dist < 4.0f)
		{
			timeForMove = dist / c_MoveSpeedShortDistance;
		}
		else if (dist < 20.0f)
		{
			timeForMove = dist / (2.0f* c_MoveSpeedShortDistance);
		}
		else
		{
			timeForMove = dist / c_MoveSpeedLongDistance;
		}

		if (timeForMove < c_RotationTime)
		{
			timeForMove = c_RotationTime;
		}

		return timeForMove;
	}

	/// <summary>
	/// Eases the FOV over the given time, using an instant SetZoom each frame so the pull-back
	/// tracks the FOV; m_Interpolating stays set until the last step.
	/// </summary>
	private IEnumerator ZoomInterpolation(float targetFOV, float time, bool maxZoomOverride)
	{
		float startFOV = m_Camera.fieldOfView;
		float startTime = Time.time;

		float phase = 0.0f;
		do
		{
			phase = Mathf.Clamp01(CMathHelper.InterpolateFactor(Time.time - startTime, time, 3));
			SetZoom(startFOV + (targetFOV - startFOV) * phase, true, maxZoomOverride);
			m_Interpolating = true;
			yield return 0;
		}
		while (phase < 1.0f);
		m_Interpolating = false;
	}

	/// <summary>
	/// Adds the eased step (f - fLast) instead of setting an absolute position, so drags, linking
	/// and clamps applied to the pivot during the move are kept.
	/// </summary>
	private IEnumerator MoveInterpolation(Vector3 targetPos)
	{
		Vector3 startPos = m_PivotPosition;
		float dist = (targetPos - startPos).magnitude;
		float totalTime = GetTimeForMove(dist);

		float startTime = Time.time;
		float fLast = 0.0f;
		m_Moving = true;
		float f;
		do
		{
			f = Mathf.Clamp01(CMathHelper.InterpolateFactor(Time.time - startTime, totalTime, 3));
			m_PivotPosition += (targetPos - startPos) * (f - fLast);
			fLast = f;
			yield return 0;
		}
		while (f < 1.0f);
		m_Moving = false;

		// Re-enables pivot collision clamping once the move completes.
		m_IgnoreAllCamCollisions = false;
	}

	// Basically, try to align to predefined rotation indents
	float FindRotationDelta(int dir, float actAngle)
	{
		// Returns the yaw change needed to reach a neighbouring snap angle. Within 5 degrees of a
		// snap it goes one 90 degree step in dir; otherwise the first snap within 85 degrees is
		// the reference, with an extra step when past its 45 degree midpoint. At 100 with dir +1
		// the reference is 65 and the result is 55, landing on 155; with dir -1 it is -125,
		// landing on -25, i.e. 335. With no match it returns 0.
		float angleDiff = 0.0f;
		for (int i = 0; i < s_RotationIndents.Length; ++i)
		{
			if (actAngle >= s_RotationIndents[i] - 5.0f && actAngle <= s_RotationIndents[i] + 5.0f)
			{
				angleDiff = s_RotationIndents[i] - actAngle + dir * 90;
				break;
			}
			if (actAngle > s_RotationIndents[i] - 85.0f && actAngle < s_RotationIndents[i] + 85.0f)
			{
				float minimumAngle = s_RotationIndents[i] - 45.0f;
				float maximumAngle = s_RotationIndents[i] + 45.0f;
				if (dir == -1)
				{
					if (actAngle < minimumAngle)
						angleDiff = s_RotationIndents[i] - actAngle + dir * 180;
					else
						angleDiff = s_RotationIndents[i] - actAngle + dir * 90;
				}
				else
				{
					if (actAngle > maximumAngle)
						angleDiff = s_RotationIndents[i] - actAngle + dir * 180;
					else
						angleDiff = s_RotationIndents[i] - actAngle + dir * 90;
				}
				break;
			}
		}
		return angleDiff;
	}

	/// <summary>
	/// Rotates by a plain 90 degrees times dir while another zoom or rotation is interpolating, and
	/// otherwise snaps to an indent; the change is spread over c_RotationTime with the same
	/// incremental stepping as MoveInterpolation.
	/// </summary>
	private IEnumerator RotationInterpolation(int dir)
	{
		float startTime = Time.time;
		float fLast = 0.0f;
		float angleDiff = dir * 90;

		if (!m_Interpolating)
		{
			angleDiff = FindRotationDelta(dir, CMathHelper.BaseAngle(m_PivotRotation));
		}
		
		float f;
		do
		{
			f = Mathf.Clamp01(CMathHelper.InterpolateFactor(Time.time - startTime, c_RotationTime, 3));
			m_PivotRotation += angleDiff * (f - fLast);
			fLast = f;
			m_Interpolating = true;
			yield return 0;
		}
		while (f < 1.0f);
		m_Interpolating = false;
	}

	public void StopMoving()
	{
		// Only stops moves started by name, which is how Move starts them.
		StopCoroutine("MoveInterpolation");
		m_IgnoreAllCamCollisions = false;
		m_Moving = false;
	}

	private void UpdatePinchPosition()
	{
		// Eases the remaining FOV offset by (1 - dt * speed) per frame; at 60 fps with speed 20
		// that is about 0.67, so going from 50 toward 45 gives about 48.33, and the ease ends once
		// the offset is within 0.001 or has crossed zero.
		if (!m_PinchReturn)
		{
			return;
		}

		float prevFov = m_Camera.fieldOfView;
		float delta = m_Camera.fieldOfView - m_DesiredFOV;
		delta -= delta * Time.deltaTime * m_PinchReturnSpeed;
		if ((m_Camera.fieldOfView > m_DesiredFOV && delta <= 0.001f) || (m_Camera.fieldOfView < m_DesiredFOV && delta >= -0.001f))
		{
			delta = 0.0f;
			m_PinchReturn = false;
		}
		m_Camera.fieldOfView = m_DesiredFOV + delta;

		// Pulls the camera back in step with the FOV change, as SetZoom does.
		float distance = (m_Camera.fieldOfView - prevFov) / (m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;
		m_Camera.transform.Translate(distance * Vector3.back, Space.World);
	}

//Camera Position, LookAt and  Bullet Collision relative Clamps

	//Pivot Collider shape relative to keep pivot position inside the valid area - usually a sphere
    private void ClampPivotPos()
    {
	// Skipped while a Move is animating the pivot.
	if(m_IgnoreAllCamCollisions)
	{
		return;
	}

        // Checks for camera-collision geometry within 3 units, then casts rays along the four
        // world horizontal axes; a hit at distance d pushes the pivot 3 - d units the other way,
        // so a wall 1 unit ahead moves it back 2.
        float fMaxObstacleDetectionDist = 3f;
		Collider[] hittedCols = CTools.OverlapSphere(m_PivotPosition, fMaxObstacleDetectionDist, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION));

        if (hittedCols.Length == 0)
            return;

        RaycastHit hit;
		Vector3 forward = Vector3.forward;
		Vector3 back = Vector3.back;
		Vector3 left = Vector3.left;		
		Vector3 right = Vector3.right;
		
		Vector3[] arrayForBulletsCollDetection = new Vector3[4]{forward, back, left, right   };

		for(int iBullet=0; iBullet< arrayForBulletsCollDetection.Length; iBullet++)
		{
			bool maxDistBlocked = CTools.Raycast(m_PivotPosition, arrayForBulletsCollDetection[iBullet], out hit, fMaxObstacleDetectionDist, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION));

			if(maxDistBlocked)
			{
				float distCorrection = fMaxObstacleDetectionDist - hit.distance;
				m_PivotPosition = m_PivotPosition +  ((-distCorrection)* arrayForBulletsCollDetection[iBullet]);
			}
		}//iBullet
    }
    
	//Camera Position relative Clamp - allways look at target
    private void ClampCameraPos()
    {
		// Skipped in the action camera and during mode transitions, which position the camera
		// themselves.
		if (m_InActionCamera || m_SwitchCameraMode)
		{
			return;
		}

        // The local position is rebuilt from the mode offset and current FOV each frame; the
        // previous local position is the start point for the smoothing below.
        Vector3 camBeforePos = m_Transform.localPosition;
        RefreshCameraLocalPos();
        
		RaycastHit hit;
		
		Vector3 camRealWorldPos = m_Camera.transform.position;
		Vector3 dir = camRealWorldPos - m_PivotPosition;
		
		// Casts from the pivot to the camera's intended position; on a hit the camera moves to the
		// hit point in pivot space, keeping its height.
		bool bHitted = CTools.Raycast(m_PivotPosition, dir, out hit, (dir).magnitude, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION));
		if(bHitted)
		{
			Vector3 lCollisionPos = transform.InverseTransformPoint(hit.point);			

			//Y var fix as local space for actual character its allways the same because they are on the same y
            lCollisionPos.y = m_Camera.transform.localPosition.y;
			m_Camera.transform.localPosition = lCollisionPos;

			
		}

		// Limits camera travel to 10 units per second from the previous local position, about 0.17
		// units per frame at 60 fps, so corrections glide instead of snapping.
		Vector3		  currentCamLocalPos = m_Camera.transform.localPosition;
		float		  finalDist			  = Vector3.Distance(currentCamLocalPos, camBeforePos);		
		Vector3		  normalMove		  = (currentCamLocalPos- camBeforePos).normalized;
		float		  maxCamSpeed         = 10f;

		float		  dist  			  = Mathf.Min(finalDist, maxCamSpeed * Time.deltaTime);
		m_Camera.transform.localPosition = camBeforePos + normalMove * dist;
    }

	/// <summary>
	/// Sets only the field; the transform follows on the next Update. correctInvalid runs the
	/// camera clamp, not the pivot clamp.
	/// </summary>
	public void SetPivotPositionDirectly(Vector3 pos, bool correctInvalid=false)
	{
		m_PivotPosition = pos;
		
	    if(correctInvalid)
		{
			ClampCameraPos();
		}
		
	}
	
	public Vector3 GetPivotPosition()
	{
		return m_PivotPosition;
	}
	
	/// <summary>
	/// Raw yaw in degrees; ongoing inertia or rotation coroutines keep adding to it.
	/// </summary>
	public void SetPivotRotationDirectly(float angle)
	{
		m_PivotRotation = angle;
	}
	
	public float GetPivotRotation()
	{
		return m_PivotRotation;
	}

	public void EnableForceIndoorCamType(bool enable)
	{
		m_ForceIndoorCamMode = enable;
	}

	public void CenterToActiveCharacter()
	{
		// Forces the move even when the character is already near the screen centre.
		GameObject activeCharGO = CCharacterManager.GetActiveCharGO();
		if (activeCharGO != null)
		{
			CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);
		}
	}

    // Handle camera collision
	private void CheckForCollisions()
	{
		// Rebuilt every frame. Colliders between the camera and the active character are revealed
		// unless that character has a hidden roof; then, for each operator, characters on the
		// cover-generator layer blocked from view are collected and ghosted.
		m_CollisionHits.Clear();
		m_CharsInCollision.Clear();

		// Add any gameplay collisions
		CCharacter activeChar = CCharacterManager.GetActiveChar() ;
		if (activeChar != null)
		{
			bool bActiveCharHasHiddenRoof = activeChar.GetHasHiddenRoof();

			if (!bActiveCharHasHiddenRoof)
			{
				FindHitsForCharacter(activeChar, false);
			}
			
		}

		UpdateCollisionVisuals();

		for (int iOper = 0; iOper < CCharacterManager.GetOperatorCount(); iOper++)
		{
			CCharacter chr = CCharacterManager.GetOperatorsList()[iOper];
			bool enemyVisible = FindHitsForCharacter(chr, true);
			if (enemyVisible)
			{
				m_CharsInCollision.Add(chr);
			}

			// Also checks characters in the player's global visibility that this operator saw in
			// the current turn; dead or missing entries and characters already collected are
			// skipped, so none is added twice.
			foreach( KeyValuePair<CCharacter, TCharacterVisGlobal> kvp  in CCharacterManager.GetPlayerGlobalVisibility() )
			{
				if(kvp.Key == null || kvp.Key.IsDead() )
				{
					continue;
				}

				if(m_CharsInCollision.Contains(kvp.Key))
				{//check if the key its in the list to not repeat in charMode
					continue;	
				}

				TCharacterVisGlobal visGlobX = kvp.Value;
				
				if(!visGlobX.SeenByEnemies.Contains(chr) )
				{
					continue;
				}

				if( kvp.Value.LastTurnSeen == CTurnManager.GetCurrentTurn() )//only add the chars seen in the current turn
				{
					enemyVisible = FindHitsForCharacter(kvp.Key, true);
					if (enemyVisible)
					{
						m_CharsInCollision.Add(kvp.Key);
					}
				}
			}
		}

		UpdateCollisionsCharMode();
	}

	/// <summary>
	/// Aims at a point 1 unit above the character's feet and only tests characters within the
	/// widened viewport. In character mode any hit means the character is blocked; otherwise each
	/// hit collider is stored once per GameObject and true is returned.
	/// </summary>
	private bool FindHitsForCharacter(CCharacter chr, bool forCharMode)
	{
		if(!chr)
		{
			Debug.Log("invalid call for char "+ chr);
			return false;
		}

		Vector3 charWorldPointWarp 		  = chr.transform.position + 1.0f * Vector3.up;

		if(IsPointInViewport(charWorldPointWarp, true))
		{
			CPhysicalLayers.EPhysicalLayers  layerToCollterm   = CPhysicalLayers.EPhysicalLayers.PL_CAMERA_LINEOFSIGHT;

			if(forCharMode)
			{
				layerToCollterm= CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR;
			}

			Vector3 vDirectionWorldPoint = charWorldPointWarp - m_Camera.transform.position;	
		
			RaycastHit[] allCameraClickableHits = CTools.RaycastAll(m_Camera.transform.position, vDirectionWorldPoint, vDirectionWorldPoint.magnitude, CPhysicalLayers.LayerToUInt(layerToCollterm));

			if (allCameraClickableHits.Length == 0)
			{
				// With no hit on the chosen layer the character is not blocked from the camera.
				return false; // Can't be blocked, not visible anyway
			}

			if(forCharMode)
			{
				return true;
			}
	
			for(int i=0; i< allCameraClickableHits.Length; i++)
			{
				bool bRepeated  = false;
				
				for (int iHit = 0; iHit < m_CollisionHits.Count; iHit++)
				{
					if (m_CollisionHits[iHit].collider.gameObject == allCameraClickableHits[i].collider.gameObject)
					{
						bRepeated  = true;
						break;
					}
				}
				if(!bRepeated)
				{
					m_CollisionHits.Add(allCameraClickableHits[i]);
				}
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Colliders shown last frame but not hit now are hidden; the list is then rebuilt from this
	/// frame's hits, starting ShowCollider(true) for each collider with a CCameraCollider
	/// component.
	/// </summary>
	private void UpdateCollisionVisuals()
	{
		// Disable non-colliding items
		for (int iCollider = m_ActiveCollisions.Count - 1; iCollider >= 0; iCollider--)
		{
			int removeIndex = -1;
			// Check if exists in current covers
			for (int iHit = 0; iHit < m_CollisionHits.Count; iHit++)
			{
				RaycastHit charBoard = m_CollisionHits[iHit];
				CCameraCollider cTest = charBoard.collider.gameObject.GetComponent<CCameraCollider>();

				if (cTest && (m_ActiveCollisions[iCollider] == cTest))
				{
					removeIndex = iCollider;
					break;
				}
			}
			if (removeIndex == -1)
			{
				StartCoroutine(m_ActiveCollisions[iCollider].ShowCollider(false));
				m_ActiveCollisions.RemoveAt(iCollider);
			}
		}

		// Enable new collision points
		m_ActiveCollisions.Clear();
		for (int iHit = 0; iHit < m_CollisionHits.Count; iHit++)
		{
			// Show new collider
			CCameraCollider cTest = m_CollisionHits[iHit].collider.gameObject.GetComponent<CCameraCollider>();
			if (cTest)
			{
				StartCoroutine(cTest.ShowCollider(true));
				m_ActiveCollisions.Add(cTest);
			}
		}
	}

	/// <summary>
	/// Characters ghosted last frame but no longer blocked have their forced visual mode reset; all
	/// blocked characters are then ghosted. Characters in the ignore list are set back to normal
	/// afterwards, so the ignore list wins over ghosting.
	/// </summary>
	private void UpdateCollisionsCharMode()
	{
		// Disable non-colliding items
		for (int iColChars = m_ActiveCharsCollisions.Count - 1; iColChars >= 0; iColChars--)
		{
			int removeIndex = -1;
			// Check if exists in current covers
			for (int iHit = 0; iHit < m_CharsInCollision.Count; iHit++)
			{
				CCharacter cTest = m_CharsInCollision[iHit];
				
				if (m_ActiveCharsCollisions[iColChars] == cTest)
				{
					removeIndex = iColChars;
					break;
				}
			}
			if (removeIndex == -1)
			{
				m_ActiveCharsCollisions[iColChars].ResetForcedVisMode();
				m_ActiveCharsCollisions.RemoveAt(iColChars);
			}
		}
		
		// Enable new collision points
		m_ActiveCharsCollisions.Clear();
		for (int iColChar = 0; iColChar < m_CharsInCollision.Count; iColChar++)
		{
			// Show new collider
			CCharacter charComp = m_CharsInCollision[iColChar];
			charComp.SetCharacterVisualMode(ECharVisualMode.GHOST, true);
			m_ActiveCharsCollisions.Add(charComp);
		}
		
		foreach (CCharacter c in m_IgnoreCharsCollisions)
		{
			c.SetCharacterVisualMode(ECharVisualMode.NORMAL, true);
		}
	}
	
	/// <summary>
	/// A character added twice stays in the list; removal takes out one entry and resets its forced
	/// visual mode.
	/// </summary>
	public void AddCharToColisionIgnoreList(CCharacter chr)
	{
		m_IgnoreCharsCollisions.Add(chr);
	}
	
	public void RemoveCharFromCollisionIgnoreList(CCharacter  chr)
	{
		m_IgnoreCharsCollisions.Remove(chr);
		chr.ResetForcedVisMode();
	}

	public void ToggleDesaturation(bool enable)
	{
		m_Camera.gameObject.GetComponent<ColorCorrectionCurves>().enabled = enable;
	}

	/// <summary>
	/// Found by path in the scene; if it is not found, the previous listener is kept.
	/// </summary>
	private void StoreListener()
	{
		GameObject audioListener = GameObject.Find("_StrategyCamera/AudioListener");
		if (audioListener)
		{
			m_Listener = audioListener.GetComponent<AudioListener>();
		}
	}

	public AudioListener GetListener()
	{
		if (!m_Listener)
		{
			StoreListener();
		}
		return m_Listener;
	}

	/// <summary>
	/// Compares yaw only; Mathf.DeltaAngle gives -180..180, so cameras at 10 and 200 degrees differ
	/// by -170 and the switch is refused beyond 120.
	/// </summary>
	public bool CanGoToActionCamera(Camera targetCamera)
	{
		Quaternion quat_I = m_Camera.transform.rotation;
		Quaternion quat_F = targetCamera.transform.rotation;
		float deltaY_I2F;

		Vector3 euler_I = quat_I.eulerAngles;
		deltaY_I2F=Mathf.DeltaAngle(euler_I.y, quat_F.eulerAngles.y);

		if (Mathf.Abs(deltaY_I2F) > 120)//camera angle changed too much
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Disables input, enables the skybox and sets m_InActionCamera so Update stops zooming, aiming
	/// and clamping. Position, rotation (aimed at targetPos) and FOV ease toward the target camera
	/// over c_InterpolateToActCamTime, then snap to the end values. The starting pose is stored for
	/// the way back, the shake starts, and a 0.3 s wait lets a caller yielding on this coroutine
	/// pause before continuing.
	/// </summary>
	public IEnumerator InterpolateToActionCamera(Camera targetCamera, Vector3 targetPos)
	{
		Debug.LogWarning("Camera switching to action mode");
		CInput.EnableNGUIButtons(false);
		CInput.EnableSceneTouchControls(false);
		CLevelInit.EnableSkybox(true); // Camera is hands off right now, enable the skybox
		
		Vector3 startPos = m_Camera.transform.position;
		Vector3 endPos = targetCamera.transform.position;
		Quaternion startRot = m_Camera.transform.rotation;
		Quaternion endRot = Quaternion.LookRotation(targetPos - targetCamera.transform.position);
		
		float startFOV = m_Camera.fieldOfView;
		float endFOV = targetCamera.fieldOfView;
		
		m_InActionCamera = true;
		m_DoCameraShake = false;

		float startTime = Time.time;
		while (Time.time - startTime < c_InterpolateToActCamTime)
		{
			float phase = CMathHelper.InterpolateFactor(Time.time - startTime, c_InterpolateToActCamTime, 3);
			
			m_Camera.transform.position = startPos + (endPos - startPos) * phase;
			m_Camera.transform.rotation = Quaternion.Slerp(startRot, endRot, phase);
			m_Camera.fieldOfView = startFOV + (endFOV - startFOV) * phase;
			
			yield return 0;
		}
		
		// Check the final position, because for some reason the phase doesn't reach 1.0
		m_Camera.transform.position = endPos;
		m_Camera.transform.rotation = endRot;
		m_Camera.fieldOfView = endFOV;
		m_ActionShakeBasePosition = targetCamera.transform.position;
		m_DoCameraShake = true;
		
		m_BeforeActionCameraPosition = startPos;
		m_BeforeActionCameraRotation = startRot;
		m_BeforeActionCameraFOV = startFOV;

		yield return new WaitForSeconds (0.3f);
	}
	
	public IEnumerator InterpolateBackFromActionCamera()
	{
		// Does nothing unless the action camera is active.
		if (!m_InActionCamera)
		{
			yield break;
		}

		Vector3 startPos = m_Camera.transform.position;
		Vector3 endPos = m_BeforeActionCameraPosition;
		Quaternion startRot = m_Camera.transform.rotation;
		Quaternion endRot = m_BeforeActionCameraRotation;
		
		float startFOV = m_Camera.fieldOfView;
		float endFOV = m_BeforeActionCameraFOV;
		
		// The shake stops before easing back to the stored pose, FOV and rotation; input and pivot
		// control return only after the final snap.
		m_DoCameraShake = false;
		
		float startTime = Time.time;
		while (Time.time - startTime < c_InterpolateFromActCamTime)
		{
			float phase = CMathHelper.InterpolateFactor(Time.time - startTime, c_InterpolateFromActCamTime, 3);
			
			m_Camera.transform.position = startPos + (endPos - startPos) * phase;
			m_Camera.transform.rotation = Quaternion.Slerp(startRot, endRot, phase);
			m_Camera.fieldOfView = startFOV + (endFOV - startFOV) * phase;
			
			yield return 0;
		}
		
		// Check the final position, because for some reason the phase doesn't reach 1.0
		m_Camera.transform.position = endPos;
		m_Camera.transform.rotation = endRot;
		m_Camera.fieldOfView = endFOV;
		m_InActionCamera = false;
		CLevelInit.EnableSkybox(false); // Disable the skybox and return the camera control to user
		CInput.EnableNGUIButtons(true);
		CInput.EnableSceneTouchControls(true);
	}

	public bool IsInActionCamera()
	{
		return m_InActionCamera;
	}

	public void SetCameraObjType( ECameraType type )
	{
		// Asking for the current camera type does nothing; otherwise BASIC selects the basic
		// camera and any other type the enhanced one.
		if( m_CameraObjType == type )
			return;

		if( type == ECameraType.BASIC )
		{
				InitCam(m_CameraBasic);
		}
		else
		{
				InitCam(m_CameraEnh);
		}
	}

	public void UpdateMaxZoomDist()
	{
		// Computer play, except on PS3, gets the high pull-back distance; everything else gets the
		// low one.
		if (CTools.PlayedOnComputer() && Application.platform != RuntimePlatform.PS3)
		{
			m_MaxZoomDistance = m_MaxZoomDistanceHigh;
		}
		else
		{
			m_MaxZoomDistance = m_MaxZoomDistanceLow;
		}
	}

}
