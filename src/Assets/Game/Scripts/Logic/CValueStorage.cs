/*
 * Counts a value down each turn in boot camp experience-zone missions and ends the mission once
 * every counter is gone. CTurnManager calls Adjust at each operator turn start, and Adjust updates
 * every instance in the scene. Each instance lowers its value, refreshes its text and, at zero,
 * may destroy its parent. When the last instance is destroyed during play, OnDestroy reports the
 * mission as won.
 */
using UnityEngine;

public class  CValueStorage : MonoBehaviour 
{
    public int        m_InitialValue         = 0;
    public int        m_DecreasePerTurn      = 0;
    public bool       m_DestroyParentOnValReachZero = true;
    public CItemScreenText m_DisplayItem = null;

    public string     m_TextPrefix           = null;
    public string     m_TextPostfix          = null;

    private int       m_CurrValue            = 0;
    private bool      m_FirstTurnIgnored     = false;


    public static void   Adjust ()
    {
        CValueStorage[] valStorages = FindObjectsOfType (typeof (CValueStorage))  as CValueStorage[];

        foreach (CValueStorage valStorage in valStorages)
        {
            valStorage.AdjustValueOnNewTurn ();
        }
    }


    private void  Awake ()
    {
        m_CurrValue = m_InitialValue;
    }

    
    public void  AdjustValueOnNewTurn ()
    {
        // test if we are doing some valid i.e. live adjustment
        if (m_DecreasePerTurn <= 0 || m_CurrValue <= 0)
            return;

        // Only boot camp missions in EXP_ZONES mode count down.
        if (!CLevelInit.IsLevelBootcamp () || CTransLevelData.GetLevelMode () != CTransLevelData.ELevelMode.EXP_ZONES)
            return;

        // first turn is always ignored
        if (m_FirstTurnIgnored)
        {
            // Example: with an initial value of 3 and a decrease of 1, the first call shows 3 and
            // later calls show 2, 1, then 0, which destroys the parent when
            // m_DestroyParentOnValReachZero is set.
            m_CurrValue -= m_DecreasePerTurn;
        }

        m_FirstTurnIgnored = true;


        if (m_DisplayItem)
        {
            string text = string.Empty;

            // The text is the localized prefix, a space, the number, a space and the localized
            // postfix; the prefix or postfix is skipped when empty, together with its space.
            if (!string.IsNullOrEmpty (m_TextPrefix))
                text += CText.GetText (m_TextPrefix) +" ";

            text += m_CurrValue;

            if (!string.IsNullOrEmpty (m_TextPostfix))
                text += " "+ CText.GetText (m_TextPostfix);

            m_DisplayItem.SetText (text);
        }

        if (m_DestroyParentOnValReachZero && m_CurrValue <= 0)
        {
            if (transform.parent)
                Destroy (transform.parent.gameObject);
        }
    }


    public int  GetCurrentValue ()
    {
        return m_CurrValue;
    }

    
    public int  GetValueDecrease ()
    {
        return m_DecreasePerTurn;
    }


    private void OnDestroy ()
    {
        // When the game is quitting nothing runs; while a level is loading the display item is
        // removed but the mission check is skipped.
        if (CLevelInit.IsGameQutting ())
            return;

        if (m_DisplayItem)
            m_DisplayItem.Remove ();

        if (CLevelInit.GetLoadingInited ())
            return;

        // if it isnt boot camp exp zone mission the bellow does not apply

        if (!CLevelInit.IsLevelBootcamp () || CTransLevelData.GetLevelMode () != CTransLevelData.ELevelMode.EXP_ZONES)
            return;

        // if all storages have been destroyed
        CValueStorage[] valStorages = FindObjectsOfType (typeof (CValueStorage))  as CValueStorage[];

        // The mission counts as won only when no storage remains in the scene.
        if (valStorages.Length == 0)
        {
            CMissionState.MissionDone (EMissionDoneResult.WON_POSITION_HELD);
            CGUIHUD.ShowEndMissionText (true);
        }
    }
};
