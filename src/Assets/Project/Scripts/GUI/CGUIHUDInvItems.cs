/*
 * Shows the active operator's inventory icons in a small strip that is reparented under that
 * operator's HUD button. ShowOperatorInv deactivates the strip, clears all four slots, moves it,
 * fills slots in order with the icons of items the character holds and then reactivates it. Awake
 * registers the singleton and starts with everything hidden.
 */
using UnityEngine;
using System;

public class CGUIHUDInvItems : MonoBehaviour
{
    static CGUIHUDInvItems s_Instance = null;

    /// <summary>
    /// HideAll indexes both arrays from 0 to 3, so each needs at least four entries.
    /// </summary>
    public UISprite[] m_ItemImages = null;
    public UILabel[] m_ItemCounts = null;

    // ON AWAKE /////////////////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        s_Instance = this;

        HideAll();
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }


    // REFRESH DISPLAY //////////////////////////////////////////////////////////////////////////////
    public static void RefreshOperatorInv()
    {
        ShowOperatorInv(CCharacterManager.GetActiveCharIdx());
    }


    // ENABLE/DISABLE/SHOW //////////////////////////////////////////////////////////////////////////
    public static void Show(bool enable)
    {
        // Tests the instance's gameObject, so s_Instance itself must already be set.
        if (s_Instance.gameObject)
        {
            s_Instance.gameObject.SetActive(enable);
        }
    }

    public static void ShowOperatorInv(int operatorIdx)
    {
        if (!s_Instance)
        {
            return;
        }

        // The strip stays inactive during the rebuild; if no character exists for the index, the
        // early return below leaves it inactive.
        s_Instance.gameObject.SetActive(false);

        s_Instance.HideAll();

        SetPosition(operatorIdx);

        CCharacter curChar = CCharacterManager.GetCharForIdx(operatorIdx);

        if (!curChar)
        {
            return;
        }

        // j walks item slots 1 to 4 and i is the next free image.
        int j = 1;
        CCharInventory invComp = curChar.GetInventoryComponent();

        int totalItemsInInv = invComp.GetTotalItemsInInv();

        // Stops once i reaches the item total. Example: slot 1 empty, slots 2 and 3 held, total 2,
        // so slot 2 fills image 0, slot 3 fills image 1 and the loop ends.
        for (int i = 0; j < 5 && i < totalItemsInInv; j++)
        {
            int icount = invComp.GetItemCount(j);
            if (icount > 0)
            {
                string itemBitmap = invComp.GetItemActionBitmapName(j);
                s_Instance.m_ItemImages[i].enabled = true;
                s_Instance.m_ItemImages[i].spriteName = itemBitmap;
                s_Instance.m_ItemImages[i].MakePixelPerfect();
                // The scale set by MakePixelPerfect is multiplied by 2.2 on the large layout and
                // by 2.0 otherwise.
                if (CGUIHUD.LargeGUINeeded())
                {
                    s_Instance.m_ItemImages[i].transform.localScale = s_Instance.m_ItemImages[i].transform.localScale * 2.2f;
                }
                else
                {
                    s_Instance.m_ItemImages[i].transform.localScale = s_Instance.m_ItemImages[i].transform.localScale * 2.0f;
                }
                // Icons are drawn in a dimmed grey.
                s_Instance.m_ItemImages[i].color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
                i++;
            }
        }

        s_Instance.gameObject.SetActive(true);
    }

    static void SetPosition(int operatorIdx)
    {
        int temp = 50;
        GameObject buttonParent;
        // Operator index 0 looks for "Char1 New", index 1 for "Char2 New", and so on.
        buttonParent = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ActiveCharHUD/Char" + (operatorIdx + 1) + " New");
        // If the button is not found, the strip keeps its current parent and position.
        if (!buttonParent)
        {
            return;
        }
        s_Instance.gameObject.transform.parent = buttonParent.transform;
        if (CGUIHUD.LargeGUINeeded())
        {
            temp += 3;
        }

        // Local height is 50, or 53 on the large layout.
        s_Instance.gameObject.transform.localPosition = new Vector3(0.0f, temp, 0.0f);
    }

    void HideAll()
    {
        for (int i = 0; i < 4; i++)
        {
            m_ItemImages[i].enabled = false;
            m_ItemImages[i].color = Color.clear;

            m_ItemCounts[i].enabled = false;
            m_ItemCounts[i].color = Color.clear;
        }
    }
}
