/*
 * Static lookups for weapon list entries: the resource path of a weapon prefab, its weapon type,
 * and a random weapon for an enemy weapon group.
 */
using UnityEngine;

public class CWeaponList
{
    public static string GetWeaponResPath(EWeaponList weapon)
    {
        // Paths are the folder plus a prefab name; a value not listed in the switch returns only
        // the folder "Prefabs/Weapons/".
        string path = "Prefabs/Weapons/";
        switch (weapon)
        {
            case EWeaponList.WEAP_COLT1911_PISTOL:
                path += "Colt1911a1";
                break;
            case EWeaponList.WEAP_M4A1_CARBINE:
                path += "M4A1_Carabine";
                break;
            case EWeaponList.WEAP_M1014_SHOTGUN:
                path += "M1014_Shotgun";
                break;
            case EWeaponList.WEAP_M110_SNIPER:
                path += "M110_Sniper";
                break;
            case EWeaponList.WEAP_M249_LIGHT_MACHGUN:
                path += "M249_L_MGun";
                break;
            case EWeaponList.WEAP_RPK:
                path += "RPK";
                break;
            case EWeaponList.WEAP_SVD:
                path += "SVD";
                break;
            case EWeaponList.WEAP_AK74:
                path += "AK74";
                break;
            case EWeaponList.WEAP_AKS74U:
                path += "AKS74u";
                break;
            case EWeaponList.WEAP_AK107:
                path += "AK107";
                break;
        }

        return path;
    }

    /// <summary>
    /// Several entries share a type, and any value not listed maps to NONE.
    /// </summary>
    public static EWeaponType GetWeaponTypeForListEntry(EWeaponList weapon)
    {
        switch (weapon)
        {
            case EWeaponList.WEAP_COLT1911_PISTOL:
                return EWeaponType.PISTOL;
            case EWeaponList.WEAP_M4A1_CARBINE:
            case EWeaponList.WEAP_AK74:
            case EWeaponList.WEAP_AKS74U:
            case EWeaponList.WEAP_AK107:
                return EWeaponType.ASSAULT_RIFLE;
            case EWeaponList.WEAP_M1014_SHOTGUN:
                return EWeaponType.SHOTGUN;
            case EWeaponList.WEAP_M110_SNIPER:
            case EWeaponList.WEAP_SVD:
                return EWeaponType.SNIPER_RIFLE;
            case EWeaponList.WEAP_M249_LIGHT_MACHGUN:
            case EWeaponList.WEAP_RPK:
                return EWeaponType.LIGHT_MACHINE_GUN;
            default:
                return EWeaponType.NONE;
        } 
    }

    public static EWeaponList GetRandWeaponFromWeaponGroup(EWeaponGroup grp)
    {
        // The long range group always gets the SVD.
        if (grp == EWeaponGroup.TERRORIST_LONG_RANGE)
        {
            return EWeaponList.WEAP_SVD;
        }
        else if(grp == EWeaponGroup.TERRORIST_REGULAR)
        {
            // Range(0, 10) yields 0 to 9: values 0 to 3 give RPK, AK74, AKS74u and AK107 at 10%
            // each, while 4 to 9 fall through to AK74, so the regular group gets AK74 70% of the
            // time.
            int randomizer = Random.Range(0, 10);
            switch (randomizer)
            {
                case 0: return EWeaponList.WEAP_RPK;
                case 1: return EWeaponList.WEAP_AK74;
                case 2: return EWeaponList.WEAP_AKS74U;
                case 3: return EWeaponList.WEAP_AK107;
            }
        }
        
        // Also the result for any group other than the two checked above.
        return EWeaponList.WEAP_AK74;
    }
}
