/*
 * Chooses and applies a character's looks: body model, body material, head and helmet. On Start,
 * RefreshCharacterVisual compares the body material's name with m_CharVariant. On a mismatch,
 * ChangeCharModel spawns the matching prefab, copies weapon, AI and state data onto it, destroys
 * this object and returns the new one. Otherwise, outside a load it rolls head cover and texture
 * for militia and worker variants; during a load it keeps whatever the string setters stored. It
 * then removes or reparents the helmet and instantiates the chosen material.
 */
using UnityEngine;

public class CCharVisAdjust : MonoBehaviour 
{
	/// <summary>
	/// KEEP_CURRENT matches no case in the material switch, so the body keeps its prefab material.
	/// </summary>
	private ECharTextureVariant m_TextureVariant;
	private ECharHeadCover m_HeadCover;
	public ECharacterVariant m_CharVariant = ECharacterVariant.AFRICAN_MILITIA;
	private GameObject m_Helmet;
	private GameObject m_Body;
	
	void Start(){
		RefreshCharacterVisual();
	}
	
	public GameObject RefreshCharacterVisual()
	{
		// Objects tagged "CharacterOperator" are returned untouched, with no variant logic
		// applied.
		if( tag == "CharacterOperator" )
		   	return gameObject;
		
		// StartPos is ARAB_MERC or AFRICAN_MIL but we are using different Character prefabs
		Material mat = transform.Find("Body").GetComponent<Renderer>().material;
		// Each name is accepted in its plain, "(Clone)" and " (Instance)" forms, because
		// Renderer.material returns a per-renderer copy whose name gains " (Instance)". A mismatch
		// returns the replacement at once, so nothing below runs on this object.
		if(m_CharVariant == ECharacterVariant.AFRICAN_MILITIA){
			if(
			   mat.name != "Armafinity_NigerSoldier (Instance)" && 
			   mat.name != "Armafinity_NigerSoldier" &&
			   mat.name != "Armafinity_NigerSoldier(Clone)" &&
			   mat.name != "Armafinity_NigerSoldier v2" &&
			   mat.name != "Armafinity_NigerSoldier v2(Clone)" &&
			   mat.name != "Armafinity_NigerSoldier v2 (Instance)")
				return ChangeCharModel("Prefabs/Characters/TerroristAfricanSet");
			}
		else if(m_CharVariant == ECharacterVariant.ARAB_MERCENARY){
			if(
			   mat.name != "Armafinity_PKK" && 
			   mat.name != "Armafinity_PKK(Clone)" && 
			   mat.name != "Armafinity_PKK (Instance)")
				return ChangeCharModel("Prefabs/Characters/TerroristArabSet");
			}
		else if(m_CharVariant == ECharacterVariant.TERR_WORKER) {
			}
            // "boss" cannot change
		
		if( Random.value > 0.5f ) {
			// Random.value lies in [0,1], so roughly half of the characters with the arab material
			// swap heads. The "HeadsArab" child is renamed "Heads" so that later Find("Heads")
			// calls reach it.
			if(mat.name == "Armafinity_PKK" || mat.name == "Armafinity_PKK(Clone)" || mat.name == "Armafinity_PKK (Instance)") {
				if(gameObject.transform.Find("HeadsArab")) {
					GameObject arabHead = gameObject.transform.Find("HeadsArab").gameObject;
					Object.Destroy( gameObject.transform.Find("Heads").gameObject );
					arabHead.name = "Heads";
					arabHead.GetComponent<Renderer>().enabled = true;
				}
			}
		}
		
		Transform helmT = gameObject.transform.Find("Helmet");
		if(helmT)
			m_Helmet = helmT.gameObject;
		
		// set new body variant
		m_Body = gameObject.transform.Find("Body").gameObject;
		
		// Skipping the roll during a load keeps head cover and texture as restored through
		// SetHeadCover and SetTextureVariant.
		if( ! CLevelInit.ProcessingLoad() ) {
			// Variants other than militia and worker stay KEEP_CURRENT, so their helmet is kept
			// and their material is unchanged.
			m_HeadCover = ECharHeadCover.KEEP_CURRENT;
			m_TextureVariant = ECharTextureVariant.KEEP_CURRENT;
			
			// new random variant
			if( m_CharVariant == ECharacterVariant.AFRICAN_MILITIA ) {
				// Each flip is independent: a roll of 0.3 gives NONE and a roll of 0.7 gives
				// RED_CAP.
				if( Random.value <= 0.5f )
					m_HeadCover = ECharHeadCover.NONE;
				else
					m_HeadCover = ECharHeadCover.RED_CAP;
				
				if( Random.value <= 0.5f )
					m_TextureVariant = ECharTextureVariant.BASIC_MILITA_ONE;
				else
					m_TextureVariant = ECharTextureVariant.BASIC_MILITA_TWO;
				}
			if( m_CharVariant == ECharacterVariant.TERR_WORKER ) {
				if( Random.value <= 0.5f )
					m_HeadCover = ECharHeadCover.NONE;
				else
					m_HeadCover = ECharHeadCover.HELMET;
				
				if( Random.value <= 0.5f )
					m_TextureVariant = ECharTextureVariant.TERR_WORKER_ONE;
				else
					m_TextureVariant = ECharTextureVariant.TERR_WORKER_TWO;
				}
			}
		
		// special enemy with X heads
		if( m_CharVariant == ECharacterVariant.TERR_WORKER ) {
			Transform headT = gameObject.transform.Find("Heads");
			Transform headT_v2 = gameObject.transform.Find("Heads_v2");
			// Only workers that have both "Heads" and "Heads_v2" children get a random choice, and
			// "Heads" is set to the opposite of "Heads_v2".
			if(headT_v2 && headT) {
				if(Random.value <= 0.5f)
					headT_v2.gameObject.SetActive(false);
				else 
					headT_v2.gameObject.SetActive(true);
				
				headT.gameObject.SetActive( ! headT_v2.gameObject.activeInHierarchy);
				}
			}
		
		// Object.Destroy takes effect after the current frame, so m_Helmet still tests true in the
		// next block and is reparented once before it disappears.
		if( m_HeadCover == ECharHeadCover.NONE && m_Helmet) {
			Object.Destroy( m_Helmet );
			this.gameObject.GetComponent<CCharacter>().NullHelmet();
			}
		
		if( m_Helmet) {
			// The helmet is placed at the character root's origin with identity rotation, relative
			// to this object.
			m_Helmet.transform.parent = this.gameObject.transform;
			m_Helmet.transform.localPosition = Vector3.zero;
			m_Helmet.transform.localRotation = Quaternion.identity;
			}
		
		// Each case instantiates a fresh copy of a Resources material, so changes to it never
		// reach the shared asset.
		switch( m_TextureVariant ) {
		case ECharTextureVariant.BASIC_MILITA_ONE:
			m_Body.GetComponent<Renderer>().material = Object.Instantiate( 
				Resources.Load("Prefabs/Characters/Materials/Armafinity_NigerSoldier") ) as Material;
			break;
		case ECharTextureVariant.BASIC_MILITA_TWO:
			m_Body.GetComponent<Renderer>().material = Object.Instantiate( 
				Resources.Load( "Prefabs/Characters/Materials/Armafinity_NigerSoldier v2" ) ) as Material;
			break;
		case ECharTextureVariant.TERR_WORKER_ONE:
			m_Body.GetComponent<Renderer>().material = Object.Instantiate( 
				Resources.Load( "Prefabs/Characters/Materials/Armafinity_TeroristWorker_Yellow" ) ) as Material;
			// Worker helmets share the body's material instance, so both show the same colour.
			if(m_Helmet)
				m_Helmet.GetComponent<Renderer>().material = m_Body.GetComponent<Renderer>().material;
			break;
		case ECharTextureVariant.TERR_WORKER_TWO:
			m_Body.GetComponent<Renderer>().material = Object.Instantiate( 
				Resources.Load( "Prefabs/Characters/Materials/Armafinity_TeroristWorker_Blue" ) ) as Material;
			if(m_Helmet)
				m_Helmet.GetComponent<Renderer>().material = m_Body.GetComponent<Renderer>().material;
			break;
		case ECharTextureVariant.OPERATOR:
			m_Body.GetComponent<Renderer>().material = Object.Instantiate( 
				    Resources.Load( "Prefabs/Characters/Materials/Armafinity_Soldier" ) ) as Material;
			break;
			}
		
		// This must follow the material assignment, so that CCharacter stores the new materials
		// and not the prefab's.
		gameObject.GetComponent<CCharacter>().StoreBodyPartMaterials();
		
		return gameObject;
	}

	/// <summary>
	/// Unregisters this character from CCharacterManager, spawns charPath at the same position and
	/// rotation, and copies the name, start distance flag, weapon, weapon group and AI settings. It
	/// then destroys this object and returns the replacement. The new object's m_CharVariant comes
	/// from its prefab and is not copied.
	/// </summary>
	private GameObject ChangeCharModel( string charPath )
	{
		CCharacterManager.RemoveTerroristFromGlobVis(gameObject.GetComponent<CCharacter>());
		CCharacterManager.RemoveTerroristFromCharList(gameObject.GetComponent<CCharacter>());

		GameObject newChar = Object.Instantiate(
                        Resources.Load( charPath ),
                        transform.position, 
                        transform.rotation ) as GameObject;
        
		// adjust heads for arab characters
		if(charPath == "Prefabs/Characters/TerroristArabSet" && Random.value > 0.5f) {
			GameObject arabHead = newChar.transform.Find("HeadsArab").gameObject;
			Object.Destroy( newChar.transform.Find("Heads").gameObject );
			arabHead.name = "Heads";
			arabHead.GetComponent<Renderer>().enabled = true;
		}
		
        newChar.name = gameObject.name; 
        newChar.GetComponent<CCharacter>().m_UseRandomStartPosDist = gameObject.GetComponent<CCharacter>().m_UseRandomStartPosDist;
		newChar.GetComponent<CCharData>().m_Weapon = gameObject.GetComponent<CCharData>().m_Weapon;
		newChar.GetComponent<CCharData>().m_WeaponGroup = gameObject.GetComponent<CCharData>().m_WeaponGroup;
		
		newChar.GetComponent<CCharAI>().m_AIBehaviourType = gameObject.GetComponent<CCharAI>().m_AIBehaviourType;
		newChar.GetComponent<CCharAI>().m_AIBehaviourSpecialType = gameObject.GetComponent<CCharAI>().m_AIBehaviourSpecialType;
		newChar.GetComponent<CCharAI>().m_SpecialBehaviourDestination = gameObject.GetComponent<CCharAI>().m_SpecialBehaviourDestination;
		// The stored weapon is equipped only after m_Weapon and m_WeaponGroup have been copied, so
		// the copied values are the ones used.
		newChar.GetComponent<CCharWeaponManager>().EquipStoredWeapon();
		
		// The handgun flag follows the weapon actually equipped, and is true only for PISTOL.
		newChar.GetComponent<CCharacter>().SetHasHandgun(
			newChar.GetComponent<CCharWeaponManager>().GetWeaponType() == 
				EWeaponType.PISTOL
			);
		
		gameObject.tag = "Untagged";
		// The old character's state is read here. Destroy on the next line is deferred, so the old
		// components are still readable.
		newChar.GetComponent<CCharacter>().ForceStateAfterInit(gameObject.GetComponent<CCharStateManager>().GetCharState());
		
		// The old object is untagged and queued for destruction before RefreshTerroristList and
		// CKillTrigger.ReplaceChars receive the new character.
		Object.Destroy( gameObject );
		CCharacterManager.RefreshTerroristList();
		
		newChar.GetComponent<CCharacter>().GetAnimationsFromMasterChar();
		CKillTrigger.ReplaceChars(newChar.GetComponent<CCharacter>());
        return newChar;
    }

	public ECharHeadCover GetHeadCover(){ return m_HeadCover; }
	public ECharTextureVariant GetTextureVariant(){ return m_TextureVariant; }
	
	/// <summary>
	/// Enum.Parse matches member names case-sensitively and throws ArgumentException for unknown
	/// text. Null or empty input leaves the field unchanged.
	/// </summary>
	public void SetCharVariant( string charVariant ){
		if(string.IsNullOrEmpty(charVariant)) return;
		m_CharVariant = (ECharacterVariant)System.Enum.Parse(typeof(ECharacterVariant), charVariant);
		}
	public void SetHeadCover( string headCover ){
		if(string.IsNullOrEmpty(headCover)) return;
		m_HeadCover = (ECharHeadCover)System.Enum.Parse(typeof(ECharHeadCover), headCover);
		}
	public void SetTextureVariant( string textureVariant ){
		if(string.IsNullOrEmpty(textureVariant)) return;
		m_TextureVariant = (ECharTextureVariant)System.Enum.Parse(typeof(ECharTextureVariant), textureVariant);
		}
	
	/// <summary>
	/// KEEP_CURRENT, OPERATOR and BOSS have no case here and fall back to the militia text.
	/// </summary>
	public string GetCharTypeScreenName()
	{
		switch( m_CharVariant ) {
		case ECharacterVariant.AFRICAN_MILITIA:
			return CText.GetText("ENEMY_TYPE_AFRICAN_MILITIA");
		case ECharacterVariant.ARAB_MERCENARY:
			return CText.GetText("ENEMY_TYPE_ARAB_MERCENARY");
		case ECharacterVariant.TERR_WORKER:
			return CText.GetText("ENEMY_TYPE_TERR_WORKER");
			}
		return CText.GetText("ENEMY_TYPE_AFRICAN_MILITIA");
	}
    
	/// <summary>
	/// The setters parse members by name, so renaming a member stops it matching the strings passed
	/// to them. KEEP_CURRENT = 0 is also each field's default value.
	/// </summary>
	public enum ECharacterVariant {
        KEEP_CURRENT = 0,
        AFRICAN_MILITIA,
        ARAB_MERCENARY,
        OPERATOR,
        BOSS,
		TERR_WORKER,
    }
	public enum ECharTextureVariant {
        KEEP_CURRENT = 0,
        OPERATOR,
        BASIC_MILITA_ONE,
        BASIC_MILITA_TWO,
		TERR_WORKER_ONE,
		TERR_WORKER_TWO,
        }
	public enum ECharHeadCover {
        KEEP_CURRENT = 0,
        NONE,
        RED_CAP,
        OPERATOR_HELMET,
        HELMET,
        }
}
