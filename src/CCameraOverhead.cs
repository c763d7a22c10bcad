/*
 * Moves this object's camera in world space from keyboard input and toggles its rendering. Start
 * caches the transform and turns the camera off, so it renders only after O is pressed. Update
 * builds one per-frame offset from three key pairs and adds it to the position.
 */
using UnityEngine;


public class CCameraOverhead : MonoBehaviour
{
  //-------------------------------------------------------------
  // public
  //-------------------------------------------------------------
  public float    m_MoveSpeed = 5f;

  //-------------------------------------------------------------
  // private
  //-------------------------------------------------------------
  private Transform   m_Transform;

  //-------------------------------------------------------------
  void Start()
  {
    m_Transform = this.transform;
    
    // The camera begins hidden; the O key in Update is the only thing in this class that turns it
    // on.
    GetComponent<Camera>().enabled = false;
  }

  void Update()
  {
    Vector3 moveDir = Vector3.zero;

    if( Input.GetKeyDown(KeyCode.O) ){
      GetComponent<Camera>().enabled = !GetComponent<Camera>().enabled;
    }

    // Each axis is world-aligned, and within a pair the first key wins, so holding Up and Down
    // moves only +x.
    if( Input.GetKey(KeyCode.UpArrow) ){
      moveDir.x += m_MoveSpeed * Time.deltaTime;            
    }
    else if( Input.GetKey(KeyCode.DownArrow) ){
      moveDir.x -= m_MoveSpeed * Time.deltaTime;
    }

    if( Input.GetKey(KeyCode.PageUp) ){
      moveDir.y += m_MoveSpeed * Time.deltaTime;            
    }
    else if( Input.GetKey(KeyCode.PageDown) ){
      moveDir.y -= m_MoveSpeed * Time.deltaTime;            
    }

    if( Input.GetKey(KeyCode.LeftArrow) ){
      moveDir.z += m_MoveSpeed * Time.deltaTime;            
    }
    else if( Input.GetKey(KeyCode.RightArrow) ){
      moveDir.z -= m_MoveSpeed* Time.deltaTime;            
    }

    // With no key held, the position is left untouched.
    if( moveDir != Vector3.zero ){
      m_Transform.position += moveDir;      
    }
  }
}
