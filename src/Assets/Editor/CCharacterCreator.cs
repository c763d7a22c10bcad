/*
 * Builds and rebuilds character GameObjects for an editor wizard. CreateFromWizard picks a prefab
 * from the character type, variant and the static LOD flag, and parents it under a "_Characters"
 * root. It then attaches a fixed set of gameplay components, a nav agent, a blob shadow, a trigger
 * capsule, a fog-of-war revealer for operators, and a ragdoll. WizardRefreshExistingChars sets
 * that LOD flag, then rebuilds every character under the root through WizardRefreshExistingChar.
 * That method recovers type, variant and weapon from the old object, calls CreateFromWizard, and
 * copies the old settings across. It then rewires trigger zone references, deletes the old object,
 * and restores the name, pose and active state.
 */
using UnityEngine;

/// <summary>
/// Named subclasses of Dictionary keyed by CCharacter, one holding TCharacterVisGlobal values and
/// one holding TCharacterVisLocal values.
/// </summary>
public class CCharacterVisDictionaryGlobal: System.Collections.Generic.Dictionary<CCharacter, TCharacterVisGlobal> {};
public class CCharacterVisDictionaryLocal: System.Collections.Generic.Dictionary<CCharacter, TCharacterVisLocal> {};

public class CCharacterCreator: MonoBehaviour
{
	/// <summary>
	/// Shared by every later CreateFromWizard call and kept between calls; only
	/// WizardRefreshExistingChars changes it.
	/// </summary>
	private static bool s_UseLOD = false;
	
	static public GameObject CreateFromWizard( ECharType char_type, EWeaponList weapon, int variant = 0 )
	{
		Debug.Log( "CCharacterCreator.Create(): creating character of type " + char_type + "(variant " + variant + ")" );

		int char_idx = -1;

		// Find-or-create the root so every character, new or refreshed, ends up as a direct child
		// that the refresh loop can enumerate.
		GameObject char_parent_go = GameObject.Find("_Characters");
		if (char_parent_go==null)
		{
			char_parent_go = new GameObject("_Characters");
			char_parent_go.transform.position = Vector3.zero;
		}

		GameObject new_gm = null;

		// Prefab whose Animation clips are copied onto the new character; it stays null on the
		// non-LOD operator/civilian path, so no clips are copied there.
		GameObject fbref_anim = null;

		// Terrorist variants: 0 and 1 have LOD alternatives, 3 has a single prefab, and every
		// other value (2, but also 4 or -1) falls through to BossSet.
		if (char_type==ECharType.TERRORIST)
		{
			if (variant==0)
			{
				if (s_UseLOD)
				{
					new_gm = Instantiate( Resources.Load("Prefabs/Characters/NigerSoldier_Anim_LOD") ) as GameObject;
				}
				else
				{
					new_gm = Instantiate( Resources.Load("Prefabs/Characters/NigerSoldier_Anim") ) as GameObject;
				}
			}
			else if (variant==1)
			{
				if (s_UseLOD)
				{
					new_gm = Instantiate( Resources.Load("Prefabs/Characters/PKKsoldier_LOD") ) as GameObject;
				}
				else
				{
					new_gm = Instantiate( Resources.Load("Prefabs/Characters/PKKsoldier") ) as GameObject;
				}
			}
			else if (variant==3)
			{
				new_gm = Instantiate( Resources.Load("Prefabs/Characters/Worker_Terrorist_Yellow_Set") ) as GameObject;
			}
			else // variant=2 (boss)
			{
				new_gm = Instantiate( Resources.Load("Prefabs/Characters/BossSet") ) as GameObject;
			}
			// Terrorists always receive the soldier clips, whether or not LOD is on.
			fbref_anim = Resources.Load("Prefabs/Characters/Soldier_Anim") as GameObject;
		}
		else
		{
			if (s_UseLOD)
			{
				fbref_anim = Resources.Load("Prefabs/Characters/Soldier_Anim") as GameObject;
				new_gm = Instantiate( Resources.Load("Prefabs/Characters/Soldier_Anim_LOD") ) as GameObject;
			}
			else
			{
				new_gm = Instantiate( Resources.Load("Prefabs/Characters/Soldier_Anim") ) as GameObject;
			}
		}

		// Parenting happens before any components are added, so the character sits under the root
		// even if a later step throws.
		new_gm.transform.parent = char_parent_go.transform;

		GameObject camera_pivot_go = new GameObject("Pivot");
		camera_pivot_go.transform.parent = new_gm.transform;
		camera_pivot_go.AddComponent<CCharCameraPivot>();
		// Turn speed set to 650 and local avoidance switched off.
		NavMeshAgent nav_agen = new_gm.AddComponent<NavMeshAgent>();
		nav_agen.angularSpeed = 650.0f;
		nav_agen.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;

		new_gm.AddComponent<CCharVisAdjust>();
		new_gm.AddComponent<CCharMovement>();
		new_gm.AddComponent<CCharStateManager>();
		new_gm.AddComponent<CCharAnimation>();
		new_gm.AddComponent<CCharTalk>();
		new_gm.AddComponent<CCharIdleState>();
		new_gm.AddComponent<CCharActionManager>();
		new_gm.AddComponent<CCharInventory>();
		new_gm.AddComponent<CCharInteractionIcons>();
		new_gm.AddComponent<CCharSkills>();
		new_gm.AddComponent<CCharRing>();
		new_gm.AddComponent<CCharActionShoot>();
		new_gm.AddComponent<CCharActionKnifeAttack>();
		new_gm.AddComponent<CCharActionReload>();
		new_gm.AddComponent<CCharActionThrowGrenade>();
		new_gm.AddComponent<CCharPatrolling>();
		// Kept in a local because SetCharType is called on it near the end, after all other
		// components exist.
		CCharData char_data = new_gm.AddComponent<CCharData>();
		char_data.m_Weapon = weapon;
		new_gm.AddComponent<CCharAI>();
		new_gm.AddComponent<CCharWeaponManager>();
		new_gm.AddComponent<CCharacter>();

		// Requires the instantiated prefab to carry an Animation component.
		new_gm.GetComponent<Animation>().animatePhysics = true;

		if (fbref_anim)
		{
			Animation char_anim = new_gm.GetComponent<Animation>();
			// Each state of the reference prefab is added as a clip under the same state name.
			foreach (AnimationState state in fbref_anim.GetComponent<Animation>())
			{
				char_anim.AddClip( fbref_anim.GetComponent<Animation>()[state.name].clip, state.name );
			}
		}
		
		// The shadow is placed 0.015 above the character root and named "BlobShadow".
		GameObject new_shad = Instantiate( Resources.Load("Prefabs/Characters/Soldier_shadow_fixed") ) as GameObject;
		new_shad.transform.parent = new_gm.transform;
		new_shad.transform.localPosition = new Vector3(0.0f,0.015f,0.0f);
		new_shad.name = "BlobShadow";
			
		new_gm.AddComponent<CPhysicalLayers>();
		new_gm.GetComponent<CPhysicalLayers>().m_Character = true;
		
		// The tags set here are what WizardRefreshExistingChar reads back to recover the type. An
		// operator index of 5 or more gives a name like "Operator_INVALID5" instead of
		// "Operator5".
		switch(char_type)
		{
		case ECharType.OPERATOR :
			char_idx = CTools.GetFreeCharIdx("Operator");
			if (char_idx>=5)
			{
				new_gm.name = "Operator_INVALID"+char_idx;
			}
			else
			{
				new_gm.name = "Operator"+char_idx;
			}
			new_gm.tag = "CharacterOperator";
				
			// Refresh looks this child up by the exact name "FOW Revealer". It sits 1.7 above the
			// root, with range (2, 26) and line-of-sight checks every update.
			GameObject revealer_go = new GameObject("FOW Revealer");
			revealer_go.transform.parent = new_gm.transform;
			revealer_go.transform.localPosition = new Vector3(0.0f, 1.7f, 0.0f);
			revealer_go.AddComponent<FOWRevealer>();
			revealer_go.GetComponent<FOWRevealer>().range = new Vector2(2.0f, 26.0f);
			revealer_go.GetComponent<FOWRevealer>().lineOfSightCheck = FOWSystem.LOSChecks.EveryUpdate;
			revealer_go.GetComponent<FOWRevealer>().isActive = true;

			break;
		case ECharType.TERRORIST :
				char_idx = CTools.GetFreeCharIdx("Terrorist");
				new_gm.name = "Terrorist"+char_idx;
				new_gm.tag = "CharacterTerrorist";
						
				break;
		case ECharType.CIVILIAN :
				char_idx = CTools.GetFreeCharIdx("Civilian");
				new_gm.name = "Civilian"+char_idx;
				new_gm.tag = "CharacterCivilian";
						
				break;
		}
			
		// Only direct children get light probes enabled; deeper descendants are left as they are.
		foreach (Transform child in new_gm.transform)
		{
			if (child.GetComponent<Renderer>()!=null)
			{
				child.GetComponent<Renderer>().useLightProbes = true;
			}
		}
		
		// Centre y 0.81 with height 2.14 makes the trigger span roughly y -0.26 to 1.88 with
		// radius 0.4, nudged 0.05 forward.
		CapsuleCollider coll = new_gm.AddComponent<CapsuleCollider>();
		coll.radius = 0.4f;
		coll.height = 2.14f;
		coll.center = new Vector3(0.0f, 0.81f, 0.05f);
		coll.isTrigger = true;
				
		char_data.SetCharType( char_type );

		//create ragdoll already - for the later case that the player changes the character type and joints must be switched off
		CRagdollCreator.WizardCreateRagdoll(new_gm);
					
		// Registration with the character manager happens only in play mode, not in editor-time
		// creation.
		if (Application.isPlaying)
		{
			CCharacterManager.StoreAllExistingCharacters(true);
		}

		return new_gm;	
	}
	
	/// <summary>
	/// Needs the "_Characters" root to exist, since its transform is read without a null check.
	/// </summary>
	static public void WizardRefreshExistingChars( bool useLOD=false )
	{
		Debug.Log( "CCharacterCreator.RefreshExistingChars(): called (lod="+useLOD+")" );
		s_UseLOD = useLOD;

		GameObject parent_go = GameObject.Find("_Characters");
		
		// Children are snapshotted first because each refresh destroys one child and adds another
		// under the same root, which would change the collection during iteration.
		System.Collections.Generic.List<GameObject> char_list = new System.Collections.Generic.List<GameObject>();

		foreach (Transform child in parent_go.transform)
		{
			char_list.Add( child.gameObject );
		}
		
		foreach (GameObject char_go in char_list)
		{
			// Only objects with a CCharacter component are rebuilt; other children are left alone.
			if (char_go.GetComponent<CCharacter>())
			{
				WizardRefreshExistingChar( char_go );
			}
		}
	}

	/// <summary>
	/// With keepOld true, the old object stays in the scene under the same name as the new one.
	/// </summary>
	static public GameObject WizardRefreshExistingChar( GameObject old_char, bool keepOld=false )
	{
		// Pose and active state are captured before CreateFromWizard adds the new object.
		Vector3 original_pos = old_char.transform.position;
		Quaternion original_rot = old_char.transform.rotation;
		bool original_active = old_char.activeInHierarchy;

		Debug.Log( "CCharacterCreator.WizardRefreshExistingChars(): refreshing "+old_char.name );
			
		// Any tag other than the operator and terrorist tags maps to civilian.
		ECharType char_type = ECharType.OPERATOR;
		if (old_char.tag=="CharacterOperator")
		{
			char_type = ECharType.OPERATOR;
		}
		else if (old_char.tag=="CharacterTerrorist")
		{
			char_type = ECharType.TERRORIST;
		}
		else
		{
			char_type = ECharType.CIVILIAN;
		}
		
		string char_name = old_char.name;
		
		// Falls back to the M4A1 carbine when there is no weapon manager; CCharData.m_Weapon is
		// later overwritten from the old data anyway.
		EWeaponList weapon = EWeaponList.WEAP_M4A1_CARBINE;
		if (old_char.GetComponent<CCharWeaponManager>())
		{
			weapon = old_char.GetComponent<CCharWeaponManager>().GetWeapon();
		}	
		
		// Inverse of the variant choice in CreateFromWizard: ARAB_MERCENARY→1, BOSS→2,
		// TERR_WORKER→3, anything else→0. The value only matters for terrorists.
		int variant = 0;
		if (old_char.GetComponent<CCharVisAdjust>().m_CharVariant==CCharVisAdjust.ECharacterVariant.ARAB_MERCENARY)
		{
			variant = 1;
		}
		else if (old_char.GetComponent<CCharVisAdjust>().m_CharVariant==CCharVisAdjust.ECharacterVariant.BOSS)
		{
			variant = 2;
		}
		else if (old_char.GetComponent<CCharVisAdjust>().m_CharVariant==CCharVisAdjust.ECharacterVariant.TERR_WORKER)
		{
			variant = 3;
		}
		GameObject new_char = CreateFromWizard( char_type, weapon, variant );
		
		new_char.GetComponent<CCharVisAdjust>().m_CharVariant = old_char.GetComponent<CCharVisAdjust>().m_CharVariant;
					
		//inventory
		for (int idx=0; idx<old_char.GetComponent<CCharData>().m_InventoryItems.Length; idx++)
		{
			// Writes into the new component's arrays using the old inventory array's length as the
			// bound for both the item and count arrays.
			new_char.GetComponent<CCharData>().m_InventoryItems[idx] = old_char.GetComponent<CCharData>().m_InventoryItems[idx];
			new_char.GetComponent<CCharData>().m_InventoryItemCount[idx] = old_char.GetComponent<CCharData>().m_InventoryItemCount[idx];
		}
								
		//other misc. fields
		new_char.GetComponent<CCharData>().m_Weapon = old_char.GetComponent<CCharData>().m_Weapon;
		new_char.GetComponent<CCharacter>().m_SpawnGroupName = old_char.GetComponent<CCharacter>().m_SpawnGroupName;
		new_char.GetComponent<CCharacter>().m_StartInSleepMode = old_char.GetComponent<CCharacter>().m_StartInSleepMode;
		new_char.GetComponent<CCharMovement>().m_IsImpaired = old_char.GetComponent<CCharMovement>().m_IsImpaired;
		
		//patrolling
		new_char.GetComponent<CCharPatrolling>().m_PatrolMode = old_char.GetComponent<CCharPatrolling>().m_PatrolMode;
		new_char.GetComponent<CCharPatrolling>().m_CharPatrolPathLoopMode = old_char.GetComponent<CCharPatrolling>().m_CharPatrolPathLoopMode;
		// A fresh array is allocated so the two components do not share one array object; elements
		// are then assigned one by one.
		new_char.GetComponent<CCharPatrolling>().m_WalkWaypoints = new CCharWalkSpot[ old_char.GetComponent<CCharPatrolling>().m_WalkWaypoints.Length ];
		for (int idx=0; idx<old_char.GetComponent<CCharPatrolling>().m_WalkWaypoints.Length; idx++)
		{
			new_char.GetComponent<CCharPatrolling>().m_WalkWaypoints[idx] = old_char.GetComponent<CCharPatrolling>().m_WalkWaypoints[idx];
		}
										
		//FOWRevealer settings for operators
		Transform fow_child = old_char.transform.FindChild("FOW Revealer");
		if (fow_child)
		{
			FOWRevealer old_rev = fow_child.GetComponent<FOWRevealer>();
			FOWRevealer new_rev = new_char.transform.FindChild("FOW Revealer").GetComponent<FOWRevealer>();
			new_rev.lineOfSightCheck = old_rev.lineOfSightCheck;
			new_rev.isActive = old_rev.isActive;
		}
								
		//AI
		new_char.GetComponent<CCharAI>().m_AIBehaviourType = old_char.GetComponent<CCharAI>().m_AIBehaviourType;
		new_char.GetComponent<CCharAI>().m_AIBehaviourSpecialType = old_char.GetComponent<CCharAI>().m_AIBehaviourSpecialType;
		new_char.GetComponent<CCharAI>().m_SpecialBehaviourDestination = old_char.GetComponent<CCharAI>().m_SpecialBehaviourDestination;
		new_char.GetComponent<CCharAI>().m_ScriptedBehaviour = old_char.GetComponent<CCharAI>().m_ScriptedBehaviour;
		
		//Physical layers
		new_char.GetComponent<CPhysicalLayers>().m_CameraLineOfSight = old_char.GetComponent<CPhysicalLayers>().m_CameraLineOfSight; 
		new_char.GetComponent<CPhysicalLayers>().m_CameraCollision = old_char.GetComponent<CPhysicalLayers>().m_CameraCollision;
		new_char.GetComponent<CPhysicalLayers>().m_CoverGenerator = old_char.GetComponent<CPhysicalLayers>().m_CoverGenerator;
		new_char.GetComponent<CPhysicalLayers>().m_CoverEnvelope = old_char.GetComponent<CPhysicalLayers>().m_CoverEnvelope;
		new_char.GetComponent<CPhysicalLayers>().m_Character = old_char.GetComponent<CPhysicalLayers>().m_Character;
		
		//search references on this character and replace
		ReplaceCharPointers( old_char, new_char );
						
		//delete old version
		if (!keepOld)
		{
			// This runs after ReplaceCharPointers has swapped zone references to the new object.
			DestroyImmediate(old_char);
		}		
		
		//rename new version
		new_char.name = char_name;

		// The name was restored after the old object was removed. Pose and active state are
		// applied last, so a previously inactive character is deactivated only after setup.
		new_char.transform.position = original_pos;
		new_char.transform.rotation = original_rot;
		new_char.SetActive (original_active);
		
		return new_char;
	}

	/// <summary>
	/// Goes through every CTriggerZone that FindObjectsOfType returns and replaces each slot in
	/// m_ShowGOs and m_HideGOs holding old_char with new_char. References held anywhere else are
	/// not touched.
	/// </summary>
	static void ReplaceCharPointers( GameObject old_char, GameObject new_char )
	{
		//trigger zones
		CTriggerZone[] all_zones = GameObject.FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
		foreach (CTriggerZone zone in all_zones)
		{
			for (int idx=0; idx<zone.m_ShowGOs.Length; idx++)
			{
				if (zone.m_ShowGOs[idx]==old_char)
				{
					zone.m_ShowGOs[idx] = new_char;
				}
			}
			for (int idx=0; idx<zone.m_HideGOs.Length; idx++)
			{
				if (zone.m_HideGOs[idx]==old_char)
				{
					zone.m_HideGOs[idx] = new_char;
				}
			}
		}		
	}
	
}
