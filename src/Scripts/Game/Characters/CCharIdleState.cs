/*
 * Drives a character's idle behaviour: it picks a base idle clip from the cover, stance, awareness
 * and character type, then loops through optional extra idle clips until the character moves.
 * InitIdleState restarts everything by stopping this component's coroutines and running
 * InitIdleStateCor. That coroutine sets the shared fields, fills m_ExtAnims through StoreExtAnims
 * and starts IdleStateLoop. The loop asks GetNextIdleAnim for each clip and then returns to
 * m_BasicAnimationName. It pauses while an external game event is active or a shot was fired
 * recently, and it ends as soon as movement is detected.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CCharIdleState : MonoBehaviour
{
    public enum EIdleCharActions
    {
        PEEK,
        PLAY_EXT_IDLE
    }

    /// <summary>
    /// Base looping clip that each extra idle fades back to; GetBasicAnimationName exposes it.
    /// </summary>
    private string m_BasicAnimationName;
    /// <summary>
    /// True when m_ExtAnims[0] holds the cover peek clip, which GetNextIdleAnim then treats as a
    /// special first entry.
    /// </summary>
    private bool m_PeekAnimAvailable;
    /// <summary>
    /// Counts picks in a row that were not the peek clip; each one raises the peek chance by 0.2.
    /// </summary>
    private int m_PeekAnimNotPlayedTimes = 0;

    private CCharacter m_CCharacter;
    private CCharMovement m_CCharMovement;
    private CCoverEnvelope m_CurrCoverEnv = null;
    private ECoverDirection m_CurrCoverDirection = ECoverDirection.CD_STANDARD;
    private bool m_IgnoreCCoverEnvFacing = false;
    private bool m_FirstExtIdlePlayed = false;
    private List<string> m_ExtAnims = new List<string>();
    /// <summary>
    /// Set only when standing, out of cover and unaware of enemies.
    /// </summary>
    private bool m_PlayingNotAwareIdleAnims = false;

    private void Awake()
    {
        m_CCharacter = gameObject.GetComponent<CCharacter>();
        m_CCharMovement = gameObject.GetComponent<CCharMovement>();
    }

    public void InitIdleState()
    {
        // Stopping first keeps a single IdleStateLoop per character, because the loop is started
        // from inside InitIdleStateCor and is stopped here as well.
        StopAllCoroutines();
        StartCoroutine(InitIdleStateCor());
    }

    public void DisableIdleState()
    {
        StopAllCoroutines();
    }

    public IEnumerator InitIdleStateCor()
    {
        // Ignoring calls: If char is moving, no need to start the idle state!        
        if (m_CCharMovement.IsMoving())
        {
            yield break;
        }

        // Clears the per-session state so the first extra idle gets the short 0.5s lead-in again
        // and the peek odds start from 30%.
        m_FirstExtIdlePlayed = false;
        m_PeekAnimNotPlayedTimes = 0;
        m_CurrCoverEnv = m_CCharMovement.GetCurrCoverEnv();
        m_PlayingNotAwareIdleAnims = false;

        // "Align" character to cover orientation while idling
        if (m_CurrCoverEnv != null && !m_IgnoreCCoverEnvFacing)
        {
            // In cover, the base clip comes from the cover type (the corner idles stand, anything
            // else crouches) and the standing flag is forced to match.
            if (m_CurrCoverEnv.m_CoverType == ECoverEnvelopeType.CET_LEFTCORNER_STAND)
            {                
                m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_LEFT_CORNER, m_CCharacter);
                m_CCharMovement.SetIsStanding(true);
            }
            else if (m_CurrCoverEnv.m_CoverType == ECoverEnvelopeType.CET_RIGHTCORNER_STAND)
            {
                m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_RIGHT_CORNER, m_CCharacter);
                m_CCharMovement.SetIsStanding(true);
            }            
            else
            {
                m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter);
                m_CCharMovement.SetIsStanding(false);
            }

            // Gets the facing for the cover, also writing m_CurrCoverDirection, which
            // StoreExtAnims later uses to pick the peek clip.
            float desiredRot = Mathf.Round(CCoverEnvelope.GetRotationByCoverEnvelope(m_CurrCoverEnv, transform.eulerAngles.y, out m_CurrCoverDirection));            
            
            m_CCharMovement.TurnChar(desiredRot, 0.3f); 
        }
        else
        {
            // Out of cover, an operator aware of an enemy is made to crouch, so the standing
            // branch below is skipped for it.
            if (m_CCharacter.GetCharType() == ECharType.OPERATOR && m_CCharacter.GetAIComponent().IsAwareOfEnemy())
            {
                m_CCharMovement.SetIsStanding(false);
            }

            if (m_CCharMovement.IsStanding())
            {
                if (m_CCharacter.GetAIComponent().IsAwareOfEnemy())
                {
                    m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_AWARE, m_CCharacter);
                }
                else
                {
                    m_PlayingNotAwareIdleAnims = true;

                    if (m_CCharacter.GetCharType() == ECharType.OPERATOR)
                    {
                        m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND, m_CCharacter);
                    }
                    else
                    {
                        m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_OP, m_CCharacter);
                    }
                }
            }
            else
            { 
                m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter);                
            }            
        }

        // Must run after m_CurrCoverEnv and m_CurrCoverDirection are set and the stance is fixed,
        // since the clip lookups read them.
        StoreExtAnims(m_CurrCoverEnv);

        gameObject.GetComponent<Animation>().CrossFade(m_BasicAnimationName, 0.35f, PlayMode.StopAll);
        StartCoroutine(IdleStateLoop());
    }

    private IEnumerator IdleStateLoop()
    {
        float timeToNextAnim = 0;
        string nextAnim = string.Empty;

        while (true)
        {
            // If any shot was fired within the last 25s, the char just keeps looping the basic idle
            if (!CanPlayIdleAnim())
            {
                yield return new WaitForSeconds(2);

                if (m_CCharMovement.IsMoving())
                {
                    yield break;
                }               

                continue;
            }

            nextAnim = GetNextIdleAnim(out timeToNextAnim);
            if (nextAnim != string.Empty)
            {                
                // Movement is checked before each wait and before each cross-fade so a queued clip
                // never overrides a walk that started during a wait.
                if (m_CCharMovement.IsMoving())
                {
                    yield break;
                }

                // The first extra idle in cover, normally the peek, comes after 0.5s rather than
                // the random 2 to 4s.
                if (!m_FirstExtIdlePlayed && m_CurrCoverEnv)
                {
                    yield return new WaitForSeconds(0.5f);                    
                }
                else
                {
                    yield return new WaitForSeconds(timeToNextAnim);
                }

                while (CGameEvents.IsExtEventActive())
                {
                    yield return 0;
                }

                if (m_CCharMovement.IsMoving())
                {
                    yield break;
                }

                gameObject.GetComponent<Animation>().CrossFade(nextAnim, 0.35f, PlayMode.StopAll);

                m_FirstExtIdlePlayed = true;

                // Very short clips still hold for 1s before the fade back, so a clip of 0.2s
                // doesn't cause a quick flicker back to the base idle.
                if (gameObject.GetComponent<Animation>()[nextAnim].length < 0.5f)
                {
                    yield return new WaitForSeconds(1);                    
                }
                else
                {
                    yield return new WaitForSeconds(gameObject.GetComponent<Animation>()[nextAnim].length);                    
                }

                while (CGameEvents.IsExtEventActive())
                {
                    yield return 0;
                }

                if (m_CCharMovement.IsMoving())
                {
                    yield break;
                }

                gameObject.GetComponent<Animation>().CrossFade(m_BasicAnimationName, 0.35f, PlayMode.StopAll);                
            }
            else
            {                
                // No extra clip was available, so it retries after 1s.
                yield return new WaitForSeconds(1);
            }

            while (CGameEvents.IsExtEventActive())
            {
                yield return 0;
            }                      
        }
    }

    // Called by: IdleStateLoop    
    private string GetNextIdleAnim(out float waitTime)
    {
        // The wait is drawn before the empty-list check, so it is set on every return path.
        waitTime = Random.Range(2.0f, 4.0f);

        int pick = 0;
        
        if (m_ExtAnims.Count == 0)
        {
            return string.Empty;
        }

        if (m_PeekAnimAvailable)
        {
            // The peek is forced until the first extra idle has played; after that its odds grow
            // with misses: 0.3 after none, 0.5 after one, 0.7 after two, certain from four on.
            if (!m_FirstExtIdlePlayed || Random.value < 0.3f + 0.2f * m_PeekAnimNotPlayedTimes)
            {
                m_PeekAnimNotPlayedTimes = 0;
                return m_ExtAnims[0];
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so this skips index 0 (the
                // peek). If the peek is the only entry, Range(1,1) gives 1, no index matches and
                // the call returns empty.
                pick = Random.Range(1, m_ExtAnims.Count);
            }
        }
        else
        {
            // Without a peek clip, every stored clip has an equal chance.
            pick = Random.Range(0, m_ExtAnims.Count); 
        }

        m_PeekAnimNotPlayedTimes++;

        for (int i = 0; i < m_ExtAnims.Count; ++i)
        {
            if (i == pick)
            {
                return m_ExtAnims[i];
            }
        }

        return string.Empty;
    }

    public void SetIgnoreCurrCoverEnvFacing(bool ignore)
    {
        m_IgnoreCCoverEnvFacing = ignore;
    }

    public void StoreExtAnims(CCoverEnvelope env)
    {
        // Store stand peek first
        
        bool aware = m_CCharacter.GetAIComponent().IsAwareOfEnemy();
        // Rebuilt on each call, with the peek clip always at index 0 when it exists, as
        // GetNextIdleAnim expects.
        m_ExtAnims.Clear();

        string anim = string.Empty;

        anim = CCharAnimation.GetCoverEnvelopeAnim(m_CurrCoverEnv, m_CurrCoverDirection, m_CCharacter);
        if (!string.IsNullOrEmpty(anim))
        {
            m_ExtAnims.Add(anim);
            m_PeekAnimAvailable = true;
        }
        else
        {
            m_PeekAnimAvailable = false;
        }

        // Store all other idle anims       
        anim = CCharAnimation.GetIdleExtAnim(m_CCharMovement.IsStanding(), 0, m_CurrCoverEnv, m_CCharacter.GetCharType(), aware, m_CCharacter);

        if (!string.IsNullOrEmpty(anim))
        {
            m_ExtAnims.Add(anim);
        }

        anim = CCharAnimation.GetIdleExtAnim(m_CCharMovement.IsStanding(), 1, m_CurrCoverEnv, m_CCharacter.GetCharType(), aware, m_CCharacter);
        if (!string.IsNullOrEmpty(anim))
        {
            m_ExtAnims.Add(anim);
        }

        anim = CCharAnimation.GetIdleExtAnim(m_CCharMovement.IsStanding(), 2, m_CurrCoverEnv, m_CCharacter.GetCharType(), aware, m_CCharacter);
        if (!string.IsNullOrEmpty(anim))
        {
            m_ExtAnims.Add(anim);
        }
    }

    public string GetBasicAnimationName()
    {
        return m_BasicAnimationName;
    }

    public void CharBecameAwareOfEnemy()
    {
        // Restarts the idle so the base clip and the extra clips switch to the aware set.
        InitIdleState();
    }

    public bool IsPlayingNotAwareIdleAnims()
    {
        return m_PlayingNotAwareIdleAnims;
    }

    private bool CanPlayIdleAnim()
    {
        float lastShotTime = CShooting.GetAnyLastShotTime();
        
        // A last shot time of 0 is treated as no shot at all. Example: shot at 100s and now 120s
        // gives 20 < 25, so it returns false.
        if (lastShotTime != 0.0f && (Time.time - lastShotTime) < 25)
        {
            return false;
        }

        return true;
    }
}
