// Stand-in for part of Unity: joints. They keep their settings; nothing is simulated.
namespace UnityEngine
{
    public struct SoftJointLimit
    {
        public float limit;
        public float bounciness;
        public float contactDistance;
    }

    public struct SoftJointLimitSpring
    {
        public float spring;
        public float damper;
    }

    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public Vector3 swingAxis = Vector3.up;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;
        public bool enablePreprocessing = true;
        public SoftJointLimit lowTwistLimit;
        public SoftJointLimit highTwistLimit;
        public SoftJointLimit swing1Limit;
        public SoftJointLimit swing2Limit;
    }
}
