// Stand-in for part of Unity: Rigidbody. A plain body: a non-kinematic one moves by its velocity,
// falls with gravity and is slowed by drag; Physics.Step stops it on a collider it meets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2
    }

    public class Rigidbody : Component
    {
        private static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        static Rigidbody()
        {
            EngineLoop.PhysicsStep = Physics.Step;
        }

        public Rigidbody()
        {
            s_All.Add(this);
        }

        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public CollisionDetectionMode collisionDetectionMode;

        // touching a solid collider at the last physics step: it rests there instead of falling
        internal bool m_Resting;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.deltaTime;
                    break;
                default:
                    velocity += force / mass * Time.deltaTime;
                    break;
            }
        }

        /// <summary>Moves the free bodies of active objects (a body under another free body moves with it); a resting body does not sink.</summary>
        internal static void Simulate(float dt)
        {
            s_All.RemoveAll(rb => rb == null);
            foreach (Rigidbody rb in s_All.ToArray())
            {
                if (rb == null || rb.isKinematic || rb.gameObject == null || !rb.gameObject.activeInHierarchy || rb.UnderFreeBody())
                {
                    continue;
                }
                if (rb.m_Resting)
                {
                    rb.velocity.y = Mathf.Max(rb.velocity.y, 0f);
                }
                else if (rb.useGravity)
                {
                    rb.velocity += Physics.gravity * dt;
                }
                rb.velocity *= 1f / (1f + rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }
        }

        private bool UnderFreeBody()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                Rigidbody rb = t.GetComponent<Rigidbody>();
                if (rb != null && !rb.isKinematic)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
