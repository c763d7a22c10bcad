/*
 * Works out combat outcomes for shots and knife attacks: the chance that an attack lands, whether
 * a single roll hits, and how much damage a hit deals. GetAbilityProb builds a hit chance from
 * distance, cover, stance, aiming mode, skill, silencer, smoke and shaken state, then clamps it.
 * DoestHit rolls against that chance and keeps a static counter that raises non-veteran operators'
 * odds after repeated misses. GetHitDamage rolls base damage, scales it by aiming mode, a distance
 * table and silencer, rolls a critical hit, and applies difficulty multipliers. All members are
 * static, so calls need no instance, and the only shared state is the static fields below.
 */
using UnityEngine;

public class CCombatMath : MonoBehaviour 
{
    //skill bonus
    private const float c_AimingSkillPistolStep = 0.002f;
    /// <summary>
    /// Every aiming step is 0.002 per skill point, so a skill of 50 adds 0.1 to an operator's hit
    /// chance through GetAimingBonusBySkill.
    /// </summary>
    private const float c_AimingSkillShotgunStep = 0.002f;
    private const float c_AimingSkillRifleStep = 0.002f;
    private const float c_AimingSkillLMGStep = 0.002f;
    private const float c_AimingSkillSniperStep = 0.002f;

    //critical hit
    private const float c_CriticalHitPistol = 0.05f;
    /// <summary>
    /// Every weapon starts at a 0.05 critical chance and gains 0.0025 per skill point, so a skill
    /// of 40 gives 0.05 + 0.1 = 0.15.
    /// </summary>
    private const float c_CriticalHitShotgun = 0.05f;
    private const float c_CriticalHitRifle = 0.05f;
    private const float c_CriticalHitLMG = 0.05f;
    private const float c_CriticalHitSniper = 0.05f;
    private const float c_CriticalSkillPistolStep = 0.0025f;
    private const float c_CriticalSkillShotgunStep = 0.0025f;
    private const float c_CriticalSkillRifleStep = 0.0025f;
    private const float c_CriticalSkillLMGStep = 0.0025f;
    private const float c_CriticalSkillSniperStep = 0.0025f;

    //silencer correction
    private const float c_AimSilencerCorrection = -0.2f; // 20%
    /// <summary>
    /// The aim correction is added in GetAbilityProb, while the damage multiplier and the critical
    /// correction are applied in GetHitDamage. A critical total pushed below zero by the -0.7 can
    /// never crit, because the roll is never below zero.
    /// </summary>
    private const float c_DamageSilencerMulti = 0.7f;
    private const float c_CriticalSilencerCorrection = -0.7f; // 70%

    /// <summary>
    /// Knife damage bounds are inclusive, because GetHitDamage adds 1 to the exclusive upper bound
    /// of the integer Random.Range. The minimum values are also reused as the veteran-mode bounds
    /// for shot damage.
    /// </summary>
    private const float c_KnifeAttackBaseHitChance = 0.6f;
    private const float c_KnifeAttackStealthHitChance = 1.0f;
    private const float c_KnifeAttackSkillHitStep = 0.001f;
    private const int	c_BaseKnifeDamageBackMin = 100;
    private const int	c_BaseKnifeDamageBackMax = 130;
    private const int	c_BaseKnifeDamageMin = 50;
	private const int	c_BaseKnifeDamageMax = 120;
    private const float c_CriticalHitKnife = 0.05f;

    private const float c_CriticalSkillKnifeStep = 0.0025f;
    /// <summary>
    /// The shaken value is also returned as the aiming bonus for SMART AI attackers in
    /// GetAimingBonusByEnemyType.
    /// </summary>
    private const float c_AttackingThroughSmokeAdjust = 0.5f; // 50%
    private const float c_AttackerShakenAdjust = 0.15f; // 15%

    /// <summary>
    /// Gates the Debug.Log output in GetAbilityProb and DoestHit. While it is false, the calcString
    /// text built there is never printed.
    /// </summary>
    private static bool s_showMathInConsole = false;
    /// <summary>
    /// One counter is shared by all operators, not kept per character. Only DoestHit raises it or
    /// resets it.
    /// </summary>
    private static float s_TimesOperatorsMissedInRow = 0.0f;

    //recourses
    private static readonly float c_RecourseCoverGoodOperator = -0.6f;
    /// <summary>
    /// These negative values are added when the attacker's senses report great cover on the target.
    /// The "Good" variants are chosen when the target is standing, and the plain ones when it is
    /// not.
    /// </summary>
    private static readonly float c_RecourseCoverGoodTerrorist = -0.3f;
    private static readonly float c_RecourseCoverOperator = -0.4f;
    private static readonly float c_RecourseCoverTerrorist = -0.2f;
    private static readonly float c_RecourseExtraCover = -0.5f;
    private static readonly float c_RecourseCoverVeteranMode = -0.4f;
    private static readonly float c_RecourseCoverGoodVeteranMode = -0.6f;

    //hit distances
    private static readonly float c_MaxHitDistDefault = 40f;
    /// <summary>
    /// Beyond these distances a shot has zero hit chance. Below them the base chance falls
    /// linearly, from 1 at point blank to 0 at the limit.
    /// </summary>
    private static readonly float c_MaxHitDistSniper = 60f;
    private static readonly float c_MaxHitDistShotgun = 35f;
    private static readonly float c_MaxHitDistPistol = 20f;

    //shooting distances in meters (note: the last value also serves as delimiter)
    private static readonly float[] c_DistanceBorders = { 3f, 7f, 11f, 16f, 20f };

    //shooting damage multipliers for different distances
    private static readonly float[] c_DamagePistolMulti =   { 1.0f, 1.0f, 1.0f, 1.0f,  1.0f };
    /// <summary>
    /// Each row holds one multiplier per column of c_DistanceBorders, so every row must keep that
    /// array's length. Those borders are scaled by the attacker's spot range divided by 20 before
    /// any comparison.
    /// </summary>
    private static readonly float[] c_DamageShotgunMulti =  { 4.0f, 3.0f, 2.0f, 0.5f,  0.33f};
    private static readonly float[] c_DamageRifleMulti =    { 2.0f, 1.5f, 1.0f, 1.0f,  1.0f };
    private static readonly float[] c_DamageLMGMulti =      { 2.0f, 2.0f, 1.0f, 0.5f,  0.5f };
    private static readonly float[] c_DamageSniperMulti =   { 1.0f, 1.0f, 1.5f, 2.0f,  2.0f };
    
    /// <summary>
    /// Written only at the end of GetAbilityProb. The early returns of 0 in that method leave it
    /// holding the previous value.
    /// </summary>
    public static float s_LastCalculatedActionProb = 0f;

    /// <summary>
    /// Returns how much damage an attacker will deal to a target.
    /// </summary>
    /// <param name="ability">The type of ability used.</param>
    /// <param name="attacker">The character attacking.</param>
    /// <param name="target">The character being attacked.</param>
    /// <param name="isCrit">Outs whether the hit was critical.</param>
    /// <returns>Returns the damage done to the target.</returns>
    public static int GetHitDamage(EAbilities ability, CCharacter attacker, CCharacter target, out bool isCrit)
    {
        // Base damage is rolled for the ability and then scaled step by step. Each step casts to
        // int, so fractions are truncated as they appear, not once at the end.
        int damage = 0;
        float critProb = 0f;
        isCrit = false;

        float distance = Vector3.Distance(attacker.transform.position, target.transform.position);

        switch (ability)
        {
            case EAbilities.AIMED_SHOT:
            case EAbilities.BASIC_SHOT:
                EWeaponType weaponType = attacker.GetWeaponManagerComponent().GetWeaponType();
                // The column comes from the attacker's spot range, the square root of its squared
                // maximum, not from the weapon's hit distance.
                int columnIndex = GetAimingTableColumnByDistance(distance, Mathf.Sqrt(attacker.GetSensesComponent().GetMaxSpotDistSqr()));
                bool silencerAttached = attacker.GetWeaponManagerComponent().HasSilencerAttached();
                int skill = GetShootingSkill(attacker, weaponType);

                critProb = GetBaseCriticalHit(weaponType);
                critProb += GetCriticalBonusBySkill(skill, weaponType);

                // Normal mode rolls 30 to 80 inclusive, while veteran mode borrows the knife
                // constants and rolls 50 to 100. The +1 is there because the integer Random.Range
                // excludes its maximum.
                int deltaGun = !CLevelInit.IsVeteranModeEnabled() ? 30 : c_BaseKnifeDamageMin;
                int deltaGMax = !CLevelInit.IsVeteranModeEnabled() ? 80 : c_BaseKnifeDamageBackMin;
                damage = Random.Range(deltaGun, deltaGMax + 1);

                // Only aimed shots get a bonus here, and a sniper rifle gets none.
                if (ability == EAbilities.AIMED_SHOT)
                {
                    if (weaponType == EWeaponType.SHOTGUN || weaponType == EWeaponType.LIGHT_MACHINE_GUN)
                    {
                        damage = (int)(damage * 1.4f);
                    }
                    else if (weaponType == EWeaponType.PISTOL || weaponType == EWeaponType.ASSAULT_RIFLE)
                    {
                        damage = (int)(damage * 1.2f);
                    }
                }

                // Example: a normal-mode aimed rifle shot rolls 60, which becomes 72 after the 1.2
                // bonus. At column 0 the 2.0 multiplier makes it 144, and a silencer then
                // truncates it to 100.
                damage = (int)(damage * GetDamageMultiplier(columnIndex, weaponType));

                if(silencerAttached)
                {
                    // With a silencer, critProb drops by 0.7. At skill 40 the total is 0.15 - 0.7,
                    // which is negative, so no crit can happen.
                    critProb += c_CriticalSilencerCorrection;
                    damage = (int)(damage*c_DamageSilencerMulti);
                }
                break;

            case EAbilities.KNIFE_ATTACK:
                Vector3 normTargetDir = (target.transform.position - attacker.transform.position).normalized;
                Vector3 normTargetForward = target.transform.forward;
                // Both vectors have unit length, so a dot product above 0.5 means the target faces
                // within 60 degrees of the direction from attacker to target. In other words, the
                // attacker stands behind it.
                bool attackFromBack = Vector3.Dot(normTargetDir, normTargetForward) > 0.5;
                if (attackFromBack)
                {
                    if (!target.IsAwareOfEnemy())
                    {
                        // An unaware target from behind takes its current HP plus one. The crit
                        // and difficulty multipliers below can still scale that number.
                        damage = (int)target.GetCharDataComponent().GetHP() + 1;
                    }
                    else
                    {
						damage = Random.Range(c_BaseKnifeDamageBackMin, c_BaseKnifeDamageBackMax+1);
                    }
                }
                else
                {
                    damage = Random.Range(c_BaseKnifeDamageMin, c_BaseKnifeDamageMax+1);
                }
                
                // A knife crit depends only on the base 0.05 and close combat skill, never on
                // weapon or silencer.
                critProb = c_CriticalHitKnife;
                critProb += GetCloseCombatCritProbModifier(attacker.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.CLOSE_COMBAT));
                break;

            default:
                break;
        }

        // The float Random.Range includes both 0 and 1. Because the test is <=, a negative
        // critProb never crits.
        if (Random.Range(0f, 1) <= critProb)
        {
            damage *= 2;
            isCrit = true;
        }

        // When an operator hits an operator, both factors apply in this order, each with its own
        // truncation.
        if(target.GetCharType() == ECharType.OPERATOR)
            damage =  (int) ((float)damage * CDifficultySettings.GetOperatorHitMultiplyFactor());

        if (attacker.GetCharType() == ECharType.OPERATOR)
            damage = (int)((float)damage * CDifficultySettings.GetOperatorAttackDmgMultiplyFactor());

        return damage;
    }

    /// <summary>
    /// Calculates the chance an attacker will hit a target.
    /// </summary>
    /// <param name="ability">The ability used.</param>
    /// <param name="attacker">The attacking character.</param>
    /// <param name="target">The character being attacked.</param>
    /// <returns>The change of hitting.</returns>
    public static float GetAbilityProb(EAbilities ability, CCharacter attacker, CCharacter target)
    {
        // This text is only assembled for the optional console log, and it never affects the
        // result.
        string calcString = string.Empty;
        float hitProb = 0.0f;

        Vector3 targetPos = target.transform.position;
        float distance = Vector3.Distance(attacker.transform.position, targetPos);

        bool targetHasGreatCover = attacker.GetSensesComponent().HasTargetGreatCover(target);
        bool targetInExtraCover = target.GetStateManagerComponent().GetCurrentSpecialState() == ESpecialStates.EXTRA_COVER;
        bool attackingThroughSmoke = CTools.IsSmokeBetweenChars(attacker, target);
        bool attackerIsShaken = attacker.GetStateManagerComponent().IsShaken();
        bool silencerAttached = attacker.GetWeaponManagerComponent().HasSilencerAttached();
        // Any state other than standing counts as lying.
        bool targetIsLying = !target.GetMovementComponent().IsStanding();

        switch (ability)
        {
            case EAbilities.AIMED_SHOT:
            case EAbilities.BASIC_SHOT:
                EWeaponType weaponType = attacker.GetWeaponManagerComponent().GetWeaponType();
                int skill = GetShootingSkill(attacker, weaponType);

                float maxHitDist = GetMaxHitDist(weaponType);
                // Example: a pistol at 25 m exceeds its 20 m limit and returns 0 at once.
                if(distance > maxHitDist)
                    return 0f;

                // initial prob
                hitProb = 1f - distance / maxHitDist;

                float coverQuality = attacker.GetSensesComponent().GetCoverQualityForTarget(target);
                hitProb -= coverQuality;

                // A chance already at or below zero returns 0 before any bonus is added, so aiming
                // or skill cannot save it.
                if(hitProb <= 0.0f)
                    return 0f;

                if(targetHasGreatCover)
                {
                    // Standing targets in great cover take the larger penalty. In normal mode an
                    // operator target gets a larger penalty than a terrorist.
                    float recourse = 0.0f;
                    if( !CLevelInit.IsVeteranModeEnabled() )
                    {
                        if(target.GetCharType() == ECharType.OPERATOR)
                        {
                            if(targetIsLying)
                                recourse = c_RecourseCoverOperator; //-40%
                            else
                                recourse = c_RecourseCoverGoodOperator; //-60%
                        }
                        else
                        {
                            if(targetIsLying)
                                recourse = c_RecourseCoverTerrorist; //-20%
                            else
                                recourse = c_RecourseCoverGoodTerrorist; //-30%
                        }
                    }
                    else
                    {
                         if(targetIsLying)
                            recourse = c_RecourseCoverVeteranMode; //-40%
                        else
                            recourse = c_RecourseCoverGoodVeteranMode; //-60%
                    }

                    hitProb += recourse;
                    calcString += ", cover recourse (" + recourse*100f + ")";
                }

                // calculate recourse if attacker hitted target from cover or extracover
                if(targetInExtraCover)
                {
                    // Extra cover counts only if the target also has some cover, either a positive
                    // cover quality or great cover.
                    if(coverQuality > 0f || targetHasGreatCover)
                    {
                        hitProb += c_RecourseExtraCover; //-50%
                        // The multiply happens after the subtraction. Example: 0.8 falls to 0.3
                        // and then to 0.27.
                        if (!CLevelInit.IsVeteranModeEnabled() && target.IsOperator())
							hitProb *= 0.9f;
						calcString += ", defence recourse (" + c_RecourseExtraCover*100f + ")";
                    }
                }

                // This is the last zero exit. Later penalties can drive the value negative, but
                // the clamp below lifts it to at least 0.05.
                if(hitProb <= 0.0f)
                    return 0f;

                // aim with ability AIMED_SHOT
                if(ability == EAbilities.AIMED_SHOT)
                {
                    // For a sniper rifle, aimed and basic shots differ by 0.5, since one adds 0.25
                    // and the other subtracts 0.25.
                    if(weaponType == EWeaponType.SNIPER_RIFLE)
                    {	
						//recalculate delta for visual
                        hitProb += 0.25f; //+25%
                    }
                    else if(weaponType == EWeaponType.SHOTGUN)
                    {
						//recalculate delta for visual
                        hitProb += 0.10f; //+10%
                    }
                    else
                    {
						//recalculate delta for visual
                        hitProb += 0.20f; //+20%
                    }
                }
                else
                {
                    // sniper rifle has +25% skill bonus when using its scope function, while it has -25% penalty when not using it
                    
					if(weaponType == EWeaponType.SNIPER_RIFLE)
                    {
						//recalculate delta for visual
                        hitProb -= 0.25f; //-25%
                    }
                }

                // attacker has skill
                if(attacker.IsOperator())
                {
                    // Example: an operator with rifle skill 50 gains 50 × 0.002 = 0.1.
                    hitProb += GetAimingBonusBySkill(skill, weaponType);
                    calcString += ", skill bonus (" + GetAimingBonusBySkill(skill, weaponType)*100f + ")";
                }
                else // attacker - AI
                { 
                    // AI attackers get no weapon-skill bonus. Only the SMART behaviour type adds
                    // 0.15.
                    hitProb += GetAimingBonusByEnemyType(attacker.GetAIComponent().m_AIBehaviourType);
                    calcString += ", skill bonus (" + GetAimingBonusByEnemyType(attacker.GetAIComponent().m_AIBehaviourType)*100f + ")";
                }

				//recalculate deltas for visual
                if(silencerAttached)
                {
                    hitProb += c_AimSilencerCorrection; //-20%
                    calcString += ", silencer correction (" + (c_AimSilencerCorrection*100f) + ")";
                }

                //apply combat environment changes
                if(attackingThroughSmoke)
                {
                    hitProb -= 0.5f;//AttackingThroughSmokeAdjust
                    calcString += ", smoke recourse (" + 50f + ")";
                }

                if(attackerIsShaken)
                {
                    hitProb -= c_AttackerShakenAdjust;//AttackerShakenAdjust
					calcString += ", shaken recourse (" + c_AttackerShakenAdjust*100 + ")";
                }

                // Upgrade bonuses are read from the attacker's CCharWeaponManager component and
                // added without any cap of their own. The clamp below still bounds the final
                // value.
                hitProb += attacker.GetComponent<CCharWeaponManager>().GetWeaponBonusHitProbValue();
                calcString += ", weapon upgrades (" + attacker.GetComponent<CCharWeaponManager>().GetWeaponBonusHitProbValue()*100f + ")";

                //limit probability 
                hitProb = Mathf.Clamp(hitProb, 0.05f, 1f);
                // Shots that reach this point never fall below 0.05, and aimed shots never fall
                // below 0.1. Example: a raw -0.3 becomes 0.05 for a basic shot and 0.1 for an
                // aimed shot.
                if (ability == EAbilities.AIMED_SHOT)
                {
                    hitProb = Mathf.Clamp(hitProb, 0.1f, 1f);
                }

                if (s_showMathInConsole)
                {
                    Debug.Log(calcString);
                    Debug.Log("Final clamped probability: " + hitProb*100.0f);
                }

                break;

            case EAbilities.KNIFE_ATTACK:
                Vector3 normTargetDir = (target.transform.position - attacker.transform.position).normalized;
                Vector3 normTargetForward = target.transform.forward;
                // This uses the same behind-the-target test as GetHitDamage. A back attack here is
                // certain whether or not the target is aware.
                bool attackFromBack = Vector3.Dot(normTargetDir, normTargetForward) > 0.5;
                if (attackFromBack) //stealth kill from behind
                {
                    hitProb = 1f;
                }
                else
                {
                    hitProb = c_KnifeAttackBaseHitChance;
                }
                
                // Close combat skill adds 0.0025 per point, so skill 40 adds 0.1.
                hitProb += GetCloseCombatHitProbModifier(attacker.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.CLOSE_COMBAT));

                // A frontal knife chance of 0.6 is lifted to 0.8 until skill reaches 80. At skill
                // 100 it is 0.6 + 0.25 = 0.85.
                hitProb = Mathf.Clamp(hitProb, 0.8f, 1f);
                break;

            default:
                break;
        }

        // Knife attacks, and shots that passed every zero exit, are stored here. Unhandled
        // abilities store 0.
        s_LastCalculatedActionProb = hitProb;
        
        return hitProb;
    }


    /// <summary>
    /// Calculated whether an attacker hit a target.
    /// </summary>
    /// <param name="ability">The ability used.</param>
    /// <param name="attacker">The attacking character.</param>
    /// <param name="target">The character attacked.</param>
    /// <returns></returns>
	public static bool DoestHit(EAbilities ability, CCharacter attacker, CCharacter target)
    {
        // The roll covers 0 to 1 inclusive.
        float prob = Random.value; // (0..1)
        float maxChance = GetAbilityProb(ability, attacker, target);

        if (s_showMathInConsole)
        {
            Debug.Log(" hit check, prob: " +  maxChance*100.0f + " throw " + prob*100.0f + " ability " + ability );
        }

        // Because the comparison is strict, a chance of 0 never hits, and a chance of 1 hits
        // unless the roll is exactly 1.
        bool hit = prob < maxChance;

        if (!CLevelInit.IsVeteranModeEnabled())
        {
            if (attacker.GetCharType() == ECharType.OPERATOR)
            {
                if (ability == EAbilities.AIMED_SHOT || ability == EAbilities.BASIC_SHOT)
                {
                    // The counter rises before the check, so even the first roll gets a boost.
                    // Example: with a chance of 0.6 the threshold is 0.75, then 0.9 after one
                    // miss, and 1.05 after two, which makes the third roll certain.
                    if (maxChance > 0.5f)
                    {
                        s_TimesOperatorsMissedInRow += 1.0f;
                        hit = prob < (maxChance + 0.15f * s_TimesOperatorsMissedInRow);
                    }

                    // Any hit resets the shared counter, including hits at chances of 0.5 or less,
                    // which never raise it.
                    if (hit)
                        s_TimesOperatorsMissedInRow = 0.0f;
                }
            }
        }

        return hit;
    }

    public static float AdjustVisHitStrengthForDistance(float baseHitStrength, Vector3 origin, Vector3 targetPos)
    {
        // Strength falls linearly to zero at 15 m and is then scaled by 10. Example: base 1 at 6 m
        // gives (1 - 0.4) × 10 = 6. Beyond 15 m the result turns negative, for example -10 at 30
        // m.
        float maxDistance = 15f;

        float distance = Vector3.Distance(origin, targetPos);
        float visHitStrenth = baseHitStrength - baseHitStrength * (distance / maxDistance);

        return visHitStrenth * 10f;
    }

    /// <summary>
    /// Returns the shooting table column for a given distance.
    /// </summary>
    /// <param name="distance">Distance.</param>
    /// <param name="maxDistance">Depends on the weapon type</param>
    /// <returns></returns>
    private static int GetAimingTableColumnByDistance(float distance, float maxDistance)
    {
        // Example: a spot range of 40 gives a step of 2, so the borders become 6, 14, 22, 32 and
        // 40. At 15 m the index passes 6 and 14 and stops at column 2. Anything beyond 40 m runs
        // off the end and is pulled back to column 4. A distance exactly on a border stays in the
        // lower column.
        int columnIndex = 0;
        float step = maxDistance / 20.0f;

        // move column from left to right
        while(columnIndex < c_DistanceBorders.Length && distance > c_DistanceBorders[columnIndex] * step)
			columnIndex++;

        // if distance overreached borders of the table, decrement it
        if(columnIndex == c_DistanceBorders.Length)
			columnIndex--;

        return columnIndex;
    }

    /// <summary>
    /// Returns a shooting skill corresponding to the weapon type that is being used
    /// </summary>
    /// <param name="chr">Char</param>
    /// <param name="weaponType">Weapon type</param>
    /// <returns></returns>
    private static int GetShootingSkill(CCharacter chr, EWeaponType weaponType)
    {
        // Each weapon type reads its matching skill. An unknown type yields 0, which gives no
        // skill bonus.
        CCharSkills skills = chr.GetSkillComponent();
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return skills.GetCharSkill(CCharSkills.ECharSkills.PISTOLS);

            case EWeaponType.SHOTGUN:
                return skills.GetCharSkill(CCharSkills.ECharSkills.SHOTGUNS);

            case EWeaponType.ASSAULT_RIFLE:
                return skills.GetCharSkill(CCharSkills.ECharSkills.RIFLES);

            case EWeaponType.LIGHT_MACHINE_GUN:
                return skills.GetCharSkill(CCharSkills.ECharSkills.LMACHINE_GUNS);

            case EWeaponType.SNIPER_RIFLE:
                return skills.GetCharSkill(CCharSkills.ECharSkills.SNIPER_RIFLES);

            default:
                return 0;
        }
    }


    /// <summary>
    /// Returns aiming skill bonus for dependence on weapon type
    /// </summary>
    /// <param name="skillValue">Char weapon skill value</param>
    /// <param name="weaponType">Type of a weapon</param>
    /// <returns>Bonus to hit probability</returns>
    private static float GetAimingBonusBySkill(int skillValue, EWeaponType weaponType)
    {
        // The result is skill times step. An unknown weapon type leaves the modifier at 0, so the
        // bonus is 0.
        float modifier = 0.0f;
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                modifier = c_AimingSkillPistolStep;
                break;

            case EWeaponType.SHOTGUN:
                modifier = c_AimingSkillShotgunStep;
                break;

            case EWeaponType.ASSAULT_RIFLE:
                modifier = c_AimingSkillRifleStep;
                break;

            case EWeaponType.LIGHT_MACHINE_GUN:
                modifier = c_AimingSkillLMGStep;
                break;

            case EWeaponType.SNIPER_RIFLE:
                modifier = c_AimingSkillSniperStep;
                break;
        }

        return skillValue*modifier;
    }

    /// <summary>
    /// This is the critical counterpart of GetAimingBonusBySkill, at 0.0025 per point. Unknown
    /// weapon types give 0.
    /// </summary>
    private static float GetCriticalBonusBySkill(int skillValue, EWeaponType weaponType)
    {
        float modifier = 0.0f;
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                modifier = c_CriticalSkillPistolStep;
                break;

            case EWeaponType.SHOTGUN:
                modifier = c_CriticalSkillShotgunStep;
                break;

            case EWeaponType.ASSAULT_RIFLE:
                modifier = c_CriticalSkillRifleStep;
                break;

            case EWeaponType.LIGHT_MACHINE_GUN:
                modifier = c_CriticalSkillLMGStep;
                break;

            case EWeaponType.SNIPER_RIFLE:
                modifier = c_CriticalSkillSniperStep;
                break;
        }

        return skillValue*modifier;
    }

    /// <summary>
    /// Returns aiming bonus for dependence on enemy type
    /// </summary>
    /// <param name="aiBehavType">Enemy behaviour type</param>
    /// <returns>Bonus to hit probability</returns>
    private static float GetAimingBonusByEnemyType(EAIBehaviourType aiBehavType)
    {
        // The result is added to an AI attacker's hit chance in place of the operators' skill
        // bonus.
        switch(aiBehavType)
        {
            case EAIBehaviourType.NORMAL:
                return 0.0f;

            case EAIBehaviourType.SMART:
                return c_AttackerShakenAdjust;

            default:
                return 0.0f;
        }
    }

    /// <summary>
    /// Returns a damage multiplier
    /// </summary>
    /// <param name="columnIndex">Column index</param>
    /// <param name="weaponType">Weapon type</param>
    /// <returns>Damage multiplier</returns>
    private static float GetDamageMultiplier(int columnIndex, EWeaponType weaponType)
    {
        // columnIndex must lie from 0 to 4, which GetAimingTableColumnByDistance guarantees. An
        // unknown weapon type leaves the damage unscaled.
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return c_DamagePistolMulti[columnIndex];

            case EWeaponType.SHOTGUN:
                return c_DamageShotgunMulti[columnIndex];
                
            case EWeaponType.ASSAULT_RIFLE:
                return c_DamageRifleMulti[columnIndex];

            case EWeaponType.LIGHT_MACHINE_GUN:
                return c_DamageLMGMulti[columnIndex];

            case EWeaponType.SNIPER_RIFLE:
                return c_DamageSniperMulti[columnIndex];

            default:
                return 1f;
        }
    }

    /// <summary>
    /// An unknown weapon type has no base critical chance, so only skill bonuses remain.
    /// </summary>
    private static float GetBaseCriticalHit(EWeaponType weaponType)
    {
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return c_CriticalHitPistol;

            case EWeaponType.SHOTGUN:
                return c_CriticalHitShotgun;
                
            case EWeaponType.ASSAULT_RIFLE:
                return c_CriticalHitRifle;

            case EWeaponType.LIGHT_MACHINE_GUN:
                return c_CriticalHitLMG;

            case EWeaponType.SNIPER_RIFLE:
                return c_CriticalHitSniper;

            default:
                return 0f;
        }
    }

    /// <summary>
    /// These public wrappers give other callers the same skill bonuses that the combat math
    /// applies.
    /// </summary>
    public static float GetWeaponHitProbModifier(int currentSkill, EWeaponType weaponType)
    {
        return GetAimingBonusBySkill(currentSkill, weaponType);
    }

    public static float GetWeaponCritProbModifier(int currentSkill, EWeaponType weaponType)
    {
        return GetCriticalBonusBySkill(currentSkill, weaponType);
    }

    /// <summary>
    /// The knife hit bonus uses 0.0025 per skill point, with no cap here. GetAbilityProb clamps the
    /// total to 0.8 through 1.
    /// </summary>
    public static float GetCloseCombatHitProbModifier(int currentSkill)
    {
        return 0.0025f * (float)currentSkill;
    }

    public static float GetCloseCombatCritProbModifier(int currentSkill)
    {
        return c_CriticalSkillKnifeStep * (float)currentSkill;
    }

    /// <summary>
    /// Rifles and light machine guns share the 40 m default. An unknown weapon type returns 0, so
    /// GetAbilityProb gives 0 at any positive distance.
    /// </summary>
    public static float GetMaxHitDist(EWeaponType weaponType)
    {
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return c_MaxHitDistPistol;

            case EWeaponType.SHOTGUN:
                return c_MaxHitDistShotgun;
                
            case EWeaponType.ASSAULT_RIFLE:
            case EWeaponType.LIGHT_MACHINE_GUN:
                return c_MaxHitDistDefault;

            case EWeaponType.SNIPER_RIFLE:
                return c_MaxHitDistSniper;

            default:
                return 0f;
        }
    }
}
