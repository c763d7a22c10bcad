/*
 * Applies one explosion to every character in the scene. Characters inside the type's radius, plus
 * an optional extension, are affected only if they are not dead, sleeping or incapacitated and not
 * fully behind cover. A flashbang shakes them, and every other type damages them with a cubic
 * falloff. GetBaseExplosionRadius supplies the base radius, and SimulateExplosion counts the
 * terrorists reached and killed so it can trigger multi-hit and multi-kill achievements after the
 * loop.
 */
using UnityEngine;
using System;

public class CAreaDamage : MonoBehaviour
{
	public enum EExplosionType
	{
		FRAG_GRENADE    = 0,
		BASIC_MINE      = 1,
		REMOTE_MINE     = 2,
		FLASHBANG       = 3,
		MORTAR_SHELL    = 4,
	}

	public static void SimulateExplosion( Vector3 origin, CAreaDamage.EExplosionType explosion_type, float areaExtension = 0.0f )
	{

		int terroristCount = 0, terroristHitCount = 0;
		// This scale is multiplied by damageQuote and passed to SetTerminalHitInfo; the start
		// value of 1.0 remains only for a value outside the listed cases.
		float critChance = 1.0f;
		switch (explosion_type)
		{
		case CAreaDamage.EExplosionType.FRAG_GRENADE:
			critChance = 8.5f;
			break;
		case CAreaDamage.EExplosionType.FLASHBANG:
			critChance = 8.5f;
			break;
		case CAreaDamage.EExplosionType.BASIC_MINE:
		case CAreaDamage.EExplosionType.REMOTE_MINE:
			critChance = 10.0f;
			break;						
		case CAreaDamage.EExplosionType.MORTAR_SHELL:
			critChance = 20.0f;
			break;

		}

		// areaExtension is simply added to the base radius, so a negative value shrinks the blast.
		float radius = GetBaseExplosionRadius( explosion_type ) + areaExtension;
		uint layermaskCover = CPhysicalLayers.LayerToUInt( CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR );

		CCharacter[] terrorists = (FindObjectsOfType(typeof(CCharacter)) as CCharacter[]);
		foreach(CCharacter terrorist in terrorists)
		{

			float distance = Vector3.Distance(terrorist.transform.position, origin);
			// The comparison is strict, so a character exactly at the radius is skipped, and every
			// character kept has distance/radius below 1, which keeps damageQuote positive for a
			// positive radius.
			if (distance >= radius)
				continue;

			ECharStates cstate = terrorist.GetCurrState();
			if (cstate == ECharStates.DEAD || cstate == ECharStates.SLEEPING || cstate == ECharStates.INCAPACITATED)
				continue;

			Vector3 posNeck = terrorist.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST);
			Vector3 posHead = terrorist.GetBodyTargetPosition(ECharBodyTargetTypes.HEAD);

			//check direct line of sight to terrorist
			Vector3 directionToCenter = (posNeck - origin).normalized, // (normalized direction from origin to neck of collider)
					directionToHead   = (posHead - origin).normalized; // (normalized direction from origin to head of collider)

			RaycastHit hit;
			bool hitNeck = CTools.Raycast(origin, directionToCenter, out hit, Vector3.Distance(origin, posNeck), layermaskCover),
				 hitHead = CTools.Raycast( origin, directionToHead, out hit, Vector3.Distance(origin, posHead), layermaskCover );

			// Both rays test only the cover layer, and a character is spared only when the chest
			// and head rays are both blocked, so a visible head alone is enough to be hit.
			if (hitNeck && hitHead)
				continue;

			Rigidbody terrRigidBody = terrorist.transform.Find("Hips/Spine/Spine1/Spine2").gameObject.GetComponent<Rigidbody>();
			// Falls off cubically from 1 at the centre towards 0 at the edge; for example, a frag
			// grenade (radius 5) at distance 2.5 gives 1 - 0.5^3 = 0.875, so Hit receives
			// (int)(150*0.875) = 131.
			float damageQuote = 1.0f - (float)Math.Pow(distance / radius, 3);

			if (Cheat.AreSuperExplosionsActive())
					damageQuote = 1.0f;
            
			Vector3 hitDirection = (terrorist.transform.position - origin).normalized;
         
			bool killed = false;
			// is it a flashbang?..
			if (explosion_type == CAreaDamage.EExplosionType.FLASHBANG)
			{
				// Flashbangs never call Hit, so killed stays false and they can never add to
				// terroristHitCount.
				terrorist.GetStateManagerComponent().InitShakenState();		       
				CGUIFlyOutText.CreateFlyOutText( terrorist, CText.GetText("CHAR_DISORIENTED"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f );
			}
			else
			{
				terrorist.SetTerminalHitInfo( terrRigidBody, hitDirection, critChance * damageQuote );

				// Both mine types and grenades use a base of 150 and mortar shells use 120; the
				// damage type passed tells Hit which explosion caused the damage.
				if (explosion_type == CAreaDamage.EExplosionType.BASIC_MINE)
				{
					killed = terrorist.Hit( (int)(150.0f*damageQuote), null, directionToCenter, false, EHitDamageType.MINE_EXPLOSION);
				}
				else if (explosion_type == CAreaDamage.EExplosionType.REMOTE_MINE)
				{
					killed = terrorist.Hit( (int)(150.0f*damageQuote), null, directionToCenter, false, EHitDamageType.REMOTE_MINE_EXPLOSION );
				}
				else if (explosion_type == CAreaDamage.EExplosionType.MORTAR_SHELL)
				{
					killed = terrorist.Hit( (int)(120.0f*damageQuote), null, directionToCenter, false, EHitDamageType.MORTAR_SHELL );
				}
				else
				{
					killed = terrorist.Hit( (int)(150.0f*damageQuote), null, directionToCenter, false, EHitDamageType.GRENADE_EXPLOSION );
				}
			}

			Debug.Log("AreaDamage: character hit: " + terrorist.ToString() + (!killed ? string.Empty : " (killed)") );

			// terroristCount counts every terrorist the blast reached, killed or not, while
			// terroristHitCount counts only those that Hit reported as killed.
			if (terrorist.GetCharType() == ECharType.TERRORIST)
			{
				terroristCount++;
				if (killed)
					terroristHitCount++;
			}
		}

		if (terroristCount >= 2 && explosion_type == CAreaDamage.EExplosionType.FLASHBANG)
			CAchievements.AchievementEventActivated( CAchievements.EAchievement.MULTIHIT_FLASH );

		// Only frag grenades and basic mines have multi-kill achievements here; remote mine and
		// mortar kills are counted but trigger nothing.
		if (terroristHitCount >= 2)
		{
			if (explosion_type == CAreaDamage.EExplosionType.FRAG_GRENADE)
				CAchievements.AchievementEventActivated( CAchievements.EAchievement.MULTIKILL_GRENADE );
			else if (explosion_type == CAreaDamage.EExplosionType.BASIC_MINE)
				CAchievements.AchievementEventActivated( CAchievements.EAchievement.MULTIKILL_MINE );
		}
	}

	public static float GetBaseExplosionRadius( CAreaDamage.EExplosionType explosionType )
	{
		// REMOTE_MINE has no case and falls through to the 8.0 default, the same radius as a basic
		// mine.
		switch (explosionType)
		{
		case CAreaDamage.EExplosionType.BASIC_MINE:
			return 8.0f;
		case CAreaDamage.EExplosionType.FLASHBANG:
			return 8.0f;
		case CAreaDamage.EExplosionType.FRAG_GRENADE:
			return 5.0f;
		case CAreaDamage.EExplosionType.MORTAR_SHELL:
			return 6.0f;

		}

		// defaulted
		return 8.0f;
	}
}
