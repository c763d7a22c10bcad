/*
 * Picks which of a character's action cameras to use when shooting or running. Awake finds each
 * camera by child name, moves the run camera's pivot under the sibling Hips/Spine bone and
 * disables the eight shooting cameras. Start reads the CCharacter from the parent, after which
 * this object deactivates itself. On a shoot request, the camera choice depends on the character's
 * current cover envelope, the param string and the stance. A candidate camera is returned only
 * when CTools.SphereCast from it toward the target returns false; otherwise the result is null.
 */
using UnityEngine;
public class CCharActionCameras : MonoBehaviour
{
	private Camera m_ShootLeftShoulderCamera;
	private Camera m_ShootRightShoulderCamera;
	private Camera m_ShootLeftShoulderStandCamera;
	private Camera m_ShootRightShoulderStandCamera;
	private Camera m_ShootAroundCornerLeftCamera;
	private Camera m_ShootAroundCornerRightCamera;
	private Camera m_ShootOverObstacleLeftCamera;
	private Camera m_ShootOverObstacleRightCamera;
	private Camera m_RunCamera;
	private CCharacter m_Character;
	
	private void Awake()
	{
		m_ShootLeftShoulderCamera = ((Component)base.transform.FindChild("ShootLeftShoulderCamera")).GetComponent<Camera>();
		m_ShootRightShoulderCamera = ((Component)base.transform.FindChild("ShootRightShoulderCamera")).GetComponent<Camera>();
		m_ShootLeftShoulderStandCamera = ((Component)base.transform.FindChild("ShootLeftShoulderStandCamera")).GetComponent<Camera>();
		m_ShootRightShoulderStandCamera = ((Component)base.transform.FindChild("ShootRightShoulderStandCamera")).GetComponent<Camera>();
		m_ShootAroundCornerLeftCamera = ((Component)base.transform.FindChild("ShootAroundCornerLeft")).GetComponent<Camera>();
		m_ShootAroundCornerRightCamera = ((Component)base.transform.FindChild("ShootAroundCornerRight")).GetComponent<Camera>();
		m_ShootOverObstacleLeftCamera = ((Component)base.transform.FindChild("ShootOverObstacleLeft")).GetComponent<Camera>();
		m_ShootOverObstacleRightCamera = ((Component)base.transform.FindChild("ShootOverObstacleRight")).GetComponent<Camera>();
		// The run camera sits one level down, under "RunCameraPivot".
		m_RunCamera = ((Component)base.transform.FindChild("RunCameraPivot").FindChild("RunCamera")).GetComponent<Camera>();
		((Component)m_RunCamera).transform.parent.parent = base.transform.parent.FindChild("Hips").FindChild("Spine");
		((Behaviour)m_ShootLeftShoulderCamera).enabled = false;
		((Behaviour)m_ShootRightShoulderCamera).enabled = false;
		((Behaviour)m_ShootLeftShoulderStandCamera).enabled = false;
		((Behaviour)m_ShootRightShoulderStandCamera).enabled = false;
		((Behaviour)m_ShootAroundCornerLeftCamera).enabled = false;
		((Behaviour)m_ShootAroundCornerRightCamera).enabled = false;
		((Behaviour)m_ShootOverObstacleLeftCamera).enabled = false;
		((Behaviour)m_ShootOverObstacleRightCamera).enabled = false;
	}
	
	private void Start()
	{
		m_Character = ((Component)base.transform.parent).gameObject.GetComponent<CCharacter>();
		// Deactivation comes after m_Character is read, since ChooseShootCamera and GetCamera rely
		// on that reference.
		base.gameObject.SetActive(false);
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// Any type other than SHOOT or RUN returns null.
	/// </summary>
	public Camera ChooseCameraByActionType(EActionCameraType actionCameraType, Vector3 targetPos, string param)
	{
		switch (actionCameraType)
		{
		case EActionCameraType.SHOOT:
			return ChooseShootCamera(targetPos, param);
		case EActionCameraType.RUN:
			return m_RunCamera;
		default:
			return null;
		}
	}
	
	private Camera ChooseShootCamera(Vector3 targetPos, string param)
	{
		Vector3 dir = default(Vector3);
		CCoverEnvelope currCoverEnv = m_Character.GetMovementComponent().GetCurrCoverEnv();
		// Shoulder cameras are used when there is no cover, or when param is exactly "NormalStand"
		// or "NormalDuck", even while in cover.
		if (currCoverEnv == null || !(param != "NormalStand") || !(param != "NormalDuck"))
		{
			Camera camera = GetCamera(EActionCamera.SHOOT_LEFT_SHOULDER);
			// The right shoulder is tested first, so the left one is used only when the right
			// one's cast returns true.
			Camera camera2 = GetCamera(EActionCamera.SHOOT_RIGHT_SHOULDER);
			dir = targetPos - ((Component)camera2).transform.position;
			// The cast has radius 0.01, runs the full distance from camera to target and uses
			// layer mask 2.
			if (!CTools.SphereCast(((Component)camera2).transform.position, 0.01f, dir, dir.magnitude, 2u))
			{
				return camera2;
			}
			dir = targetPos - ((Component)camera).transform.position;
			if (!CTools.SphereCast(((Component)camera).transform.position, 0.01f, dir, dir.magnitude, 2u))
			{
				return camera;
			}
			return null;
		}
		// Any other param while in cover uses the camera chosen for the envelope type, if there is
		// one.
		Camera camera3 = ChooseShootCameraByCoverEnvelope(currCoverEnv, param);
		if (camera3)
		{
			dir = targetPos - ((Component)camera3).transform.position;
			if (!CTools.SphereCast(((Component)camera3).transform.position, 0.01f, dir, dir.magnitude, 2u))
			{
				return camera3;
			}
		}
		return null;
	}
	
	private Camera ChooseShootCameraByCoverEnvelope(CCoverEnvelope coverEnv, string param)
	{
		ECoverEnvelopeType envelopeType = coverEnv.GetEnvelopeType();
		switch (envelopeType)
		{
		case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
			return m_ShootAroundCornerLeftCamera;
		case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
			return m_ShootAroundCornerRightCamera;
		case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
		case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
		case ECoverEnvelopeType.CET_MIDDLE_DUCK:
			// In a duck envelope, only "OverObstacleLeft" or "OverObstacleRight" picks a camera;
			// any other param gives null.
			switch (param)
			{
			case "OverObstacleLeft":
				return m_ShootOverObstacleLeftCamera;
			case "OverObstacleRight":
				return m_ShootOverObstacleRightCamera;
			}
			break;
		}
		return null;
	}
	
	private Camera GetCamera(EActionCamera type)
	{
		// The stance is read on every call, so the standing variant follows the current pose.
		bool flag = m_Character.GetMovementComponent().IsStanding();
		switch (type)
		{
		case EActionCamera.SHOOT_LEFT_SHOULDER:
			if (flag)
			{
				return m_ShootLeftShoulderStandCamera;
			}
			return m_ShootLeftShoulderCamera;
		case EActionCamera.SHOOT_RIGHT_SHOULDER:
			if (flag)
			{
				return m_ShootRightShoulderStandCamera;
			}
			return m_ShootRightShoulderCamera;
		default:
			return null;
		}
	}
}
