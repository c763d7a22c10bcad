/*
 * Runs a knife attack as a coroutine. The hit roll is made first. The attacker then walks to the
 * target, swaps the weapon for a bayonet model in the hand and plays the stab with sound. Damage
 * or a miss text is applied midway, and the weapon is restored at the end.
 */
using UnityEngine;
using System.Collections;

public class CCharActionKnifeAttack : MonoBehaviour {	
	
	public IEnumerator PeformAction( CCharacter chr, CCharacter targetChr, float fixedProb = 0.0f) {
		
		targetChr.GetAIComponent().SetAttackedByKnifeInTurn(chr);
		
		float hitProb = CCombatMath.GetAbilityProb(EAbilities.KNIFE_ATTACK, chr, targetChr);
		
		// A positive fixedProb replaces the computed chance, while 0 or less keeps it; with
		// hitProb 0.4 and fixedProb 0.9, any Random.value below 0.9 hits.
		if( fixedProb > 0.0f ) hitProb = fixedProb;
		
		bool hasHit = (Random.value<hitProb) ? true : false;
		
		//Move to stabbing destination
		chr.GetStateManagerComponent().InitState(ECharStates.MOVING_TO_DEST);		
		chr.GetMovementComponent().MoveTo(targetChr.gameObject.transform.position, null, 0.85f);
		while( chr.GetMovementComponent().IsMoving() ) {
			
			yield return 0;
		}
		
		//Face target
		chr.GetMovementComponent().FaceTarget(targetChr.gameObject);
		
		//Add knife
		string stab_anim = string.Empty;
		
		stab_anim = CCharAnimDefs.GetAnimName(ECharAnimations.KNIFE_ATTACK_FRONT,null);

		float anim_len = chr.gameObject.GetComponent<Animation>()[stab_anim].length;

		if (anim_len < 0.5f) { anim_len = 0.5f; }
		
		//Position knife
		Transform handTransform = chr.GetWeaponManagerComponent().GetWeaponTransformParent();
		
		GameObject knife = Instantiate(Resources.Load("Prefabs/Weapons/bayonet")) as GameObject;
		knife.transform.parent = handTransform;
		knife.transform.localPosition = new Vector3(0.082f, -0.02f, 0);
		knife.transform.localEulerAngles = new Vector3(-6.91f, 1.63f, 70.80f);
		chr.GetWeaponManagerComponent().ShowWeapon(false);
			
		chr.gameObject.GetComponent<Animation>().CrossFade(stab_anim, 0.3f);
			
		yield return new WaitForSeconds(0.3f);

        CSingleShotAudio.PlayKnifeAttackSound(chr);
			
		yield return new WaitForSeconds(0.5f);
			
		if (hasHit) {
				
			bool isCrit;
			int dmg_caused = CCombatMath.GetHitDamage(EAbilities.KNIFE_ATTACK, chr, targetChr, out isCrit);
			
			//mark target as killed by knife	
			if (Mathf.Abs(dmg_caused) > targetChr.GetCharDataComponent().GetHP()) {
				
				targetChr.SetTerminalHitInfo(targetChr.transform.Find("Body").gameObject.GetComponent<Rigidbody>(),
					targetChr.gameObject.transform.position-chr.gameObject.transform.position, 2.0f);
				
				
			}


            targetChr.Hit(dmg_caused, chr.gameObject, 0, targetChr.transform.position - chr.transform.position, isCrit, EHitDamageType.CLOSE_COMBAT); 
		} else {
				
			CGUIFlyOutText.CreateFlyOutText(targetChr, CText.GetText("ACTION_MISSED"), CGUIFlyOutText.EFlyOutTextType.WARNING);                		
		}
		
		// The 0.3 s and 0.5 s waits above already used 0.8 s of the clip, so a 1.5 s clip waits
		// 0.7 s more before the knife is removed.
		yield return new WaitForSeconds(anim_len - 0.8f);
			
		Destroy(knife);	
		chr.GetWeaponManagerComponent().ShowWeapon(true);
	}
}
