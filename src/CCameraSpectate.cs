/*
 * Free-fly spectator camera that moves with gamepad, mouse and keyboard, and exposes itself
 * through a static instance. Start disables both the camera and this component. Update toggles the
 * camera with F3 and swaps scene touch controls to match. While the camera renders, gamepad sticks
 * move it relative to its current facing. The final rotation and any keyboard offset are applied
 * after that. The static getters read the instance that Start stored.
 */
using UnityEngine;

public class CCameraSpectate : MonoBehaviour
{
  //-------------------------------------------------------------
  // public
  //-------------------------------------------------------------
  public float      m_MoveSpeed = 20;
  public float      m_RotationSpeed = 500;

  //-------------------------------------------------------------
  // private
  //-------------------------------------------------------------
  private static CCameraSpectate  s_Instance;

  private Transform   m_Transform;

  //-------------------------------------------------------------
  void Start()
  {
    // GetCameraPos, GetCamera and GetForward dereference this without a null check, so they need
    // Start to have run; IsActive does not.
    s_Instance = this;

    m_Transform = transform;
    
    GetComponent<Camera>().enabled = false;
    // With the component disabled, Update does not run, so the F3 toggle works only after
    // something enables this component again.
    enabled = false;

    CCameraManager.AddPostProcess( this.gameObject );
  }

  //-------------------------------------------------------------
  // Resets all the static references. Useful when restarting the 
  // scene within the editor
  public static void ResetStaticVars()
  {
    s_Instance = null;
  }

  //-------------------------------------------------------------
  void Update()
  {
    Vector3     pos = Vector3.zero;
    Vector3     velocity = Vector3.zero;       
    Vector3     rot = transform.rotation.eulerAngles;
    float       mvSpeed = m_MoveSpeed;

    if( Input.GetKeyDown(KeyCode.F3) ){
      GetComponent<Camera>().enabled = !GetComponent<Camera>().enabled;
      // Touch controls are on exactly when the spectate camera is off.
      CInput.EnableSceneTouchControls( !GetComponent<Camera>().enabled, true );
    }

    // disabled?
    if(!GetComponent<Camera>().enabled) return;

    // gamepad input
    float padLeftStickHor = CGamepadControls.GetAxisValue( EGamepadControls.AXIS_L_STICK_HOR ) * 0.7f;
    float padLeftStickVert = -CGamepadControls.GetAxisValue( EGamepadControls.AXIS_L_STICK_VERT ) * 0.7f;

    if (Application.platform == RuntimePlatform.Android)
    {
      // Undoes the sign flip from the line above, so on Android the raw axis value is used.
      padLeftStickVert = -padLeftStickVert;
    }

    float padRightStickHor = CGamepadControls.GetAxisValue( EGamepadControls.AXIS_R_STICK_HOR ) * 0.3f;
    float padRightStickVert = -CGamepadControls.GetAxisValue( EGamepadControls.AXIS_R_STICK_VERT ) * 0.2f;
    float padLT = CGamepadControls.GetAxisValue( EGamepadControls.AXIS_LT ) * 0.4f;
    float padRT = -CGamepadControls.GetAxisValue( EGamepadControls.AXIS_RT ) * 0.4f;


    // move up and down
    rot.x = rot.x + padRightStickVert * Time.deltaTime * m_RotationSpeed;
    rot.y = rot.y + padRightStickHor * Time.deltaTime * m_RotationSpeed;
    // LT raises and RT lowers, since RT is negated. This pos is replaced if any of W, S, D, A, Q
    // or E is held below.
    pos.y = (padLT + padRT) * mvSpeed * Time.deltaTime;
    velocity.z = padLeftStickVert * mvSpeed * Time.deltaTime;
    velocity.x = padLeftStickHor * mvSpeed * Time.deltaTime;    
    // Uses the rotation from before this frame's update, and ignores the Shift doubling, which is
    // applied later.
    velocity = m_Transform.TransformDirection(velocity); // transform relative to the camera
    m_Transform.position += velocity;

    // mouse input?
    if( Input.GetMouseButton(0) ){      
      // Example: Mouse Y of 1, deltaTime 0.02 and speed 500 pitch the camera by 10 degrees.
      rot.x = rot.x - Input.GetAxisRaw("Mouse Y") * Time.deltaTime * m_RotationSpeed;
      rot.y = rot.y + Input.GetAxisRaw("Mouse X") * Time.deltaTime * m_RotationSpeed;
    }
    if( Input.GetKey( KeyCode.LeftShift ) ){
      mvSpeed *= 2;
    }

    // do the translation and rotation
    Quaternion q = Quaternion.Euler(rot);
    Vector3 forwardDir =   q * new Vector3( 0, 0, 1);    
    Vector3 rightDir =   q * new Vector3( 1, 0, 0);    
    Vector3 upDir = q * new Vector3(0, 1, 0);

    // Only the first held key in the order W, S, D, A, Q, E moves the camera. Its direction comes
    // from the new rotation q.
    if( Input.GetKey( KeyCode.W ) ){
      pos = forwardDir * mvSpeed * Time.deltaTime;
    }
    else if( Input.GetKey( KeyCode.S ) ){
      pos = -forwardDir * mvSpeed * Time.deltaTime;
    }
    else if( Input.GetKey( KeyCode.D ) ){
      pos = rightDir * mvSpeed * Time.deltaTime;
    }
    else if( Input.GetKey( KeyCode.A ) ){
      pos = -rightDir * mvSpeed * Time.deltaTime;
    }
    else if( Input.GetKey( KeyCode.Q ) ){
      pos = -upDir * mvSpeed * Time.deltaTime;
    }
    else if( Input.GetKey( KeyCode.E ) ){
      pos = upDir * mvSpeed * Time.deltaTime;
    }

    // apply rotation and position
    m_Transform.rotation = q;
    m_Transform.position += pos;
  }
  
  public static void EnableSpectateCam( bool enable )
  {
  }

  public static bool IsActive()
  {
  	// Unity's object test is also false for a destroyed instance.
  	if( s_Instance )
  	{
  	  return s_Instance.GetComponent<Camera>().enabled;
  	}

  	return false;
  }

  public static Vector3 GetCameraPos()
  {
    return s_Instance.m_Transform.position;
  }

  public static Camera GetCamera()
  {
    return s_Instance.GetComponent<Camera>();
  }

  public static Vector3 GetForward()
  {
    return s_Instance.m_Transform.forward;
  }
}
