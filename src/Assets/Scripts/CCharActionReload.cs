/*
 * Plays a reload animation chosen by stance, cover corner and weapon type, then refills the weapon
 * through the weapon manager. Standing picks from left corner, right corner or plain standing
 * clips, and crouching uses crouch clips. Any weapon type not matched falls back to a pistol clip.
 * The reload is applied after the clip's length has passed, or at once when the character is
 * invisible.
 */
using UnityEngine;
using System.Collections;

public class CCharActionReload : MonoBehaviour {	
	
	public IEnumerator PeformAction(CCharacter m_CCharacter, CCoverEnvelope envelope) {
		
		string reload_anim = string.Empty;								
		
		EWeaponType weaponType = m_CCharacter.GetWeaponManagerComponent().GetWeaponType();
		
		//Show fly out text
		CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_RELOADING"),CGUIFlyOutText.EFlyOutTextType.INFO_TEXT);                
		
		// Stance decides the branch first; the cover envelope only matters while standing.
		if (m_CCharacter.GetMovementComponent().IsStanding()) {					
			
			// With no cover envelope, the assault rifle standing clip is used whatever the weapon
			// type.
			if (envelope) {		
				
				// Envelope types other than the two standing corners use the plain standing clips
				// below.
				if (envelope.GetEnvelopeType() == ECoverEnvelopeType.CET_LEFTCORNER_STAND) {
					
					if (weaponType == EWeaponType.ASSAULT_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND_CORNER_LEFT,null);
					else 
					if (weaponType == EWeaponType.LIGHT_MACHINE_GUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND_CORNER_LEFT,null);
					else 
					if (weaponType == EWeaponType.SHOTGUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND_CORNER_LEFT,null);
					else 
					if (weaponType == EWeaponType.SNIPER_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND_CORNER_LEFT,null);
					else reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND,null);
				} else if (envelope.GetEnvelopeType() == ECoverEnvelopeType.CET_RIGHTCORNER_STAND) {
					if (weaponType == EWeaponType.ASSAULT_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND_CORNER_RIGHT,null);
					else 
					if (weaponType == EWeaponType.LIGHT_MACHINE_GUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND_CORNER_RIGHT,null);
					else 
					if (weaponType == EWeaponType.SHOTGUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND_CORNER_RIGHT,null);
					else 
					if (weaponType == EWeaponType.SNIPER_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND_CORNER_RIGHT,null);
					else reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND,null);
					
				} else {
					
					if (weaponType == EWeaponType.ASSAULT_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND,null);
					else 
					if (weaponType == EWeaponType.LIGHT_MACHINE_GUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND,null);
					else 
					if (weaponType == EWeaponType.SHOTGUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND,null);
					else 
					if (weaponType == EWeaponType.SNIPER_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND,null);
					else reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND,null);
				}
			} else {
				
				reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND,null);
			}
		} else {
			
			if (weaponType == EWeaponType.ASSAULT_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_CROUCH,null);
			else 
			if (weaponType == EWeaponType.LIGHT_MACHINE_GUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_CROUCH,null);
			else 
			if (weaponType == EWeaponType.SHOTGUN) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_CROUCH,null);
			else 
			if (weaponType == EWeaponType.SNIPER_RIFLE) reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_CROUCH,null);
			else reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_CROUCH,null);
		}		
		
		// The clip length is read even when the clip is not played, so reload_anim must name a
		// clip on the Animation component.
		float anim_len = m_CCharacter.gameObject.GetComponent<Animation>()[reload_anim].length;
		
		// An invisible character skips both the crossfade and the wait, so Reload runs in the same
		// frame.
		if (m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE) {
			
			m_CCharacter.gameObject.GetComponent<Animation>().CrossFade(reload_anim, 0.3f);
			yield return new WaitForSeconds(anim_len);
		}
		
		m_CCharacter.GetWeaponManagerComponent().Reload();
	}
}
