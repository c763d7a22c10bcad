using UnityEngine;

/// <summary>
/// Makes 2D planes look like 3D objects. Useful for detail or grass meshes.
/// </summary>
/// <remarks>
/// - Works only with planes in X and Y or Z dir (mesh and transform) This is intended.
/// - Attach to plane and set axis.
/// </remarks>
public class CPlaneBillboard : MonoBehaviour
{
    public enum ERotationAxis
    {
        RotateAroundX,
        RotateAroundY,
        RotateAroundZ,
    };

    public ERotationAxis m_RotationAxis = ERotationAxis.RotateAroundZ;
    private Vector3 m_NullVector;

    private Mesh m_Mesh;

    void Start()
    {
        // Reading .mesh gives this object its own mesh instance.
        m_Mesh = GetComponent<MeshFilter>().mesh;
        // Mask that zeroes the rotation-axis component, so the plane only turns around that axis.
        m_NullVector = Vector3.one;

        switch (m_RotationAxis)
        {
            case ERotationAxis.RotateAroundX:
                m_NullVector.x = 0f;
                break;

            case ERotationAxis.RotateAroundY:
                m_NullVector.y = 0f;
                break;

            case ERotationAxis.RotateAroundZ:
                m_NullVector.z = 0f;
                break;
        }
    }


    void Update()
    {
        var camera = CCameraManager.GetStrategyCamera().GetCameraComponent();

        // Save rotation:
        Vector3 meshNormalDir = transform.TransformDirection(m_Mesh.normals[0]);


        // Normalize vector to camera without rotation axis component
        Vector3 vectorToCam = camera.transform.position - transform.position;
        // The axis component is removed in local space, so the chosen axis is the object's own,
        // not a world axis.
        Vector3 localVectorToCam = transform.InverseTransformDirection(vectorToCam);
        localVectorToCam.Scale(m_NullVector);
        localVectorToCam.Normalize();
        localVectorToCam = transform.TransformDirection(localVectorToCam);

        // Get Rotation for obj:
        Quaternion rotation = Quaternion.FromToRotation(meshNormalDir, localVectorToCam);
        float angleToCamera;
        Vector3 axisToCamera;
        rotation.ToAngleAxis(out angleToCamera, out axisToCamera);

        // Rotate on local axis (not global)
        axisToCamera = transform.InverseTransformDirection(axisToCamera);
        transform.Rotate(axisToCamera, angleToCamera, Space.World);

    }
}
