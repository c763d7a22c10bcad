/*
 * Defines a cover spot placed in a level. Start caches the envelope's axes and the width of its
 * first child, splits middle envelopes into 0.75-wide character slots (other types get one slot),
 * and hides the child renderers. GetTargetPos assigns characters to slots: it picks a free slot
 * near a hit point on this envelope, or walks the m_PrevEnvelope/m_NextEnvelope chain to a
 * neighbour. OccupyByCharacter and UnoccupyByCharacter maintain the per-slot character array.
 * Static helpers rate a ground point as cover against known enemies with raycasts, find the
 * nearest unlocked envelope, lock or show envelopes in bulk, and derive facing and peek-shooting
 * choices from the envelope type. Most instance methods read fields that only Start fills, so
 * Start must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCoverEnvelope : MonoBehaviour
{
    /// <summary>
    /// Selects the slot layout and the facing and peek rules: the two middle types get several
    /// slots along the width, every other type gets one slot at an edge.
    /// </summary>
    public ECoverEnvelopeType m_CoverType = ECoverEnvelopeType.CET_MIDDLE_STAND;
    /// <summary>
    /// Width in world units, taken in Start from the x of the first child's lossy scale; the slot
    /// count and the slot positions are derived from it.
    /// </summary>
    private float m_Width;
    /// <summary>
    /// Neighbouring envelopes in a chain. GetTargetPos follows these links, through the scripts
    /// cached in Start, when this envelope has no free slot.
    /// </summary>
    public GameObject m_PrevEnvelope;
    public GameObject m_NextEnvelope;
    /// <summary>
    /// Name used by the static lock helpers to pick envelopes; LockAllEnvs skips envelopes whose
    /// name is empty.
    /// </summary>
    public string m_UniqueName = string.Empty;
    /// <summary>
    /// Only GetClosestCoverEnv reads this flag, and it passes over locked envelopes.
    /// </summary>
    private bool m_IsLocked;
    /// <summary>
    /// Cosine threshold for IsGreatCover; 0.34 corresponds to roughly 70 degrees off the forward
    /// axis.
    /// </summary>
    private const float c_CoverAngleCos = 0.34f;
    private const float c_CornerSideOffset = 0.25f;
    private const float c_CornerWallOffset = 0.25f;
    private const float c_MiddleWallOffset = 0.25f;
    /// <summary>
    /// Width one character takes along the envelope; both the slot count and the slot spacing use
    /// it.
    /// </summary>
    private const float c_CharacterWidth = 0.75f;
    /// <summary>
    /// Yaw limit in degrees. It separates front from left and right in GetRotationByCoverEnvelope,
    /// and it is the turn beyond which NeedPeekForShooting switches to a peek animation.
    /// </summary>
    private const float c_ModusOperandiFrontAngle = 45f;
    private Transform m_Transform;
    private CCoverEnvelope m_PrevEnvelopeScript;
    private CCoverEnvelope m_NextEnvelopeScript;
    /// <summary>
    /// Cached once in Start, so later rotation of the envelope is not reflected in slot positions
    /// or facing checks, although the position is read live.
    /// </summary>
    private Vector3 m_ForwardVector;
    private Vector3 m_RightVector;
    private int m_PositionsCount;
    /// <summary>
    /// One entry per slot holding the character using it, with null marking a free slot; the array
    /// itself stays null until Start runs.
    /// </summary>
    private CCharacter[] m_PositionsOccupied;
    private static bool s_SettingsRestored = false;
    /// <summary>
    /// Current visibility shared by all envelopes, so ShowEnvelopes can skip a pass that changes
    /// nothing; new envelopes still hide their renderers in Start whatever its value.
    /// </summary>
    private static bool s_EnvelopesShown = false;

    private void Start()
    {
        if (m_PrevEnvelope)
        {
            m_PrevEnvelopeScript = m_PrevEnvelope.GetComponent<CCoverEnvelope>();
        }

        if (m_NextEnvelope)
        {
            m_NextEnvelopeScript = m_NextEnvelope.GetComponent<CCoverEnvelope>();
        }

        m_Transform = transform;
        // Both axes come from the rotation alone, so they are unit length whatever the scale.
        m_ForwardVector = m_Transform.rotation * Vector3.forward;
        m_RightVector = m_Transform.rotation * Vector3.right;
        // Requires at least one child; that child's world x scale is taken as the envelope width.
        m_Width = m_Transform.GetChild(0).lossyScale.x;

        if (!s_SettingsRestored)
        {
            RestoreSettings();
        }

        if (m_CoverType == ECoverEnvelopeType.CET_MIDDLE_DUCK || m_CoverType == ECoverEnvelopeType.CET_MIDDLE_STAND)
        {
            // Slot count is the width minus one character, divided by the character width, rounded
            // up, and at least one. Width 3.0 gives ceil(2.25/0.75) = 3, width 2.0 gives
            // ceil(1.67) = 2, and width 0.5 gives ceil(-0.33) = 0, which is raised to 1.
            m_PositionsCount = Mathf.Max(Mathf.CeilToInt((m_Width - c_CharacterWidth) / c_CharacterWidth), 1);
        }
        else
        {
            m_PositionsCount = 1;
        }

        if (m_PositionsCount > 0)
        {
            m_PositionsOccupied = new CCharacter[m_PositionsCount];
        }

        // Hides every direct child renderer, so envelopes stay invisible in play until
        // ShowEnvelopes turns them on.
        foreach (Transform t in transform)
        {
            if (t.GetComponent<Renderer>())
            {
                t.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the slot index the character holds, or -1 when it holds none or the slots are not
    /// set up yet.
    /// </summary>
    public int GetOccupyPosByChar(CCharacter character)
    {
        if (m_PositionsOccupied == null)
            return -1;
        
        for (int i = 0; i < m_PositionsCount; i++)
        {
            if (m_PositionsOccupied[i] == character)
                return i;
        }
        return -1;
    }

    public Vector3 GetForwardVector()
    {
        return m_ForwardVector;
    }

    /// <summary>
    /// Changes the slot spacing and the corner offsets, but not m_PositionsCount, which Start
    /// fixed.
    /// </summary>
    public void SetWidth(float val)
    {
        m_Width = val;
    }

    public float GetWidth()
    {
        return m_Width;
    }

    /// <summary>
    /// Grenade offset by cover type. Ducking types rise one unit. Standing corners also step 0.5
    /// sideways; for a level envelope Cross(forward, up) points opposite m_RightVector, so left
    /// corners move toward the left edge and right corners toward the right. Middle stand gets
    /// zero.
    /// </summary>
    public Vector3 GetGrenadeOffsetPosition()
    {
        Vector3 offset = Vector3.zero;
        switch (m_CoverType)
        {
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:
                offset = Vector3.up;
                break;
            case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
                offset = 0.5f * Vector3.Cross(m_ForwardVector, Vector3.up) + 1.0f * Vector3.up;
                break;
            case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
                offset = -0.5f * Vector3.Cross(m_ForwardVector, Vector3.up) + 1.0f * Vector3.up;
                break;
        }
        return offset;
    }

    /// <summary>
    /// Head offset while peeking. Ducking types rise 0.5 whatever the watcher flag is. Standing
    /// corners lean 0.7 toward their edge only when watcher is true. Every other case gives zero.
    /// </summary>
    public Vector3 GetHeadInPeekOffset(bool watcher)
    {
        Vector3 offset = Vector3.zero;
        switch (m_CoverType)
        {
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:
                offset = 0.5f * Vector3.up;
                break;
            case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
                if (watcher)
                    offset = 0.7f * Vector3.Cross(m_ForwardVector, Vector3.up);
                break;
            case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
                if (watcher)
                    offset = -0.7f * Vector3.Cross(m_ForwardVector, Vector3.up);
                break;
        }
        return offset;
    }

    /// <summary>
    /// Occupies the slot under the character's current position, even if another character already
    /// holds it.
    /// </summary>
    public void OccupyByCharacter(CCharacter character)
    {
        OccupyByCharacter(character, GetOccupyIndexByHitPos(character.transform.position));
    }

    /// <summary>
    /// Overwrites slot pos without any check; pos must lie in 0..m_PositionsCount-1, and Start must
    /// already have created the array.
    /// </summary>
    public void OccupyByCharacter(CCharacter character, int pos)
    {
        m_PositionsOccupied[pos] = character;
    }

    /// <summary>
    /// Frees only the first slot found for the character; nothing changes when it holds none.
    /// </summary>
    public void UnoccupyByCharacter(CCharacter character)
    {
        for (int i = 0; i < m_PositionsOccupied.Length; ++i)
        {
            if (m_PositionsOccupied[i] == character)
            {
                m_PositionsOccupied[i] = null;
                return;
            }
        }
    }

    /// <summary>
    /// Returns false before Start creates the slots; after that, idx must be in range.
    /// </summary>
    public bool IsOccupied(int idx)
    {
        if (m_PositionsOccupied == null)
            return false;
        return (m_PositionsOccupied[idx] != null);
    }

    /// <summary>
    /// Returns the lowest-numbered free slot, or -1 if every slot is taken or the slots don't exist
    /// yet.
    /// </summary>
    public int GetEnvelopeFirstUnoccupiedIndex()
    {
        if (m_PositionsOccupied == null)
            return -1;
        for (int i = 0; i < m_PositionsOccupied.Length; ++i)
        {
            if (m_PositionsOccupied[i] == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the free slot whose stand position is closest to hitPos by squared distance. Ties
    /// keep the lower index, and -1 means no slot is free.
    /// </summary>
    public int GetEnvelopeUnoccupiedIndex(Vector3 hitPos)
    {
        float dist = float.MaxValue;
        int itin = -1;
        if (m_PositionsOccupied == null)
            return -1;
        for (int i = 0; i < m_PositionsOccupied.Length; ++i)
        {
            if (m_PositionsOccupied[i] == null)
            {
                float tmp_dist = (GetPositionByOccupyIndex(i) - hitPos).sqrMagnitude;
                if (tmp_dist < dist)
                {
                    dist = tmp_dist;
                    itin = i;
                }
            }
        }
        return itin;
    }

    /// <summary>
    /// Resolves where a character should stand for a hit on this envelope, and reports that
    /// envelope and slot through the out parameters. It does not occupy the slot; the caller passes
    /// envelope and envelopePos to OccupyByCharacter. Preference order: the slot under the hit if
    /// free; else the nearest free slot here or on the nearer neighbour; else the closer of the
    /// first free envelopes found along each direction of the chain.
    /// </summary>
    public Vector3 GetTargetPos(Vector3 envHitPos, out CCoverEnvelope envelope, out int envelopePos)
    {
        envelope = this;
        if (m_PositionsOccupied != null)
        {
            // Slot under the hit, clamped into range, so it is always a valid index here.
            envelopePos = GetOccupyIndexByHitPos(envHitPos);
            if (m_PositionsOccupied[envelopePos])
            {
                envelopePos = GetEnvelopeUnoccupiedIndex(envHitPos);
                if (envelopePos != -1)
                {
                    Vector3 pos = GetPositionByOccupyIndex(envelopePos);
                    // The neighbour is chosen by the distance from hitPos to its pivot, not to its
                    // slots. Its nearest free slot wins only when strictly closer to the hit than
                    // this envelope's slot.
                    CCoverEnvelope nearerEnv = GetNearerEnvelope(envHitPos);
                    if (nearerEnv)
                    {
                        int nearerEnvelopePos = nearerEnv.GetEnvelopeUnoccupiedIndex(envHitPos);
                        if (nearerEnvelopePos != -1)
                        {
                            if ((GetPositionByOccupyIndex(envelopePos) - envHitPos).sqrMagnitude > (nearerEnv.GetPositionByOccupyIndex(nearerEnvelopePos) - envHitPos).sqrMagnitude)
                            {
                                envelope = nearerEnv;
                                pos = nearerEnv.GetPositionByOccupyIndex(nearerEnvelopePos);
                                envelopePos = nearerEnvelopePos;
                            }
                        }

                    }
                    return pos;
                }
            }
            else
            {
                return GetPositionByOccupyIndex(envelopePos);
            }
        }
        else
        {
            envelopePos = -1;
        }

        // Reached when this envelope has no free slot or no slot array. Each walk stops at the
        // first envelope with a free slot or where the link ends, so the chain must end in a
        // missing link unless some envelope in it has a free slot.
        if (envelopePos == -1)
        {
            CCoverEnvelope leftEnvelope = envelope.m_PrevEnvelopeScript;
            int leftEnvelopePos = -1;
            while (leftEnvelope)
            {
                if ((leftEnvelopePos = leftEnvelope.GetEnvelopeUnoccupiedIndex(envHitPos)) >= 0)
                    break;
                leftEnvelope = leftEnvelope.m_PrevEnvelopeScript;
            }

            CCoverEnvelope rightEnvelope = envelope.m_NextEnvelopeScript;
            int rightEnvelopePos = -1;
            while (rightEnvelope)
            {
                if ((rightEnvelopePos = rightEnvelope.GetEnvelopeUnoccupiedIndex(envHitPos)) >= 0)
                    break;
                rightEnvelope = rightEnvelope.m_NextEnvelopeScript;
            }

            // Both directions found a slot; the one nearer the original hit wins, and a tie goes
            // right.
            if (leftEnvelope && rightEnvelope)
            {
                Vector3 leftTargetPos = leftEnvelope.GetPositionByOccupyIndex(leftEnvelopePos);
                Vector3 rightTargetPos = rightEnvelope.GetPositionByOccupyIndex(rightEnvelopePos);
                if ((leftTargetPos - envHitPos).sqrMagnitude < (rightTargetPos - envHitPos).sqrMagnitude)
                {
                    envelope = leftEnvelope;
                    envelopePos = leftEnvelopePos;
                    envHitPos = leftTargetPos;
                }
                else
                {
                    envelope = rightEnvelope;
                    envelopePos = rightEnvelopePos;
                    envHitPos = rightTargetPos;
                }
            }
            else if (leftEnvelope)
            {
                envelope = leftEnvelope;
                envelopePos = leftEnvelopePos;
                envHitPos = leftEnvelope.GetPositionByOccupyIndex(leftEnvelopePos);
            }
            else if (rightEnvelope)
            {
                envelope = rightEnvelope;
                envelopePos = rightEnvelopePos;
                envHitPos = rightEnvelope.GetPositionByOccupyIndex(rightEnvelopePos);
            }
            else
            {
                // No free slot anywhere in the chain; envelope becomes null and the fallback
                // position below is used.
                envelope = null;
            }
        }
        else
        {
            return GetPositionByOccupyIndex(envelopePos);
        }

        if (envelope != null)
        {
            return envHitPos;
        }
        else
        {
            // Fallback: the slot under the hit on this envelope, pushed one unit out along
            // forward, with envelope null and envelopePos -1.
            return (GetPositionByOccupyIndex(GetOccupyIndexByHitPos(envHitPos)) + m_ForwardVector);
        }
    }

    /// <summary>
    /// Middle types use the slot index; corner types ignore it and return their single edge
    /// position.
    /// </summary>
    public Vector3 GetPositionByOccupyIndex(int index)
    {
        if (m_CoverType == ECoverEnvelopeType.CET_MIDDLE_DUCK || m_CoverType == ECoverEnvelopeType.CET_MIDDLE_STAND)
        {
            return ComputeMiddleTargetPos(index);
        }
        else
        {
            return ComputeCornerTargetPos();
        }
    }

    /// <summary>
    /// Returns whichever neighbour's pivot is closer to hitPos, preferring the previous one unless
    /// the next is strictly closer, or null when there are no links.
    /// </summary>
    private CCoverEnvelope GetNearerEnvelope(Vector3 hitPos)
    {
        float distSqr = float.MaxValue;
        CCoverEnvelope nearestEnv = null;
        if (m_PrevEnvelopeScript)
        {
            Vector3 prevVector = m_PrevEnvelopeScript.m_Transform.position - hitPos;
            distSqr = prevVector.sqrMagnitude;
            nearestEnv = m_PrevEnvelopeScript;
        }
        if (m_NextEnvelopeScript)
        {
            float nextVectSqrLen = (m_NextEnvelopeScript.m_Transform.position - hitPos).sqrMagnitude;
            if (nextVectSqrLen < distSqr)
            {
                nearestEnv = m_NextEnvelopeScript;
            }
        }
        return nearestEnv;
    }

    /// <summary>
    /// Corner stand point: from the centre, 0.25 out along forward and 0.25 in from one end. Left
    /// corners use the end opposite m_RightVector, right corners the end along it. Width 2.0, left
    /// corner: the sideways offset is -1.0 + 0.25 = -0.75.
    /// </summary>
    private Vector3 ComputeCornerTargetPos()
    {
        Vector3 rightVector;
        if (m_CoverType == ECoverEnvelopeType.CET_LEFTCORNER_DUCK || m_CoverType == ECoverEnvelopeType.CET_LEFTCORNER_STAND)
        {
            rightVector = m_RightVector;
        }
        else
        {
            rightVector = -m_RightVector;
        }
        return m_Transform.position + m_ForwardVector * c_CornerSideOffset - rightVector * (m_Width / 2.0f) + rightVector * c_CornerWallOffset;
    }

    private Vector3 ComputeMiddleTargetPos(int index)
    {
        // Space left over after the slots is split evenly between both ends, so the slots are
        // centred. Width 2.0 with 2 slots: slack is (2.0 - 1.5)/2 = 0.25. Slot 0 sits at -(1.0 -
        // 0.25) + 0.375 = -0.375 along right, slot 1 at 0.375, each 0.25 in front.
        float envWastedSpace = (m_Width - m_PositionsCount * c_CharacterWidth) / 2.0f;
        Vector3 forwardVector = m_ForwardVector * c_MiddleWallOffset;
        return m_Transform.position
           - m_RightVector * (m_Width / 2.0f - envWastedSpace)
           + m_RightVector * (c_CharacterWidth / 2.0f + index * c_CharacterWidth)
           + forwardVector;
    }

    public int GetOccupyIndexByHitPos(Vector3 hitpos)
    {
        if (m_CoverType == ECoverEnvelopeType.CET_MIDDLE_DUCK || m_CoverType == ECoverEnvelopeType.CET_MIDDLE_STAND)
        {
            // Inverse of ComputeMiddleTargetPos: the hit's local x is shifted so the first slot's
            // left edge becomes 0, then divided by the character width. Width 2.0 with 2 slots:
            // local x 0.1 gives 0.1 + 1.0 - 0.25 = 0.85 and floor(0.85/0.75) = 1; local x -0.9
            // gives floor(-0.2) = -1, clamped to 0.
            float envHitPointXPos = m_Transform.InverseTransformPoint(hitpos).x;
            float envWastedSpace = (m_Width - m_PositionsCount * c_CharacterWidth) / 2.0f;
            envHitPointXPos = envHitPointXPos + m_Width / 2.0f - envWastedSpace;
            int index = Mathf.FloorToInt(envHitPointXPos / c_CharacterWidth);
            if (index < 0)
                index = 0;
            if (index >= m_PositionsCount)
                index = m_PositionsCount - 1;
            return index;
        }
        else
        {
            // Corner envelopes have a single slot, index 0.
            return 0;
        }
    }

    /// <summary>
    /// Toggles the child renderers of every envelope and stores the choice as a player preference;
    /// returns at once if already in that state. Uses each envelope's m_Transform, which only its
    /// Start sets.
    /// </summary>
    static public void ShowEnvelopes(bool show)
    {
        if (show == s_EnvelopesShown)
            return;
        CCoverEnvelope[] coverEnvScripts = UnityEngine.Object.FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
        foreach (CCoverEnvelope cenv in coverEnvScripts)
        {
            foreach (Transform t in cenv.m_Transform)
            {
                if (t.GetComponent<Renderer>() != null)
                    t.GetComponent<Renderer>().enabled = show;
            }
        }
        s_EnvelopesShown = show;
        Registry.StoreBool("DefaultPlayer_Prefs_ShowCoverEnvelopes", s_EnvelopesShown);
    }

    /// <summary>
    /// Rates groundPos as cover against one attacker. The result is 1.0 when CTools.Raycast returns
    /// true for a ray from the attacker's 1.5-unit height to 1.5 units above groundPos. Otherwise a
    /// second ray to 0.7 units decides: 0.5 if it returns true, 0.0 if not. Both rays stop 0.2
    /// short of their target point.
    /// </summary>
    static public float GetPotentialCoverQuality(Vector3 groundPos, CCharacter attacker)
    {
        float quality = 1.0f;
        Vector3 coverPos = groundPos + 1.5f * Vector3.up;
        Vector3 coverBottomPos = groundPos + 0.7f * Vector3.up;
        Vector3 attackerPos = attacker.transform.position + 1.5f * Vector3.up;
        Vector3 direction = coverPos - attackerPos;
        float raylength = Mathf.Sqrt(direction.sqrMagnitude);
        RaycastHit hitInfo;
        Ray ray = new Ray(attackerPos, direction);
        if(!CTools.Raycast(ray, out hitInfo, raylength - 0.2f, 0x02))
        {
            direction = coverBottomPos - attackerPos;
            raylength = Mathf.Sqrt(direction.sqrMagnitude);
            ray = new Ray(attackerPos, direction);

            bool visible = !CTools.Raycast(ray, out hitInfo, raylength - 0.2f, 0x02);
            quality = visible ? 0.0f : 0.5f;
        }

        return quality;
    }

    /// <summary>
    /// Returns the lowest cover quality over all living known enemies that CCharacterManager gives
    /// for the type, and counts in threat_count those rating below 1.0. The result is 1.0 with zero
    /// threats when none apply, and 0.0 for types other than the two handled.
    /// </summary>
    static public float GetPotentialCoverWorstQuality(Vector3 groundPos, ECharType attacker_char_type, out int threat_count)
    {
        float quality = 1.0f;
        threat_count = 0;
        List<CCharacter> attackerList;
        switch (attacker_char_type)
        {
            case ECharType.TERRORIST:
                attackerList = CCharacterManager.GetKnownEnemies(ECharType.TERRORIST);
                break;
            case ECharType.OPERATOR:
                attackerList = CCharacterManager.GetKnownEnemies(ECharType.OPERATOR);
                break;
            default:
                return 0.0f;
        }

        foreach (CCharacter attacker in attackerList)
        {
            if (attacker.GetCurrState() == ECharStates.DEAD)
            {
                continue;
            }
            // Call the helper function
            float att_qual = GetPotentialCoverQuality(groundPos, attacker);
            if (att_qual < quality)
            {
                quality = att_qual;
            }
            if (att_qual < 1.0f)
            {
                threat_count += 1;
            }
        }
        return quality;
    }

    /// <summary>
    /// Sphere-casts with radius max_dist, two units down from two units above origin, against the
    /// CoverEnvelope layer; each hit collider's parent must carry a CCoverEnvelope. Distance is
    /// measured to that parent's position, locked envelopes are passed over, ties go to the later
    /// hit, and null comes back when nothing qualifies.
    /// </summary>
    static public CCoverEnvelope GetClosestCoverEnv(Vector3 origin, float max_dist)
    {
        CCoverEnvelope env = null;
        CCoverEnvelope ret_env = null;
        float min_distance = float.PositiveInfinity;
        RaycastHit[] raycastHits;
        LayerMask coverEnvelopeMask = (LayerMask)(1 << LayerMask.NameToLayer("CoverEnvelope"));
        raycastHits = Physics.SphereCastAll(origin + Vector3.up * 2.0f, max_dist, Vector3.down, 2.0f, coverEnvelopeMask);
        foreach (RaycastHit hit in raycastHits)
        {
            float candidate_distance = Vector3.Distance(origin, hit.collider.transform.parent.gameObject.transform.position);
            if (candidate_distance <= min_distance)
            {
                env = hit.collider.transform.parent.gameObject.GetComponent<CCoverEnvelope>();
                if (!env.IsLocked())
                {
                    min_distance = candidate_distance;
                    ret_env = env;
                }
            }
        }
        return ret_env;
    }

    static private void RestoreSettings()
    {
    }

    static public bool EnvelopesShown()
    {
        return s_EnvelopesShown;
    }

    /// <summary>
    /// Returns the world yaw a character should take in this cover, as local yaw plus envelope yaw,
    /// and classifies it: local yaw below -45 is left, above 45 is right, anything else front. A
    /// left corner at envelope yaw 30 gives -90 + 30 = -60 and left; middle stand gives local 0 and
    /// front.
    /// </summary>
    static public float GetRotationByCoverEnvelope(CCoverEnvelope coverEnv, float charDestRotation, out ECoverDirection coverDirection)
    {
        coverDirection = ECoverDirection.EMODFront;
        float localEnvRotation = GetLocalRotationByCoverEnvelope(coverEnv, charDestRotation);
        if (localEnvRotation < -c_ModusOperandiFrontAngle)
            coverDirection = ECoverDirection.EMODLeft;
        else if (localEnvRotation > c_ModusOperandiFrontAngle)
            coverDirection = ECoverDirection.EMODRight;
        float envRot = coverEnv.GetTransform().eulerAngles.y;
        return localEnvRotation + envRot;
    }

    /// <summary>
    /// Local yaw by type: left corners -90, right corners +90, any other type 0. Middle duck gives
    /// +90 when the signed difference from the envelope yaw to charDestRotation is strictly between
    /// 0 and 180, else -90; envelope 0 and destination 100 give a difference of 100, so 90.
    /// </summary>
    static private float GetLocalRotationByCoverEnvelope(CCoverEnvelope coverEnv, float charDestRotation)
    {
        switch (coverEnv.GetEnvelopeType())
        {
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:
                float xAngle = Mathf.DeltaAngle(coverEnv.GetTransform().eulerAngles.y, charDestRotation);
                if (xAngle > 0 && xAngle < 180)
                    return 90.0f;
                else
                    return -90.0f;
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
            case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
                return -90.0f;
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
            case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
                return 90.0f;
            default:
                return 0.0f;
        }
    }

    /// <summary>
    /// Read live from the transform, unlike the forward vector cached in Start.
    /// </summary>
    public float GetRotation()
    {
        return transform.rotation.eulerAngles.y;
    }

    /// <summary>
    /// Yaw limits, relative to the envelope yaw, within which a character here may aim without
    /// peeking. Corner types get 150 degrees toward one side and 90 toward the other; other types
    /// get 90 each way.
    /// </summary>
    public void GetMaxCharRotAngleDelta(out float max_right, out float max_left)
    {
        switch (GetEnvelopeType())
        {
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
                max_left = -90.0f;
                max_right = 150.0f;
                break;
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
                max_left = -150.0f;
                max_right = 90.0f;
                break;
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:
                max_left = -90.0f;
                max_right = 90.0f;
                break;
            case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
                max_left = -150.0f;
                max_right = 90.0f;
                break;
            case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
                max_left = -90.0f;
                max_right = 150.0f;
                break;
            default:
                max_left = -90.0f;
                max_right = 90.0f;
                break;
        }
    }

    /// <summary>
    /// Decides whether shooting along shootingDir needs a peek animation. The allowed yaw range is
    /// the envelope yaw plus the type's limits. When ClampAngleToRange changes the target yaw and
    /// the shooter would have to turn more than 45 degrees, a peek animation is chosen,
    /// aimingRotation turns -forward onto shootingDir, and true is returned. Otherwise
    /// aimingRotation stays identity and the normal stand or duck animation follows the shooter's
    /// posture.
    /// </summary>
    public bool NeedPeekForShooting(CCharacter shooter, Vector3 shootingDir, out EShootAnimType shootAnimType, out Quaternion aimingRotation)
    {
        aimingRotation = Quaternion.identity;

        float max_l, max_r;
        float rotation = GetRotation();
        GetMaxCharRotAngleDelta(out max_r, out max_l);
        max_l += rotation;
        max_r += rotation;

        float targetAngle = Quaternion.LookRotation(shootingDir).eulerAngles.y;
        float currAngle = CMathHelper.BaseAngle(shooter.GetMovementComponent().GetRotation());
        float clamped_targetAngle = CMathHelper.ClampAngleToRange(targetAngle, max_l, max_r);

        if (targetAngle != clamped_targetAngle)
        {
            float deltaAngle = Mathf.DeltaAngle(currAngle, targetAngle);
            if (Mathf.Abs(deltaAngle) > c_ModusOperandiFrontAngle)
            {
                shootAnimType = GetPeekShootAnim(shooter, deltaAngle);
                aimingRotation = Quaternion.FromToRotation(-m_ForwardVector, shootingDir);
                return true;
            }
        }

        if (shooter.GetMovementComponent().IsStanding())
        {
            shootAnimType = EShootAnimType.NormalStand;
        }
        else
        {
            shootAnimType = EShootAnimType.NormalDuck;
        }

        return false;
    }

    /// <summary>
    /// Maps the turn to a peek direction through the shooter's animation component: turns under 45
    /// degrees give front, negative turns or turns above 180 give left, and other turns give right.
    /// </summary>
    private EShootAnimType GetPeekShootAnim(CCharacter shooter, float deltaAngle)
    {
        CCharAnimation animComponent = shooter.GetAnimationComponent();
        if (Mathf.Abs(deltaAngle) < c_ModusOperandiFrontAngle)
        {
            return animComponent.GetPeekShootAnim(ECoverDirection.EMODFront);
        }
        else if (deltaAngle < 0.0f || deltaAngle > 180.0f)
        {
            return animComponent.GetPeekShootAnim(ECoverDirection.EMODLeft);
        }
        else
        {
            return animComponent.GetPeekShootAnim(ECoverDirection.EMODRight);
        }
    }

    /// <summary>
    /// Locks every named envelope except those matching one of up to four names. Unnamed envelopes
    /// are left as they are, and none is unlocked.
    /// </summary>
    static public void LockAllEnvs(string ignoredEnv1, string ignoredEnv2, string ignoredEnv3, string ignoredEnv4)
    {
        CCoverEnvelope[] coverEnvScripts = UnityEngine.Object.FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
        foreach (CCoverEnvelope cce in coverEnvScripts)
        {
            if (!string.IsNullOrEmpty(cce.m_UniqueName)
                && cce.m_UniqueName != ignoredEnv1
                && cce.m_UniqueName != ignoredEnv2
                && cce.m_UniqueName != ignoredEnv3
                && cce.m_UniqueName != ignoredEnv4
            )
                cce.LockCoverEnvelope(true);
        }
    }

    /// <summary>
    /// Sets the lock on envelopes named uniqueName, or on all envelopes when uniqueName is null or
    /// empty.
    /// </summary>
    static public void ToggleEnvelopeLocks(bool locked, string uniqueName)
    {
        CCoverEnvelope[] coverEnvScripts = UnityEngine.Object.FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
        foreach (CCoverEnvelope cce in coverEnvScripts)
        {
            if (string.IsNullOrEmpty(uniqueName) || cce.m_UniqueName == uniqueName)
                cce.LockCoverEnvelope(locked);
        }
    }

    /// <summary>
    /// Locks every envelope whose name differs from uniqueName, unnamed ones included, without
    /// unlocking the match.
    /// </summary>
    static public void LockAllEnvsBut(string uniqueName)
    {
        CCoverEnvelope[] coverEnvScripts = UnityEngine.Object.FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
        foreach (CCoverEnvelope cce in coverEnvScripts)
        {
            if (cce.m_UniqueName != uniqueName)
                cce.LockCoverEnvelope(true);
        }
    }

    public void LockCoverEnvelope(bool locked)
    {
        m_IsLocked = locked;
    }

    public bool IsLocked()
    {
        return m_IsLocked;
    }

    public Transform GetTransform()
    {
        return m_Transform;
    }

    public ECoverEnvelopeType GetEnvelopeType()
    {
        return m_CoverType;
    }

    /// <summary>
    /// True when from_dir lies within about 70 degrees of the envelope's forward (cosine at least
    /// 0.34); a zero vector normalizes to zero and gives false.
    /// </summary>
    public bool IsGreatCover(Vector3 from_dir)
    {
        float cosA = Vector3.Dot(from_dir.normalized, m_ForwardVector);
        return cosA >= c_CoverAngleCos;
    }
}
