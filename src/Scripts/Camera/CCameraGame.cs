/*
 * A follow camera that orbits its parent transform, used as a pivot. Each update spins the pivot
 * about world up by the yaw, places the camera on a parabola behind and above the pivot from a
 * normalized zoom value, and optionally blends from another camera's pose. It then aims the camera
 * and tracks colliders between the pivot and the camera. Zoom input can push past the preset range
 * with friction and eases back on pinch release, while a vertical drag overrides the look-at pitch
 * until it eases back. UpdateOnDemand runs position before rotation because UpdateRotation aims at
 * the look-at point that UpdatePosition stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCameraGame : MonoBehaviour
{
  /// <summary>
  /// Upper clamp in degrees for dragged pitch; the lower clamp of -45 is written directly in
  /// Rotate.
  /// </summary>
  const float m_RotationDispersionX = 45f;


  /// <summary>
  /// Dragging is true while vertical input drives pitch; Dragged stays true after release until
  /// UpdateRotation has eased the pitch back to the look-at angle.
  /// </summary>
  bool m_ActRotationXDragging = false;
  bool m_ActRotationXDragged = false;
  bool m_ActRotationXGetBackFast = false;
  float m_ActRotationXGetBackTime = 0f;
  /// <summary>
  /// Vertical minus horizontal drag magnitude, floored at zero; once it exceeds 10, pitch dragging
  /// starts.
  /// </summary>
  float m_ActRotationXDrag = 0f;

  public float m_MaxDistance = 2.0f;			// Maximum zoom in - understand that this is stupid since its a distance from the center of the attachment point to The camera - this is affected by the height
  public float m_MaxHeight = 2.0f;			    // Height of position of camera when at min zoom (only applies when distance is different from 1)
  public float m_MinDistance = 0.0f;			// Minimum/Closest (when pressing r2/ zoom in)
  /// <summary>
  /// Divisor that slows zoom steps which would leave the DISTANCE_BEHIND_CHAR to DISTANCE_MAX
  /// range.
  /// </summary>
  public float m_DistanceFriction = 5.0f;
  ECamPredefPosition m_CamPredefPosition = ECamPredefPosition.CPP_BEHIND_CHAR;

  /// <summary>
  /// While set, InterpolatePosition blends from the stored source position and look-at point toward
  /// the live ones over INTERPOLATE_TIME seconds.
  /// </summary>
  bool m_Interpolation = false;
  float m_InterpolationTime = 0f;
  const float INTERPOLATE_TIME = 0.8f;
  Vector3 m_InterpolationPos;
  Vector3 m_InterpolationLookAtPos;
  const float INTERPOLATE_Y_BUMP = 0.5f;
  float m_InterpolationBumpFactor = 0f;	// lower this when we dont want much bump

  /// <summary>
  /// Static, so only the first instance to wake runs RestoreSettings, which only sets this flag.
  /// </summary>
  static private bool s_SettingsRestored = false;

  bool m_InitPosRotSet = false;

  Transform m_ThisTransform;
  Transform m_ParentTransform;
  Camera m_Camera;

  /// <summary>
  /// At 0 the camera sits at m_MinDistance and at 1 at m_MaxDistance; during a pinch it may go past
  /// 1 or below 0.3, and AddDistance keeps it at DISTANCE_FPS or more.
  /// </summary>
  float m_ActDistance;				// Actual distance of the camera at any given time
  const float DISTANCE_MAX = 1f;
  /// <summary>
  /// Target that UpdatePinchPosition eases m_ActDistance toward, and only while m_PinchReturn is
  /// set.
  /// </summary>
  float m_DesiredDistance;
  const float DISTANCE_BEHIND_CHAR = 0.3f;
  const float DISTANCE_FPS = 0.1f;
  float m_ActRotationX = 0.0f;
  float m_ActRotationY = 0.0f;
  Vector3 m_LookAtPos;

  float m_ForcedInitDistance = -1;		// only when started in idle fly thru cam
  /// <summary>
  /// Every collider here has had ShowCollider(true) called; CheckForCollisions rebuilds the list
  /// each update.
  /// </summary>
  List<CCameraCollider> m_ActiveCollisions = new List<CCameraCollider>();

  bool m_InAreaHeadDisappearing = false;

  float m_CollisionSphereRadius;

  public bool m_DebugDraw;

  /// <summary>
  /// Set by PinchRelease, and cleared by direct zoom changes or when the easing finishes.
  /// </summary>
  bool m_PinchReturn = false;


  void Awake()
  {
    m_ThisTransform = transform;
    m_ParentTransform = transform.parent;
    m_Camera = GetComponent<Camera>();
    
    // Needs m_Camera assigned first, since the radius comes from its field of view, aspect and
    // near plane.
    CalculateCollisionSphere();

    if (!s_SettingsRestored)
    {
      RestoreSettings();
    }

    // A negative forced distance means none was set, so the manager's initial distance is used.
    if (m_ForcedInitDistance<0)
    {
      m_ActDistance = CCameraManager.s_CameraInitDistance;
    }
    else
    {
      m_ActDistance = m_ForcedInitDistance;
    }
  }

  // Use this for initialization
  void Start()
  {

  }

  /// <summary>
  /// A null parent only clears the pivot reference; the transform keeps whatever parent it had.
  /// </summary>
  public void SetParent(GameObject parent)
  {
    if (parent)
    {
      transform.parent = parent.transform;
      m_ParentTransform = parent.transform;
    }
    else
    {
      m_ParentTransform = null;
    }
  }


  void RestoreSettings()
  {
    s_SettingsRestored = true;
  }

  public void UpdatePosition()
  {
    if (!CLevelInit.IsLevelReadyToRun())
    {
      return;
    }

    // The pivot yaw is set before positioning because PositionCamera converts the offset through
    // the pivot's rotation.
    RotatePivot();

    Vector3 newPos = PositionCamera();

    m_LookAtPos = m_ParentTransform.position;

    InterpolatePosition(ref newPos, ref m_LookAtPos);

    m_ThisTransform.position = newPos;

    // Runs after the new position is written, because the casts use the camera's transform
    // position.
    CheckForCollisions();
  }

  public void UpdateOnDemand()
  {
    // Read before this frame's move and turn, so shaders get the matrix from the previous pose.
    Matrix4x4 bbastmp = m_Camera.cameraToWorldMatrix; // billboard matrix
    Shader.SetGlobalMatrix("_MainCamBillboard", bbastmp);

    UpdatePosition();
    UpdateRotation();
  }

  /// <summary>
  /// Without instant, only the target changes; m_ActDistance then moves only while m_PinchReturn is
  /// set.
  /// </summary>
  public void SetDistance(float distance, bool instant=false)
  {
    m_DesiredDistance = distance;		//TWEAK
    if (instant)
    {
      m_ActDistance = distance;
      m_PinchReturn = false;
      CCameraManager.UpdatePivot();
    }
  }

  public float GetDistance()
  {
    return m_ActDistance;
  }

  /// <summary>
  /// A step that ends above DISTANCE_MAX is divided by the friction, e.g. 0.95 + 0.1 gives 0.95 +
  /// 0.02 = 0.97. A step that ends below 0.3 is scaled by 3/friction, e.g. 0.35 - 0.1 gives 0.35 -
  /// 0.06 = 0.29.
  /// </summary>
  public void AddDistance(float distance)
  {
    if (m_ActDistance + distance > DISTANCE_MAX)
    {
      m_ActDistance += distance / m_DistanceFriction;
    }
    else if (m_ActDistance + distance < DISTANCE_BEHIND_CHAR)
    {
      m_ActDistance += distance / m_DistanceFriction * 3;
    }
    else
    {
      m_ActDistance += distance;
    }
    if (m_ActDistance < DISTANCE_FPS)
    {
      m_ActDistance = DISTANCE_FPS;
    }

    m_PinchReturn = false;
    
    CCameraManager.UpdatePivot();
  }

  /// <summary>
  /// Copies the pitch drag state and pitch only; yaw is not copied.
  /// </summary>
  void CopyRotation(CCameraGame src)
  {
    m_ActRotationXDragging = src.m_ActRotationXDragging;
    m_ActRotationXDragged = src.m_ActRotationXDragged;
    m_ActRotationXGetBackFast = src.m_ActRotationXGetBackFast;
    m_ActRotationXGetBackTime = src.m_ActRotationXGetBackTime;
    m_ActRotationXDrag = src.m_ActRotationXDrag;
    m_ActRotationX = src.m_ActRotationX;
  }

  /// <summary>
  /// While a pitch drag is in effect, rotation is built from the stored pitch and yaw. Otherwise
  /// the camera simply looks at the pivot.
  /// </summary>
  void UpdateRotation()
  {
    if (m_ActRotationXDragged && CCameraManager.IsCamVertRotEnabled())
    {
      Quaternion qtmp;

      if (!m_ActRotationXDragging)
      {
        // The return time is reset to 0 wherever it is written, so easing back starts as soon as
        // dragging stops.
        if (Time.timeSinceLevelLoad > m_ActRotationXGetBackTime || m_ActRotationXGetBackFast)
        {
          if (CCameraManager.IsTempCamVertRotEnabled())
          {
            // LookAt is used only to measure the target pitch; the rotation is overwritten below.
            m_ThisTransform.LookAt(m_LookAtPos);
            float destAngle = m_ThisTransform.eulerAngles.x;
            float dist = Mathf.DeltaAngle(m_ActRotationX, destAngle);
            float speed = 5f;

            if (m_ActRotationXGetBackFast)
            {
              speed = 30;
            }

            // Each frame closes a dist*dt*speed share of the gap, e.g. about 8% at 60 fps and
            // speed 5.
            m_ActRotationX += dist * Time.deltaTime * speed;
            float dist2 = Mathf.DeltaAngle(m_ActRotationX, destAngle);
            // Ends when both angles match to a tenth of a degree (truncated), or when the step
            // overshot and the sign of the gap flipped.
            if ((int)(m_ActRotationX * 10) == (int)(destAngle * 10)
                || Mathf.Sign(dist2) != Mathf.Sign(dist)
                )
            {
              m_ActRotationXDragged = false;
              m_ActRotationX = destAngle;
            }
          }
        }
      }
      qtmp = Quaternion.Euler(m_ActRotationX, m_ActRotationY, 0);

      m_ThisTransform.rotation = qtmp;
    }
    else
    {
      m_ThisTransform.LookAt(m_LookAtPos);
    }
  }

  /// <summary>
  /// Fast makes UpdateRotation ease back at speed 30 instead of 5; otherwise the return timer is
  /// zeroed.
  /// </summary>
  public void RotationDragBack(bool fast)
  {
    if (fast)
    {
      m_ActRotationXGetBackFast = true;
    }
    else
    {
      m_ActRotationXGetBackTime = 0f;
    }

    m_ActRotationXDragging = false;
  }

  public void DragReleased()
  {
    if (m_ActRotationXDragging)
    {
      m_ActRotationXGetBackTime = 0f;
      m_ActRotationXDragging = false;
    }
  }

  /// <summary>
  /// Returns 5 unless pitch is being dragged, then 0. With v.y of 4 per call and no horizontal
  /// input, the third call reaches 12 and starts the drag.
  /// </summary>
  public float Rotate(Vector2 v)
  {
    float speed = 5f;		//TWEAK

    m_ActRotationXGetBackTime = 0f;

    if (!m_ActRotationXDragging)
    {
      m_ActRotationXDrag += Mathf.Abs(v.y);
      m_ActRotationXDrag -= Mathf.Abs(v.x);

      if (m_ActRotationXDrag < 0f)
      {
        m_ActRotationXDrag = 0f;
      }
      else if (m_ActRotationXDrag > 10f)
      {
        m_ActRotationXDrag = 0f;
        m_ActRotationXDragging = true;
        m_ActRotationXDragged = true;

        // Pitch is taken from the current transform, and values above 180 are shifted by -360 (350
        // becomes -10) so the ±45 clamps apply.
        m_ActRotationX = CMathHelper.BaseAngle(m_ThisTransform.eulerAngles.x);
        if (m_ActRotationX > 180f)
        {
          m_ActRotationX -= 360f;
        }
      }
    }
    else
    {
      m_ActRotationXGetBackFast = false;

      // 2.5 input units per degree, and upward input lowers the pitch.
      m_ActRotationX -= v.y / 2.5f;
      if (m_ActRotationX < -45f)
      {
        m_ActRotationX = -45f;
      }
      if (m_ActRotationX > m_RotationDispersionX)
      {
        m_ActRotationX = m_RotationDispersionX;
      }
      speed = 0f;
    }

    // Yaw always follows horizontal input, whether or not pitch is being dragged.
    m_ActRotationY += v.x;

    return speed;
  }


  /// <summary>
  /// Arms an ease back only when the zoom lies outside the range from DISTANCE_BEHIND_CHAR to
  /// DISTANCE_MAX; inside it, nothing changes.
  /// </summary>
  public void PinchRelease()
  {
    if (m_InAreaHeadDisappearing)
      return;

    if (GetDistance() > DISTANCE_MAX)
    {
      m_PinchReturn = true;
      SetDistance(DISTANCE_MAX);
    }
    else if (GetDistance() < DISTANCE_BEHIND_CHAR)
    {
      m_PinchReturn = true;
      SetDistance(DISTANCE_BEHIND_CHAR);
    }
  }


  /// <summary>
  /// Values not listed in the switch only update the stored preset.
  /// </summary>
  public void SetCamPredefPos(ECamPredefPosition cam_predef_pos, bool instant=false)
  {
    m_CamPredefPosition = cam_predef_pos;
    switch (cam_predef_pos)
    {
      case ECamPredefPosition.CPP_MAX_DIST:
        SetDistance(DISTANCE_MAX, instant);
        break;
      case ECamPredefPosition.CPP_BEHIND_CHAR:
        SetDistance(DISTANCE_BEHIND_CHAR, instant);
        break;
      case ECamPredefPosition.CPP_THROUGH_EYES:
        SetDistance(DISTANCE_FPS, instant);
        break;
    }
  }

  /// <summary>
  /// Cycles from max distance to behind the character, then through the eyes, then back, without
  /// instant moves.
  /// </summary>
  public void CycleCamPredefPos()
  {
    switch (m_CamPredefPosition)
    {
      case ECamPredefPosition.CPP_MAX_DIST:
        SetCamPredefPos(ECamPredefPosition.CPP_BEHIND_CHAR);
        break;
      case ECamPredefPosition.CPP_BEHIND_CHAR:
        SetCamPredefPos(ECamPredefPosition.CPP_THROUGH_EYES);
        break;
      case ECamPredefPosition.CPP_THROUGH_EYES:
        SetCamPredefPos(ECamPredefPosition.CPP_MAX_DIST);
        break;
    }
  }

  public Camera GetCamera()
  {
    return m_Camera;
  }

  public Vector3 GetForward()
  {
    return m_ThisTransform.forward;
  }

  public float GetCamDistance()
  {
    return m_ActDistance;
  }

  public ECamPredefPosition GetCamPredefPos()
  {
    return m_CamPredefPosition;
  }

  public Quaternion GetPivotRotation()
  {
    return m_ParentTransform.rotation;
  }

  public void SetActRotation(float angle)
  {
    m_ActRotationY = angle;
  }

  public float GetActRotation()
  {
    return m_ActRotationY;
  }

  public Vector3 GetPosition()
  {
    return m_ThisTransform.position;
  }

  public Vector3 GetLookAtPosition()
  {
    return m_LookAtPos;
  }

  public void StopInterpolation()
  {
    m_Interpolation = false;
  }

  /// <summary>
  /// Snaps this camera to its own pose, then blends from the source's pose and takes over its pitch
  /// state.
  /// </summary>
  public void InterpolateFrom(CCameraGame src)
  {
    // Interpolation is turned off first so that UpdatePosition yields this camera's own, unblended
    // position.
    m_Interpolation = false;

    UpdatePosition();

    Vector3 distVector = src.GetPosition() - GetPosition();

    m_Interpolation = true;
    m_InterpolationPos = src.GetPosition();
    m_InterpolationLookAtPos = src.GetLookAtPosition();
    // The hop height scales with distance: 2.25 units apart gives 0.5, and 4.5 or more gives 1.
    m_InterpolationBumpFactor = Mathf.Min(distVector.magnitude / 4.5f, 1f);
    m_InterpolationTime = 0f;

    CopyRotation(src);
    // Clears dragging and zeroes the return timer, so the copied pitch eases back to the look-at
    // angle.
    RotationDragBack(false);

    src.StopInterpolation();
  }

  /// <summary>
  /// When the factor reaches 1, the inputs are left unchanged that frame and interpolation ends.
  /// </summary>
  void InterpolatePosition(ref Vector3 destpos, ref Vector3 lookatpos)
  {
    if (m_Interpolation)
    {
      m_InterpolationTime += Time.deltaTime;

      float factor = CMathHelper.InterpolateFactor(m_InterpolationTime, INTERPOLATE_TIME, 3);

      if (factor < 1f)
      {
        // Sin(factor·π) is zero at both ends and peaks at factor 0.5, e.g. a lift of 0.5 when the
        // bump factor is 1.
        float bump = Mathf.Sin(factor * Mathf.PI) * INTERPOLATE_Y_BUMP * m_InterpolationBumpFactor;
        destpos = m_InterpolationPos + (destpos - m_InterpolationPos) * factor;
        destpos.y += bump;
        lookatpos = m_InterpolationLookAtPos + (lookatpos - m_InterpolationLookAtPos) * factor;
        lookatpos.y += bump;
      }
      else
      {
        m_Interpolation = false;
      }
    }
  }

  void OnDrawGizmos()
  {
    if (m_DebugDraw)
    {
      Gizmos.color = new Color(1, 0, 0, .5f);
      Gizmos.DrawSphere(m_ThisTransform.position, m_CollisionSphereRadius);
    }
  }

  public void ReleaseActiveCollisions()
  {
    // Iterates backwards so that RemoveAt does not skip entries.
    for (int i = m_ActiveCollisions.Count - 1; i >= 0; i--)
    {
      m_ActiveCollisions[i].ShowCollider(false);
      m_ActiveCollisions.RemoveAt(i);
    }
  }

  public bool IsInCollision()
  {
    return (m_ActiveCollisions.Count > 0);
  }

  /// <summary>
  /// A 0.15-radius sphere cast runs from the pivot to the camera on the line-of-sight layer. An
  /// overlap sphere checks the camera position on the collision layer. Colliders found by neither
  /// are hidden, and the list is rebuilt from both.
  /// </summary>
  void CheckForCollisions()
  {
    RaycastHit[] hits;
    Vector3 sphereCastOrigin = m_ParentTransform.position;
    Vector3 rayDirection = m_ThisTransform.position - m_ParentTransform.position;
    float raycastDistance = rayDirection.magnitude;
    float collisionSphereRadiusForRaycast = 0.15f;

    hits = CTools.SphereCastAll(sphereCastOrigin, collisionSphereRadiusForRaycast, rayDirection, raycastDistance, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_LINEOFSIGHT));

    // The overlapsphere check is the mahor load of the algo - Dont use it if possible!
    Collider[] colliders = CTools.OverlapSphere(m_ThisTransform.position, m_CollisionSphereRadius, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION));

    for (int i = m_ActiveCollisions.Count - 1; i >= 0; i--)
    {
      int foundindex = -1;

      for (int j = 0; j < hits.Length; j++)
      {
        CCameraCollider collider = hits[j].collider.gameObject.GetComponent<CCameraCollider>();
        if (collider)
        {
          if (m_ActiveCollisions[i] == collider)
          {
            foundindex = i;
            break;
          }
        }
      }

      if (foundindex == -1)
      {
        // we havent found it in the hits, so check one we have found
        int j = 0;
        while (j < colliders.Length)
        {
          CCameraCollider collider = colliders[j].gameObject.GetComponent<CCameraCollider>();
          if (collider)
          {
            if (m_ActiveCollisions[i] == collider)
            {
              foundindex = i;
              break;
            }
          }
          j++;
        }
      }

      if (foundindex == -1)
      {
        // remove element
        m_ActiveCollisions[i].ShowCollider(false);
        m_ActiveCollisions.RemoveAt(i);
      }
    }

    // The survivors are cleared as well and re-added below, so those still present get
    // ShowCollider(true) again.
    m_ActiveCollisions.Clear();

    for (int i = 0; i < hits.Length; i++)
    {
      CCameraCollider collider = hits[i].collider.gameObject.GetComponent<CCameraCollider>();
      if (collider)
      {
        collider.ShowCollider(true);
        m_ActiveCollisions.Add(collider);
      }
    }

    for (int i = 0; i < colliders.Length; i++)
    {
      CCameraCollider collider = colliders[i].gameObject.GetComponent<CCameraCollider>();
      if (collider)
      {
        // Only this loop skips colliders already listed, so something hit by both checks is added
        // once.
        if (m_ActiveCollisions.Contains(collider))
          continue;

        collider.ShowCollider(true);
        m_ActiveCollisions.Add(collider);
      }
    }
  }

  void RotatePivot()
  {
    // Sets an absolute yaw and discards any pitch or roll on the pivot.
    m_ParentTransform.rotation = Quaternion.AngleAxis(m_ActRotationY, Vector3.up);
  }

  Vector3 PositionCamera()
  {
    CCameraManager.UpdatePivot();

    float distance, height;

    // A parabola coefficient that puts the height at m_MaxHeight when m_ActDistance is 1.
    float cam_a = m_MaxHeight / ((m_MaxDistance - m_MinDistance) * (m_MaxDistance - m_MinDistance));	// clarity would be much better served with a a different variable name for this

    UpdatePinchPosition();

    // With max 2, min 0 and max height 2, cam_a is 0.5; a distance of 0.3 gives d 0.6 and height
    // 0.18, so the local offset is (0, 0.18, -0.6).
    distance = (m_MaxDistance - m_MinDistance) * m_ActDistance;
    height = cam_a * distance * distance;
    distance += m_MinDistance;

    return m_ParentTransform.TransformPoint(0, height, -distance);
  }


  /// <summary>
  /// Takes the source's zoom, floored at DISTANCE_BEHIND_CHAR, and its yaw; it also stores the zoom
  /// as the forced distance that Awake reads.
  /// </summary>
  public void UpdateFrom(CCameraGame src_cam)
  {
    float dist = src_cam.GetDistance();
    if (dist < DISTANCE_BEHIND_CHAR)
    {
      dist = DISTANCE_BEHIND_CHAR;
    }
    SetDistance(dist, true);
    SetActRotation(src_cam.GetActRotation());
    SetForcedInitDistance(dist);
  }


  void UpdatePinchPosition()
  {
    if (!m_PinchReturn)
    {
      return;
    }

    float t = m_ActDistance - m_DesiredDistance;

    // Keeps 1 - 20·dt of the offset each frame, e.g. 0.2 becomes about 0.133 at 60 fps.
    t -= t * Time.deltaTime * 20f;
    // Stops within 0.001 of the target, or when a large deltaTime flips the sign of the offset.
    if (
        ((m_ActDistance > m_DesiredDistance) && (t <= 0.001f))
        || ((m_ActDistance < m_DesiredDistance) && (t >= -0.001f))
        )
    {
      t = 0f;
      m_PinchReturn = false;
    }

    m_ActDistance = m_DesiredDistance + t;
  }

  public void EnableDesaturation(bool state)
  {
  }

  /// <summary>
  /// Radius that covers the near-plane corners. With a vertical fov of 60, aspect 1 and near 0.3,
  /// the result is 0.3/cos30/cos30 = 0.4, just above the corner distance of about 0.387.
  /// </summary>
  void CalculateCollisionSphere()
  {
    float vertical_fov = m_Camera.fieldOfView * Mathf.Deg2Rad;
    float horizontal_fov = 2f * Mathf.Atan(Mathf.Tan(vertical_fov / 2f) * m_Camera.aspect);
    float hypotenuse = m_Camera.nearClipPlane / Mathf.Cos(horizontal_fov / 2f);
    m_CollisionSphereRadius = hypotenuse / Mathf.Cos(vertical_fov / 2f);
  }

  public void SetForcedInitDistance(float dist)
  {
    m_ForcedInitDistance = dist;
  }

  public bool InitCamPosAndRotSet()
  {
    return m_InitPosRotSet;
  }

  /// <summary>
  /// Runs only once and needs an owning character. The horizontal angle passes through Rotate, so
  /// it is added to the yaw.
  /// </summary>
  public void SetInitCamPosAndRot()
  {
    if (m_InitPosRotSet)
      return;
    
    CCharacter owner_char = CTools.GetGOParentCharacter(gameObject);
    SetDistance(owner_char.GetInitCamDist(), true);
    Rotate(new Vector2(owner_char.GetInitCamHorAngle(), 0));
    m_InitPosRotSet = true;
  }
}
