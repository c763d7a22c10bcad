/*
 * Keeps this camera's field of view equal to its parent's camera every frame.
 */
using UnityEngine;

public class CCameraShadow : MonoBehaviour
{
  private Camera m_ParentCam;
  private Camera m_ThisCam;

  void Start()
  {
    // The object needs a parent with a Camera, or Update throws.
    m_ParentCam = transform.parent.gameObject.GetComponent<Camera>();
    m_ThisCam = transform.GetComponent<Camera>();
  }

  void Update()
  {
    m_ThisCam.fieldOfView = m_ParentCam.fieldOfView;
  }
}
