/*
 * Attaches hit-detection colliders to a humanoid's bones, each found by its hierarchy path under
 * the root passed to Create. Create stores that root in the static s_ParentGO, so the private
 * Create helpers depend on Create having set it, and each call of Create replaces it. Every helper
 * builds a new child object with a trigger collider, then adds a CPhysicalLayers flagged as a body
 * part and a CBodyPartCollider carrying the part's name.
 */
using UnityEngine;

// Responsible for creating the humanoids shot colliders:
public class CBodyPartsCreator : MonoBehaviour
{
    /// <summary>
    /// Root used by the helpers to resolve bone paths; set only by Create.
    /// </summary>
    private static GameObject s_ParentGO;

    public static void Create(GameObject go)
    {
        s_ParentGO = go;

        // Arguments: bone path, local offset, local Euler rotation in degrees, radius, height,
        // axis (Unity CapsuleCollider.direction: 0 = X, 1 = Y, 2 = Z), part name and a damage
        // pair. This thigh capsule is tilted about Z by about 6 degrees.
        CreateCapsule("Hips/LeftUpLeg", new Vector3(0.0069f, -0.1414f, 0), new Vector3(0, 0, -6.0158f), 0.1f, 0.5f, 1, "leftThigh", 30, 40);
		CreateCapsule("Hips/LeftUpLeg/LeftLeg", new Vector3(0, -0.1448f, -0.0472f), new Vector3(10.819f, 0, 0), 0.08f, 0.5f, 1, "leftCalf", 30, 40);

        CreateCapsule("Hips/RightUpLeg", new Vector3(0, -0.1979f, 0), new Vector3(10, 0, 0), 0.1f, 0.5f, 1, "rightThigh", 30, 40);
        CreateCapsule("Hips/RightUpLeg/RightLeg", new Vector3(0, -0.2211f, -0.0814f), new Vector3(10.0674f, 0, 0), 0.08f, 0.5f, 1, "rightCalf", 30, 40);

        CreateCapsule("Hips/Spine/Spine1/Spine2", new Vector3(0, -0.06401229f, 0), new Vector3(0, 0, 0), 0.18f, 0.65f, 1, "chest", 50, 75);

        CreateCapsule("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm", new Vector3(-0.08422f, -0.0832f, 0.0373f), new Vector3(-13.886f, 11.0083f, -46.327f), 0.06f, 0.4f, 1, "leftArm", 30, 40);
        // The forearm capsule runs along X (axis 0), while the upper-arm capsule before it runs
        // along Y.
        CreateCapsule("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm", new Vector3(-0.08422f, -0.08323f, 0.03734f), new Vector3(-13.886f, 11.0083f, -46.3278f), 0.06f, 0.4f, 0, "leftForeArm", 30, 40);

		CreateCapsule("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm", new Vector3(0.0754f, -0.0765f, 0.0276f), new Vector3(-9.1327f, -11.3255f, -44.3167f), 0.06f, 0.4f, 0, "rightArm", 30, 40);
        CreateCapsule("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm", new Vector3(0.17721f, 0, 0), new Vector3(0, 0, 0), 0.05f, 0.4f, 0, "rightForeArm", 30, 40);

        // The head gets a sphere rather than a capsule, offset upward along the head bone's local
        // Y.
        CreateSphere("Hips/Spine/Spine1/Spine2/Neck/Head", new Vector3(0, 0.0676f, 0), 0.12f, "head", 70, 100);
    }

    private static void CreateCapsule(string path, Vector3 pos, Vector3 rot, float radius, float height, int axis, string name, int dmg_min, int dmg_max)
    {
        GameObject go = new GameObject("BodyPartCollider");
        // Transform.Find returns null when the path does not exist, which leaves the collider
        // unparented, so its local position then acts as a world position.
        go.transform.parent = s_ParentGO.transform.Find(path);
        go.transform.localPosition = pos;
        // Rotation is applied as local Euler angles after parenting, so it is relative to the
        // bone.
        go.transform.localEulerAngles = new Vector3(rot.x, rot.y, rot.z);

        CapsuleCollider capCol = go.AddComponent<CapsuleCollider>();
        capCol.radius = radius;
        capCol.height = height;
        capCol.direction = axis;
        // As a trigger, the collider produces no physical collision response against the character
        // or the world.
        capCol.isTrigger = true;

        AddPhysLayer(go);

        AddScript(go, name, dmg_min, dmg_max);
    }

    /// <summary>
    /// Boxes take no rotation, so the box aligns with the bone's local axes.
    /// </summary>
    private static void CreateBox(string path, Vector3 pos, Vector3 size, string name, int dmg_min, int dmg_max)
    {
        GameObject go = new GameObject("BodyPartCollider");
        go.transform.parent = s_ParentGO.transform.Find(path);
        go.transform.localPosition = pos;

        BoxCollider boxCol = go.AddComponent<BoxCollider>();
        boxCol.size = size;
        boxCol.isTrigger = true;

        AddPhysLayer(go);

        AddScript(go, name, dmg_min, dmg_max);
    }

    private static void CreateSphere(string path, Vector3 pos, float radius, string name, int dmg_min, int dmg_max)
    {
        GameObject go = new GameObject("BodyPartCollider");
        go.transform.parent = s_ParentGO.transform.Find(path);
        go.transform.localPosition = pos;

        SphereCollider sphCol = go.AddComponent<SphereCollider>();
        sphCol.radius = radius;
        sphCol.isTrigger = true;

        AddPhysLayer(go);

        AddScript(go, name, dmg_min, dmg_max);
    }

    private static void AddPhysLayer(GameObject go)
    {
        CPhysicalLayers layer = go.AddComponent<CPhysicalLayers>();
        // Marks the object as a body part for the CPhysicalLayers component.
        layer.m_BodyPart = true;
    }

    private static void AddScript(GameObject go, string name, int dmg_min, int dmg_max)
    {
        CBodyPartCollider script = go.AddComponent<CBodyPartCollider>();
        // Only the part name is handed to the collider script.
        script.m_BodyPartName = name;
    }
}
