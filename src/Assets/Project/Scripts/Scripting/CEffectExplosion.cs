using System.Collections;
using UnityEngine;

public class CEffectExplosion : MonoBehaviour
{
    GameObject m_ExplosionParticle;
    ParticleSystem m_ParticleSystem;

	/// <summary>
	/// Runs as a coroutine. The particle object is a child, so destroying this object after the
	/// system's duration removes it too.
	/// </summary>
	IEnumerator Start()
    {
        // the new ps framework is still not perfect so we do need to make an exception on this one
        if (Application.platform == RuntimePlatform.PS3)
        {         
            m_ExplosionParticle = Instantiate(Resources.Load("Prefabs/Particles/Explosion_PS3")) as GameObject;
        }
        else
        {
            m_ExplosionParticle = Instantiate(Resources.Load("Prefabs/Particles/Explosion")) as GameObject;
        }
        m_ExplosionParticle.transform.parent = transform;
        m_ExplosionParticle.transform.localPosition = Vector3.zero;

		// I will also add the sound here, so it is nicely lined up
		if (CGameSounds.AreSoundsEnabled())
		{
			AudioSource aud_source = gameObject.AddComponent<AudioSource>();
			AudioClip a_clip = (AudioClip) Resources.Load("Sounds/grenade_new1");
			aud_source.volume *= 0.6f;
			aud_source.clip = a_clip;
			aud_source.Play();
		}

        // Lets shooting-aware event triggers react at the blast position.
        CEventTrigger.InitShootingAwareEvenTriggers(transform.position);

        // wait and delete the particle object
        m_ParticleSystem = m_ExplosionParticle.GetComponent<ParticleSystem>();
        yield return new WaitForSeconds(m_ParticleSystem.duration);       

        Destroy(m_ParticleSystem);
        Destroy(gameObject);
	}
}
