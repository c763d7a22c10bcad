/*
 * Manages the weapon model a character holds under the bone at m_ParentPath, along with the ammo,
 * shot and display values copied from that weapon's CWeaponData. EquipWeapon stores the choice in
 * CCharData, and EquipStoredWeapon then swaps the model, caches the data values and starts a
 * delayed pass. That pass folds bought armory upgrades into magazine size, hit probability and
 * silencer availability. Most getters return values cached at equip time, so EquipStoredWeapon
 * must run before them. Reload and AdjustAmmoCount refresh the HUD and the global CConditions
 * flags only for the active character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCharWeaponManager : MonoBehaviour
{
	/// <summary>
	/// The path is relative to this character's own transform; Transform.Find returns null if any
	/// segment is missing.
	/// </summary>
	string				 m_ParentPath			  = "Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand";			//path to weapon parent from character startup object


	private Transform	 m_WeaponParentTransform;

	private GameObject	 m_CurrWeaponObject;

	private EWeaponList  m_Weapon;

	private GameObject	 m_NozzleObj;


	private int			 m_CurrentAmmoCount;

	/// <summary>
	/// The default of 5 is overwritten on every equip by the weapon's max ammo plus
	/// m_UpgradeExtraAmmo.
	/// </summary>
	private int			 m_MaxAmmoCount				= 5;
	private int			 m_ShotsPerAttackMin;
	private int			 m_ShotsPerAttackMax;

	private CWeaponFlash m_WeaponFlash;

	private CWeaponData	 m_CurrWeaponData			= null;

	private float		 m_WeaponHitStrength;
	private bool		 m_ShowsTrail;
	private float		 m_BulletSpeed;

	private EWeaponType  m_WeaponType;
	private string		 m_WeaponIconName;
	private string		 m_WeaponName				= "none";
	private string		 m_WeaponDesc;

	/// <summary>
	/// Filled by GetWeaponUpgradeBonuses and kept across weapon swaps until that method runs again.
	/// </summary>
	private int			 m_UpgradeExtraAmmo			= 0;
	private float		 m_UpgradeHitProbBonus		= 0.0f;

	private bool		 m_UpgradeSilencerAvailable = false;
	private bool		 m_SilencerActive			= false;



	/// <summary>
	/// Resolved lazily by EquipStoredWeapon and GetWeaponTransformParent whenever the cached
	/// transform is null.
	/// </summary>
	void GetParentTransform()
	{
		m_WeaponParentTransform = this.transform.Find( m_ParentPath );
	}


	
	/// <summary>
	/// The weapon is stored in CCharData first because EquipStoredWeapon reads it back from there;
	/// idle state and animations are re-initialised after the model swap.
	/// </summary>
	public void EquipWeapon( EWeaponList weapon )
	{
		GetComponent<CCharData>().SetWeapon( weapon );
		EquipStoredWeapon();

		GetComponent<CCharIdleState>().InitIdleState();
		GetComponent<CCharAnimation>().InitAnimations();
	}



	public void EquipStoredWeapon()
	{
		EWeaponList weapon = GetComponent<CCharData>().GetWeapon();

		// The old model is unregistered from the map-camera hide list and the character's rendered
		// children before it is destroyed, so neither list keeps a destroyed object.
		if( m_CurrWeaponObject )
		{
			CCameraManager.RemoveFromObjectHiddeFromMapCamList( m_CurrWeaponObject );
	
			foreach( Transform child in m_CurrWeaponObject.transform )
			{
				CCameraManager.RemoveFromObjectHiddeFromMapCamList( child.gameObject );
			}
	
			foreach( Transform child in m_CurrWeaponObject.transform )
			{
				if( child && child.gameObject.GetComponent<Renderer>() )
				{
					GetComponent<CCharacter>().RemoveFromRenderedChildren( child.gameObject );
				}
			}
	
			GetComponent<CCharacter>().RemoveFromRenderedChildren( m_CurrWeaponObject );

			Destroy( m_CurrWeaponObject );
		}

		m_CurrWeaponObject						  = null;
		m_CurrWeaponObject						  = Instantiate( Resources.Load( CWeaponList.GetWeaponResPath( weapon ) ) ) as GameObject;
		// On the first equip m_WeaponParentTransform may still be null, which leaves the model at
		// scene root until it is parented again after the lookup below.
		m_CurrWeaponObject.transform.parent		  = m_WeaponParentTransform;
		m_CurrWeaponData						  = m_CurrWeaponObject.GetComponent<CWeaponData>();

		foreach( Transform child in m_CurrWeaponObject.transform )
		{
			// The Flash child is not registered as a rendered child, although the weapon root and
			// its other renderer children are.
			if( child && child.gameObject.GetComponent<Renderer>() && child.name != "Flash" )
			{
				GetComponent<CCharacter>().AddToRenderedChildren( child.gameObject );
			}
		}

		GetComponent<CCharacter>().StoreBodyPartMaterials();
		GetComponent<CCharacter>().AddToRenderedChildren( m_CurrWeaponObject );
		
		// The prefab must contain children named Nozzle and Flash, or .gameObject throws a
		// NullReferenceException here.
		m_NozzleObj								  = m_CurrWeaponObject.transform.Find( "Nozzle" ).gameObject;
		m_WeaponFlash							  = m_CurrWeaponObject.transform.Find( "Flash" ).gameObject.GetComponent<CWeaponFlash>();
		// This refill still uses the previous weapon's maximum (or the default 5); the block below
		// overwrites it with the new maximum. A restored game keeps its saved ammo count.
		if( !CLevelInit.WasGameRestored() )
			Reload();


		if( m_WeaponParentTransform == null )
			GetParentTransform();

		m_CurrWeaponObject.transform.parent		  = m_WeaponParentTransform;
		m_Weapon								  = weapon;
		
		// Offsets are applied after reparenting, so they are relative to the hand bone.
		m_CurrWeaponObject.transform.localPosition = m_CurrWeaponData.GetLocalPosDelta();
		m_CurrWeaponObject.transform.localEulerAngles = m_CurrWeaponData.GetLocalRotDelta();
		
		m_CurrWeaponData.GetMinMaxShots( out m_ShotsPerAttackMin, out m_ShotsPerAttackMax );
		m_WeaponType							  = m_CurrWeaponData.GetWeaponType();
		m_WeaponIconName						  = GetWeaponIconNameForType( m_WeaponType );
		m_WeaponDesc							  = m_CurrWeaponData.m_WeaponDesc;
		m_WeaponHitStrength						  = m_CurrWeaponData.GetWeaponBaseHitStrength();
		m_ShowsTrail							  = m_CurrWeaponData.ShouldShowTrail();
		m_BulletSpeed							  = m_CurrWeaponData.GetBulletSpeed();
		m_WeaponName							  = m_CurrWeaponData.GetWeaponDisplayName();
		// Example: base max 30 with 10 extra from upgrades gives 40. The extra comes from the last
		// upgrade pass until the delayed coroutine recomputes it for this weapon.
		m_MaxAmmoCount 							  = m_CurrWeaponData.GetMaxAmmo() + m_UpgradeExtraAmmo;

		if( !CLevelInit.WasGameRestored() )
		{
			// Example: with a maximum of 40, Operator1 starts this mission with 39.
			if( CLevelInit.IsLevelBasicBootcamp() && this.name == "Operator1" )		//Operator1 has special ammo amount in basic training mission
				m_CurrentAmmoCount = m_MaxAmmoCount - 1;
			else
				m_CurrentAmmoCount = m_MaxAmmoCount;
		}

		m_CurrWeaponObject.GetComponent<Renderer>().useLightProbes = true;

		GetComponent<CCharacter>().SetHasHandgun( GetWeaponType() == EWeaponType.PISTOL );

		StartCoroutine( GetWeaponUpgradeBonusesDelayed() );					// do it delayed since uq item might get bought after this call
	}



	/// <summary>
	/// Waits one second and then only acts for operators: it recomputes upgrades and the maximum,
	/// and refills to that maximum unless the game was restored.
	/// </summary>
	IEnumerator GetWeaponUpgradeBonusesDelayed()
	{
		yield return new WaitForSeconds( 1.0f );

		if( GetComponent<CCharacter>().GetCharType() != ECharType.OPERATOR )
			yield break;

		GetWeaponUpgradeBonuses();
		m_MaxAmmoCount = m_CurrWeaponData.GetMaxAmmo() + m_UpgradeExtraAmmo;

		if( !CLevelInit.WasGameRestored() )
			m_CurrentAmmoCount = m_MaxAmmoCount;
	}



	/// <summary>
	/// Any type not listed maps to the icon name "none".
	/// </summary>
	public string GetWeaponIconNameForType( EWeaponType type )
	{
		switch( type )
		{
		case EWeaponType.ASSAULT_RIFLE:		return "M4A1";
		case EWeaponType.LIGHT_MACHINE_GUN: return "M249";
		case EWeaponType.PISTOL:			return "Equip_Colt1911";
		case EWeaponType.SHOTGUN:			return "M1014";
		case EWeaponType.SNIPER_RIFLE:		return "M110";

		default:							return "none";
		}
	}



	/// <summary>
	/// Only assault rifles, pistols and sniper rifles accept a silencer.
	/// </summary>
	public static bool IsWeaponSilencerCompatible( EWeaponType type )
	{
		switch( type )
		{
		case EWeaponType.ASSAULT_RIFLE:
		case EWeaponType.PISTOL:
		case EWeaponType.SNIPER_RIFLE:	return true;
		default:						return false;
		}
	}



	/// <summary>
	/// Runs once per frame and plays the reload sounds in array order. Each sound plays once the
	/// time elapsed since start reaches its entry in m_ReloadSoundsTime, with at most one per
	/// frame. Example: times {0.2, 1.0} play the first sound at 0.2 s and the second at 1.0 s.
	/// </summary>
	public IEnumerator InitReloadAudio()
	{
		float startTime	   = Time.time;
		int   soundsPlayed = 0;

		while( true )
		{
			if( soundsPlayed == m_CurrWeaponData.m_ReloadSounds.Length )
				yield break;

			if( Time.time - startTime >= m_CurrWeaponData.m_ReloadSoundsTime[ soundsPlayed ] )
			{
				CSingleShotAudio.PlayReloadSound( GetComponent<CCharacter>(), m_CurrWeaponData.m_ReloadSounds[ soundsPlayed ] );
				soundsPlayed++;
			}

			// Yielding 0 waits one frame before checking the clock again.
			yield return 0;
		}
	}



	public float GetWeaponHitStrength()
	{
		return m_WeaponHitStrength;
	}


	public Vector3 GetWeaponNozzlePos()
	{
		return m_NozzleObj.transform.position;
	}



	/// <summary>
	/// Detaching is always accepted; an incompatible attach is logged, leaves the state unchanged
	/// and returns false. Otherwise the return value equals the requested state.
	/// </summary>
	public bool AttachSilencer( bool attach )
	{
		if( attach && !IsWeaponSilencerCompatible( m_WeaponType ) )
		{
			Debug.LogWarning( "CCharWeaponManager: attempted to attach silencer to incompatible weapon, ignoring" );
			return false;
		}

		m_SilencerActive = attach;

		return attach;
	}



	public bool HasSilencerAttached()
	{
		return m_SilencerActive;
	}



	/// <summary>
	/// Outside play mode this returns without destroying the object or clearing the reference.
	/// </summary>
	void RemoveCurrentWeapon()
	{
		if( !Application.isPlaying )
			return;
		
		Destroy( m_CurrWeaponObject );
		
		m_CurrWeaponObject = null;
	}
	
	
	
	public void ShowFireFlash( float time )
	{
		m_WeaponFlash.Show( time );
	}



	public bool ShowsBulletTrail()
	{
		return m_ShowsTrail;
	}



	public float GetBulletSpeed()
	{
		return m_BulletSpeed;
	}



	public string GetWeaponIconName()
	{
		// A silenced weapon uses the icon name with "_S" appended, e.g. "M4A1_S".
		return m_SilencerActive ? m_WeaponIconName + "_S" : m_WeaponIconName;
	}




	public GameObject GetWeaponGO()
	{
		return m_CurrWeaponObject;
	}



	/// <summary>
	/// Only active direct children count, excluding the Nozzle and Flash markers. With no weapon
	/// the list is empty.
	/// </summary>
	public List<GameObject> GetWeaponGOAttachments()
	{
		List<GameObject> list = new List<GameObject>();

 		if( !m_CurrWeaponObject )
 			return list;

		foreach( Transform child in m_CurrWeaponObject.transform )
		{
			if( child.gameObject.name != "Nozzle" && 
				child.gameObject.name != "Flash" && 
				child.gameObject.activeInHierarchy )
			{
				list.Add( child.gameObject );
			}
		}

		return list;
	}



	/// <summary>
	/// Any weapon not listed returns 0.
	/// </summary>
	public float GetMaxDistanceForShooting()
	{
		float value = 0.0f;

		switch( m_Weapon )
		{
		case EWeaponList.WEAP_COLT1911_PISTOL:	 value = 2.0f; break;
		case EWeaponList.WEAP_M1014_SHOTGUN:	 value = 2.0f; break;
		case EWeaponList.WEAP_M4A1_CARBINE: 	 value = 4.0f; break;
		case EWeaponList.WEAP_M249_LIGHT_MACHGUN:value = 5.0f; break;
		case EWeaponList.WEAP_M110_SNIPER:		 value = 8.0f; break;
		}

		return value;
	}



	public EWeaponList GetWeapon()
	{
		return m_Weapon;
	}



	public AudioClip GetShotSound()
	{
		return HasSilencerAttached() ? m_CurrWeaponData.GetSilencedShotSound() : m_CurrWeaponData.GetShotSound();
	}



	public EWeaponType GetWeaponType()
	{
		return m_WeaponType;
	}



	public int GetAmmoCount()
	{
		return m_CurrentAmmoCount;
	}
	



	/// <summary>
	/// Unlike AdjustAmmoCount, this does not clamp to 0..max, and it refreshes the HUD for any
	/// character.
	/// </summary>
	public void SetAmmoCount( int count )
	{
		m_CurrentAmmoCount = count;
		
		SetWeaponConditions();

		CGUIHUD.RefreshOperatorButtons();
	}
	



	public int GetAmmoMaxCount()
	{
		return m_MaxAmmoCount;
	}
	



	public string GetAmmoCountFormatedString()
	{
		// Example: 3 rounds of 40 gives "3/40".
		return "" + m_CurrentAmmoCount + "/" + m_MaxAmmoCount;
	}



	public void Reload()
	{
		m_CurrentAmmoCount = m_MaxAmmoCount;
	
		//check if this is active char otherwise we would call active char and reload stuff (DOI-2985)
		if( CCharacterManager.GetActiveCharGO() == this.gameObject )
		{
			CGUIHUD.RefreshOperatorButtons( false, true );
			SetWeaponConditions();
		}
	}



	/// <summary>
	/// Only the root renderer and its direct children are toggled; deeper descendants keep their
	/// state.
	/// </summary>
	public void ShowWeapon( bool show )
	{
		m_CurrWeaponObject.GetComponent<Renderer>().enabled = show;
		
		foreach( Transform child in m_CurrWeaponObject.transform )
		{
			if( child.GetComponent<Renderer>() )
			{
				child.GetComponent<Renderer>().enabled = show;
			}
		}
	}



	public void SetWeaponMat( Material mat )
	{
		m_CurrWeaponObject.GetComponent<Renderer>().material = mat;
	}



	public void EnableWeaponVis( bool enabled )
	{
		m_CurrWeaponObject.GetComponent<Renderer>().enabled = enabled;
	}



	public string GetWeaponName()
	{
		return CText.GetText( m_WeaponName );
	}



	public string GetWeaponDesc()
	{
		return CText.GetText( m_WeaponDesc );
	}



	/// <summary>
	/// The result is clamped, so 2 plus -5 gives 0, not -3. An operator who reaches 0 gets an
	/// out-of-ammo fly-out warning.
	/// </summary>
	public void AdjustAmmoCount( int adj_value )
	{
		m_CurrentAmmoCount += adj_value;

		m_CurrentAmmoCount = Mathf.Clamp( m_CurrentAmmoCount, 0, m_MaxAmmoCount );
		
		if( this.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR &&
			m_CurrentAmmoCount == 0 )
		{
			CGUIFlyOutText.CreateFlyOutText( this.GetComponent<CCharacter>(), CText.GetText( "ACTION_OUT_OF_AMMO" ), CGUIFlyOutText.EFlyOutTextType.WARNING, 2.0f );
		}
		
		if( CCharacterManager.GetActiveCharGO() == this.gameObject )		//this call required also for enemies
		{
			CGUIHUD.RefreshOperatorButtons();
			SetWeaponConditions();
		}
	}



	/// <summary>
	/// Only the active character writes the flags. In a scene whose name contains "Scene_1_5" the
	/// equip-silencer flag is always false, but the unequip flag still follows the upgrade and
	/// silencer state.
	/// </summary>
	public void SetWeaponConditions()
	{
		if( CCharacterManager.GetActiveCharGO() == this.gameObject )
		{
			CConditions.Set( "ActCharHasAmmo",				m_CurrentAmmoCount > 0 );
			CConditions.Set( "ActCharCanReload",			m_CurrentAmmoCount < m_MaxAmmoCount );

			//Ignore Silencer in mission 1.5:
			if (CLoaderScene.GetLoadedLevelName().Contains("Scene_1_5"))
			{
				CConditions.Set("ActCharCanEquipSilencer", false);
			}
			else
			{
				CConditions.Set("ActCharCanEquipSilencer", m_UpgradeSilencerAvailable && !m_SilencerActive);
			}

			CConditions.Set( "ActCharCanUnEquipSilencer",	m_UpgradeSilencerAvailable &&  m_SilencerActive );
		}
	}



	public bool HasAmmo()
	{
		return m_CurrentAmmoCount > 0;
	}



	public Transform GetWeaponTransformParent()
	{
		if( !m_WeaponParentTransform )
		{
			GetParentTransform();
		}
		
		return m_WeaponParentTransform;
	}



	public int GetShotsFiredCount()
	{
		// Random.Range with ints excludes the upper bound, hence the +1. Min 3 and max 5 yields 3,
		// 4 or 5.
		return Random.Range( m_ShotsPerAttackMin, m_ShotsPerAttackMax + 1 );
	}


	/// Used for dropping weapon or ragdoll operators death without throwing them to iventory
	public void ReleaseWeapon()
	{
		// disable the animation so it doesn't drive the dropped weapon
		if( m_CurrWeaponObject.GetComponent<Animation>() )
			m_CurrWeaponObject.GetComponent<Animation>().enabled = false;
		
		// Turns the detached model into a falling physics object. It needs a Collider and a
		// Rigidbody on the weapon root.
		m_CurrWeaponObject.transform.parent = null;
		m_CurrWeaponObject.GetComponent<Collider>().enabled  = true;
		m_CurrWeaponObject.GetComponent<Rigidbody>().isKinematic = false;
		m_CurrWeaponObject.GetComponent<Rigidbody>().useGravity  = true;
		
		// bullets get sometimes through gap between weapon and floor with not continous detection
		m_CurrWeaponObject.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
		
		m_CurrWeaponObject.GetComponent<CWeaponData>().enabled = true;
	} 



	/// <summary>
	/// Weapon types not listed map to ECharSkills.NONE.
	/// </summary>
	public CCharSkills.ECharSkills GetCurrWeaponSkillType()
	{
		switch( m_WeaponType )
		{
			case EWeaponType.ASSAULT_RIFLE:		return CCharSkills.ECharSkills.RIFLES;
            case EWeaponType.LIGHT_MACHINE_GUN: return CCharSkills.ECharSkills.LMACHINE_GUNS;
			case EWeaponType.PISTOL:			return CCharSkills.ECharSkills.PISTOLS;
			case EWeaponType.SHOTGUN:			return CCharSkills.ECharSkills.SHOTGUNS;
			case EWeaponType.SNIPER_RIFLE:		return CCharSkills.ECharSkills.SNIPER_RIFLES;
		}
		return CCharSkills.ECharSkills.NONE;
	}



	public float GetWeaponBonusHitProbValue()
	{
		return m_UpgradeHitProbBonus;
	}



	public bool HasMaxAmmo()
	{
		return m_CurrentAmmoCount == m_MaxAmmoCount;
	}



	/// <summary>
	/// If the weapon has no armory item, it returns before the reset below and the previous bonuses
	/// stay.
	/// </summary>
	void GetWeaponUpgradeBonuses()
	{
		CInvItemDef item_def = CArmory.GetItemForWeapon( m_Weapon );
		if( !item_def )
			return;

		int uq_count = CArmory.GetArmoryItemMaxUpgradesCount( item_def );

		m_UpgradeHitProbBonus 		= 0.0f;
		m_UpgradeExtraAmmo			= 0;
		m_UpgradeSilencerAvailable	= false;

		// Bought upgrades add up: two magazine upgrades of 5 give m_UpgradeExtraAmmo 10. A null
		// upgrade entry is skipped.
		for( int i = 0; i < uq_count; ++i )
		{
			if( CArmory.IsArmoryItemUpgradeBought( item_def, i ) )
			{
				CItemUpgrade uq = CArmory.GetArmoryItemUpgrade( item_def, i );
				if( uq == null ) continue;

				if( uq.m_UpgradeType == CItemUpgrade.EUpgradeType.RAISE_HIT_PROB )
				{
					m_UpgradeHitProbBonus += uq.m_UpgradeValue;
				}
				else if( uq.m_UpgradeType == CItemUpgrade.EUpgradeType.RAISE_MAGAZINE_CAPACITY )
				{
					m_UpgradeExtraAmmo += (int)uq.m_UpgradeValue;
				}
				else if (uq.m_UpgradeType == CItemUpgrade.EUpgradeType.SILENCER)
				{
					m_UpgradeSilencerAvailable = true;
				}
			}
		}

		// Light machine guns and shotguns never get a silencer, and losing availability also
		// removes an attached one.
		if( m_WeaponType == EWeaponType.LIGHT_MACHINE_GUN || m_WeaponType == EWeaponType.SHOTGUN )
			m_UpgradeSilencerAvailable = false;

		if( !m_UpgradeSilencerAvailable )
			m_SilencerActive = false;
	}



	public void SetTutorialLvlAmmo()
	{
		//in order to match the text's ammo count with the UI ammo count.
		AdjustAmmoCount( -1 );
	}



	public void SetMaxSpotDistance()
	{
		CCharacter character = this.gameObject.GetComponent<CCharacter>();
		
		// Terrorists get a spot distance of 40; every other character type gets 41.
		if( character.GetCharType() == ECharType.TERRORIST )
		{
			character.GetSensesComponent().SetMaxSpotDist( 40.0f );
		}
		else
		{
			character.GetSensesComponent().SetMaxSpotDist( 41.0f );
		}
	}
}
