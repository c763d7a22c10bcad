/*
 * Handles a loot box that a character opens for credits, plus static helpers that choose which
 * boxes appear in a level and restore box state from a save. Awake caches the optional lid and
 * particle children that LootBox later animates and hides. InitLevelLootBoxes leaves one random
 * box active in each alternative group from 0 to 9; boxes left at the default group -1 are never
 * touched by it. SetFromSave overrides a box's looted flag, group and visibility, matching by
 * object name.
 */
using System.Collections.Generic;
using UnityEngine;

public class CLootBox : MonoBehaviour
{
	//-------------------------------
	//Events 
	//-------------------------------

	#region Events
	void Awake()
	{
	    // Both children are optional; when one is missing its field stays null and LootBox skips
	    // that step.
	    Transform cover = transform.Find("ammoboxCover");
	    if(cover)
	    {
	        m_Lid = cover.gameObject;
	    }
        Transform particle = transform.Find("AmmoBox_Particle");
        if (particle)
        {
            m_Particle = particle.gameObject;
        }
	}
	#endregion
    //-------------------------------
    //Public members
    //-------------------------------

    #region Public members
    public int  LootBox(CCharacter looter)
    {      
        if (m_Lid)
        {
            m_Lid.GetComponent<Animation>().Play("BoxOpen");
        }

        if (m_Particle)
        {
            m_Particle.SetActive(false);
        }


        // Set before the level logic callback, so GetLooted already returns true while OnBoxLooted
        // runs.
        m_Looted = true;

        CLevelSpecificLogic logic = CLevelSpecificLogic.Get();
        if (logic != null)
        {
            logic.OnBoxLooted(looter, this);
        }

        // The value is read once and used for both the add and the return, so the caller gets
        // exactly the amount that was credited.
        int credits = CCredits.GetLootBoxCreditsVal();
        CCredits.Add(credits);
        return credits;    // Looted lootbox creditsvalue    

    }

    public bool GetLooted()
    {
        return m_Looted;
    }

    public void SetLooted(bool isLooted)
    {
        m_Looted = isLooted;
    }

    public static void InitLevelLootBoxes()
    {
        // A box in group 10 or higher is never hidden or chosen here.
        for (int i = 0; i < 10; ++i)
        {
            InitOneLootBoxFromGroup(i);
        }
    }
    #endregion
    //-------------------------------
    //Private members
    //-------------------------------

    #region Private members
    private static void InitOneLootBoxFromGroup(int groupIdx)
    {
        List<CLootBox> alternatives =new List<CLootBox>();

        // FindObjectsOfType returns only active objects, so a box that is already inactive is
        // neither hidden nor a candidate; every match is hidden first and then one is shown again.
        CLootBox[] allBoxes = Object.FindObjectsOfType(typeof(CLootBox)) as CLootBox[];

        foreach (CLootBox box in allBoxes)
        {
            if (box.m_BelongsToAltGroup == groupIdx)
            {
                alternatives.Add(box);
                box.gameObject.SetActive(false);
            }
        }

        if (alternatives.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so with 3 alternatives the index
            // is 0, 1 or 2, and each box has a one in three chance.
            CLootBox alternative = alternatives[Random.Range(0, alternatives.Count)];
            alternative.gameObject.SetActive(true);
        }        
    }
    #endregion

	#region SAVE/LOAD
    public static void SetFromSave(string lootBoxName, bool active, bool looted, int belongsToAltGroup)
    {
        // Find all loot boxes, even disabled.
        CLootBox[] lootBoxes = Resources.FindObjectsOfTypeAll<CLootBox>() as CLootBox[];
        foreach(CLootBox box in lootBoxes)
        {
            if(box.name.Equals(lootBoxName))
            {
                box.m_Looted = looted;
                box.m_BelongsToAltGroup = belongsToAltGroup;
                // A looted box stays hidden even if it was saved as active; the return means only
                // the first box with a matching name is restored.
                box.gameObject.SetActive(active && !looted);
                return;
            }
        }

        Debug.LogError("CLootBox.SetFromSave(): loot box component '"+lootBoxName+"' not found");
    }

	#endregion
    //-------------------------------
    //Member variables
    //-------------------------------

    #region Private variables
    private bool        m_Looted        = false;
    private GameObject  m_Lid           = null;
    private GameObject  m_Particle      = null;
    public int          m_BelongsToAltGroup = -1;
    #endregion
}
