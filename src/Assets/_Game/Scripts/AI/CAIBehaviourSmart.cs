/*
 * Supplies the tuning values for the SMART AI behaviour type, using the same lazily created
 * singleton pattern as the NORMAL set. Each override returns a constant, so one stateless instance
 * serves every character of this type. Against NORMAL it keeps enemies farther away and doubles
 * the shooting and explosion awareness ranges. It drops shots at friends and adds low HP as target
 * selection criteria, needs a 0.2 minimum hit probability, and halves the allowed enemy attack
 * danger difference.
 */
using UnityEngine;


public class CAIBehaviourSmart : CAIBehaviourBase
{
	//----------------------------------------------------------------------------
	// Members
	//----------------------------------------------------------------------------
	private static CAIBehaviourSmart s_Instance = null;


	//----------------------------------------------------------------------------
	// Construction
	//----------------------------------------------------------------------------
	private CAIBehaviourSmart()
	{ }


	//----------------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------------
	public static CAIBehaviourSmart GetInstance()
	{
		// Built on first use and shared afterwards.
		if (s_Instance == null)
			s_Instance = new CAIBehaviourSmart();

		return s_Instance;
	}

	public override float GetMaxEnemyDistance()
	{
		return 26f;
	}

	public override float GetMinEnemyDistance()
	{
		return 10f;
	}

	public override float GetMinEnemyDistanceDirectPath()
	{
		return 15f;
	}

	public override float GetMaxShootingAwareDistance()
	{
		return 50f;
	}

	public override float GetMaxExplosionAwareDistance()
	{
		return 80f;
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
		return false;
	}

	public override bool GetTargetSelectionLowHP()
	{
		return true;
	}

	public override bool GetTargetSelectionStabbedAtMe()
	{
		return true;
	}

	public override float GetTargetShootMinimalProbability()
	{
		return 0.2f;
	}

	public override float GetVisibilityAggroSpread()
	{
		return 10f;
	}

	public override float GetKnifeAttackDodgeProbability()
	{
		return 0.1f;
	}

	public override float GetMaxEnemyAttackDangerDifference()
	{
		return 0.25f;
	}

	public override float GetCoverOnMoveProbability()
	{
		return 0.25f;
	}

	public override int GetMaxShootsOnMeForCoverChange()
	{
		// One more than the NORMAL set allows.
		return 3;
	}

	public override float GetCoverProbabilityOnFirstOverwatch()
	{
		return 0.5f;
	}
}
