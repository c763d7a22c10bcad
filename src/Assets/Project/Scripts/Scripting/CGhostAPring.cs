/*
 * Keeps this object upright while turning it each frame to match the strategy camera's yaw.
 */
using UnityEngine;

public class CGhostAPring : MonoBehaviour
{
    Transform m_CameraTransform;
    Transform m_Transform;

    void Start()
    {
        m_Transform = transform;
        m_CameraTransform = CCameraManager.GetStrategyCamera().GetCameraComponent().transform;
    }

    void LateUpdate()
    {
        // Only the camera's Y angle is copied, so pitch and roll stay at zero.
        m_Transform.rotation = Quaternion.Euler(0, m_CameraTransform.rotation.eulerAngles.y, 0);
    }
}
