using UnityEngine;
using System.Collections;

/// <summary>
/// Simple class to destroy a gameobject after some time. Use it from the Inspector only (no additional calls needed)
/// </summary>
public class CDelayedDestroy : MonoBehaviour
{
    /// <summary>
    /// Time (in seconds) before destroying the gameobject
    /// </summary>
    public float m_Time;

    void Start()
    {
        // Zero or a negative value starts no timer here, so Init has to be called from code.
        if ( m_Time > 0 )
        {
            Init( m_Time );
        }
    }

    /// <summary>
    /// Destroys the m_gameobject at it's script in the given time
    /// </summary>
    public void Init( float destruct_time )
    {
        StartCoroutine( DelayedDestroy( destruct_time ) );
    }

    IEnumerator DelayedDestroy( float time )
    {
        // WaitForSeconds counts scaled time, so a timeScale of 0 also holds off the destroy. Each
        // Init call starts another timer, and the first one to finish destroys the object.
        yield return new WaitForSeconds( time );
        Destroy( gameObject );
    }

}
