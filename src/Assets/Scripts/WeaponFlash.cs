/*
 * Plays a particle flash for a given number of seconds; each call to Show cancels any running
 * flash coroutine, so a new shot restarts the timer instead of overlapping.
 */
using UnityEngine;
using System.Collections;

public class CWeaponFlash : MonoBehaviour
{
    ParticleSystem          m_ParticleSystem = null;

    // Use this for initialization
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }
    
    public void Show(float time)
    {
        StopAllCoroutines();
        StartCoroutine(ShowCor(time));
    }

    IEnumerator ShowCor(float time)
    {   
        // Play restarts the system and emission is switched on for the duration; both are switched
        // off after the wait.
        m_ParticleSystem.Play();
        m_ParticleSystem.enableEmission = true;
        yield return new WaitForSeconds (time);
        m_ParticleSystem.enableEmission = false;
        m_ParticleSystem.Stop();
    }

    /// <summary>
    /// Walks up the parent chain until it reaches an object with a CCharacter component, and
    /// returns that object's name.
    /// </summary>
    private string GetParentName()
    {
        GameObject go = gameObject;
        
        while (true)
        {
            go = go.transform.parent.gameObject;
            
            if (go.GetComponent<CCharacter>() != null)
            {
                return go.name;
            }
            
        }
    }
}
