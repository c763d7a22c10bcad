/*
 * Works out what one character perceives: which opposing characters and team mates it sees, how
 * well covered a target is, which cover to move behind, and where to aim. The constructor caches
 * the character's data, movement and AI components and an optional "FOW Revealer" child.
 * UpdateAwareOf refills the enemy and companion visibility dictionaries from CCharacterManager.
 * Most queries read those dictionaries and fall back to direct raycasts when a target is missing
 * from them. Spot distances are kept squared and differ between operators and terrorists that are
 * not yet aware of an enemy, and the enemy-detection flag is static, so one value is shared by
 * every instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a sense behavior for a Character.
/// This behavior is used to get information from the environment in new ways or acquire new information.
/// Each sense is a behavior.
/// This class has sets priorities about senses.
/// </summary>
public class CCharSenses
{
    /// <summary>
    /// Returned unchanged by GetFOVSpotAngle; being const, it is the same for every character.
    /// </summary>
    public const float m_FOVSpotAngle = 105.0f;


    /// <summary>
    /// Heights in world units above the character's transform position; the visibility rays below
    /// always start from the standing head height.
    /// </summary>
    public const float c_PotentialHeadPosDuck = 1.0f;
    public const float c_PotentialHeadPosStand = 1.5f;
    public const float c_PotentialChestPos = 0.7f;
    /// <summary>
    /// Used by GetCoverForShooting to reject a cover lying toward the enemy when the enemy's
    /// distance minus the cover's distance is under this value.
    /// </summary>
    private const float c_MinDistanceBetweenCoverAndEnemy = 3.0f;
    /// <summary>
    /// Cosine limit: 0.5 is cos 60°, so the enemy must lie within 60° of the direction opposite the
    /// cover's forward vector.
    /// </summary>
    private const float c_ValidSafeObstacleCosA = 0.5f;
    private const float c_MaxShootDispAngle = 2.0f;

    /// <summary>
    /// Global visible-enemy count from the last UpdateAwareOf that got past its early exits.
    /// </summary>
    private int m_PrevVisEnemiesCount = 0;
    /// <summary>
    /// Static, so one flag covers all characters; it is only read and written through the two
    /// static methods below.
    /// </summary>
    private static bool s_EnemyDetectionActive = false;


    #region Private Member Variables

    /* Imported vars */
    private CCharacter m_Character;
    private CCharData m_CharacterData;
    private CCharMovement m_CharacterMovement;
    private CCharAI m_CharacterAI;
    private FOWRevealer m_FOWRevealer = null;

    /* Local vars */
    private float m_MaxSpotDistSqr = 20.0f * 20.0f;
    /// <summary>
    /// Squared distances; SetMaxSpotDist keeps the patrol value at a quarter of the squared value,
    /// which is half the linear range (20 units gives 400 and 100).
    /// </summary>
    private float m_MaxSpotPatrolDistSqr = 10.0f * 10.0f;

    /// <summary>
    /// Keyed by character; UpdateAwareOf fills this with visible opposing characters and
    /// m_Companions with visible team mates.
    /// </summary>
    private CCharacterVisDictionaryLocal m_AwareOf = new CCharacterVisDictionaryLocal();
    private CCharacterVisDictionaryLocal m_Companions = new CCharacterVisDictionaryLocal();
    #endregion

    #region static methods
    public static bool EnemyDetectionActive()
    {
        return s_EnemyDetectionActive;
    }

    public static void SetEnemyDetectionActive(bool active)
    {
        s_EnemyDetectionActive = active;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// CCharSenses this instance.
    /// </summary>
    public CCharSenses(CCharacter character)
    {
        m_Character = character;
        m_CharacterData = character.GetCharDataComponent();
        m_CharacterMovement = character.GetMovementComponent();
        m_CharacterAI = character.GetAIComponent();

        // Without such a child m_FOWRevealer stays null and SetMaxSpotDist skips the revealer
        // range update.
        Transform FOWTrans = character.transform.FindChild("FOW Revealer");
        if ( FOWTrans )
        {
            m_FOWRevealer = FOWTrans.GetComponent<FOWRevealer>();
        }
    }

    /// <summary>
    /// Counts the target's team mates that are not dead, sleeping or incapacitated and whose
    /// straight-line distance to the target is at least minDist and below maxDist; with minDist 0
    /// and maxDist 5, a mate exactly 5 units away is not counted.
    /// </summary>
    public int GetEnemyCompanionsCountInDistance(CCharacter enemyTarget, float minDist, float maxDist)
    {
        List<CCharacter> ListOfEnemyCharType = null;
        // The list chosen is the target's own team, so the count is of the target's companions,
        // not of this character's.
        switch(enemyTarget.GetCharType())
        {
            case ECharType.OPERATOR:
                ListOfEnemyCharType = CCharacterManager.GetOperatorsList();
                break;

            case ECharType.TERRORIST:
                ListOfEnemyCharType = CCharacterManager.GetTerroristsList();
                break;
        }//switch(enemyTarget.GetCharType())

        int CountOfEnemyCompanions = 0;

        foreach (CCharacter Character in ListOfEnemyCharType)
        {
            if( Character == enemyTarget )
            {// Exclude the targeted enemy from current search
                continue;
            }//if( Character == enemyTarget )

            if (Character.GetCharState() == ECharStates.DEAD)
            {// Dont count dead enemy characters
                continue;
            }//if (Character.GetCharState() == ECharStates.DEAD)

            if (Character.GetCharState() == ECharStates.SLEEPING)
            {// Dont count sleeping enemy characters
                continue;
            }//if (Character.GetCharState() == ECharStates.SLEEPING)

            if (Character.GetCharState() == ECharStates.INCAPACITATED)
            {// Dont count incapacitated enemy characters
                continue;
            }//if (Character.GetCharState() == ECharStates.INCAPACITATED)

            float tmpDist = Vector3.Distance( enemyTarget.transform.position, Character.transform.position );
            if( tmpDist >= minDist && tmpDist < maxDist)
            {
                CountOfEnemyCompanions++;
            }//if( tmpDist >= minDist && tmpDist < maxDist)
        }//foreach (CCharacter Character in ListOfEnemyCharType)

        return CountOfEnemyCompanions;
    }

    /// <summary>
    /// Casts from this character's standing head height plus peek offset to the opponent's standing
    /// head plus its peek offset; the head counts as visible when CTools.Raycast reports no hit.
    /// </summary>
    public bool CheckOpponentHeadVisibility(CCharacter opponent)
    {
        float PosHeadHeight = c_PotentialHeadPosStand;

        Vector3 MyHeadPosition = m_Character.transform.position + PosHeadHeight * Vector3.up + m_CharacterMovement.GetHeadPeekOffset();
        Vector3 OppoHeadPosition = opponent.transform.position + c_PotentialHeadPosStand * Vector3.up + opponent.GetMovementComponent().GetHeadPeekOffset(false);

        Vector3 RayVec = OppoHeadPosition - MyHeadPosition;
        float RayVecLength = Mathf.Sqrt(RayVec.sqrMagnitude);

        // The ray stops 0.2 units short of the target point; when the two points are 0.2 units
        // apart or closer, no ray is cast and the head counts as visible.
        if( RayVecLength - 0.2f <= 0f)
        {
            return true;
        }

        Ray RayToTarget = new Ray(MyHeadPosition, RayVec);
        return !CTools.Raycast( RayToTarget, RayVecLength - 0.2f, 2);
    }


    // Do visibility test emiting ray into enemies chest point
    public bool CheckOpponentChestVisibility(CCharacter opponent)
    {
        float PosHeadHeight = c_PotentialHeadPosStand;

        Vector3 MyHeadPosition = m_Character.transform.position + PosHeadHeight * Vector3.up + m_CharacterMovement.GetHeadPeekOffset();
        // Targets the opponent's chest body-target point instead of a fixed height.
        Vector3 OppoChestPosition = opponent.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST);

        Vector3 RayVec = OppoChestPosition - MyHeadPosition;
        float RayVecLength = Mathf.Sqrt(RayVec.sqrMagnitude);

        // A character not aware of any enemy tests only the first 5 units: for a chest 12 units
        // away the length becomes 5 and the ray covers 4.8 units, so obstacles beyond that are not
        // checked.
        if (!m_Character.IsAwareOfEnemy())
        {
            RayVecLength = Mathf.Min(RayVecLength, 5f);
        }

        if (RayVecLength - 0.2f <= 0f)
        {
            return true;
        }

        Ray RayToTarget = new Ray(MyHeadPosition, RayVec );
        return !CTools.Raycast(RayToTarget, RayVecLength - 0.2f, 2);
    }

    /// <summary>
    /// Exits early when this character is sleeping, when the level is not ready, or on turn 1 of a
    /// generated hold-position mission while waiting for the player; otherwise it refreshes both
    /// dictionaries and the previous visible-enemy count.
    /// </summary>
    public void UpdateAwareOf(bool force_refresh = false)
    {
        if (m_Character.GetCurrState() == ECharStates.SLEEPING)
        {// Sleeping character will notice nobody
            return;
        }//if (m_Character.GetCurrState() == ECharStates.SLEEPING)

        if (!CLevelInit.IsLevelReadyToRun())
        {
            return;
        }

        // No need to check senses in this case
        // All terrorists are invisible to players as they do not have units resurrected
        // and we want to reveal them to player in step of resurrecting
        if (CLevelInit.IsGeneratedMission() && CLevelInit.GetGeneratedMissionType() == EGeneratedMissionType.HOLD_POSITION &&
            CTurnManager.GetCurrentTurn() == 1 && CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION)
        {
            return;
        }

        // Be aware of opposing team visible units
        ECharType EnemyTeamType = m_Character.GetCharDataComponent().GetEnemyCharType();
        // The out arguments replace m_AwareOf and m_Companions with whatever the manager hands
        // back.
        CCharacterManager.GetVisibilityOfCharacter(m_Character, EnemyTeamType, out m_AwareOf);

        // Register yourself to visible team mates
        CCharacterManager.GetVisibilityOfCharacter(m_Character, m_Character.GetCharType(), out m_Companions);

        int VisEnemiesCount = CCharacterManager.GetVisibleEnemiesCountGlobaly(m_Character);
        
        // Only the currently active character refreshes the enemy buttons and terrorist graphics
        // visibility.
        if (CCharacterManager.GetActiveCharGO() == m_CharacterAI.gameObject)
        {
            CGUIEnemyButton.RefreshVisibleEnemiesInfo();
            CCharacterManager.UpdateTerroristsGfxVisibility( m_Character );
        }//if (CCharacterManager.GetActiveCharGO() == m_CharacterAI.gameObject)

        m_PrevVisEnemiesCount = VisEnemiesCount;
    }

    public CCharacterVisDictionaryLocal GetCompanions()
    {
        return m_Companions;
    }

    public int GetEnemySeenCount()
    {
        return m_AwareOf.Count;
    }

    public bool CanSeeEnemy(CCharacter character)
    {
        return m_AwareOf.ContainsKey(character);
    }

    /// <summary>
    /// Linear scan by squared distance over visible enemies; returns null when none are visible,
    /// and on equal distances the first one found is kept.
    /// </summary>
    public CCharacter GetNearestEnemy()
    {
        CCharacter FoundEnemy = null;
        float MinEnemyDistance = float.MaxValue;
        foreach (var visiblePair in m_AwareOf)
        {
            float CurrEnemyDist = (m_Character.transform.position - visiblePair.Key.transform.position).sqrMagnitude;
            if( CurrEnemyDist < MinEnemyDistance )
            {
                FoundEnemy = visiblePair.Key;
                MinEnemyDistance = CurrEnemyDist;
            }//if ( CurrEnemyDist < MinEnemyDistance)
        }
        return FoundEnemy;
    }

    /// <summary>
    /// Higher means better covered. A target missing from m_AwareOf is probed directly: head hidden
    /// gives 1, head visible but chest hidden gives 0.5, and both visible gives 0.
    /// </summary>
    public float GetCoverQualityForTarget( CCharacter target )
    {
        TCharacterVisLocal VisibInfoOut;
        bool CoverQualityContaining = m_AwareOf.TryGetValue( target, out VisibInfoOut );
        if (!CoverQualityContaining)
        {
            bool HeadVisible = CheckOpponentHeadVisibility(target);
            if ( HeadVisible )
            {
                bool ChestVisibility = CheckOpponentChestVisibility(target);
                return !ChestVisibility ? 0.5f : 0f;
            }
            return 1f;
        }

        return VisibInfoOut.CoverQuality;
    }

    /// <summary>
    /// For a target missing from m_AwareOf, the target's movement component judges great cover
    /// along the flattened direction from this character to the target.
    /// </summary>
    public bool HasTargetGreatCover(CCharacter target)
    {
        TCharacterVisLocal VisibInfoOut;
        bool CoverQualityContaining = m_AwareOf.TryGetValue(target, out VisibInfoOut);
        if ( !CoverQualityContaining )
        {
            Vector3 CharForwardVector = target.transform.position - m_Character.transform.position;
            CharForwardVector.y = 0f;
            return target.GetMovementComponent().CheckGreatCover(CharForwardVector);
        }

        return VisibInfoOut.GreatCover;
    }

    /// <summary>
    /// Example: dist 16 stores 256 and 64 (8 units when patrolling) and sets the revealer range to
    /// (2, 18).
    /// </summary>
    public void SetMaxSpotDist(float dist)
    {
        m_MaxSpotDistSqr = dist * dist;
        m_MaxSpotPatrolDistSqr = dist * dist / 4f;
        if (m_FOWRevealer)
        {
            m_FOWRevealer.range = new Vector2(2f, dist + 2f);
        }
    }

    /// <summary>
    /// Operators always get the full range; terrorists get it only while aware of an enemy,
    /// otherwise the shorter patrol range.
    /// </summary>
    public float GetMaxSpotDistSqr()
    {
        if (m_Character.GetCharType() == ECharType.OPERATOR)
        {
            return m_MaxSpotDistSqr;
        }//if (m_Character.GetCharType() == ECharType.OPERATOR)

        if (m_Character.IsAwareOfEnemy())
        {// when terrorist is aware of enemy, he should widen his max see distance to normal one
            return m_MaxSpotDistSqr;
        }//if (m_Character.IsAwareOfEnemy())
        else
        {
            return m_MaxSpotPatrolDistSqr;
        }
    }

    public float GetFOVSpotAngle()
    {
        return m_FOVSpotAngle;
    }

    /// <summary>
    /// Chooses a free cover slot reachable within the near walk distance. The nearest partial cover
    /// by path (quality strictly between 0 and 1) wins, then the nearest full-quality cover;
    /// otherwise it returns null and standPosition is the current position.
    /// </summary>
    public CCoverEnvelope GetCoverForShooting(CCharacter enemyAgainst, ECoverSearchDisposition disposition, out Vector3 standPosition)
    {
        standPosition = Vector3.zero;

        // With no AP it returns null and leaves standPosition at Vector3.zero, not at the
        // character's position.
        if (m_CharacterData.GetCurrAP() == 0)
        {// We need 1 AP to cover
            return null;
        }

        bool IsDefending = (m_CharacterAI.m_AIBehaviourSpecialType == EAIBehaviourSpecialType.DEFEND);

        Vector3 CharPosition = m_Character.transform.position;
        Vector3 EnemyPosition = enemyAgainst.transform.position;
        Vector3 EnemyDirVec = EnemyPosition - CharPosition;
        EnemyDirVec.y = 0f;
        float EnemyDist = Mathf.Sqrt(EnemyDirVec.sqrMagnitude);

        CSpecialBehaviourTarget DefenseZone = null;
        if (IsDefending)
        {
            DefenseZone = m_CharacterAI.m_SpecialBehaviourDestination;
        }//if (IsDefending)


        float MaxWalkDist = m_CharacterData.GetNearMaxWalkDist();
        // Cover envelope for soldier to stop behind
        CCoverEnvelope CoverToMove = null;
        CCoverEnvelope BestVisibleCover = null;
        float MinPathDistSqr = float.MaxValue;
        float MinPathDistSqr2 = float.MaxValue;
        Vector3 BestVisibleCoverStandPos = Vector3.zero;

        // Each overlapping collider sits under an object whose parent carries the CCoverEnvelope
        // component.
        foreach (Collider TmpHitCollider in CTools.OverlapSphere(CharPosition, MaxWalkDist, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_ENVELOPE)))
        {
            CCoverEnvelope TmpCover = TmpHitCollider.gameObject.transform.parent.GetComponent<CCoverEnvelope>();
            if (TmpCover.GetEnvelopeType() == ECoverEnvelopeType.CET_MIDDLE_STAND)
            {
                continue;
            }

            // -1 means every slot of this envelope is occupied.
            int UnoccupiedCoverIndex = TmpCover.GetEnvelopeFirstUnoccupiedIndex();
            if( UnoccupiedCoverIndex == -1 )
            {
                continue;
            }

            Vector3 CoverPosition = TmpCover.GetPositionByOccupyIndex(UnoccupiedCoverIndex);

            Vector3 CurrCoverDir = CoverPosition - CharPosition;
            CurrCoverDir.y = 0f;
            float CoverDist = Mathf.Sqrt(CurrCoverDir.sqrMagnitude);
            // Path distance can exceed the straight-line overlap radius; a negative value means no
            // path, and both cases are rejected below.
            float CurrCoverDist = CTools.GetPathDistance(CoverPosition, CharPosition);

            // Stay near enough
            // Also primarily answers for pathable position
            if (CurrCoverDist < 0f)
            {
                continue;
            }//if (CurrCoverDist < 0f)

            if (CurrCoverDist > MaxWalkDist)
                continue;

            float TmpCurrCoverDistSqr = CurrCoverDist * CurrCoverDist;
            // Skips covers farther by path than the best partial cover so far; this also limits
            // full-quality candidates.
            if (TmpCurrCoverDistSqr > MinPathDistSqr)
            {
                continue;
            }

            if (IsDefending)
            {// Defending AI fitst will search for cover in it's defensive ellipse
                Vector3 CoverEnvelopePos = TmpCover.transform.position;

                // Only x and z are compared, and the test is a circle of m_Radius around the
                // defense target; DefenseZone is always set when IsDefending is true.
                Vector2 CoverOnDefenseEllipse = new Vector2(CoverEnvelopePos.x, TmpCover.transform.position.z);
                Vector2 DefenseTargetCenter = new Vector2(DefenseZone.transform.position.x, DefenseZone.transform.position.z);

                if (!CMathHelper.IsPointInCircle(CoverOnDefenseEllipse, DefenseTargetCenter, DefenseZone.m_Radius))
                {
                    continue;
                }//if ( !CMathHelper.IsPointInCircle(CoverOnDefenseEllipse, DefenseTargetCenter, DefenseZone.m_Radius ))
            }//if (IsDefending)

            // Try to do not find cover which brings bot too close to the enemy
            float DistCharEnemy = Vector3.Dot(CurrCoverDir, EnemyDirVec);
            // DistCharEnemy is a dot product, not a distance: a positive value means the cover
            // lies toward the enemy. Example: enemy 10 units away, cover 8 units toward it, 10 - 8
            // = 2 < 3, so it is rejected.
            if (DistCharEnemy > 0f && EnemyDist - CoverDist < c_MinDistanceBetweenCoverAndEnemy)
            {
                continue;
            }//if (DistCharEnemy > 0f && EnemyDist - CoverDist < c_MinDistanceBetweenCoverAndEnemy)

            Vector3 FromCoverVector = EnemyPosition - CoverPosition;
            // Cosine between the cover's back direction and the direction to the enemy; below 0.5
            // the cover does not stand between them closely enough.
            float FromCoverOppoAngleCos = Vector3.Dot(-TmpCover.GetForwardVector(), FromCoverVector.normalized);
            if( FromCoverOppoAngleCos < c_ValidSafeObstacleCosA)
            {
                continue;
            }//if( FromCoverOppoAngleCos < c_ValidSafeObstacleCosA)

            // DEFENSIVE drops covers toward the enemy and AGRESSIVE drops those away from it; any
            // other disposition accepts both, and a dot product of exactly 0 passes either.
            switch (disposition)
            {
                case ECoverSearchDisposition.DEFENSIVE:
                    if (DistCharEnemy > 0f)
                    {
                        continue;
                    }
                    break;
                case ECoverSearchDisposition.AGRESSIVE:
                    if(DistCharEnemy < 0f)
                    {
                        continue;
                    }
                    break;
            }//switch (disposition)

            int WorstQualityEnvelopeIndex = 0;
            // Worst quality of the spot as seen by the enemy's character type; the envelope index
            // it reports is not used here.
            float CoverQuality = CCoverEnvelope.GetPotentialCoverWorstQuality(CoverPosition, enemyAgainst.GetCharType(), out WorstQualityEnvelopeIndex);
            
            // Any partial cover that gets this far is at least as close by path as the previous
            // best, so later equal-distance covers replace earlier ones.
            if ( CoverQuality > 0f && CoverQuality < 1f)
            {
                CoverToMove = TmpCover;
                MinPathDistSqr = TmpCurrCoverDistSqr;
                standPosition = CoverPosition;
            }

            // Full-quality covers keep their own nearest-distance record so they serve only as the
            // fallback below.
            if (CoverQuality == 1f && TmpCurrCoverDistSqr < MinPathDistSqr2)
            {
                BestVisibleCover = TmpCover;
                MinPathDistSqr2 = TmpCurrCoverDistSqr;
                BestVisibleCoverStandPos = CoverPosition;
            }//if ( CoverQuality == 1f )
        }//foreach (Collider HitCollider in CTools.OverlapSphere(...


        if (!CoverToMove)
        {// We did not find irregular cover - try to move and stand in cover
            if (BestVisibleCover)
            {
                CoverToMove = BestVisibleCover;

                standPosition = BestVisibleCoverStandPos;
            }
            else
            {
                CoverToMove = null;
                standPosition = m_Character.transform.position;
            }
        }

        return CoverToMove;
    }

    /// <summary>
    /// Aims at the chest when CheckOpponentChestVisibility passes, otherwise at the head. The
    /// returned direction and distance start from this character's head height: 1.5 when standing,
    /// 0.5 otherwise.
    /// </summary>
    public void GetShootingPositionAndDirectionForTarget(CCharacter target, out Vector3 position, out Vector3 direction, out float distance)
    {
        float PosHeadHeight = c_PotentialHeadPosStand;
        if (!m_Character.GetMovementComponent().IsStanding())
        {
            PosHeadHeight = 0.5f;
        }//if (!m_Character.GetMovementComponent().IsStanding())
        Vector3 MyHeadPosition = m_Character.transform.position + PosHeadHeight * Vector3.up;

        GameObject TargetPoint = target.GetBodyTarget(ECharBodyTargetTypes.CHEST);
        if (!CheckOpponentChestVisibility( target ))
        {
            TargetPoint = target.GetBodyTarget(ECharBodyTargetTypes.HEAD);
        }//if (!CheckOpponentChestVisibility( target ))

        position = TargetPoint.transform.position;
        direction = (TargetPoint.transform.position - MyHeadPosition).normalized;
        distance = Vector3.Distance(TargetPoint.transform.position, MyHeadPosition);
    }

    // Rotate main ray around its up vector to deviate it randomly left or right
    public Vector3 GetShootingMissedDirection(Vector3 baseDir)
    {
        // choose to rotate left or right
        float horOffset = 1.0f;
        // Random.Range with int bounds excludes the maximum, so this is 0 or 1 with equal chance.
        // The result rotates baseDir by 2 degrees left or right around an up axis perpendicular to
        // it.
        int ShootDispType = UnityEngine.Random.Range(0, 2);
        if (ShootDispType > 0)
        {
            horOffset = -horOffset;
        }

        // 1. direction x world up = right vector
        Vector3 rightVector = Vector3.Cross(baseDir, Vector3.up);
        // 2. right vector x direction = up vector
        Vector3 upVector = Vector3.Cross(rightVector, baseDir);

        // rotate on up axis to left or right
        return (Quaternion.AngleAxis(horOffset * 2.0f, upVector) * baseDir).normalized;
    }

    public int Get_PrevVisEnemiesCount() { return m_PrevVisEnemiesCount; }
    public CCharacterVisDictionaryLocal Get_AwareOf() { return m_AwareOf; }
    public CCharacterVisDictionaryLocal Get_Companions() { return m_Companions; }

    #endregion
}
