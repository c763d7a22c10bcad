/*
 * Holds per-weapon settings set in the inspector and exposes them through getters, picking shot
 * sounds at random from the clip arrays. The same component also settles a weapon's rigidbody.
 * Start disables the component, so FixedUpdate runs only once it is enabled again. While gravity
 * is on, FixedUpdate marks the weapon as falling once its vertical speed exceeds 1; when the speed
 * later drops below 0.5, it starts a single coroutine that, 10 seconds later, turns off gravity
 * and makes the body kinematic.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class CWeaponData : MonoBehaviour
{
    //-------------------------------
    //Events 
    //-------------------------------

    #region Events

    #endregion

    //-------------------------------
	//Public members
    //-------------------------------

    #region Public members
	//---------------
	// BOOLEANS
	//---------------

	public bool ShouldShowTrail()
	{
		return m_ShowShotTrail;
	}
	//---------------
	// OTHERS
	//---------------
	public float GetBulletSpeed()
	{
		return m_BulletSpeed;
	}
    
    public Vector3 GetLocalPosDelta()
    {
        return m_LocalPosDelta;
    }

    public Vector3 GetLocalRotDelta()
    {
        return m_LocalRotDelta;
    }

    public void GetMinMaxShots(out int min, out int max)
    {
        // Inclusive bounds for how many shots one trigger pull fires; with the defaults both are
        // 1.
        min = m_ShotsFiredAtOnceMin;
        max = m_ShotsFiredAtOnceMax;
    }

    public string GetWeaponDisplayName()
    {
        return m_WeaponDisplayName;
    }
    public string GetWeaponDesc()
    {
        return m_WeaponDesc;
    }
    public float GetWeaponBaseHitStrength()
    {
        return m_BaseCharHitStrength;
    }

    public EWeaponType GetWeaponType()
    {
        return m_WeaponType;
    }
    public int GetMaxAmmo()
    {
        return m_MaxAmmo;
    }
    public AudioClip GetShotSound()
    {
        // The integer Random.Range excludes its upper bound, so each clip in the array is equally
        // likely.
        return m_ShotSounds[Random.Range(0, m_ShotSounds.Length)];
    }
    public AudioClip GetSilencedShotSound()
    {
        // With no silencer clips, the normal shot sounds are used instead.
        if (m_SilencerShotSounds.Length == 0)
            return GetShotSound();

        return m_SilencerShotSounds[Random.Range(0, m_SilencerShotSounds.Length)];
    }

    /// <summary>
    /// Returns localized text for the type's key; NONE or any other type not listed gives an empty
    /// string.
    /// </summary>
    public static string GetWeaponTypeSpecsDescription(EWeaponType type)
    {
        switch (type)
        {
            case EWeaponType.ASSAULT_RIFLE: return CText.GetText("WEAPON_SPECIFICS_ASSAULT_RIFLE");
            case EWeaponType.LIGHT_MACHINE_GUN: return CText.GetText("WEAPON_SPECIFICS_L_MACHINE_GUN");
            case EWeaponType.PISTOL: return CText.GetText("WEAPON_SPECIFICS_PISTOL");
            case EWeaponType.SHOTGUN: return CText.GetText("WEAPON_SPECIFICS_SHOTGUN");
            case EWeaponType.SNIPER_RIFLE: return CText.GetText("WEAPON_SPECIFICS_SNIPER_RFILE");
            default: return string.Empty;
        }
    }

    #endregion


    //-------------------------------
    //Private members
    //-------------------------------

    #region Private members
    // Use this for initialization
    void Start()
    { 
        this.enabled = false;
    }

    void FixedUpdate()
    {
        // Set when the coroutine starts, so it is scheduled at most once and later frames stop
        // checking.
        if (m_DisableGravityPending)
            return;

        if (GetComponent<Rigidbody>().useGravity)
        {
            if (!m_Falling)
            {
                Vector3 curVelocity = GetComponent<Rigidbody>().velocity;
                // Two thresholds: above 1 marks the start of a fall, and below 0.5 marks the
                // landing. For example, vertical speed -4 followed by -0.3 schedules the freeze,
                // while a weapon enabled at rest never exceeds 1 and keeps gravity.
                if (Mathf.Abs(curVelocity.y) > 1.0f)
                {
                    m_Falling = true;
                }
            }

            if (m_Falling)
            {
                if (Mathf.Abs(GetComponent<Rigidbody>().velocity.y) < 0.5f)
                {
                    m_DisableGravityPending = true;
                    StartCoroutine(DisableGravityLater());
                }
            }
        }
    }

    IEnumerator DisableGravityLater()
    {
        yield return new WaitForSeconds(10.0f);
        GetComponent<Rigidbody>().useGravity = false;
        // A kinematic body is no longer moved by the physics simulation, so the weapon stays where
        // it landed.
        GetComponent<Rigidbody>().isKinematic = true;
    }
    #endregion



    #region Public variables
    public int          m_MaxAmmo                   = 5;
    public int          m_ShotsFiredAtOnceMin       = 1;
    public int          m_ShotsFiredAtOnceMax       = 1;	
	public float        m_BaseCharHitStrength       = 1.0f;

    public string       m_WeaponDisplayName         = "";
    public string       m_WeaponDesc                = "";
    public EWeaponType  m_WeaponType               = EWeaponType.ASSAULT_RIFLE;
    
    // These two positions will be altered while iteming, need to store extracted weapon default local positions and rotation
    public Vector3      m_LocalPosDelta             = Vector3.zero;
    public Vector3      m_LocalRotDelta             = Vector3.zero;

    // sounds that this bad boy would produce
    public AudioClip[]  m_ShotSounds;               // should be attached in editor
    public AudioClip[]  m_ReloadSounds;             // dito
    public float[]      m_ReloadSoundsTime;
    public AudioClip[]  m_SilencerShotSounds;       // should be attached in editor

    public float        m_BulletSpeed               = 40.0f;
	public bool         m_ShowShotTrail             = true;  // bullet trails (triples number of draw calls)
    

    #endregion


    bool m_DisableGravityPending = false;
    bool m_Falling = false;
}
