/*
 * Switches a character's ragdoll physics on or off and, when switching on, gives the body part
 * named in the character's terminal hit info an impulse. The file also holds small builders for
 * joint-limit structs and a scene-wide pass that retunes mass, drag and CharacterJoint limits of
 * bones matched by GameObject name. ToggleRagdoll relies on SetChildProperties to flip gravity and
 * kinematic flags on every Rigidbody under the character. It then disables Animation so that
 * physics alone drives the bones.
 */
using UnityEngine;

public partial class CRagdollCreator : MonoBehaviour
{
    /// <summary>
    /// With state true, every child Rigidbody gets gravity and stops being kinematic, TERRORIST
    /// characters lose their root Rigidbody, Animation is disabled and the terminal hit becomes an
    /// impulse. With state false, the children become kinematic without gravity and the method
    /// returns right after that.
    /// </summary>
    public static void ToggleRagdoll(CCharacter chr, bool state)
    {
        GameObject go_character = chr.gameObject;

        // Toggle physics
        if (state == true)
            CRagdollCreator.SetChildProperties(go_character, true);
        else
            CRagdollCreator.SetChildProperties(go_character, false, true);

        // Discard calls to add physics when there is no 'state'
        if (!state) return;


        // Destoy rigidbody of the parent (need it not to reposition the ragdoll at the model root)
        if (state && chr.GetCharType() == ECharType.TERRORIST)
        {
            // chr.GetComponent looks only at the character's own object, not its children.
            // DestroyImmediate removes the component at once rather than at the end of the frame,
            // so it is gone before the impulse below.
            Rigidbody go_rb = chr.GetComponent<Rigidbody>();
            if(go_rb)
                GameObject.DestroyImmediate(go_rb);
        }


        // Once disabled, the Animation component stops writing bone transforms every frame, which
        // would otherwise override the poses the physics bodies produce.
        go_character.GetComponent<Animation>().enabled = false;

        Rigidbody hit_rigidbody; Vector3 hit_direction; float hit_force;
        go_character.GetComponent<CCharacter>().GetTerminalHitInfo(out hit_rigidbody, out hit_direction, out hit_force);
        // A negative force becomes 1, so a hit reported with force -3 still pushes with a
        // unit-length impulse along its direction.
        if (hit_force < 0)
            hit_force = 1;

        Debug.Log("RagdollCreator: hit info: direction=" + hit_direction + " (length=" + hit_direction.magnitude + "), force=" + hit_force);

        // The direction is normalized and then scaled by the force: direction (0,0,4) with force
        // 10 gives (0,0,10). When the force is below 0.05, the next step replaces this with the
        // unnormalized direction times 0.05, so the direction's length then matters: (0,0,4) gives
        // (0,0,0.2).
        Vector3 hit_vector = hit_direction.normalized * hit_force;

        // Fix shooting through
        if (hit_force < 0.05f)
            hit_vector = hit_direction * 0.05f;

        // ForceMode.Impulse applies the whole vector at once as a change of momentum, scaled by
        // that body's mass. If no body was reported, no force is applied at all.
        if (hit_rigidbody != null)
            hit_rigidbody.AddForce(hit_vector, ForceMode.Impulse);
    }

    /// <summary>
    /// GetComponentsInChildren includes go's own Rigidbody and, with its default argument, only
    /// active ones. Both flags are set on each of them. The return value is null in every case.
    /// </summary>
    public static GameObject SetChildProperties(GameObject go, bool useGravity, bool isKinematic=false)
    {
        Rigidbody[] children = go.transform.GetComponentsInChildren<Rigidbody>();
        foreach (var ch in children) {
            ch.useGravity = useGravity;
            ch.isKinematic = isKinematic;
        }
        return null;
    }

    /// <summary>
    /// Every call in this class passes zero bounciness and contactDistance, so only the limit angle
    /// in degrees varies.
    /// </summary>
    static SoftJointLimit BuildSoftJointLimit(float bounciness, float contactDistance, float limit)
    {
        SoftJointLimit sjl = new SoftJointLimit();
        sjl.bounciness      = bounciness;
        sjl.contactDistance = contactDistance;
        sjl.limit           = limit;
        return sjl;
    }

    /// <summary>
    /// Same wrapper pattern, for the damper and spring pair of a joint limit.
    /// </summary>
    static SoftJointLimitSpring BuildSoftJointLimitSpring (float damper, float spring)
    {
        SoftJointLimitSpring sjls = new SoftJointLimitSpring();
        sjls.damper = damper;
        sjls.spring = spring;
        return sjls;
    }

    // This one is only executed manually
    public static void PatchAllRagdolls()
    {
        // Other bone masses are fractions of this value: upper legs 80/9 ≈ 8.89, forearms 80*0.016
        // = 1.28, arms 80*0.027 = 2.16, head 80*0.073 = 5.84.
        float hips_mass = 80f;

        int good_count         = 0;
        int total_count        = 0;
        int deleted_count      = 0;
        // Every Rigidbody in the scene is counted in total_count. Only those on objects named
        // exactly as in the branches below are changed and counted in good_count.
        Rigidbody[] rigidbodies = FindObjectsOfType<Rigidbody>();
        foreach (Rigidbody rb in rigidbodies) {
            GameObject rb_parent = rb.gameObject;
            total_count++;

            // The Hips branch leaves this joint untouched, while every other branch writes its
            // limits.
            CharacterJoint cj   = rb_parent.GetComponent<CharacterJoint>();

            if (rb_parent.name == "Hips") {
                rb.mass         = hips_mass;
                rb.drag         = 0.01f;
                rb.angularDrag  = 0.05f;
                good_count++;
            }
            else if (rb_parent.name == "LeftUpLeg"  || rb_parent.name == "RightUpLeg") {
                rb.mass         = hips_mass / 9;
                rb.drag         = 0.01f;
                rb.angularDrag  = 0.05f;
                
                // lowTwistLimit starts forward (for RightUpLeg)
                cj.lowTwistLimit = BuildSoftJointLimit(0, 0, 0);
                // Upper legs twist from 0 to 60 degrees and swing up to 45 degrees on both swing
                // axes.
                cj.highTwistLimit = BuildSoftJointLimit(0, 0, 60);
                cj.swing1Limit = BuildSoftJointLimit(0, 0, 45);
                cj.swing2Limit = BuildSoftJointLimit(0, 0, 45);
                cj.enablePreprocessing = false;
                good_count++;
            }
            // ForeArm must be checked prior to Arm
            else if (rb_parent.name == "LeftForeArm" || rb_parent.name == "RightForeArm") {
                rb.mass         = hips_mass * 0.016f;
                rb.drag         = 0.01f;
                rb.angularDrag  = 0.05f;

                // lowTwistLimit starts forward (for RightUpLeg)
                cj.lowTwistLimit    = BuildSoftJointLimit(0, 0, 0);
                // straight and behind in the CharacterJoint
                // forward and behind in the model
                cj.highTwistLimit   = BuildSoftJointLimit(0, 0, 100);
                // swing1Limit[-90; 90] is around (points to) the vector along the bone 
                cj.swing1Limit      = BuildSoftJointLimit(0, 0, 90);
                // swing2Limit[-45; 45] is the rotation of the bone to self (along the bone vector)
                // it rotates and sweeps the bone
                cj.swing2Limit      = BuildSoftJointLimit(0, 0, 45);
                cj.enablePreprocessing = false;
                good_count++;
            }
            else if (rb_parent.name == "LeftArm" || rb_parent.name == "RightArm") {
                rb.mass           = hips_mass * 0.027f;
                rb.drag   = 0.01f;
                rb.angularDrag  = 0.05f;

                // lowTwistLimit starts forward (for RightUpLeg)
                cj.lowTwistLimit    = BuildSoftJointLimit(0, 0, -70);
                // The arm's twist range runs from -70 to 10 degrees, leaving much more room on one
                // side than the other.
                cj.highTwistLimit   = BuildSoftJointLimit(0, 0, 10);

                cj.swing1Limit      = BuildSoftJointLimit(0, 0, 90);
                cj.swing2Limit      = BuildSoftJointLimit(0, 0, 45);
                cj.enablePreprocessing = false;
                good_count++;
            }
            else if (rb_parent.name == "Head") {
                rb.mass           = hips_mass * 0.073f;
                rb.drag   = 0.01f;
                rb.angularDrag  = 0.05f;
                
                // The head twists only from -20 to 10 degrees, swings 10 degrees on swing1 and not
                // at all on swing2, so it barely moves relative to its parent.
                cj.lowTwistLimit    = BuildSoftJointLimit(0, 0, -20);
                cj.highTwistLimit   = BuildSoftJointLimit(0, 0, 10);

                cj.swing1Limit      = BuildSoftJointLimit(0, 0, 10);
                cj.swing2Limit      = BuildSoftJointLimit(0, 0, 0);
                cj.enablePreprocessing = false;
                good_count++;
            }
        }
        
        // Comparing the patched count with the total shows how many scene rigidbodies matched none
        // of the bone names.
        Debug.Log("CRagdollCreator.PatchAllRagdolls(): " + total_count + " ragdolls considered, " 
                + deleted_count + " deleted, " + good_count + " patched");
    }
}
