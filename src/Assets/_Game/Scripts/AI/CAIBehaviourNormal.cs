/*
 * Supplies the tuning values for the NORMAL AI behaviour type as a lazily created singleton, which
 * CAIBehaviourBase.GetInstance returns. Every override returns a fixed constant, so the one shared
 * instance has no state and gives the same values to every character of this type. Compared with
 * the SMART set, it keeps a shorter minimum enemy distance (7 and 12 against 10 and 15), reacts to
 * shots and explosions from half as far, and accepts a lower minimum hit probability.
 */
using UnityEngine;


public class CAIBehaviourNormal : CAIBehaviourBase
{
	//----------------------------------------------------------------------------
	// Members
	//----------------------------------------------------------------------------
	private static CAIBehaviourNormal s_Instance = null;


	//----------------------------------------------------------------------------
	// Construction
	//----------------------------------------------------------------------------
	private CAIBehaviourNormal()
	{ }


	//----------------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------------
	public static CAIBehaviourNormal GetInstance()
	{
		// Created on the first request and then reused for every later caller.
		if (s_Instance == null)
			s_Instance = new CAIBehaviourNormal();

		return s_Instance;
	}

	public override float GetMaxEnemyDistance()
	{
		return 26f;
	}

	public override float GetMinEnemyDistance()
	{
		return 7f;
	}

	public override float GetMinEnemyDistanceDirectPath()
	{
		return 12f;
	}

	public override float GetMaxShootingAwareDistance()
	{
		return 25f;
	}

	public override float GetMaxExplosionAwareDistance()
	{
		return 40f;
	}

	public override float GetTargetSelectionCriticalDistance()
	{
		return 5f;
	}

	public override bool GetTargetSelectionShotAtMe()
	{
		return true;
	}

	public override bool GetTargetSelectionIShotAt()
	{
		return true;
	}

	public override bool GetTargetSelectionShotFriend()
	{
		// SMART returns false here, while low HP is enabled there and disabled here.
		return true;
	}

	public override bool GetTargetSelectionLowHP()
	{
		return false;
	}

	public override bool GetTargetSelectionStabbedAtMe()
	{
		return true;
	}

	public override float GetTargetShootMinimalProbability()
	{
		return 0.1f;
	}

	public override float GetVisibilityAggroSpread()
	{
		return 5f;
	}

	public override float GetKnifeAttackDodgeProbability()
	{
		return 0.1f;
	}

	public override float GetMaxEnemyAttackDangerDifference()
	{
		return 0.5f;
	}

	public override float GetCoverOnMoveProbability()
	{
		// SMART uses 0.25 here, so NORMAL takes this option three times as often.
		return 0.75f;
	}

	public override int GetMaxShootsOnMeForCoverChange()
	{
		return 2;
	}

	public override float GetCoverProbabilityOnFirstOverwatch()
	{
		return 0.5f;
	}
}
