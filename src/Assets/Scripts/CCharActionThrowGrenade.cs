/*
 * Plays a grenade throw as a coroutine. The animation component picks the clip, release time,
 * hand, speed and whether to hide the weapon. At the release time a grenade with a trail is
 * spawned at that hand and thrown to the destination. The weapon is shown again once the
 * speed-scaled clip length has passed.
 */
using UnityEngine;
using System.Collections;

public class CCharActionThrowGrenade : MonoBehaviour {	
	
	public IEnumerator PeformAction(CCharacter m_CCharacter, CCoverEnvelope envelope, TCharAction action) {
		
		bool uses_right_hand = true;
		float throw_time = 0.0f;
		float anim_speed_adjust = 0.0f;
		
		//Set as last action target
		m_CCharacter.GetAIComponent().SetLastTarget(action.TargetCharacter);
		
		bool hide_weapon;		
		// envelope is passed by ref, so the cover check below uses whatever value this call leaves
		// in it.
		string throw_anim = m_CCharacter.GetAnimationComponent().GetThrowGrenadeAnim(ref envelope, 
			action.Destination, out throw_time, out uses_right_hand, out anim_speed_adjust, out hide_weapon, m_CCharacter);

        //Focus camera on thrower for a while
        if (m_CCharacter.GetCharType() == ECharType.TERRORIST) {
            yield return new WaitForSeconds(0.5f);
            CCameraManager.GetStrategyCamera().FocusOnShootAction(m_CCharacter.transform.position, action.Destination);
        }

		//Adjust animation speed to either match grenade throw time or skip to needed time
		GetComponent<Animation>()[throw_anim].speed = anim_speed_adjust;
		float anim_len = GetComponent<Animation>()[throw_anim].length;			
		// The clip length is divided by the speed and counted from now: a 2.0 s clip at speed 1.25
		// ends 1.6 s later.
		float anim_end_time = Time.time + (anim_len / anim_speed_adjust);
		
		m_CCharacter.GetWeaponManagerComponent().ShowWeapon(!hide_weapon);
		
		GetComponent<Animation>().CrossFade(throw_anim, 0.3f, PlayMode.StopAll);
		
		//Face destination if not in cover
		if (!envelope) {
			m_CCharacter.GetMovementComponent().FaceTarget(action.Destination, false);
		}
		
		yield return new WaitForSeconds(throw_time);

		//Create grenade gameobject

		GameObject grenade = Instantiate(Resources.Load("Prefabs/Props/GrenadeModel")) as GameObject;
		grenade.transform.position = m_CCharacter.GetCurrHandPos(uses_right_hand);
		grenade.GetComponent<CGrenade>().Throw( action.Destination, action.Parameter );

		GameObject grenadeTrail = Instantiate(Resources.Load("Prefabs/VisualEffects/GrenadeTrail")) as GameObject;
		grenadeTrail.transform.parent = grenade.transform;
		grenadeTrail.transform.localPosition = Vector3.zero;
		grenade.GetComponent<CGrenade>().SetTrailGO(grenadeTrail);

		// The end time was fixed before the release wait, so this loop covers only the rest of the
		// clip and exits at once if throw_time already passed it.
		while (Time.time < anim_end_time) {			
			yield return 0;
		}
		
		m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);
	}	
}
