/*
 * Handles a mine that a character drops in front of itself. DropMine spawns the prefab, adds this
 * component and records the dropper's character type and radius extension; for remote mines it
 * also records the owning character, which keeps the mine. Start arms the mine one second after it
 * spawns, and the trigger ignores everything until then. Only proximity mines react to the
 * trigger, and remote mines wait for a call to Detonate. Detonation applies area damage of the
 * matching explosion type, spawns an explosion effect and destroys the mine.
 */
using UnityEngine;
using System.Collections;

public class CMine : MonoBehaviour
{
    //-------------------------------
    //Events 
    //-------------------------------

    #region Events
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.0f);
        m_IsActive = true;
    }

    #endregion


    //-------------------------------
    //Public members
    //-------------------------------

    #region Public members
    
    public static void DropMine(CCharacter chr, bool is_remote, float dmgRadiusExt = 0)
    {
        GameObject minePrefab = Instantiate(Resources.Load("Prefabs/Props/ProximityMine")) as GameObject;
        minePrefab.name = "ProximityMine";
        CMine mine = minePrefab.AddComponent<CMine>();
        // Placed 0.85 units ahead of the character and rotated to face the same way.
        minePrefab.transform.position = chr.gameObject.transform.position + chr.gameObject.transform.forward * 0.85f;
        minePrefab.transform.rotation = chr.gameObject.transform.rotation;

        mine.m_LaidByCharType = chr.GetCharType();
        mine.m_DmgRadiusExtenstion = dmgRadiusExt;

        if (is_remote)
        {
            mine.m_MineType = EMineType.REMOTELY_CONTROLED_MINE;
            mine.m_CharWithRemote = chr;
            chr.GetCharDataComponent().StoreRemoteMine(mine);
        }
    }
    #endregion


    //-------------------------------
    //Private members
    //-------------------------------

    #region Private members
    void OnTriggerEnter(Collider other)
    {
        if (!m_IsActive)
            return;
        // Only objects whose tag contains "Character" count. The next check skips characters of
        // the same type as the one that laid the mine, because m_IgnoreFriendlies starts true and
        // no code here changes it.
        if (!other.gameObject.tag.Contains("Character"))
            return;
        if(m_LaidByCharType == other.GetComponent<CCharacter>().GetCharType() && m_IgnoreFriendlies)
        {
            return;
        }
        if(m_MineType == EMineType.PROXIMITY_MINE)
            StartCoroutine(OnTriggerEnteredDelayed(other));
    }
    
    IEnumerator OnTriggerEnteredDelayed(Collider other)
    {
        yield return new WaitForFixedUpdate();  // Detonate after wait because OnTriggerEnter is sometime called before Start (which makes Mine inactive).

        Detonate();
    }
    #endregion

    public void Detonate()
    {
        if (m_MineType == EMineType.REMOTELY_CONTROLED_MINE)
        {
            // The two mine kinds differ only in explosion type; both pass on the radius extension
            // set in DropMine.
            CAreaDamage.SimulateExplosion(gameObject.transform.position, CAreaDamage.EExplosionType.REMOTE_MINE, m_DmgRadiusExtenstion);
        }
        else
        {
            CAreaDamage.SimulateExplosion(gameObject.transform.position, CAreaDamage.EExplosionType.BASIC_MINE, m_DmgRadiusExtenstion);
        }

        m_Explosion = new GameObject("ProximityMineExplosion");
        m_Explosion.AddComponent<CEffectExplosion>();
        m_Explosion.transform.position = transform.position;

        // The effect object is created before this call, so it outlives the destroyed mine.
        Destroy(gameObject);
    }

    //-------------------------------
    // Private
    //-------------------------------

    #region Private
    bool m_IgnoreFriendlies = true;
    bool m_IsActive = false;
    #endregion

    private GameObject m_Explosion                          = null;

    public EMineType    m_MineType                      = EMineType.PROXIMITY_MINE;
    public CCharacter   m_CharWithRemote                = null;                                      // Char_data which has remote control. NOTE: only remote mines have this
    public ECharType    m_LaidByCharType;
    public float        m_DmgRadiusExtenstion           = 0;                                         // dmg radius extenstion by clasess skills

}
