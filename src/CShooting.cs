/*
 * Plays out one AI shot: sound, a ray from the weapon nozzle to the aim point, shot statistics,
 * then the visible result on the target. ShootBulletAI decides how far the tracer travels and
 * whether it stops on level geometry, then passes that to Shoot. Shoot delays hit effects and
 * damage by the bullet's travel time and records the shot time in shared static state. A debug
 * flag for never hitting can be read here, and it can only be changed in debug builds.
 */
using UnityEngine;

/// <summary>
/// Script contain all shooting mechanics, which controls processes of character hitting target. Controls shooting and hitting sound, update HP in case of target was shooted.
/// </summary>
public class CShooting : MonoBehaviour 
{
	private static bool s_DbgNeverHit = false;
    private static float s_LastShotFiredTime = 0f;

    public static void ResetStaticVars()
    {
        // Only the shot time is cleared; the debug flag keeps its value.
        s_LastShotFiredTime = 0f;
    }

	public static void ShootBulletAI( CCharacter shooter , CCharacter target , Vector3 shootPos , bool doesHit , int dmgCaused, int idxInRound, bool isCrit )
	{
		CSingleShotAudio.Play( shooter );
		
		Vector3 nozzlePos = shooter.GetWeaponManagerComponent().GetWeaponNozzlePos();

		Vector3 rayDirection = ( shootPos - nozzlePos ).normalized;
		
		//raycast      
		float distance = Vector3.Distance(nozzlePos, shootPos);
		
		bool hitsLevel = false;
		
		if( !doesHit )
		{
			RaycastHit raycastHit;	

			// On a miss, the ray is cast along the aim direction up to ten times the aim distance
			// to find what the stray bullet strikes.
			if( CTools.Raycast(nozzlePos , rayDirection , out raycastHit , distance* 10.0f, 2 , null, "" ) == true )
			{
				distance = Vector3.Distance( nozzlePos , raycastHit.point );				
				
                // A surface within 3 units of the target ends the tracer there. Otherwise the
                // distance is stretched tenfold so the trail flies past; for example, a wall hit 8
                // units out but far from the target gives a distance of 80.
                if (target && Vector3.Distance(raycastHit.point, target.transform.position) < 3.0f)
                {
                    hitsLevel = true;
                }
                else
                {
                    hitsLevel = false;
                    distance *= 10.0f;
                }
			}
			else
			{
				distance *= 10.0f;
			}
		}
        
        // Stats are counted only for the first bullet of a round, so a multi-bullet round adds one
        // shot and at most one hit.
        if (idxInRound == 0) //Statistics calculation
        {
            if (dmgCaused > 0)
            {
                if (target.GetCharType() == ECharType.TERRORIST)
                {
                    CStats.AdjValue(EStats.TERRORISTS_TIMES_HIT, 1);
                }
                else if (target.GetCharType() == ECharType.OPERATOR)
                {
                    CStats.AdjValue(EStats.OPERATORS_TIMES_HIT, 1);
                }
            }

            if (shooter.GetCharType() == ECharType.TERRORIST)
            {
                CStats.AdjValue(EStats.TERRORISTS_TIMES_FIRED, 1);
            }
            else if (shooter.GetCharType() == ECharType.OPERATOR)
            {
                CStats.AdjValue(EStats.OPERATORS_TIMES_FIRED, 1);

                if (shooter.GetWeaponManagerComponent().GetWeaponType() == EWeaponType.SHOTGUN)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.SHOTGUN_LOVER);
                }
                else if (shooter.GetWeaponManagerComponent().GetWeaponType() == EWeaponType.SNIPER_RIFLE)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.SNIPER_LOVER);
                }
            }
        }

		Shoot( nozzlePos , rayDirection , distance , shooter , target , dmgCaused , doesHit , isCrit, hitsLevel);
	}

    private static void Shoot( Vector3 origin , Vector3 direction , float distance , CCharacter shooter , CCharacter target_char , int dmgCaused , bool doesHit , bool isCrit, bool hitsLevel = false )
    {
        Vector3 targetPos = target_char.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST);

        // A zero chest position aborts the shot: there are no effects or damage, and the last shot
        // time stays unchanged.
        if (targetPos == Vector3.zero)
        {
            return;   
        }

        s_LastShotFiredTime = Time.time;
        
        float visHitStrength = CCombatMath.AdjustVisHitStrengthForDistance(shooter.GetWeaponManagerComponent().GetWeaponHitStrength(), origin, targetPos);
        target_char.SetTerminalHitInfo(target_char.GetChestRigidBody(), direction.normalized, visHitStrength);

        shooter.GetAnimationComponent().ShowShootJerk();

        float bulletSpeed = shooter.GetWeaponManagerComponent().GetBulletSpeed();
        // This is the bullet's travel time; for example, 20 units at speed 100 delays the hit
        // effect and damage by 0.2 seconds so they match the trail.
        float effectDelay = distance / bulletSpeed;

        if (!doesHit)
        {
            CGUIFlyOutText.CreateFlyOutText(target_char, CText.GetText("ACTION_MISSED"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1f);
        }
        else if (dmgCaused > 0)
        {
            // A hit that causes no damage shows neither the missed text nor this effect.
            CEffectBulletHit.CreateBulletHitEffect(target_char.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST), direction, CEffectBulletHit.EHitType.BODY_HIT, effectDelay);
            target_char.Hit(dmgCaused, shooter.gameObject, effectDelay, direction, isCrit, EHitDamageType.SHOT);
        }

        if (shooter.GetWeaponManagerComponent().ShowsBulletTrail())
        {
            // The trail starts 0.15 units ahead of the nozzle along the shot direction.
            CShootTrailMoving.CreateShootTrail(origin + direction.normalized * 0.15f, direction, distance, bulletSpeed, hitsLevel);
        }
    }

    /// <summary>
    /// Never hit debug mode.
    /// </summary>
    public static bool GetDbgNeverHit()
	{
		return s_DbgNeverHit;
	}

	public static void SetDbgNeverHit( bool state )
	{
		if( Debug.isDebugBuild == true )
		{		
			s_DbgNeverHit = state;
		}		
	}

    /// <summary>
    /// Get last shot time. 
    /// </summary>
    public static float GetAnyLastShotTime()
    {
        return s_LastShotFiredTime;
    }
}
