/*
 * Flies a thrown grenade along a computed arc, then triggers its effect shortly after it lands.
 * Throw takes a start velocity from CGrenadeTrajectory, makes the rigidbody kinematic and makes
 * the grenade transparent. Update moves the grenade analytically until it starts falling, hands it
 * to physics, fades it in, and after the first collision counts down to Explode. Explode spawns
 * the effect for the grenade type, destroys the grenade and asks CTurnManager to end the turn if
 * no operator has action points left.
 */
using UnityEngine;
using System.Collections;

public class CGrenade : MonoBehaviour
{
    public enum EGrenadeTypes
    {
        FRAG_GRENADE,       // must not change, based on m_GrenadeClass
        FLASHBANG,
        SMOKE_GRENADE,
    }

    /// <summary>
    /// Stored as an int and compared against the enum's cast values, so callers pass 0 for frag, 1
    /// for flashbang and 2 for smoke; any other value spawns no effect but the grenade is still
    /// destroyed.
    /// </summary>
    private int     m_GrenadeType           = (int)EGrenadeTypes.FRAG_GRENADE;
    private Vector3 m_StartPosition;
    private Vector3 m_StartVelocity;
    private float   m_ThrowTime             = 0.0f;
    private bool    m_ExplosionCountDown    = false;
    
    private const float c_ExplosionTime        = 1.5f;      // seconds to explode from the moment of "stabilisation"

    private float   m_ExplosionStartTime    = 0.0f;

    private const float c_AngularVelocityX     = 720.0f;    // degrees per second  
    private const float c_AngularVelocityY     = 360.0f;    // degrees per second

    private GameObject m_TrailGO = null;

    private const float c_GrenadeBasicMinThrowDist = 2.5f;
    private const float c_GrenadeBasicMaxThrowDist = 12f;


	
	void    Update()
	{
        // The rigidbody is kinematic only from Throw until the arc's peak, so this block drives
        // the rising part of the flight.
        if (GetComponent<Rigidbody>().isKinematic)
        {
            float deltaTime   = Time.time - m_ThrowTime;

            // Vertical speed here uses a fixed downward 10 per second squared. Example: with an
            // upward start speed of 5, it turns negative just after 0.5 s and the rigidbody takes
            // over with that velocity.
            Vector3  velocity = m_StartVelocity + 10.0f * Vector3.down * deltaTime;

            // if the velocity gone negative throw the rigidbody
            // this is to avoid glitches where the object flew up through floor or rise too high
            // and then suddenly went down.

            if (velocity.y < 0.0f)
            {
                GetComponent<Rigidbody>().isKinematic = false;
                GetComponent<Rigidbody>().velocity = velocity;
            }
            else
            {
                // Position follows p0 + v0·t + ½·g·t² using the physics engine's gravity.
                transform.position = m_StartPosition + m_StartVelocity * deltaTime + 0.5f * Physics.gravity * deltaTime * deltaTime;
            }
        }

        if (m_ExplosionCountDown)
        {
            // The fuse is timed from the first collision, so a grenade that never touches a
            // collider never explodes.
            if (Time.time - m_ExplosionStartTime >= c_ExplosionTime)
            {
                Explode ();
            }
        }

        // fade in
        gameObject.GetComponent<Renderer>().material.color = new Color (1.0f, 1.0f, 1.0f, gameObject.GetComponent<Renderer>().material.color.a
                                                             + (Time.deltaTime * 1.0f));
	}

    private void   Explode()
    {
        switch (m_GrenadeType)
        {
            case (int)EGrenadeTypes.FRAG_GRENADE:

                GameObject proxMineExplosion = new GameObject ("ProximityMineExplosion");
                proxMineExplosion.AddComponent<CEffectExplosion>();
                proxMineExplosion.transform.position = transform.position;

                // The frag damage centre is raised 0.35 units above the grenade; flashbang damage
                // uses the grenade position itself, and smoke deals no damage and notifies no
                // characters.
                CAreaDamage.SimulateExplosion (transform.position + Vector3.up * 0.35f, CAreaDamage.EExplosionType.FRAG_GRENADE);
                CCharacterManager.NotifyCharactersAboutExplosion(ECharType.TERRORIST, transform.position);
                break;

            case (int)EGrenadeTypes.FLASHBANG:
                GameObject flashBangExplosion = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/Flashbang"));
                flashBangExplosion.transform.position = transform.position + Vector3.up * 1.0f;

                CAreaDamage.SimulateExplosion (transform.position, CAreaDamage.EExplosionType.FLASHBANG);
                
                CCharacterManager.NotifyCharactersAboutExplosion(ECharType.TERRORIST, transform.position);
                break;

            case (int)EGrenadeTypes.SMOKE_GRENADE:
                GameObject smokeGrenadeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/SmokeGrenade"));
                smokeGrenadeEffect.transform.position = transform.position + Vector3.up * 1.0f;

                break;
        }

		Destroy (gameObject);
        CTurnManager.CheckForTurnAutoEnd (1.0f);
	}

    void    OnCollisionEnter (Collision collision)
    {   
        // Every contact sets drag to 2 to slow the bounce, but only the first contact starts the
        // fuse.
        GetComponent<Rigidbody>().drag        = 2.0f;

        if (!m_ExplosionCountDown)
        {
            m_ExplosionCountDown = true;
            m_ExplosionStartTime = Time.time;
        }
    }

    public void  Throw (GameObject target, int grenadeType)
    {
        Throw (target.transform.position, grenadeType);
    }
    
    public void  Throw (Vector3 targetPos, int grenadeType)
    {
        m_GrenadeType      = grenadeType;
        m_StartPosition    = transform.position;


        CGrenadeTrajectory traj = CGrenadeTrajectory.GetInstance();

        traj.Compute (m_StartPosition, targetPos);

        m_StartVelocity = traj.GetStartVelocity();

        GetComponent<Rigidbody>().isKinematic  = true;
        m_ThrowTime               = Time.time;

        // Alpha starts at zero here; Update adds one per second of frame time, so the grenade is
        // fully visible about one second after the throw.
        gameObject.GetComponent<Renderer>().material.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
    }

    public void  SetTrailGO (GameObject trail_go)
    {
        m_TrailGO = trail_go;

        m_TrailGO.GetComponent<Renderer>().enabled = false;
        StartCoroutine (EnableTrail());
    }

    IEnumerator  EnableTrail ()
    {
        yield return new WaitForSeconds (0.25f);

        m_TrailGO.GetComponent<Renderer>().enabled = true;
    }

    /// <summary>
    /// Characters closer than 4 units to the grenade get a cover action that may interrupt whatever
    /// they are doing.
    /// </summary>
    void MakeNearCharsCover() {
        CCharacter[] characters = (CCharacter[]) FindObjectsOfType(typeof(CCharacter));
      
        TCharAction action = new TCharAction();
        action.Action = ECharActions.COVERING_FROM_GRENADE;
        action.CanInterruptCurrAction = true;
      
        foreach (CCharacter character in characters) {
            float dist = Vector3.Distance(character.gameObject.transform.position, gameObject.transform.position);
            if (dist < 4.0f) {
                character.GetActionManagerComponent().InitAction(action);
            }
        }
    }


    /// <summary>
    /// The character argument is ignored; the minimum is always 2.5.
    /// </summary>
    public static float GetBasicMinThrowDistance (CCharacter chr = null)
    {
        return c_GrenadeBasicMinThrowDist;
    }

    public static float GetBasicMaxThrowDistance (CCharacter chr = null)
    {
        float char_bonus = 0.0f;

        // Without a character the maximum is the base 12; with one, the grenade skill's distance
        // bonus is added.
        if (chr)
        {
            char_bonus = CCharSkills.GetGrenadeSkillDistanceAdd (chr.GetSkillComponent ().GetCharSkill (CCharSkills.ECharSkills.GRENADE));
        }

        return c_GrenadeBasicMaxThrowDist + char_bonus;
    }
};
