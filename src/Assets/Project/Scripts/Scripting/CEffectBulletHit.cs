/*
 * Plays a short hit effect at a world point: a temporary object is created there, and after an
 * optional delay it borrows a shared blood or dust emitter, creating it on first use, points it
 * back along the shot, and plays a hit sound. After 0.25 s emission stops, and 2 s later the
 * object is destroyed. The two emitters are static and are reparented to whichever hit used them
 * last, so cleanup touches an emitter only while it is still this object's child.
 */
using UnityEngine;
using System.Collections;

public class CEffectBulletHit : MonoBehaviour
{
    public enum EHitType
    {
        BODY_HIT,
        DIRT_HIT
    }

    /// <summary>
    /// Shared emitters, created lazily on first use; Unity's null check also catches an emitter
    /// that was destroyed along with an earlier hit object.
    /// </summary>
    static GameObject s_ParticleGoHitDust;
    static GameObject s_ParticleGoHitBlood;

    GameObject m_Emitter;
    public Vector3 m_rot;
    AudioSource m_AudioSource;

    public static void ResetStaticVars()
    {
        s_ParticleGoHitDust = null;
        s_ParticleGoHitBlood = null;
    }

    /// <summary>
    /// delay postpones the emitter and sound, but the object is created at once at pos.
    /// </summary>
    public static void CreateBulletHitEffect(Vector3 pos, Vector3 dir, EHitType hitType, float delay = 0)
    {
        GameObject ghost = new GameObject("BulletHitPoint");
        ghost.transform.position = pos;

        if (hitType == EHitType.BODY_HIT)
            pos -= dir.normalized * 0.15f;

        CEffectBulletHit comp = ghost.AddComponent<CEffectBulletHit>();
        comp.InitCor(pos, dir, hitType, delay);
    }

    void InitCor(Vector3 pos, Vector3 dir, EHitType hitType, float delay = 0)
    {
        StartCoroutine(Init(pos, dir, hitType, delay));
    }

    /// <summary>
    /// Any type other than BODY_HIT falls through to the dust emitter.
    /// </summary>
    IEnumerator Init(Vector3 hitPos, Vector3 direction, EHitType type, float delay = 0)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        switch (type)
        {
            case EHitType.BODY_HIT:
                if (!s_ParticleGoHitBlood)
                {
                    s_ParticleGoHitBlood = Instantiate(Resources.Load("Prefabs/Particles/HitBlood")) as GameObject;
                }
                m_Emitter = s_ParticleGoHitBlood;
                break;
            default:
                if (!s_ParticleGoHitDust)
                {
                    s_ParticleGoHitDust = Instantiate(Resources.Load("Prefabs/Particles/HitDust")) as GameObject;
                }
                m_Emitter = s_ParticleGoHitDust;
                break;
        }

        m_Emitter.SetActive(true);
        m_Emitter.gameObject.GetComponent<ParticleEmitter>().emit = true;
        // Reparenting takes the shared emitter away from any earlier hit that is still fading.
        m_Emitter.transform.parent = transform;
        m_Emitter.transform.localPosition = Vector3.zero;
        // Turns the emitter's up axis to face against the incoming direction, so particles spray
        // back toward the shooter.
        m_Emitter.transform.rotation = Quaternion.FromToRotation(Vector3.up, -direction);

        if (CGameSounds.AreSoundsEnabled())
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
            // Both hit types use the same clip.
            AudioClip aud_clip = (AudioClip)Resources.Load("Sounds/hit_earth_01");
            m_AudioSource.clip = aud_clip;
            m_AudioSource.Play();
        }

        yield return 0;
        StartCoroutine(KillMe());
    }

    IEnumerator KillMe()
    {
        yield return new WaitForSeconds(0.25f);

        // The emitter is stopped only if no newer hit has reparented it.
        if (m_Emitter != null && m_Emitter.transform.parent == transform)
        {
            m_Emitter.gameObject.GetComponent<ParticleEmitter>().emit = false;
        }

        yield return new WaitForSeconds(2f);
        if (m_Emitter != null && m_Emitter.transform.parent == transform)
            m_Emitter.SetActive(false);
        // If the emitter is still a child here, it is destroyed with this object, and the next hit
        // of that type instantiates a new one.
        Destroy(gameObject);
    }
}
