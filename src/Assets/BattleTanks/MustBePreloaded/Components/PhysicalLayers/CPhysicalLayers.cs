/*
 * Each instance turns a set of inspector booleans into one bit mask over EPhysicalLayers and lets
 * other code read or test that mask. Start builds the mask once. Changes made to the booleans
 * after that are not seen by GetLayers or TestLayers until UpdateLayers is called again. Until the
 * first call, the mask is 0 and every test returns false.
 */
using System;
using UnityEngine;

using uint32 = System.UInt32;

public class CPhysicalLayers : MonoBehaviour                
{
    /// <summary>
    /// Each member is a single distinct bit, so any combination of layers fits in one uint32 and
    /// can be passed to TestLayers.
    /// </summary>
    public enum EPhysicalLayers
    {
        PL_CAMERA_LINEOFSIGHT = (1<<0),
        PL_COVER_GENERATOR = (1<<1),
        PL_COVER_ENVELOPE = (1<<2),
        PL_CHARACTER = (1<<3),
        PL_CAMERA_COLLISION = (1<<4),
        PL_SHOOTING_TARGET = (1<<5),
        PL_BODY_PARTS = (1 << 6),
        PL_GRENADE = (1 << 7),
        PL_GRENADE_OBSTACLE = (1 << 8),
        PL_SMOKE_ZONE = (1 << 9),
        PL_TRANSPARENT_BUILDING = (1 << 10),
    }

    public bool m_CameraLineOfSight;
    public bool m_CameraCollision;
    public bool m_CoverGenerator;
    public bool m_CoverEnvelope;
    public bool m_Character;
    public bool m_ShootingTarget;
    public bool m_BodyPart;
    public bool m_Grenade;
    public bool m_GrenadeObstacle;
    public bool m_SmokeZone;
    public bool m_TransparentBuilding;

    private uint32 m_Layers;

    void Start ()
    {
        UpdateLayers();
    }

    /**
     * converts to unsigned int by simple cast
     */
    public static uint32 LayerToUInt(EPhysicalLayers layer)
    {
        return (uint32)layer;
    }

    /**
     * updates the combined physical layers variable from property variables.
     * should be called after any physical layer variable is changed manually
     */
    public void UpdateLayers()
    {
        // Convert.ToUInt32 gives 1 or 0, and multiplying by 0xFFFFFFFF gives all ones or zero. The
        // AND then keeps either the flag bit or nothing. Because the bits never overlap, the sum
        // equals a bitwise OR. For example, with only m_Character and m_Grenade set, the mask is 8
        // + 128 = 136.
        m_Layers = (Convert.ToUInt32(m_CameraLineOfSight) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_CAMERA_LINEOFSIGHT) +
                    (Convert.ToUInt32(m_CoverGenerator) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_COVER_GENERATOR) +
                    (Convert.ToUInt32(m_CoverEnvelope) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_COVER_ENVELOPE) +
                    (Convert.ToUInt32(m_Character) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_CHARACTER) +
                    (Convert.ToUInt32(m_CameraCollision) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_CAMERA_COLLISION) +
                    (Convert.ToUInt32(m_ShootingTarget) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_SHOOTING_TARGET) +
                    (Convert.ToUInt32(m_BodyPart) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_BODY_PARTS) +
                    (Convert.ToUInt32(m_Grenade) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_GRENADE) +
                    (Convert.ToUInt32(m_GrenadeObstacle) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_GRENADE_OBSTACLE) +
                    (Convert.ToUInt32(m_SmokeZone) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_SMOKE_ZONE) +
                    (Convert.ToUInt32(m_TransparentBuilding) * 0xFFFFFFFF & (uint)EPhysicalLayers.PL_TRANSPARENT_BUILDING);
    }

    /**
     * returns the whole mask as unsigned int
     */
    public uint32 GetLayers()
    {
        return m_Layers;
    }

    /**
     * returns whether the given layer(s) are set in this physical layer object
     */
    public bool TestLayers(uint32 l)
    {
        // True if any bit of l is also set in the mask, not only if all of them are. Passing 0
        // always yields false.
        return ((m_Layers & l) != 0);
    }

}
