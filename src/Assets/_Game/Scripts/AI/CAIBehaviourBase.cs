using UnityEngine;


/// <summary>
/// Tuning values for one AI type. Each concrete type is a lazily created singleton.
/// </summary>
public abstract class CAIBehaviourBase
{
	//----------------------------------------------------------------------------
	// Static
	//----------------------------------------------------------------------------
	public static CAIBehaviourBase GetInstance(EAIBehaviourType type)
	{
		// Stays null for any type other than NORMAL or SMART, so callers receive null then.
		CAIBehaviourBase instance = null;

		switch (type)
		{
			case EAIBehaviourType.NORMAL:
			{
				instance = CAIBehaviourNormal.GetInstance();
				break;
			}

			case EAIBehaviourType.SMART:
			{
				instance = CAIBehaviourSmart.GetInstance();
				break;
			}
		}

		return instance;
	}


	//----------------------------------------------------------------------------
	public abstract float GetMaxEnemyDistance();				// normal distance an AI wants to keep fromm an enemy
	public abstract float GetMinEnemyDistance();				// normal distance an AI wants to keep fromm an enemy
	public abstract float GetMinEnemyDistanceDirectPath();		// normal distance an AI wants to keep fromm an enemy
	public abstract float GetMaxShootingAwareDistance();		// max distance from which shots affect chosen move destination tactics
	public abstract float GetMaxExplosionAwareDistance();		// max distance from which explosions affect chosen move destination tactics
	/// <summary>
	/// Target selection settings: a distance and flags that say which enemy events count when
	/// picking a target.
	/// </summary>
	public abstract float GetTargetSelectionCriticalDistance();
	public abstract bool GetTargetSelectionShotAtMe();
	public abstract bool GetTargetSelectionIShotAt();
	public abstract bool GetTargetSelectionShotFriend();
	public abstract bool GetTargetSelectionLowHP();
	public abstract bool GetTargetSelectionStabbedAtMe();
	public abstract float GetTargetShootMinimalProbability();   // If AI's probabilty to hit it's target is less then this value AI does not shoot at that target
	public abstract float GetVisibilityAggroSpread();
	public abstract float GetKnifeAttackDodgeProbability();
	public abstract float GetMaxEnemyAttackDangerDifference();
	public abstract float GetCoverOnMoveProbability();
	public abstract int GetMaxShootsOnMeForCoverChange();
	public abstract float GetCoverProbabilityOnFirstOverwatch();
}
