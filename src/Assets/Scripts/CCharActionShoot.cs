/*
 * Runs one ranged attack as a coroutine, deciding hit, damage and the predicted kill up front,
 * then playing them out over time. It records attacker and target on both AI components and
 * chooses between a cover peek and a normal facing shot. It may start an action camera, or else
 * focus the strategy camera. Bullets are fired 0.1 s apart, and after the shooting animation
 * finishes the camera ignore entries and spine correction are undone.
 */
using UnityEngine;
using System.Collections;

public class CCharActionShoot : MonoBehaviour {

    private float m_LastMissedShotProb = -1;

    public IEnumerator PeformAction( CCharacter m_CCharacter, CCoverEnvelope envelope, TCharAction action, CCharacter selected_enemy) {

        //Can't fire with no ammo
        if (m_CCharacter.GetWeaponManagerComponent().GetAmmoCount() == 0)
            yield break;

        //Switch to battle music
        CMusic.SwitchToActionStyle();

        m_CCharacter.GetAIComponent().SetLastTarget(selected_enemy);
        selected_enemy.GetAIComponent().SetLastAttacker(m_CCharacter);

        //Ignore collision for camera between target and shooter 
        CCameraManager.GetStrategyCamera().AddCharToColisionIgnoreList(m_CCharacter);
        CCameraManager.GetStrategyCamera().AddCharToColisionIgnoreList(selected_enemy);

        if (action.Ability == EAbilities.NONE && m_CCharacter.GetCharType() == ECharType.TERRORIST) {
            action.Ability = EAbilities.BASIC_SHOT;
        }


		//Set default shot to basic if none is set
		if (action.Ability == EAbilities.NONE) {
			// Any character, not only the terrorist case above, ends up with BASIC_SHOT when no
			// ability is set.
			action.Ability = EAbilities.BASIC_SHOT;
		}

		// The hit outcome is fixed here, before any animation; later steps only display it.
		bool does_hit = CCombatMath.DoestHit(action.Ability, m_CCharacter, selected_enemy);

        int dmg_caused = 0;
        bool is_crit = false;

        if (does_hit) {
            dmg_caused = CCombatMath.GetHitDamage(action.Ability, m_CCharacter, action.TargetCharacter, out is_crit);
        } 

        // On a miss dmg_caused stays 0, so a kill is predicted only when HP is already 0 or less;
        // HP 20 with damage 20 counts as a kill. The flag only feeds the action camera choice.
        bool does_kill = (action.TargetCharacter.GetCharDataComponent().GetHP() - dmg_caused <= 0) ? true : false;
		
        //Char and weapon animations
		CCharAnimation m_CCharAnimComp = m_CCharacter.GetAnimationComponent();
        EShootAnimType shootAnimType = EShootAnimType.UNKNOWN;

        bool use_cover_shoot_anim = false;

        //Move to firing pose
        m_CCharacter.GetStateManagerComponent().InitState(ECharStates.SHOOTING);

        Quaternion aimingRotation = Quaternion.identity;


        Vector3 targetPos;
        Vector3 dirToTarget;
        float dist;
        m_CCharacter.GetAIComponent().GetSenses().GetShootingPositionAndDirectionForTarget(selected_enemy, out targetPos, out dirToTarget, out dist);

        if (envelope) {

            // Peeking fills shootAnimType and aimingRotation; otherwise aimingRotation stays
            // identity and a normal facing shot is set up below.
            use_cover_shoot_anim = envelope.NeedPeekForShooting(m_CCharacter, dirToTarget, out shootAnimType, out aimingRotation);

            //Even if no shoot from cover anim is used manually set has turned away from env def rot
            if (!use_cover_shoot_anim) {
                m_CCharacter.GetActionManagerComponent().SetHasTurnedAwayFromEnvDefRot(true);
            }
        }

        if (!CTurnManager.IsTurnInterrupted() && m_CCharacter.GetCharType() == ECharType.TERRORIST)
        {
            yield return new WaitForSeconds(0.5f);
        }

		if (!use_cover_shoot_anim) {
			m_CCharacter.GetMovementComponent().FaceTarget(targetPos, envelope != null);
			shootAnimType = m_CCharAnimComp.GetNormalShootAnim();
			m_CCharacter.GetIdleStateComponent().SetIgnoreCurrCoverEnvFacing(true);
		}
  
        // Terrorists wait 1.0 s, other characters wait 0.3 s only when out of cover, and others in
        // cover do not wait.
        if (m_CCharacter.GetCharType() == ECharType.TERRORIST) {
            yield return new WaitForSeconds(1.0f);
        } else if (envelope == null) {
            yield return new WaitForSeconds(0.3f);
        }

        //Break if terrorist has been killed
        if (m_CCharacter.GetCharState() == ECharStates.DEAD) {

            // The shooter can die during the waits above; the coroutine then stops before any ammo
            // is used or bullet fired.
            Debug.LogWarning("Ghost weapon detected! Fixing now.");
            yield break;
        }

        bool showActionCamera = !CTurnManager.IsActionCameraLockedByInterrupt() &&
                                 CCameraManager.ShouldShowActionCam(m_CCharacter, targetPos, EActionCameraType.SHOOT, 
                                 m_CCharacter.GetCharType(), shootAnimType.ToString(), does_kill);
        if (showActionCamera) {
            StartCoroutine(CCameraManager.InterpolateToActionCamera(m_CCharacter, EActionCameraType.SHOOT, targetPos, shootAnimType.ToString()));
        }

        //focus camera on shooter                                 
        if (!showActionCamera || CCameraManager.WasActionCameraInterpolationBroke())
        {
            // Strategy camera focus is the fallback when no action camera is shown or its
            // interpolation was broken.
            CCameraManager.GetStrategyCamera().FocusOnShootAction(m_CCharacter.transform.position, selected_enemy.transform.position);
        }
         
 
        //spine rotation correction script should be active if shooting for handguns
        if ( !m_CCharacter.HasHandgun() ) {
            m_CCharacter.GetAnimationComponent().EnableSpineShootingCorrection(true);
        }

        yield return new WaitForSeconds(0.25f);

		// Cover peek shots play at 1.3 times speed, other shots at normal speed.
		float shootAnimSpeed = !use_cover_shoot_anim ? 1.0f : 1.3f;
		
		Coroutine animCoroutine = StartCoroutine(m_CCharAnimComp.PlayShootingAnimation(shootAnimType, aimingRotation, shootAnimSpeed));
		
		// Waits until 0.7 s before the animation's fire time; a fire time of 1.2 s gives 0.5 s.
		yield return new WaitForSeconds(m_CCharAnimComp.GetShootingFireTime(shootAnimType) - 0.7f);

        // One round is taken per action, however many bullets the loop below spawns.
        m_CCharacter.GetWeaponManagerComponent().AdjustAmmoCount(-1);

        int shots_to_fire = m_CCharacter.GetWeaponManagerComponent().GetShotsFiredCount();
        bool uses_silencer = m_CCharacter.GetWeaponManagerComponent().HasSilencerAttached();

        if (m_CCharacter.IsTerrorist()) { CSelectionRings.ToggleActiveSelection(action.TargetCharacter); }

        CCharacterManager.NotifyCharactersAboutShooting(ECharType.TERRORIST, m_CCharacter, selected_enemy, uses_silencer);

        // The flash lasts 0.1 s per bullet, matching the loop's 0.1 s spacing: 3 shots give 0.3 s.
        m_CCharacter.GetWeaponManagerComponent().ShowFireFlash(0.1f * shots_to_fire);
        int dmg = dmg_caused;

        //If NPC has missed his shot we get his target position and move it a random direction away from 
        //any enemy
        if (!does_hit) {

            // On a miss the origin is rebuilt from the target point, the direction is replaced by
            // a missed one, and the point is placed at the same distance along it.
            Vector3 origin = targetPos - dirToTarget * dist;
            dirToTarget = m_CCharacter.GetAIComponent().GetSenses().GetShootingMissedDirection(dirToTarget);
            targetPos = origin + dirToTarget * dist;
        }

        //Bullets
        for (int i = 0; i < shots_to_fire; i++) {

            yield return new WaitForSeconds(0.1f);

            // Only the first bullet carries damage; with 3 bullets and dmg 40 they carry 40, 0 and
            // 0.
            if (i > 0) dmg = 0;

            CShooting.ShootBulletAI(m_CCharacter, selected_enemy, targetPos, does_hit, dmg, i, is_crit);
        }
		
		//Wait until animation has finished
        yield return animCoroutine;

		
        CCameraManager.GetStrategyCamera().RemoveCharFromCollisionIgnoreList(m_CCharacter);
        CCameraManager.GetStrategyCamera().RemoveCharFromCollisionIgnoreList(selected_enemy);

        if (!m_CCharacter.HasHandgun()) {
            m_CCharacter.GetAnimationComponent().EnableSpineShootingCorrection(false);
        }

        if (m_CCharacter.IsTerrorist()) { CSelectionRings.ToggleActiveSelection(null); }
    }

    /// <summary>
    /// Returns true if bonus hit takes place
    /// </summary>
    private bool HitsOnBonusChance(float calculatedProb) {

        bool bigHit = false;

        //Don't do any checks if prob is not high
        if ( calculatedProb >= 0.75 && m_LastMissedShotProb > 0.75f ){
            bigHit = ( Random.value < calculatedProb ) ? true : false;
        }

        //Remember last missed if not big hit
        if (!bigHit) m_LastMissedShotProb = calculatedProb;
        else m_LastMissedShotProb = -1;

        return bigHit;
    }
}
