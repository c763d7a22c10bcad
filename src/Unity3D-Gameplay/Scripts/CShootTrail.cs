/*
 * Shows a shot as a stretched prefab between the muzzle and the target, turned each frame about
 * its long axis to face the strategy camera, fading out over half a second and then destroying
 * itself. Create places it, while Start and Update turn it and fade it.
 */
using UnityEngine;

// Usage: GameObject.Instantiate [this prefab] giving initial and final 3d positions.
public class CShootTrail : MonoBehaviour
{
    const float c_TrailWidth = 0.02f;
    const float c_TrailLifetime = 0.5f;
    const float c_TrailStartAplha = 0.31372549f;

    float m_StartTime = 0f;

    void Start()
    {
        m_StartTime = Time.time;
        RotateTowardsCamera();
    }

    void Update()
    {
        RotateTowardsCamera();
        UpdateAlphaChannel();
    }

    public static void Create(Vector3 weaponNoozlePos, Vector3 targetPos)
    {
        GameObject newPrefab = Instantiate(Resources.Load("Prefabs/VisualEffects/ShootTrail")) as GameObject;
        float length = (targetPos - weaponNoozlePos).magnitude;
        // Local z is stretched to the muzzle-to-target distance and x to the trail width.
        newPrefab.transform.localScale = new Vector3(c_TrailWidth, 1f, length);
        newPrefab.transform.position = weaponNoozlePos + (targetPos - weaponNoozlePos) / 2.0f;
        // LookRotation needs a non-zero direction, so equal points keep the prefab's rotation.
        if (targetPos != weaponNoozlePos)
            newPrefab.transform.rotation = Quaternion.LookRotation(targetPos - weaponNoozlePos);
    }

    void RotateTowardsCamera()
    {
        // rotate to image plane of camera

        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();

        Vector3 targetDir = cam.transform.position - transform.position;

        // z out of trail rotation plane
        Vector3 z = transform.InverseTransformDirection(targetDir);
        // Dropping the local z part leaves the camera direction in the trail's x-y plane, so the
        // turn below is only about the trail's own length axis.
        z.z = 0f;
        z.Normalize();
        z = transform.TransformDirection(z);

        // get angle
        Quaternion R = Quaternion.FromToRotation(transform.up, z);
        float angle;
        Vector3 axis;
        R.ToAngleAxis(out angle, out axis);

        // rotate       
        axis = transform.InverseTransformDirection(axis);
        // Turns local up onto that direction, which keeps the trail's flat side toward the camera.
        transform.Rotate(axis, angle, Space.Self);
    }

    void UpdateAlphaChannel()
    {
        float timePassed = Time.time - m_StartTime;
        float normalizedTime = timePassed / c_TrailLifetime;

        if (normalizedTime < 1.0f)
        {
            Color c = GetComponent<Renderer>().material.color;
            // Alpha falls linearly from the start value to zero; at 0.25 seconds it is half of
            // 0.3137, about 0.157.
            c.a = (1f - normalizedTime) * c_TrailStartAplha;
            GetComponent<Renderer>().material.color = c;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
