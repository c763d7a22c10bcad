/*
 * Tracks a character's main state, special state and a turn counter for being shaken, and applies
 * side effects when the main state changes. Any state passed to InitState re-enables the collider
 * if the current state is SLEEPING. Entering SLEEPING disables the collider and either removes a
 * terrorist from global visibility or refreshes the operator buttons. The CCharacter reference is
 * fetched after the first fixed update, or earlier by InitState when it needs it.
 */
using System.Collections;

using System.Collections.Generic;
using UnityEngine;

public class CCharStateManager : MonoBehaviour 
{
    public const float c_LoseHPSpeed = 0.03f;
    private const float c_HealHPSpeed = 0.05f;

    public bool                 m_DebugMe               = false;           // Print debug stuff
    public bool                 m_DebugExtensive        = false;           // Print debug stuff in detail on state method entry and exit
                
    private ECharStates         m_CurrentState          = ECharStates.NOT_DEF;            
    private ESpecialStates      m_CurrSpecialState      = ESpecialStates.NONE;
           
    /// <summary>
    /// -1 means not shaken; InitShakenState sets 3, and each DecreaseIsShakenCounter call lowers it
    /// by one.
    /// </summary>
    private int                 m_IsShakenTurnCounter = -1;
    private CCharacter          m_CCharacter;
    
    private void Awake()
    {
        StartCoroutine(StoreComponentPtrs()); 
    }
                
    private IEnumerator StoreComponentPtrs()
    {
        yield return new WaitForFixedUpdate();                                  // Wait till every component is awake

        m_CCharacter        = gameObject.GetComponent<CCharacter>();

        if (m_CCharacter == null)
        {
            Debug.LogError("Character " + gameObject.name + " has no CCharacter behavior");
        }
    }
    
    public void InitState(ECharStates new_state)
    {
        // re-enable the collider when waking up
        if (m_CurrentState == ECharStates.SLEEPING) gameObject.GetComponent<Collider>().enabled = true;

        // The collider check above must read the old state, so it has to run before this
        // assignment overwrites it.
        m_CurrentState                  = new_state;
        switch (new_state)
        {
            case ECharStates.SLEEPING:
                // workaround to make sure that awake works in start()
                if (!m_CCharacter)
                {
                    m_CCharacter = gameObject.GetComponent<CCharacter>();
                }

                if (m_CCharacter.GetCharType() == ECharType.TERRORIST)
                {
                    CCharacterManager.RemoveTerroristFromGlobVis(m_CCharacter);
                }

                // refresh oper buttons
                else
                {
                    CGUIHUD.RefreshOperatorButtons();
                }
                gameObject.GetComponent<Collider>().enabled = false;
                break;
        }
    }

    public void SetCurrentSpecialState(ESpecialStates state)
    {
        // Icons are refreshed only when the state actually changes.
        if(state == m_CurrSpecialState)         { return; }

        m_CurrSpecialState = state;
        CGUISpecStateIcon.RefreshSpecStateIcons();
    }

    public ECharStates GetCharState()
    {
        return m_CurrentState; 
    }

    public bool CharShouldPeek()
    {
        // True when the animation component returns any peek animation name other than an empty
        // string.
        return !(m_CCharacter.GetAnimationComponent().GetCheckForEnemyPeekAnim() == string.Empty);   
    }

    public bool IsInCover()
    {
        return (m_CCharacter.GetMovementComponent().GetCurrCoverEnv() != null);        
    }

    public ESpecialStates GetCurrentSpecialState()
    {
        return m_CurrSpecialState;
    }
    
    public bool IsShaken()
    {
        // A counter of 0 still counts as shaken. From 3 it takes four decrements to reach -1 and
        // end the state, while the end text appears on the third.
        return (m_IsShakenTurnCounter > -1);
    }

    public void InitShakenState()
    {
        m_IsShakenTurnCounter = 3;
    }

    public void DecreaseIsShakenCounter()
    {
        if (m_IsShakenTurnCounter > -1)
        {
            m_IsShakenTurnCounter--;

            if (m_IsShakenTurnCounter == 0)
            {
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("CHAR_DISORIENTED_END"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT);
            }
         }            
    }

}
