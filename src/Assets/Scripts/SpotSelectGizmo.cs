/*
 * Spins its object continuously about its local up axis, caching the transform once in Awake.
 */
using UnityEngine;


public class CSpotSelectGizmo : MonoBehaviour
{
    //-------------------------------
    //Events 
    //-------------------------------

	#region Events
	void Awake()
    {
        m_Transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Scaling by Time.deltaTime keeps the turn rate at 50 degrees per second whatever the
        // frame rate.
        m_Transform.Rotate(Vector3.up * Time.deltaTime * 50.0f);
    }
	#endregion

    //-------------------------------
    //Public members
    //-------------------------------

    #region Public members

    #endregion


    //-------------------------------
    //Private members
    //-------------------------------

    #region Private members

    #endregion

    //-------------------------------
    //Member variables
    //-------------------------------

    #region Private variables
    private Transform m_Transform;

    #endregion

}
