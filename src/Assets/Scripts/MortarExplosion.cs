/*
 * Manages mortar shell spots that fire in turns. Each spot adds itself to a static list in Awake,
 * and EvaluateMortarExplosions advances every spot by one turn while mortar fire is enabled. A
 * turn first counts down the active spots, exploding those that reach zero, and ages the idle
 * ones. ActivateSpots then arms new spots near the characters until the active count meets a
 * random target between s_MinActive and s_MaxActive. s_CurrentlyActiveCount is shared state that
 * Init, Explode and SetFromSave keep in step, and ResetStaticVars clears it along with the list
 * and the enabled flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CMortarExplosion : MonoBehaviour
{
    // Here we simulate every other turn by actively controling what explodes, because its more deterministic.
    // s_MaxActive+ will start exploding again
	#region static vars
	//static members
	public static bool              s_MortarExplosionsActive = false;

    /// <summary>
    /// Only Awake adds to this list, so after ResetStaticVars only instances that wake later are
    /// listed again.
    /// </summary>
    private static List<CMortarExplosion>   s_ExplosionsList        = new List<CMortarExplosion>();
    /// <summary>
    /// Number of armed spots; ActivateSpots subtracts it from the random target.
    /// </summary>
    private static int              s_CurrentlyActiveCount          = 0;

    // Constants
    private static int MAX_TURNS_TILL_EXPLODES  = 2;
    /// <summary>
    /// MAX_TURNS_TILL_EXPLODES also acts as a cooldown: a spot needs more than this many idle turns
    /// before it can be armed again.
    /// </summary>
    private static int MIN_TURNS_TILL_EXPLODES  = 1;
    /// <summary>
    /// Inclusive bounds of the target number of active spots; EnableMortarFire can override both.
    /// </summary>
    private static int s_MinActive              = 2;
    private static int s_MaxActive              = 3;


    #endregion

    //static members
    //-------------------------------
    #region static public members
    public static void ResetStaticVars()
    {
        // Reset the exploded list.
        s_ExplosionsList.Clear();
        s_CurrentlyActiveCount = 0;
        s_MortarExplosionsActive = false;
    }


    public static void EvaluateMortarExplosions()
    {
        if (!s_MortarExplosionsActive)
        {
            return;
        }

        // With an empty list the turn does nothing, including the countdown.
        if (s_ExplosionsList.Count > 0)
        {
            CountdownActive();
            ActivateSpots();
        }
    }

    public static void ActivateSpots()
    {
        Dictionary<CMortarExplosion, float> dict = new Dictionary<CMortarExplosion, float>();
        foreach (CMortarExplosion m in s_ExplosionsList)
        {
            if (!m.m_Active && m.m_TurnsSinceActive > MAX_TURNS_TILL_EXPLODES && !m.m_KeepDisabled)
            {
                float shortestDist = float.PositiveInfinity;
                for (int i = 0; i < 4; ++i)
                {
                    // Squared distances give the same order as real distances without a square
                    // root; characters 0 to 3 are checked and the nearest one counts.
                    float curDist = (CCharacterManager.GetCharForIdx(i).transform.position - m.m_Transform.position).sqrMagnitude;
                    if (curDist < shortestDist)
                    {
                        shortestDist = curDist;
                    }
                }

                dict.Add(m, shortestDist);
            }
        }
       
        List<KeyValuePair<CMortarExplosion, float>> closestEnemyToExplosions = dict.ToList();
        closestEnemyToExplosions.Sort((KeyValuePair<CMortarExplosion, float> firstPair, KeyValuePair<CMortarExplosion, float> nextPair) =>
        { return firstPair.Value.CompareTo(nextPair.Value); });
        

        // Example with the default bounds 2 and 3 and one spot active: the roll gives 2 or 3, so 1
        // or 2 shells are armed.
        int shellsToExplode = UnityEngine.Random.Range(s_MinActive, s_MaxActive + 1) - s_CurrentlyActiveCount;
        // Nothing is armed when the target is already met, or when fewer spots are eligible than
        // shells needed; for example, 3 shells with 2 eligible spots arms none.
        if (shellsToExplode <= 0 || shellsToExplode > closestEnemyToExplosions.Count)
        {
            return;
        }

        // There's a 0-8k chance to get into an infinite while loop- and you don't want to.
        int whileLoopCheck = 0;

        for (int i = 0; i < shellsToExplode; ++i)
        {
            ++whileLoopCheck; 

            CMortarExplosion candidate = null;
            // NOTE: make it obvious a certain region is about to explode.
            if(i == 0)
            {
                // The index runs from 0 to min(3, count) - 1 over the list sorted by distance, so
                // the first shell always lands on one of the three closest spots.
                KeyValuePair<CMortarExplosion, float> mortarCandidate = closestEnemyToExplosions[UnityEngine.Random.Range(0, Mathf.Min(3, closestEnemyToExplosions.Count))];
                candidate = mortarCandidate.Key;
            }
            else
            {
                candidate = closestEnemyToExplosions[UnityEngine.Random.Range(0, closestEnemyToExplosions.Count)].Key;
            }


            // A spot armed earlier in this loop is now active, so picking it again undoes the step
            // and rolls again; whileLoopCheck stops after 100 passes, which can leave fewer shells
            // armed than planned.
            if (candidate.m_Active)
            {
                --i;
            }
            else
            {
                // Init leaves a spot with no particle system inactive, so such a pick uses up a
                // shell without arming anything.
                candidate.Init();
            }

            if (whileLoopCheck > 100)
            {
                break;
            }
        }
    }

    static private void CountdownActive()
    {
        foreach (CMortarExplosion ex in s_ExplosionsList)
        {
            if (ex.m_Active)
            {
                // DecreaseCountdown resets m_TurnsSinceActive to 0, so a spot that just exploded
                // is not eligible again in this turn's ActivateSpots.
                if (ex.DecreaseCountdown())
                {
                    continue; // After explosion detected, ActivateSpots re-rolls another spot
				}
            }
            else
            {
                // Example: a spot that exploded in turn N starts at 0 and reaches 3 in turn N+3;
                // the countdown runs before ActivateSpots, so it can be re-armed in that same
                // turn.
                ++ex.m_TurnsSinceActive;
            }
        }
    }
    #endregion

    //-------------------------------
    //Events 
    //-------------------------------

    #region Events
    void Awake()
    {
        // All spots start idle, with no emission.
        if (m_ParticleSystem)
        {
            m_ParticleSystem.enableEmission = false;
        }

        m_Transform = transform;

        // Keeps each spot in the list at most once.
        if (!s_ExplosionsList.Contains(this))
        {
            s_ExplosionsList.Add(this);
        }

        m_Transform.position = m_Transform.position + Vector3.up * 0.025f;

        if (!m_ParticleSystem)
        {
            Transform particle = transform.Find("Particle");
            if (particle)
            {
                m_ParticleSystem = particle.GetComponent<ParticleSystem>();
            }
        }
    }

    #endregion

    //-------------------------------
    //Public members
    //-------------------------------

    #region Public members

    private void Init()
    {
        if (m_ParticleSystem)
        {
            m_ParticleSystem.enableEmission = true;
        }
        else
        {
            return; // No shooting if the particle system doesn't exist
        }

    
        m_Active = true;
        //1 or 2 rounds till it explodes
        m_TurnsTillExplodes = UnityEngine.Random.Range(MIN_TURNS_TILL_EXPLODES, MAX_TURNS_TILL_EXPLODES + 1);

        s_CurrentlyActiveCount++;
    }

    private bool DecreaseCountdown()
    {
        m_TurnsSinceActive = 0;
        m_TurnsTillExplodes--;
        // With 2 turns, the first countdown leaves 1 and the second reaches 0 and explodes.
        if (m_TurnsTillExplodes == 0)
        {
            Explode();
            return true;
        }
        return false;
    }

    public void Explode(bool noDamage = false, bool isSpecial = false)
    {        
        // The active count drops before the emission check below, so even a call that returns
        // early frees its slot; spots marked keep-disabled are not subtracted.
        m_Active = false;
        if(!m_KeepDisabled)
            s_CurrentlyActiveCount--;

        // If it doesn't have an emission going, return we've already blown that mortar!
        if (!isSpecial)
        {
            // isSpecial skips this check, so a forced explosion goes off even on a spot whose
            // emission is off.
            if (!m_ParticleSystem || m_ParticleSystem.enableEmission == false || m_ParticleSystem.gameObject.activeInHierarchy == false)
            {
                return;
            }
        }

        if (m_ParticleSystem)
        {
            m_ParticleSystem.enableEmission = false;
        }
        
        // With noDamage the visual effect still spawns, but no area damage is applied.
        if (!noDamage)
        { 
            CAreaDamage.SimulateExplosion(gameObject.transform.position, CAreaDamage.EExplosionType.MORTAR_SHELL, 0f);
        }

        GameObject explosion = new GameObject("MortarShellExplosion");
		explosion.AddComponent<CEffectExplosion>();
		explosion.transform.position = this.transform.position;
    }

    void OnDrawGizmosSelected()
    {
        // Editor-only aid: a translucent sphere of radius 2 marks the selected spot, and a red one
        // marks each armed spot.
        Gizmos.color = new Color(0.300f, 0.700f, 0.49f, 0.5f);
        Gizmos.DrawSphere(transform.position, 2.0f);
    }

    void OnDrawGizmos()
    {
        if (m_Active)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, 2.0f);
        }
    }

    #endregion


    #region getters/setters/enablers
    public static bool IsMortarFireActive()
    {
        return s_MortarExplosionsActive;
    }

    /// <summary>
    /// A value of -1 keeps the current bound; for example, EnableMortarFire(true, false, 1, 4) aims
    /// for 1 to 4 active spots. instaCreate runs a full turn at once, which also counts down spots
    /// that are already armed.
    /// </summary>
    public static void EnableMortarFire(bool enabled, bool instaCreate = false, int min = -1, int max = -1)
    {
        if (min != -1)
            s_MinActive = min;
        if (max != -1)
            s_MaxActive = max;

        s_MortarExplosionsActive = enabled;
        if (instaCreate)
            EvaluateMortarExplosions();
    }
    #endregion

    //-------------------------------
    //Private members
    //-------------------------------

    #region Private members
    #endregion

    #region SAVE/LOAD
    // Search for the Explosion by name in the list and set it into proper state
    public static void SetFromSave(string name, bool isActive, bool keepDisabled, int turnsTillExpl, int turnsSinceActive)
    {
        // Every spot with a matching name is updated, not only the first.
        foreach (CMortarExplosion ex in s_ExplosionsList)
        {
            if (ex.name == name)
            {
                if (isActive)
                {
                    // make sure mortar shells are activated in game.
                    EnableMortarFire(true);
                }

                // The count changes only when the saved state differs from the current one, so
                // restoring a matching state leaves it unchanged.
                if (isActive != ex.m_Active)
                {
                    s_CurrentlyActiveCount += isActive ? 1 : -1;
                }
                ex.m_Active = isActive;
                if (ex.m_ParticleSystem)
                {
                    ex.m_ParticleSystem.enableEmission = isActive;
                }
                ex.m_KeepDisabled = keepDisabled;
                ex.m_TurnsTillExplodes = turnsTillExpl;
                ex.m_TurnsSinceActive  = turnsSinceActive;
            }
        }
    }
	#endregion

	#region variables

	#region public members
	/// <summary>
	/// Spots with this flag are never picked by ActivateSpots.
	/// </summary>
	public bool             m_KeepDisabled          = false;
    public bool             m_Active                = false;
    public int              m_TurnsTillExplodes     = 2;
    /// <summary>
    /// Starting at 99 puts a new spot above MAX_TURNS_TILL_EXPLODES at once, so it is eligible in
    /// the first ActivateSpots.
    /// </summary>
    public int              m_TurnsSinceActive      = 99;
    /// <summary>
    /// Cached in Awake; ActivateSpots reads it to measure distances.
    /// </summary>
    public Transform        m_Transform             = null;
    public ParticleSystem   m_ParticleSystem        = null;
    #endregion

    #endregion
}
