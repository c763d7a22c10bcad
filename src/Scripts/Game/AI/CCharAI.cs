/*
 * Runs one character's AI as a Unity component. It waits for its character to finish initializing,
 * builds its senses and behaviour profile, then polls for enemies on a timer while recording what
 * the character hears and suffers. An outside caller asks IsTaskSuitable about candidate tasks,
 * hands one over through AssignAIAssignment, and runs ProcessTask or ProcessPatrol as coroutines.
 * These turn the task into a TCharAction and yield until the action manager stops running it. The
 * notification and event methods fill memories such as m_LastHeardShooter, m_ExplosionHeard and
 * m_LastAttacker, which UpdateAwareness reads to raise awareness and the suitability checks read
 * to choose moves. After a task runs, ProcessTask forgets some of those memories depending on task
 * priority, and ClearTask must be called before AssignAIAssignment accepts another task.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Needs a CCharacter on the same GameObject; Start fetches it with GetComponent and every later
/// method goes through it.
/// </summary>
public class CCharAI : MonoBehaviour
{
    public CCharAI()
    {
    }

    /// <summary>
    /// Seconds between polls in CheckForEnemiesLoop, about three polls per second.
    /// </summary>
    private const float c_EnemyCheckDelay = 0.3f;
    /// <summary>
    /// Chance that a silenced shot is heard, used only when this character is the one shot at; for
    /// any other listener a silenced shot's hear probability is zero.
    /// </summary>
    private const float c_SilencedShotHearProb = 0.5f;
    private CCharacter m_CCharacter;
    private CCharMovement m_CCharMovement;
    private CCharSenses m_CharSenses;
    /// <summary>
    /// Chosen in Start from m_AIBehaviourType and read for every threshold: aggro spread, enemy
    /// distances, minimal shot probability, cover probability and shooting and explosion hearing
    /// ranges.
    /// </summary>
    private CAIBehaviourBase m_AIBehaviour;
    private CCharPatrolling m_CharPatrolling;
    /// <summary>
    /// Read only in Start, so changing it later, including through Set_AIBehaviorType, does not
    /// replace m_AIBehaviour.
    /// </summary>
    public EAIBehaviourType m_AIBehaviourType;
    /// <summary>
    /// SCRIPT makes IsTaskSuitable reject every task, DEFEND rejects MOVE_TO_ENEMY, and ATTACK_WAVE
    /// forces awareness and a zero move priority; anything but NONE blocks the two move-to-source
    /// tasks.
    /// </summary>
    public EAIBehaviourSpecialType m_AIBehaviourSpecialType;

    public CSpecialBehaviourTarget m_SpecialBehaviourDestination; // only for DEFEND/ATTACK_WAVE
    public AAIScriptedBehaviour m_ScriptedBehaviour; // only for SCRIPTED

    /// <summary>
    /// When true, EventNewEnemySpotted returns at once, so this character neither triggers turn
    /// mode nor overwatch fire from sightings.
    /// </summary>
    public bool m_Oblivious;

    // COMPUTURN
    private bool m_IsAwareOfEnemy;
    /// <summary>
    /// Starts at -1 so the once-per-turn check in EventNewEnemySpotted passes for the first
    /// sighting in any turn other than -1.
    /// </summary>
    private int m_EnemySpottedLastTurn = -1;
    /// <summary>
    /// Written by other characters' AI through SetLastInterruptedTurn when they interrupt this one,
    /// so this character is interrupted at most once per turn.
    /// </summary>
    private int m_InterruptedLastTurn = -1;
    /// <summary>
    /// Turns still to skip before the next patrol move; ProcessPatrol sets it to 1 or 2 after each
    /// move and uses up one per call.
    /// </summary>
    private int m_PatrolWaitTurnCount;
    /// <summary>
    /// Current task; while it is non-null AssignAIAssignment ignores new assignments.
    /// </summary>
    private CAITask m_Task;
    private CCharacter m_LastTarget;
    /// <summary>
    /// Turn of this character's last shot outside an interrupt; grenade and attack checks refuse a
    /// second one in the same turn.
    /// </summary>
    private int m_LastTurnFired;
    /// <summary>
    /// Hits taken in m_LastTurnUnderFire, reset by SetLastAttacker at the first hit of a new turn
    /// and compared with the profile's limit in ResolveCoverOrWait.
    /// </summary>
    private int m_UnderFireCounter;
    private CCharacter m_LastAttacker;
    private int m_LastTurnUnderFire;
    private CCharacter m_LastKnifeAttacker;
    private int m_AttackedByKnifeInTurn;
    private CCharacter m_LastHeardShooter;
    private bool m_ExplosionHeard;
    private Vector3 m_LastExplosionPosition;
    private CCharacter m_LastCompanionSeenHurt;
    private CCharacter m_LastEnemySeenOnPatrol;
    /// <summary>
    /// Set once a grenade check passes every test before the random roll, blocking further grenade
    /// checks until ResetStartTurnStates clears it.
    /// </summary>
    private bool m_FirstGrenadeTry;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    private IEnumerator Start()
    {
        // Returns IEnumerator, so Unity runs Start as a coroutine and the rest of the setup is
        // spread over several physics steps.
        m_CCharacter = gameObject.GetComponent<CCharacter>();

        // The loop body runs at least once, so setup always waits at least one fixed step even if
        // the character is already inited.
        do
        {
            yield return new WaitForFixedUpdate();
        }
        while (m_CCharacter.IsFullyInited() == false);

        yield return new WaitForFixedUpdate();

        m_CCharMovement = m_CCharacter.GetMovementComponent();
        // Senses and behaviour exist only from here on; GetSenses returns null and the awareness
        // and suitability methods cannot run properly until Start gets this far.
        m_CharSenses = new CCharSenses(m_CCharacter);
        m_AIBehaviour = CAIBehaviourBase.GetInstance(m_AIBehaviourType);
        m_CharPatrolling = m_CCharacter.GetPatrollingComponent();

        // LocationMissions
        if (m_CCharacter.GetCharDataComponent().GetCharType() == ECharType.OPERATOR)
        {
            // Operators start unaware when the level began in free mode and aware otherwise; every
            // other character type starts unaware.
            if (CLevelInit.LevelStartedInFreeMode() == true)
            {
                this.SetAwareOfEnemy(false);
            }
            else
            {
                this.SetAwareOfEnemy(true);
            }
        }
        else
        {
            this.SetAwareOfEnemy(false);
        }

        // A behaviour assigned in the Inspector is initialized here; SetScriptedBehaviour does the
        // same for ones assigned later.
        if (m_ScriptedBehaviour != null)
        {
            m_ScriptedBehaviour.InitScript(m_CCharacter);
        }

        // Started last because the loop calls into m_CharSenses, which must already exist.
        StartCoroutine(CheckForEnemiesLoop());
    }

    public CCharSenses GetSenses()
    {
        return m_CharSenses;
    }

    public bool UpdateAwareness()
    {
        // Returns true only when this call turns awareness on; sleeping or already aware
        // characters return false without changing anything.
        if (m_CCharacter.GetCurrState() == ECharStates.SLEEPING)
        {
            return false;
        }

        if (m_IsAwareOfEnemy == true)
        {
            return false;
        }

        bool knows_about_enemy = false;
        var companions = m_CharSenses.GetCompanions();

        // Squared spread so companion distances compare without square roots; with a spread of 10
        // the bound is 100, and a companion at an offset of 6 by 8 (squared 100) still counts
        // because the skip needs strictly greater.
        float visibility_agro_sqrmagnitude = m_AIBehaviour.GetVisibilityAggroSpread() * m_AIBehaviour.GetVisibilityAggroSpread();
        foreach (KeyValuePair<CCharacter, TCharacterVisLocal> visibility_pair in companions)
        {
            if ((this.transform.position - visibility_pair.Key.transform.position).sqrMagnitude > visibility_agro_sqrmagnitude)
            {
                continue;
            }

            // One aware companion inside the spread is enough to make this character aware.
            if (visibility_pair.Key.IsAwareOfEnemy() == true)
            {
                knows_about_enemy = true;
                break;
            }
        }

        // Any single memory is enough, and ATTACK_WAVE characters become aware on the first call
        // whatever they have seen or heard.
        if ((m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
         || (m_LastAttacker != null)
         || (m_LastHeardShooter != null)
         || (knows_about_enemy == true)
         || (m_ExplosionHeard == true)
         || (m_LastCompanionSeenHurt != null)
         || (m_LastEnemySeenOnPatrol != null))
        {
            SetAwareOfEnemy(true);
            // Passes true to the senses here, while the timer loop passes false.
            m_CharSenses.UpdateAwareOf(true);
            return true;
        }
        return false;
    }

    public bool IsAwareOfEnemy()
    {
        return m_IsAwareOfEnemy;
    }

    public void SetAwareOfEnemy(bool is_aware, bool postpone_state_change = false, bool force_aware_state = false)
    {
        bool old_state = m_IsAwareOfEnemy;
        m_IsAwareOfEnemy = is_aware;

        // Agent speed is refreshed on every call, even when the flag does not change.
        m_CCharacter.GetMovementComponent().UpdateAgentSpeed();

        // Runs only on a false-to-true change, or every time force_aware_state is set.
        if ((is_aware == true && old_state == false) || force_aware_state == true)
            // background check when first aware of enemy
        {
            // The idle component is told only when postpone_state_change is true and the character
            // is idle; otherwise no state notification happens here.
            if (postpone_state_change == true)
            {
                if (m_CCharacter.GetCharState() == ECharStates.IDLE)
                {
                    m_CCharacter.GetIdleStateComponent().CharBecameAwareOfEnemy();
                }
            }

            // A terrorist becoming aware flags the whole team as detected unless it is the
            // character the manager reports as the current stealth target.
            if (m_CCharacter.IsTerrorist() && CCharacterManager.GetActCharStealthTargetChar() != m_CCharacter)
            {
                CCharacterManager.SetTeamDetected();
            }
        }
    }

    //COMPUTATION
    /// <summary>
    /// Checks if the task is suitable for execution
    /// </summary>
    /// <returns><c>true</c> if this instance is task suitable the specified task; otherwise, <c>false</c>.</returns>
    /// <param name="task">Task.</param>
    public bool IsTaskSuitable(CAITask task)
    {
        // Scripted characters take no tasks from this selection at all.
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.SCRIPT)
        {
            return false;
        }
        EAITaskType type = task.GetTaskType();
        switch (type)
        {
            case EAITaskType.RELOAD:
                return IsReloadTaskSuitable(task);
            case EAITaskType.HEAL:
                return IsHealTaskSuitable(task);
            case EAITaskType.THROW_GRENADE:
                return IsThrowGrenadeTaskSuitable(task);
            case EAITaskType.ATTACK_ENEMY:
                return IsAttackEnemyTaskSuitable(task);
            case EAITaskType.MOVE_TO_EXPLOSION_SOURCE:
                return this.IsMoveToExplosionSourceTaskSuitable(task);
            case EAITaskType.MOVE_TO_SHOOTING_SOURCE:
                return this.IsMoveToShootingSourceTaskSuitable(task);
            case EAITaskType.GET_INTO_COVER:
                return IsGetIntoCoverTaskSuitable(task);
            case EAITaskType.MOVE_TO_ENEMY:
                return IsMoveToEnemyTaskSuitable(task);
            case EAITaskType.OVERWATCH:
                return IsOverwatchTaskSuitable(task);
        }
        // Task types without a case, SCRIPTED among them, are never suitable here.
        return false;
    }

    private bool IsMoveToExplosionSourceTaskSuitable(CAITask task)
    {
        // Only a task aimed at this character itself is accepted.
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }

        if (m_AIBehaviourSpecialType != EAIBehaviourSpecialType.NONE)
        {
            return false;
        }

        if (m_ExplosionHeard == false)
        {
            return false;
        }

        // Path distance, not straight-line distance; at 2 units or less the character counts as
        // already there and the task is refused.
        float distance = CTools.GetPathDistance(transform.position, m_LastExplosionPosition);
        if (distance <= 2.0f)
        {
            return false;
        }

        return true;
    }

    private bool IsMoveToShootingSourceTaskSuitable(CAITask task)
    {
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }

        if (m_AIBehaviourSpecialType != EAIBehaviourSpecialType.NONE)
        {
            return false;
        }

        // Needs a remembered shooter; ProcessTask later reads that shooter's position without
        // checking for null, so this test guards it.
        if (m_LastHeardShooter == null)
        {
            return false;
        }

        float distance = CTools.GetPathDistance(transform.position, m_LastHeardShooter.transform.position);
        if (distance <= 2.0f)
        {
            return false;
        }
        return true;
    }

    private bool IsOverwatchTaskSuitable(CAITask task)
    {
        // Any overwatch task aimed at this character is accepted, with no awareness or ammo check.
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }
        return true;
    }

    private bool IsReloadTaskSuitable(CAITask task)
    {
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }

        int ammo = m_CCharacter.GetWeaponManagerComponent().GetAmmoCount();
        // Reloads only when the count is exactly zero; a partly used weapon is never reloaded by
        // this task.
        if (ammo == 0)
        {
            return true;
        }

        return false;
    }

    private bool IsHealTaskSuitable(CAITask task)
    {
        // Requires awareness, HP at most a quarter of max and at least one Medkit; the task's
        // target is not checked.
        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }

        if (m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP() > 0.25f)
        {
            return false;
        }

        bool doesHaveMedkits = m_CCharacter.GetInventoryComponent().GetItemCount("Medkit") > 0 ? true : false;
        if (doesHaveMedkits == false)
        {
            return false;
        }

        return true;
    }

    private bool IsMoveToEnemyTaskSuitable(CAITask task)
    {
        CCharacter enemyChar = task.GetCharacterTarget();

        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }

        // Order matters: DEFEND refuses before ATTACK_WAVE accepts, and ATTACK_WAVE accepts before
        // the null and nearest-enemy tests, so wave attackers take the task even without a target.
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.DEFEND)
        {
            return false;
        }

        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
        {
            return true;
        }

        if (enemyChar == null )
        {
            return false;
        }

        // Only the enemy the senses report as nearest is chased.
        if (m_CharSenses.GetNearestEnemy() != enemyChar)
        {
            return false;
        }

        NavMeshPath navmesh_path = new NavMeshPath();

        // The path runs from the enemy to this character; no path over any navmesh area means the
        // task is refused.
        if (NavMesh.CalculatePath(enemyChar.transform.position, this.transform.position, NavMesh.AllAreas, navmesh_path) == false)
        {
            return false;
        }

        bool direct_path = navmesh_path.corners.Length == 2;//is there anything between the two characters

        // Length summed along the path corners, so walls and detours make it longer than the
        // straight distance.
        float dist = CTools.GetPathDistance(navmesh_path);

        if (dist > m_AIBehaviour.GetMaxEnemyDistance())
        {
            return false;
        }

        // A direct path uses its own minimum, letting the profile keep a different gap when
        // nothing stands between the two.
        if (direct_path == true)
        {
            if (dist < m_AIBehaviour.GetMinEnemyDistanceDirectPath())
            {
                return false;
            }
        }
        else
        {
            if (dist < m_AIBehaviour.GetMinEnemyDistance())
            {
                return false;
            }
        }

        return true;
    }

    private bool IsGetIntoCoverTaskSuitable(CAITask task)
    {
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }

        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }

        // Cover is sought only after at least one enemy has been seen.
        if (m_CharSenses.GetEnemySeenCount() == 0)
        {
            return false;
        }

        // Falls back to the last attacker when this character has not shot at anyone; with
        // neither, ResolveCoverOrWait refuses.
        CCharacter lastTarget = m_LastTarget;
        if (lastTarget == null)
        {
            lastTarget = m_LastAttacker;
        }

        if (ResolveCoverOrWait(lastTarget) == false)
        {
            return false;
        }

        ECoverSearchDisposition charDisposition = ECoverSearchDisposition.AGRESSIVE;
        // Below 40% HP the search is DEFENSIVE, otherwise AGRESSIVE; if that finds nothing it
        // retries with DONT_CARE. ProcessTask repeats the same steps for GET_INTO_COVER, so the
        // two must stay alike.
        if (m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP() < 0.4f)
        {
            charDisposition = ECoverSearchDisposition.DEFENSIVE;
        }

        Vector3 dummy;
        CCoverEnvelope targetCoverEnv = m_CharSenses.GetCoverForShooting(lastTarget, charDisposition, out dummy);
        if (targetCoverEnv == null)
        {
            charDisposition = ECoverSearchDisposition.DONT_CARE;
            targetCoverEnv = m_CharSenses.GetCoverForShooting(lastTarget, charDisposition, out dummy);

            if (targetCoverEnv == null)
            {
                return false;
            }
        }

        return true;
    }

    private bool IsThrowGrenadeTaskSuitable(CAITask task)
    {
        // No grenades before turn 3.
        if (CTurnManager.GetCurrentTurn() < 3)
        {
            return false;
        }

        if (m_FirstGrenadeTry == true)
        {
            return false;
        }

        bool doesHaveGrenades = m_CCharacter.GetInventoryComponent().GetItemCount("FragGrenade") > 0 ? true : false;
        if (doesHaveGrenades == false)
        {
            return false;
        }

        if (m_LastTurnFired == CTurnManager.GetCurrentTurn())
        {
            return false;
        }

        CCharacter enemyChar = task.GetCharacterTarget();

        if (m_CharSenses.CanSeeEnemy(enemyChar) == false)
        {
            return false;
        }

        // Straight-line distance must fall between GetMinGrenadeDistance (7, or 4 from cover) and
        // the character's basic maximum throw distance.
        float distance = (enemyChar.transform.position - this.transform.position).magnitude;
        if (distance < GetMinGrenadeDistance() || distance > CGrenade.GetBasicMaxThrowDistance(m_CCharacter))
        {
            return false;
        }

        // The shared trajectory instance is recomputed for this throw and must report a clean
        // path.
        CGrenadeTrajectory.GetInstance().Compute(transform.position, enemyChar.transform.position);
        if (CGrenadeTrajectory.GetInstance().IsPathClean() == false)
        {
            return false;
        }

        // The flag is set before the roll, so a lost roll still blocks further grenade checks this
        // turn. The task is refused when the roll falls below the priority modifier; with a
        // modifier of 0.3 it is accepted about 70% of the time.
        m_FirstGrenadeTry = true;
        if (UnityEngine.Random.value < task.GetPriorityModifier())
        {
            return false;
        }

        return true;
    }

    private bool IsAttackEnemyTaskSuitable(CAITask task)
    {
        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }

        // One shot per turn: a shot already recorded for this turn by SetLastTarget blocks
        // another.
        if (m_LastTurnFired == CTurnManager.GetCurrentTurn())
        {
            return false;
        }

        CCharacter enemyChar = task.GetCharacterTarget();
        if (m_CharSenses.CanSeeEnemy(enemyChar) == false)
        {
            return false;
        }

        // The hit chance of a basic shot must reach the profile's minimum.
        if (CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, m_CCharacter, enemyChar) < m_AIBehaviour.GetTargetShootMinimalProbability())
        {
            return false;
        }

        float sqr_distance = (enemyChar.transform.position - this.transform.position).sqrMagnitude;
        // Squared distance compared with the senses' squared spot range, then the enemy's head
        // must be visible.
        if (sqr_distance > m_CharSenses.GetMaxSpotDistSqr())
        {
            return false;
        }

        return m_CharSenses.CheckOpponentHeadVisibility(enemyChar);
    }

    public void AssignAIAssignment(CAIPossibleAssignment possAssignment)
    {
        // The first assignment wins; later ones are dropped until ClearTask empties m_Task.
        if (m_Task != null)
        {
            return;
        }

        m_Task = possAssignment.GetTask();
        // The task also records this character as its assignee.
        possAssignment.GetTask().Assign(m_CCharacter);
    }

    public void ClearTask()
    {
        m_Task = null;
    }

    public IEnumerator ProcessTask()
    {
        // Nothing runs without a task or for a dead character.
        if (m_Task == null)
        {
            yield break;
        }

        if (this.m_CCharacter.GetCharState() == ECharStates.DEAD)
        {
            yield break;
        }
        TCharAction lastAction = new TCharAction();

        TCharAction action = lastAction;
        action.Valid = true;

        // The camera focuses first only on visible characters and never for overwatch.
        if (m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE &&
            m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.NONE &&
            (m_Task.GetTaskType() != EAITaskType.OVERWATCH))
        {
            action.FocusCameraFirst = true;
        }
        else
        {
            action.FocusCameraFirst = false;
        }

        switch (m_Task.GetTaskType())
        {
            case EAITaskType.SCRIPTED:
                // The scripted action replaces the whole action, including Valid and
                // FocusCameraFirst set above.
                action = m_ScriptedBehaviour.GetAction();
                break;
            case EAITaskType.HEAL:
                action.Action = ECharActions.HEAL;
                action.APCost = 1;
                action.TargetCharacter = m_Task.GetCharacterTarget();
                break;
            case EAITaskType.RELOAD:
                action.Action = ECharActions.RELOAD;
                action.APCost = 1;
                break;
            case EAITaskType.THROW_GRENADE:
                action.Action = ECharActions.THROW_GRENADE;
                action.APCost = 1;
                action.TargetCharacter = m_Task.GetCharacterTarget();
                action.Destination = m_Task.GetCharacterTarget().transform.position;
                break;
            case EAITaskType.ATTACK_ENEMY:
                action.Action = ECharActions.SHOOT;
                action.APCost = 1;
                action.TargetCharacter = m_Task.GetCharacterTarget();
                break;
            case EAITaskType.GET_INTO_COVER:
                CCoverEnvelope destCoverEnv = null;
                // Cover is chosen against the last target, or the last attacker when there is
                // none.
                CCharacter attackedChar = m_LastTarget;
                if (attackedChar == null)
                {
                    attackedChar = m_LastAttacker;
                }

                ECoverSearchDisposition charDisposition = ECoverSearchDisposition.AGRESSIVE;
                if (m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP() < 0.4f)
                {
                    charDisposition = ECoverSearchDisposition.DEFENSIVE;
                }

                // If the threat test fails or no cover is found at either disposition, the
                // character spends 1 AP waiting instead.
                if (ResolveCoverOrWait(attackedChar) == true)
                {
                    destCoverEnv = m_CharSenses.GetCoverForShooting(attackedChar, charDisposition, out action.Destination);

                    if (destCoverEnv == null)
                    {
                        charDisposition = ECoverSearchDisposition.DONT_CARE;
                        destCoverEnv = m_CharSenses.GetCoverForShooting(attackedChar, charDisposition, out action.Destination);
                    }
                }

                if (destCoverEnv != null)
                {
                    action.Action = ECharActions.MOVE;
                    action.DestCoverEnv = destCoverEnv;
                    action.APCost = 1;
                }
                else
                {
                    action.Action = ECharActions.WAIT;
                    action.APCost = 1;
                }
                break;
            case EAITaskType.MOVE_TO_EXPLOSION_SOURCE:
                action.Action = ECharActions.MOVE;
                action.APCost = 1;
                // If no waypoint can be found, the action becomes WAIT with the same 1 AP cost.
                if (this.GetDestinationForMove(m_LastExplosionPosition, false, out action.Destination) == false)
                {
                    action.Action = ECharActions.WAIT;
                }

                break;
            case EAITaskType.MOVE_TO_SHOOTING_SOURCE:
                action.Action = ECharActions.MOVE;
                action.APCost = 1;
                if (this.GetDestinationForMove(m_LastHeardShooter.transform.position, false, out action.Destination) == false)
                {
                    action.Action = ECharActions.WAIT;
                }
                else
                {
                    CCoverEnvelope currEnvelope = m_CCharMovement.GetCurrCoverEnv();
                    float pathDistRemaining = CTools.GetPathDistance(m_LastHeardShooter.transform.position, action.Destination);
                    // Already in cover with the waypoint less than 5 path units from the shooter:
                    // the character holds its position.
                    if (currEnvelope != null && pathDistRemaining < 5.0f)
                    {
                        action.Action = ECharActions.WAIT;
                    }
                }
                break;
            case EAITaskType.MOVE_TO_ENEMY:
                action.Action = ECharActions.MOVE;
                action.APCost = 1;

                Vector3 targetPos;
                // Normal characters chase the task's target; DEFEND and ATTACK_WAVE head for
                // m_SpecialBehaviourDestination, which must be set. Wave attackers pass false for
                // the weapon flag and so stop 2 units short instead of at weapon range.
                if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.NONE)
                {
                    targetPos = m_Task.GetCharacterTarget().transform.position;
                }
                else
                {
                    targetPos = m_SpecialBehaviourDestination.transform.position;
                }

                if (this.GetDestinationForMove(targetPos, m_AIBehaviourSpecialType != EAIBehaviourSpecialType.ATTACK_WAVE, out action.Destination) == false)
                {
                    action.Action = ECharActions.WAIT;
                }
                else
                {
                    CCoverEnvelope currEnvelope = m_CCharMovement.GetCurrCoverEnv();
                    float pathDistRemaining = CTools.GetPathDistance(targetPos, action.Destination);
                    if (currEnvelope != null && pathDistRemaining < 5.0f)
                    {
                        action.Action = ECharActions.WAIT;
                    }
                }
                break;
            case EAITaskType.OVERWATCH:
                // No AP cost is set for overwatch.
                action.Action = ECharActions.OVERWATCH;
                break;
        }

        // The enemy-active ring shows only for actions that do something visible.
        if (action.Action != ECharActions.OVERWATCH && action.Action != ECharActions.WAIT)
        {
                m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.ENEMY_ACTIVE);
        }

        // If the action cannot start, the coroutine ends without clearing the shooter and
        // explosion memories.
        if (m_CCharacter.GetActionManagerComponent().InitAction(action) == false)
        {
            Debug.LogWarning("CCharAI.ProcessTask(): could not initiate action, skipping");
            yield break;
        }

        // Polls once a frame until the action manager stops running the action.
        while (m_CCharacter.GetActionManagerComponent().ActionRuns() == true)
        {
            yield return 0;
        }

        // if the task's priority if above 3, we consider we have arrived at the shooting source,
        // therefore we no longer need this information
        if (m_Task.GetPriority() > 3.0f)
        {
            m_LastHeardShooter = null;
        }

        // Above 4 the explosion is forgotten too; for example priority 3.5 clears only the
        // shooter, while 4.5 clears both.
        if (m_Task.GetPriority() > 4.0f)
        {
            m_ExplosionHeard = false;
        }

        m_CCharacter.GetCharRing().Refresh(m_CCharacter.GetCharState() != ECharStates.DEAD, false);
    }

    public IEnumerator ProcessPatrol()
    {
        // Characters without walk spots never patrol.
        if (m_CharPatrolling.IsAnyWalkSpot() == false)
        {
            yield break;
        }

        // Each call during a waiting period uses up one turn of waiting and does nothing else.
        if (m_PatrolWaitTurnCount > 0)
        {
            m_PatrolWaitTurnCount--;
            yield break;
        }

        TCharAction lastAction = new TCharAction();

        TCharAction action = lastAction;
        action.Action = ECharActions.MOVE;
        action.APCost = 2; //we move half of distance and turn
        action.Destination = m_CharPatrolling.GetPatrolDestination();
        action.TurnAfterMove = true;
        action.DestinationRotation = m_CharPatrolling.GetSpotRotation();

        // The result of InitAction is not checked here, unlike in ProcessTask.
        m_CCharacter.GetActionManagerComponent().InitAction(action);

        while (m_CCharacter.GetActionManagerComponent().ActionRuns() == true)
        {
            yield return 0;
        }

        // interrupt handled by event listener
        m_PatrolWaitTurnCount = 1;
        // After a move the character waits one turn, or two with a 25% chance.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.25f)
        {
            m_PatrolWaitTurnCount++;
        }
    }

    private bool GetDestinationForMove(Vector3 finalTargetPos, bool withWeapon, out Vector3 waypointPos)
    {
        // Zero whenever the method returns false.
        waypointPos = Vector3.zero;

        // Example without a weapon: a path of 20 becomes 18. The point 18 units along the path is
        // found, the distance is clamped to the near walk limit (say 8), and the waypoint is taken
        // 8 units along the path toward that point.
        float dist = CTools.GetPathDistance(this.transform.position, finalTargetPos);
        if (withWeapon == false)
        {
            dist -= 2.0f;//do not go too close so AI can shoot at player
        }
        else
        {
            dist -= m_CCharacter.GetWeaponManagerComponent().GetMaxDistanceForShooting();//if AI has weapon, do not go closer then shooting distance
        }

        // Already within the stand-off distance: no move.
        if (dist < 0.0f)
        {
            return false;
        }

        if (CTools.GetPointOnPathAtDistance(this.transform.position, finalTargetPos, dist, out waypointPos) == false)
        {
            return false;
        }
        dist = (Mathf.Min(dist, m_CCharacter.GetCharDataComponent().GetNearMaxWalkDist()));
        if (CTools.GetPointOnPathAtDistance(this.transform.position, waypointPos, dist, out waypointPos) == false)
        {
            return false;
        }

        // find collision with other characters
        List<CCharacter> map = CCharacterManager.GetAliveTerroristsList();
        // Alive terrorists and operators are merged into one list for the collision scan.
        map.AddRange(CCharacterManager.GetOperatorsList());

        bool possibleCollision = true;
        while (possibleCollision == true)
        {
            Vector2 p1 = new Vector2(waypointPos.x, waypointPos.z);
            possibleCollision = false;
            foreach (CCharacter chr in map)
            {
                Vector2 p2 = new Vector2(chr.transform.position.x, chr.transform.position.z);

                // Checked in the XZ plane only, so height differences are ignored; a waypoint
                // within 1 unit of any listed character collides.
                if (CMathHelper.IsPointInCircle(p1, p2, 1.0f) == true)
                {
                    possibleCollision = true;

                    // Each collision backs the waypoint off 1 unit along the path; going below
                    // zero or failing to place the point gives up.
                    dist -= 1.0f;
                    if (dist < 0.0f || CTools.GetPointOnPathAtDistance(this.transform.position, waypointPos, dist, out waypointPos) == false)
                    {
                        return false;
                    }
                    // Restarts the scan from the new waypoint, because moving it can create a
                    // collision with a character already checked.
                    break;
                }
            }

        }
        return true;
    }

    /// <summary>
    /// Runs for the life of the component, checking every c_EnemyCheckDelay seconds.
    /// </summary>
    private IEnumerator CheckForEnemiesLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(c_EnemyCheckDelay);

            // Senses update while detection is active in turn mode, or whenever visible enemies
            // can switch turn mode on.
            if ((CCharSenses.EnemyDetectionActive() == true && CTurnManager.IsTurnModeActive()) || CTurnManager.VisibleEnemiesEnableTurnMode())
            {
                m_CharSenses.UpdateAwareOf(false);
            }
 
        }
    }

    /// <summary>
    /// This is an event handler called when the AI detects enemies. 
    /// </summary>
    /// <param name="globalSpot">whether the enemy is generally visible on the map</param>
    /// <param name="enemy">the spotted enemy</param>
    public void EventNewEnemySpotted(bool globalSpot, CCharacter enemy)
    {
        ECharType originatorType = enemy.GetCharType();
        ETurnState currTurnState = CTurnManager.GetCurrState();
        bool isOverwatching = (m_CCharacter.GetStateManagerComponent().GetCurrentSpecialState() == ESpecialStates.OVERWATCH);

        // Dead, sleeping and incapacitated characters ignore sightings.
        if (m_CCharacter.GetCurrState() == ECharStates.DEAD || m_CCharacter.GetCurrState() == ECharStates.SLEEPING || m_CCharacter.GetCurrState() == ECharStates.INCAPACITATED)
        {
            return;
        }

        if (m_Oblivious == true) // LocationMissions
        {
            return;
        }

        if (globalSpot == true) // the enemy passed the global filter, so is generally visible on the map
        {
            if (CTurnManager.IsTurnModeActive() == false)
            {
                // Outside turn mode a globally visible enemy may switch turn mode on, after which
                // the active character is stopped.
                if (CTurnManager.VisibleEnemiesEnableTurnMode() == true)
                {
                    CTurnManager.EnableTurnMode(true, false);
                    CCharacterManager.GetActiveCharMoveComp().StopChar(false);
                }
            }
            else
            {
                // During the player's action, a spotted awake and living terrorist triggers
                // speech, camera focus and a fly-out text, at most once per turn for this AI.
                if (currTurnState == ETurnState.PLR_ACTION_UNDERWAY &&
                    originatorType == ECharType.TERRORIST &&
                    enemy.GetCurrState() != ECharStates.SLEEPING &&
                    enemy.GetCurrState() != ECharStates.DEAD &&
                    m_EnemySpottedLastTurn != CTurnManager.GetCurrentTurn())
                {
                    m_EnemySpottedLastTurn = CTurnManager.GetCurrentTurn();

                    CSpeech.PlaySpeech("ingame_talk_enemy_spotted_" + CCharacterManager.GetNameForGO(CCharacterManager.GetActiveCharGO(), true), null, 0.65f);
                    CCameraManager.AddCharToFocusOn(enemy);
                    CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("ACTION_ENEMY_SPOTTED"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
                }
            }
        }
        else // the enemy is not visible to normal vision, but was spotted by this AI through agressive vision
        {
            // Overwatch interrupt: during the player's action an overwatching character that spots
            // an awake operator fires, at most once per turn per operator because the turn is
            // stamped on that operator's AI.
            if (currTurnState == ETurnState.PLR_ACTION_UNDERWAY &&
                originatorType == ECharType.OPERATOR &&
                isOverwatching == true &&//having same enemies, operator sees more armed operator while opponents sees nohing, the condition usually did not hold
                enemy.GetCurrState() != ECharStates.SLEEPING &&
                enemy.GetAIComponent().GetLastInterruptedTurn() != CTurnManager.GetCurrentTurn())
            {
                // An avoid-interrupt skill or an active external event cancels the interrupt and
                // shows a warning over the operator instead.
                if (CCharSkills.HasAvoidedInterrupt(enemy) == false && CGameEvents.IsExtEventActive() == false)
                {
                    enemy.GetAIComponent().SetLastInterruptedTurn(CTurnManager.GetCurrentTurn());

                    ProcessOverwatch(enemy);
                }
                else
                {
                    CGUIFlyOutText.CreateFlyOutText(enemy, CText.GetText("INTERRUPT_AVOIDED"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
                }
            }
            else if (currTurnState == ETurnState.ENM_ACTION_UNDERWAY &&
                     originatorType == ECharType.TERRORIST)
            {
                // During the enemy's action, overwatch fire at a spotted terrorist needs ammo and
                // that terrorist's own awareness.
                if (isOverwatching == true &&
                    m_CCharacter.GetWeaponManagerComponent().GetAmmoCount() > 0 &&
                    enemy.GetAIComponent().IsAwareOfEnemy() == true)
                {
                    ProcessOverwatch(enemy);
                }
            }
        }
    }

    public void SetLastInterruptedTurn(int turn)
    {
        m_InterruptedLastTurn = turn;
    }

    public int GetLastInterruptedTurn()
    {
        return m_InterruptedLastTurn;
    }

    private void ProcessOverwatch(CCharacter spottedEnemy)
    {
        // This memory makes the next UpdateAwareness call set this character aware.
        m_LastEnemySeenOnPatrol = spottedEnemy;

        // The exclamation mark and warning show only the first time, while this character is still
        // unaware.
        if (m_IsAwareOfEnemy == false)
        {
            CGUIFlyOutText.CreateExclamationMark(m_CCharacter);
            CGUIFlyOutText.CreateFlyOutText(spottedEnemy, CText.GetText("SPOTTED_BY_ENEMY"),
                                            CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
        }

        TCharAction action = new TCharAction();
        action.Valid = true;
        action.FocusCameraFirst = true;
        action.Action = ECharActions.SHOOT;

        // Terrorists may head for cover instead of shooting, with the profile's probability; other
        // types always shoot.
        if (m_CCharacter.GetCharType() == ECharType.TERRORIST &&
            UnityEngine.Random.Range(0.0f, 1.0f) < m_AIBehaviour.GetCoverProbabilityOnFirstOverwatch())
        {
            action.Action = ECharActions.MOVE;
        }

        // Interrupt mode is switched on before the action starts.
        CTurnManager.EnableInterruptMode(true);

        switch (action.Action)
        {
            case ECharActions.SHOOT:
                action.APCost = 1;
                action.TargetCharacter = spottedEnemy;
                break;
            case ECharActions.MOVE:
                CCoverEnvelope coverEnv = null;

                coverEnv = m_CharSenses.GetCoverForShooting(spottedEnemy, ECoverSearchDisposition.DONT_CARE, out action.Destination);

                // No cover found: the character shoots instead and the spotted enemy's selection
                // revealer is switched on.
                if (coverEnv)
                {
                    action.Action = ECharActions.MOVE;
                    action.DestCoverEnv = coverEnv;
                    action.APCost = 1;
                }
                else
                {
                    action.Action = ECharActions.SHOOT;
                    action.APCost = 1;
                    action.TargetCharacter = spottedEnemy;
                    spottedEnemy.GetSelectionRevealer().isActive = true;
                }
                break;
        }

        m_CCharacter.GetActionManagerComponent().InitAction(action);
    }

    public float ComputeAttackPriorityModifier(CCharacter target)
    {
        float score = 0.0f;

        //we are very close distance, attack it regardless of other factors
        float distance_squared = (target.transform.position - this.transform.position).sqrMagnitude;
        // Example: a critical distance of 3 gives a squared bound of 9, so a target at 2.5 (6.25)
        // gets the fixed 0.99.
        float critical_distance_squared = Mathf.Pow(m_AIBehaviour.GetTargetSelectionCriticalDistance(), 2.0f);

        float target_hp_ratio = target.GetCharDataComponent().GetHP() / target.GetCharDataComponent().GetMaxHP();

        if (distance_squared < critical_distance_squared)
        {
            return 0.99f;
        }

        if (m_AIBehaviour.GetTargetSelectionShotAtMe() == true)
        {
            if (m_LastAttacker == target)
            {
                score += 0.1f;
            }
        }


        if (m_AIBehaviour.GetTargetSelectionIShotAt() == true)
        {
            if (m_LastTarget == target)
            {
                score += 0.1f;
            }
        }

        if (m_AIBehaviour.GetTargetSelectionLowHP() == true)
        {
            if (target_hp_ratio < 0.33f)
            {
                score += 0.2f;
            }
        }

        if (m_AIBehaviour.GetTargetSelectionStabbedAtMe() == true)
        {
            if (m_LastKnifeAttacker == target && m_AttackedByKnifeInTurn == CTurnManager.GetCurrentTurn())
            {
                score += 0.25f;
            }
        }

        // Bonuses plus the hit chance, then halved. For example, last attacker 0.1, low HP 0.2 and
        // hit chance 0.6 give 0.9, returned as 0.45; with every bonus and a certain hit the most
        // is 1.65 / 2 = 0.825.
        score += CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, m_CCharacter, target);

        return score / 2.0f;
    }

    public float ComputeThrowGrenadePriorityModifier(CCharacter target)
    {
        //agresivity/distance based

        float score = 0.1f;
        // Enemies near the target are counted in two bands, under 3 units and 3 to 5 units.
        int currentlyVisibleEnemiesNearTarget = m_CharSenses.GetEnemyCompanionsCountInDistance(target, 0.0f, 3.0f); //enemies in under 3m dist
        int currentlyVisibleEnemiesFarFromTarget = m_CharSenses.GetEnemyCompanionsCountInDistance(target, 3.0f, 5.0f); //enemies in 3 - 5m dist

        // The HP bonus reads this character's own HP, not the target's.
        float target_hp_ratio = m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP();

        // Example: two enemies near and one farther with healthy HP give 0.1 + 0.6 + 0.15 = 0.85;
        // three near give 1.0, clamped to 0.99.
        score += 0.3f * currentlyVisibleEnemiesNearTarget + 0.15f * currentlyVisibleEnemiesFarFromTarget + ((target_hp_ratio < 0.25f) ? 0.4f : 0.0f);

        return Mathf.Clamp(score, 0.10f, 0.99f);
    }

    public float ComputeMovePriorityModifier(CCharacter target)
    {
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
        {
            return 0.0f;
        }

        float normalizationConstant = 50.0f;

        // Straight distance divided by 50, so 25 units give 0.5; there is no clamp, so beyond 50
        // units it exceeds 1.
        return Vector3.Distance(target.transform.position, this.transform.position) / normalizationConstant;
    }

    //CHARACTER EVENTS
    public void SetLastAttacker(CCharacter lastAttacker)
    {
        m_LastAttacker = lastAttacker;
        // Counts hits per turn; two hits in one turn give 2, and the first hit in the next turn
        // resets the count to 0 before adding 1.
        if (m_LastTurnUnderFire != CTurnManager.GetCurrentTurn())
        {
            m_UnderFireCounter = 0;
            m_LastTurnUnderFire = CTurnManager.GetCurrentTurn();
        }
        m_UnderFireCounter++;
    }

    public CCharacter GetLastAttacker()
    {
        return m_LastAttacker;
    }

    public void SetLastTarget(CCharacter lastTarget)
    {
        m_LastTarget = lastTarget;
        // Shots fired during an interrupt do not count as this turn's shot, so overwatch fire does
        // not block an attack on the character's own turn.
        if (CTurnManager.IsTurnInterrupted() == false)
        {
            m_LastTurnFired = CTurnManager.GetCurrentTurn();
        }
    }

    public CCharacter GetLastTarget()
    {
        return m_LastTarget;
    }

    public void SetAttackedByKnifeInTurn(CCharacter attacker)
    {
        // A knife hit also counts as being under fire and sets the last attacker.
        SetLastAttacker(attacker);
        m_LastKnifeAttacker = attacker;
        m_AttackedByKnifeInTurn = CTurnManager.GetCurrentTurn();
    }

    public void NotifyAboutShooting(CCharacter sourceChar, CCharacter targetChar, bool silencer)
    {
        if (m_CCharacter.GetCharState() == ECharStates.DEAD)
        {
            return;
        }

        Vector3 sourcePos = sourceChar.transform.position;
        float newDist = Vector3.Distance(this.transform.position, sourcePos);
        float newDist1 = Vector3.Distance(this.transform.position, targetChar.transform.position);
        // Ignored only when the shooter is beyond the profile's hearing range and the target is
        // also more than 6 units away.
        if (newDist > m_AIBehaviour.GetMaxShootingAwareDistance() && newDist1 > 6.0f)
        {
            return;
        }

        // For a same-side shooter, the source becomes that shooter's last target, so the listener
        // moves toward the enemy being shot at.
        if (m_CCharacter.GetCharType() == sourceChar.GetCharType())
        {
            // do not care about friendly fire
            sourceChar = sourceChar.GetAIComponent().GetLastTarget();
            sourcePos = sourceChar.transform.position;
            newDist = Vector3.Distance(this.transform.position, sourcePos);
        }

        float oldDist = float.MaxValue;

        if (m_LastHeardShooter)
        {
            oldDist = Vector3.Distance(this.transform.position, m_LastHeardShooter.transform.position);
        }

        // if we are the targeted char we hear the shooting, otherwise we need to take a test
        float hearProb = 1.0f;
        // Unsilenced shots are always heard; silenced ones reach the target with
        // c_SilencedShotHearProb and bystanders with zero probability.
        if (silencer == true)
        {
            if (m_CCharacter == targetChar)
            {
                hearProb = c_SilencedShotHearProb;
            }
            else
            {
                hearProb = 0.0f;
            }
        }

        if (UnityEngine.Random.value > hearProb)
        {
            return;
        }

        // A nearer shooter replaces the one remembered; a farther one is dropped.
        if (newDist < oldDist)
        {
            m_LastHeardShooter = sourceChar;
            if (m_IsAwareOfEnemy == false && m_CCharacter != targetChar)
            {
                CGUIFlyOutText.CreateExclamationMark(m_CCharacter);
            }
        }
    }

    public void NotifyAboutExplosion(Vector3 sourcePos)
    {
        if (m_CCharacter.GetCharState() == ECharStates.DEAD)
        {
            return;
        }

        float newDist = Vector3.Distance(this.transform.position, sourcePos);

        // Explosions beyond the profile's range are ignored.
        if (newDist > m_AIBehaviour.GetMaxExplosionAwareDistance())
        {
            return;
        }

        float oldDist = float.MaxValue;
        if (m_ExplosionHeard == true)
        {
            oldDist = Vector3.Distance(this.transform.position, m_LastExplosionPosition);
        }

        // The nearest explosion position is kept, but the heard flag is set for any explosion in
        // range.
        if (newDist < oldDist)
        {
            m_LastExplosionPosition = sourcePos;
        }

        m_ExplosionHeard = true;

        if (m_IsAwareOfEnemy == false)
        {
            CGUIFlyOutText.CreateExclamationMark(m_CCharacter);
        }
    }

    public void NotifyAboutCharacterHurt(CCharacter sourceChar)
    {
        if (sourceChar == m_CCharacter)
        {
            return;
        }

        if (m_CCharacter.GetCharState() == ECharStates.DEAD)
        {
            return;
        }

        Vector3 sourcePos = sourceChar.transform.position;
        float newDist = Vector3.Distance(this.transform.position, sourcePos);

        // Only terrorists react, and only to a character of their own type hurt within 3 units.
        if (m_CCharacter.IsTerrorist() && m_CCharacter.GetCharType() == sourceChar.GetCharType() && newDist < 3.0f)
        {			
            m_LastCompanionSeenHurt = sourceChar;
            if (m_IsAwareOfEnemy == false)
            {
                CGUIFlyOutText.CreateExclamationMark(m_CCharacter);
            }
        }
    }

    /// <summary>
    /// Tests whether should go into seeking cover on being shot
    /// </summary>
    /// <returns>'true' if should, 'false' otherwise</returns>
    private bool ResolveCoverOrWait(CCharacter enemy)
    {
        // Without a known enemy the answer is always no cover.
        if (enemy == null)
        {
            return false;
        }

        float enemyHitProb = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, enemy, m_CCharacter);
        float myHitProb = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, m_CCharacter, enemy);
        // Example: enemy hit chance 0.7 and own 0.3 give a gap of 0.4, which goes to cover when
        // the profile's minimum is 0.3.
        if (enemyHitProb - myHitProb > m_AIBehaviour.GetTargetShootMinimalProbability())
        {
            return true;
        }

        // Being hit the profile's maximum number of times in the current turn also sends the
        // character to cover.
        if (m_UnderFireCounter >= m_AIBehaviour.GetMaxShootsOnMeForCoverChange())
        {
            return true;
        }

        return false;
    }

    public void ResetStartTurnStates()
    {
        // Called at turn start so grenade checks can run again.
        m_FirstGrenadeTry = false;
    }

    private float GetMinGrenadeDistance()
    {
        // Closer throws are allowed from cover: 4 instead of 7.
        float dist = 7.0f;
        if (m_CCharMovement.GetCurrCoverEnv() != null)
        {
            dist = 4.0f;
        }

        return dist;
    }

    public void SetScriptedBehaviour(AAIScriptedBehaviour behav)
    {
        // A null behaviour switches back to NONE; any other switches to SCRIPT, which makes
        // IsTaskSuitable reject every task.
        if (behav == null)
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.NONE;
        }
        else
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.SCRIPT;
        }
        m_ScriptedBehaviour = behav;
        if (m_ScriptedBehaviour)
        {
            m_ScriptedBehaviour.InitScript(m_CCharacter);
        }
    }

    // TERRORIST DEBUGGING

    public bool Get_IsAwareOfEnemy() { return m_IsAwareOfEnemy; }
    /// <summary>
    /// Sets the flag directly, skipping the speed update and team detection done by
    /// SetAwareOfEnemy.
    /// </summary>
    public void Set_IsAwareOfEnemy( bool isAware) { m_IsAwareOfEnemy = isAware; }
    

    public CCharacter Get_LastTarget() { return m_LastTarget;}
    public void Set_LastTarget( CCharacter chr) { m_LastTarget = chr; }

    public int Get_m_LastTurnFired() { return m_LastTurnFired; }
    public void Set_m_LastTurnFired( int turn) { m_LastTurnFired = turn; }

    public int Get_UnderFireCounter() { return m_UnderFireCounter; }
    public void Set_UnderFireCounter (int counter) { m_UnderFireCounter = counter; }

    public CCharacter Get_LastAttacker() { return m_LastAttacker; }
    public void Set_LastAttacker( CCharacter chr) { m_LastAttacker = chr; }

    public int Get_LastTurnUnderFire() { return m_LastTurnUnderFire; }
    public void Set_LastTurnUnderFire ( int turn) { m_LastTurnUnderFire = turn; }

    public CCharacter Get_LastKnifeAttacker() { return m_LastKnifeAttacker; }
    public void Set_LastKnifeAttacker( CCharacter chr) { m_LastKnifeAttacker = chr; }

    public int Get_AttackedByKnifeInTurn() { return m_AttackedByKnifeInTurn; }
    public void Set_AttackedByKnifeInTurn( int turn) { m_AttackedByKnifeInTurn = turn; }

    public CCharacter Get_LastHeardShooter() { return m_LastHeardShooter; }
    public void Set_LastHeardShooter( CCharacter chr) { m_LastHeardShooter = chr; }

    public bool Get_ExplosionHeard() { return m_ExplosionHeard; }
    public void Set_ExplosionHeard( bool heard) { m_ExplosionHeard = heard; }

    public Vector3 Get_LastExplosionPosition() { return m_LastExplosionPosition; }
    public void Set_LastExplosionPosition( Vector3 pos) { m_LastExplosionPosition = pos; }

    public int Get_PatrolWaitTurnCount() { return m_PatrolWaitTurnCount; }
    public void Set_PatrolWaitTurnCount( int count) { m_PatrolWaitTurnCount = count; }

    public void Set_AIBehaviourSpecialType(EAIBehaviourSpecialType type)
    {
        m_AIBehaviourSpecialType = type;
    }

    public void Set_SpecialBehaviourDestination(CSpecialBehaviourTarget dest)
    {
        m_SpecialBehaviourDestination = dest;
    }

    /// <summary>
    /// Changes only the field, not m_AIBehaviour, once Start has run.
    /// </summary>
    public void Set_AIBehaviorType(EAIBehaviourType type)
    {
        m_AIBehaviourType = type;
    }

    public void Set_AIBehaviorType(string type)
    {
        // Any string other than "NORMAL" gives SMART.
        if (type == "NORMAL")
        {
            m_AIBehaviourType = EAIBehaviourType.NORMAL;
        }
        else
        {
            m_AIBehaviourType = EAIBehaviourType.SMART;
        }
    }

    public void Set_AIBehaviourSpecialType(string type)
    {
        // Empty or unrecognized strings give NONE.
        if (type == "DEFEND")
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.DEFEND;
        }
        else if (type == "ATTACK_WAVE")
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.ATTACK_WAVE;
        }
        else
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.NONE;
        }
    }

    public void Set_SpecialBehaviourDestination(string name)
    {

        // Empty text or the word "null" clears the destination.
        if (String.IsNullOrEmpty(name) || name == "null")
        {
            m_SpecialBehaviourDestination = null;
            return;
        }

        // The first scene object with a matching name is taken; if none matches, the previous
        // destination stays.
        CSpecialBehaviourTarget[] p = FindObjectsOfType(typeof(CSpecialBehaviourTarget)) as CSpecialBehaviourTarget[];

        foreach (var p_a in p)
        {
            if (p_a.name == name)
            {
                m_SpecialBehaviourDestination = p_a;
                break;
            }
        }
    }

    public void Set_SpecialScript(string name)
    {
        // Unlike SetScriptedBehaviour, this sets the field only: the special type is not changed
        // and InitScript is not called.
        if (String.IsNullOrEmpty(name) || name == "null")
        {
            m_ScriptedBehaviour = null;
            return;
        }

        // The first scene script with a matching name is taken; with no match the previous script
        // stays.
        AAIScriptedBehaviour[] p = FindObjectsOfType(typeof(AAIScriptedBehaviour)) as AAIScriptedBehaviour[];

        foreach (var p_a in p)
        {
            if (p_a.name == name)
            {
                m_ScriptedBehaviour = p_a;
                break;
            }
        }

    }
    // END TERRORIST DEBUGGING

}
