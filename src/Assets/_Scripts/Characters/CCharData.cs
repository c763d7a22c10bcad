using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game data of a character: its side, hit points, action points and the walk ranges they buy, the dying
/// countdown of an incapacitated operator, its weapon and start inventory, and the remote mine it has laid.
/// A turn gives a character m_MaxAP action points: a walk shorter than the near walk distance costs one,
/// one shorter than the far walk distance two (CCharMovement.GetWalkAPCost, CCharWalkRange).
/// </summary>
public class CCharData : MonoBehaviour
{
    public ECharType    m_CharType              = ECharType.OPERATOR;
    public ECharType    m_EnemyCharType         = ECharType.TERRORIST;

    public int          m_MaxHP                 = 100;
    public int          m_MaxAP                 = 2;
    public float        m_NearMaxWalkDist       = 8.0f;     // metres one AP buys
    public float        m_FarMaxWalkDist        = 16.0f;    // metres two AP buy

    public EWeaponList  m_Weapon                = EWeaponList.WEAP_M4A1_CARBINE;
    public EWeaponGroup m_WeaponGroup           = EWeaponGroup.NOT_DEF;

    public string[]     m_InventoryItems        = new string[0];   // internal item names (CArmory.ItemNames) the character starts with
    public int[]        m_InventoryItemCount    = new int[0];      // how many of each

    private float       m_HP;
    private int         m_CurrAP;
    private int         m_CurrentActionAPCost   = 0;        // AP cost of an action whose target is still being chosen
    private int         m_TurnsBeforeDies       = -1;       // -1: not dying
    private CMine       m_RemoteMine            = null;
    private float       m_LastFlyoutTextTime    = 0.0f;

    //--------------------------------
    void Awake()
    {
        m_HP = m_MaxHP;
        m_CurrAP = m_MaxAP;
    }

    //--------------------------------
    // Side
    //--------------------------------
    public ECharType GetCharType()
    {
        return m_CharType;
    }

    public void SetCharType(ECharType type)
    {
        m_CharType = type;
    }

    public ECharType GetEnemyCharType()
    {
        return m_EnemyCharType;
    }

    public void SetEnemyCharType(ECharType type)
    {
        m_EnemyCharType = type;
    }

    //--------------------------------
    // Hit points
    //--------------------------------
    public float GetHP()
    {
        return m_HP;
    }

    public float GetMaxHP()
    {
        return m_MaxHP;
    }

    public void SetHP(float hp)
    {
        m_HP = Mathf.Clamp(hp, 0.0f, m_MaxHP);
    }

    /// <summary>
    /// Adds (heals) or subtracts (damage) hit points, kept between 0 and the maximum; returns whether the
    /// character still has any left.
    /// </summary>
    public bool AdjustHP(int adjustment)
    {
        SetHP(m_HP + adjustment);
        return m_HP > 0.0f;
    }

    public string GetCharHealthText()
    {
        return CText.GetText("CHAR_HEALTH") + ": " + Mathf.CeilToInt(m_HP) + "/" + m_MaxHP;
    }

    //--------------------------------
    // Action points
    //--------------------------------
    public int GetCurrAP()
    {
        return m_CurrAP;
    }

    public void SetAP(int ap)
    {
        m_CurrAP = Mathf.Clamp(ap, 0, m_MaxAP);
    }

    /// <summary>
    /// Adds or subtracts action points, kept between 0 and the maximum; refreshGUI updates the AP ring (only an
    /// operator has one) and the operator buttons.
    /// </summary>
    public void AdjustCurrAP(int adjustment, bool refreshGUI = false)
    {
        SetAP(m_CurrAP + adjustment);

        if (refreshGUI)
        {
            CCharRing ring = gameObject.GetComponent<CCharRing>();
            if (ring && m_CharType == ECharType.OPERATOR)
            {
                ring.RefreshAPRing();
            }
            CGUIHUD.RefreshOperatorButtons();
        }
    }

    /// <summary>
    /// A new turn: full action points.
    /// </summary>
    public void ResetAP()
    {
        m_CurrAP = m_MaxAP;
    }

    /// <summary>
    /// Whether any operator still in play (not dead, incapacitated or asleep) has action points left this turn.
    /// </summary>
    public static bool HasAnyOperatorSpareAP()
    {
        List<CCharacter> operators = CCharacterManager.GetOperatorsList();

        foreach (CCharacter op in operators)
        {
            ECharStates state = op.GetCharState();
            if (state == ECharStates.DEAD || state == ECharStates.INCAPACITATED || state == ECharStates.SLEEPING)
            {
                continue;
            }

            if (op.GetCharDataComponent().GetCurrAP() > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps the AP cost of an action whose target is chosen later (a grenade throw); no cost clears it.
    /// </summary>
    public void StoreCurrentActionAPCost(int apCost = 0)
    {
        m_CurrentActionAPCost = apCost;
    }

    public int GetCurrentActionAPCost(bool reset)
    {
        int apCost = m_CurrentActionAPCost;
        if (reset)
        {
            m_CurrentActionAPCost = 0;
        }
        return apCost;
    }

    //--------------------------------
    // Walk ranges (operators walk further with the movement skill)
    //--------------------------------
    public float GetNearMaxWalkDist()
    {
        return m_NearMaxWalkDist + GetMovementSkillDistAdd();
    }

    public float GetFarMaxWalkDist()
    {
        return m_FarMaxWalkDist + 2.0f * GetMovementSkillDistAdd(); // two AP of walking, the bonus twice
    }

    private float GetMovementSkillDistAdd()
    {
        CCharSkills skills = gameObject.GetComponent<CCharSkills>();
        if (skills == null)
        {
            return 0.0f;
        }
        return CCharSkills.GetMovementSkillDistAdd(skills.GetCharSkill(CCharSkills.ECharSkills.MOVEMENT));
    }

    //--------------------------------
    // Dying countdown of an incapacitated character
    //--------------------------------
    public void SetTurnsBeforeDies(int turns)
    {
        m_TurnsBeforeDies = turns;
    }

    public int GetTurnsBeforeDies()
    {
        return m_TurnsBeforeDies;
    }

    /// <summary>
    /// One turn less to live; returns true when the countdown has run out (the character dies now).
    /// </summary>
    public bool ReduceDeathCountDown()
    {
        if (m_TurnsBeforeDies <= 0)
        {
            return false;
        }

        m_TurnsBeforeDies--;
        return m_TurnsBeforeDies == 0;
    }

    //--------------------------------
    // Weapon
    //--------------------------------
    public EWeaponList GetWeapon()
    {
        return m_Weapon;
    }

    public void SetWeapon(EWeaponList weapon)
    {
        m_Weapon = weapon;
    }

    public void SetWeapon(string weapon)
    {
        m_Weapon = (EWeaponList)System.Enum.Parse(typeof(EWeaponList), weapon);
    }

    public void SetWeaponGroup(string weaponGroup)
    {
        m_WeaponGroup = (EWeaponGroup)System.Enum.Parse(typeof(EWeaponGroup), weaponGroup);
    }

    //--------------------------------
    // Inventory
    //--------------------------------
    /// <summary>
    /// Puts the items the character starts with into its inventory.
    /// </summary>
    public void GetEquippedItemsToInv()
    {
        CCharInventory inventory = gameObject.GetComponent<CCharInventory>();

        for (int idx = 0; idx < m_InventoryItems.Length && idx < m_InventoryItemCount.Length; idx++)
        {
            if (!string.IsNullOrEmpty(m_InventoryItems[idx]) && m_InventoryItemCount[idx] > 0)
            {
                inventory.StoreItem(m_InventoryItems[idx], m_InventoryItemCount[idx]);
            }
        }
    }

    //--------------------------------
    // Remote mine
    //--------------------------------
    public void StoreRemoteMine(CMine mine)
    {
        m_RemoteMine = mine;
    }

    public CMine GetRemoveMineLayed()
    {
        return m_RemoteMine;
    }

    //--------------------------------
    // Fly-out texts
    //--------------------------------
    public float GetLastFlyoutTextTime()
    {
        return m_LastFlyoutTextTime;
    }

    public void SetLastFlyoutTextTime(float time)
    {
        m_LastFlyoutTextTime = time;
    }
}
