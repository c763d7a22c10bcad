/*
 * Copies ragdoll physics from a template prefab onto a character, matching bones by GameObject
 * name. WizardCreateRagdoll stores the character in the static m_Character, instantiates the
 * template, walks it recursively twice and then destroys the instance. The first pass adds or
 * updates Rigidbodies. The second copies colliders and CharacterJoints, which needs the first pass
 * done because a joint's connectedBody is looked up on the character's bones. Every copy finds its
 * target through a depth-first name search under m_Character.
 */
using UnityEngine;

public partial class CRagdollCreator : MonoBehaviour 
{
    static GameObject m_Character = null;

    public static void WizardCreateRagdoll(GameObject character)
    {
        Debug.Log("CRagdollCreator.CreateRagdoll(): called for " + character.name);

        m_Character = character;

        // The instance is only read from. Its bone names must match the character's bone names for
        // any settings to land.
        GameObject templ_instance =
            Instantiate(Resources.Load("Prefabs/Characters/RagdollTemplate")) as GameObject;

        CRagdollCreator.WizardGetChildRagdollSettings1Pass(templ_instance);

        CRagdollCreator.WizardGetChildRagdollSettings2Pass(templ_instance);

        DestroyImmediate(templ_instance);
    }

	/// <summary>
	/// Walks every descendant depth-first, excluding go itself. Each template bone with a Rigidbody
	/// gets a matching one on the same-named character bone.
	/// </summary>
	static void WizardGetChildRagdollSettings1Pass(GameObject go)
	{
        foreach (Transform child in go.transform) {
            // Rigidbody
            Rigidbody rb = child.gameObject.GetComponent<Rigidbody>();
            if (rb != null)
                CRagdollCreator.WizardAddRigidBody(rb);

            // recurse into self
            CRagdollCreator.WizardGetChildRagdollSettings1Pass(child.gameObject);
        }
	}

	/// <summary>
	/// A bone can carry one collider of each of the three shapes, and each shape is copied
	/// independently.
	/// </summary>
	static void WizardGetChildRagdollSettings2Pass(GameObject go)
	{
        foreach (Transform child in go.transform) {
            // Collider(s)
            BoxCollider bc = child.gameObject.GetComponent<BoxCollider>();
            if (bc != null) CRagdollCreator.WizardCopyBoxCollider(bc);
            SphereCollider sc = child.gameObject.GetComponent<SphereCollider>();
            if (sc != null) CRagdollCreator.WizardCopySphereCollider(sc);
            CapsuleCollider cc = child.gameObject.GetComponent<CapsuleCollider>();
            if (cc != null) CRagdollCreator.WizardCopyCapsCollider(cc);

            // CharacterJoint
            CharacterJoint cj = child.gameObject.GetComponent<CharacterJoint>();
            if (cj != null)
                CRagdollCreator.WizardCopyCharJoint(cj);

            // recurse into self
            CRagdollCreator.WizardGetChildRagdollSettings2Pass(child.gameObject);
        }
    }

    static void WizardCopyCharJoint(CharacterJoint orig_char_joint)
    {
        // The goal it not to copy settings (they are iffy, because they are relative
        // to the object that is affected by the joint), but to resolve settings at
        // runtime and apply them to the object.
        // This method copies settings.

        GameObject targ_go = CRagdollCreator.GetTargetGameObject(orig_char_joint.gameObject.name);
        CharacterJoint targ_char_joint = targ_go.GetComponent<CharacterJoint>();

        if (targ_char_joint == null)
            targ_char_joint = targ_go.AddComponent<CharacterJoint>();

        // The template's connected body is resolved by name to the character's bone of the same
        // name, and that bone's Rigidbody from pass 1 is linked here. Anchor and axes are copied
        // as local values.
        targ_char_joint.connectedBody = CRagdollCreator.GetTargetGameObject(orig_char_joint.connectedBody.name).GetComponent<Rigidbody>();
        targ_char_joint.anchor        = orig_char_joint.anchor;
        targ_char_joint.axis          = orig_char_joint.axis;

        targ_char_joint.swingAxis     = orig_char_joint.swingAxis;

        targ_char_joint.lowTwistLimit = orig_char_joint.lowTwistLimit;
        targ_char_joint.highTwistLimit= orig_char_joint.highTwistLimit;
        targ_char_joint.swing1Limit   = orig_char_joint.swing1Limit;
        targ_char_joint.swing2Limit   = orig_char_joint.swing2Limit;

        targ_char_joint.breakForce    = orig_char_joint.breakForce;
        targ_char_joint.breakTorque   = orig_char_joint.breakTorque;
    }

    /// <summary>
    /// An existing Rigidbody is reused rather than duplicated, and only mass and both drags are
    /// copied. The body is left kinematic without gravity, so it stays inert until ToggleRagdoll is
    /// called with true.
    /// </summary>
    static void WizardAddRigidBody(Rigidbody rb)
    {
        GameObject targ_go = CRagdollCreator.GetTargetGameObject(rb.gameObject.name);
        Rigidbody targ_rb = targ_go.GetComponent<Rigidbody>();

        if (targ_rb == null)
            targ_rb = targ_go.AddComponent<Rigidbody>();

        Debug.Log("CRagdollCreator.AddRigidBody(): adding rigid body: " + rb.gameObject.name + " (mass="+rb.mass+", drag="+rb.drag + "angularDrag=" + rb.angularDrag);

        targ_rb.mass            = rb.mass;
        targ_rb.drag            = rb.drag;
        targ_rb.angularDrag     = rb.angularDrag;

        // Disable
        targ_rb.useGravity      = false;
        targ_rb.isKinematic     = true;
	}

	/// <summary>
	/// Reuses or adds the collider, then copies its shape. For CapsuleCollider, direction 0, 1 and
	/// 2 mean the X, Y and Z axes.
	/// </summary>
	static void WizardCopyCapsCollider(CapsuleCollider orig_caps_collider)
	{
		GameObject targ_go = CRagdollCreator.GetTargetGameObject(orig_caps_collider.gameObject.name);
		CapsuleCollider targ_cap_collider = targ_go.GetComponent<CapsuleCollider>();
		
		if (targ_cap_collider == null)
			targ_cap_collider = targ_go.AddComponent<CapsuleCollider>();

        targ_cap_collider.center= orig_caps_collider.center;
        targ_cap_collider.radius= orig_caps_collider.radius;
        targ_cap_collider.height= orig_caps_collider.height;
        targ_cap_collider.direction = orig_caps_collider.direction;
	}

	static void WizardCopyBoxCollider(BoxCollider orig_box_collider)
	{
		GameObject targ_go = CRagdollCreator.GetTargetGameObject(orig_box_collider.gameObject.name);
		BoxCollider targ_box_collider = targ_go.GetComponent<BoxCollider>();
		
		if (targ_box_collider == null)
			targ_box_collider = targ_go.AddComponent<BoxCollider>();

        targ_box_collider.center = orig_box_collider.center;
        targ_box_collider.size   = orig_box_collider.size;
	}

	static void WizardCopySphereCollider(SphereCollider orig_sphere_collider)
	{
		GameObject targ_go = CRagdollCreator.GetTargetGameObject(orig_sphere_collider.gameObject.name);
		SphereCollider targ_sphere_collider = targ_go.GetComponent<SphereCollider>();
		
		if (targ_sphere_collider == null)
			targ_sphere_collider = targ_go.AddComponent<SphereCollider>();

		targ_sphere_collider.center = orig_sphere_collider.center;
		targ_sphere_collider.radius = orig_sphere_collider.radius;
	}

	static GameObject GetTargetGameObject(string name)
	{
		// This depends on m_Character having been set by WizardCreateRagdoll.
		return CRagdollCreator.GetChildGameObject(m_Character, name);
	}

    /// <summary>
    /// Each child's name is checked before descending into it, and the first match in that order
    /// wins when names repeat. go itself is never compared, and a name with no match gives null.
    /// </summary>
    static GameObject GetChildGameObject(GameObject go, string name)
    {
        GameObject out_go = null;

        foreach (Transform child in go.transform)
        {
            if (child.gameObject.name == name) {
                return child.gameObject;
            } else {
                out_go = CRagdollCreator.GetChildGameObject(child.gameObject, name);
                if (out_go != null)
                    break;
            }
        }

        return out_go;
     }
}
