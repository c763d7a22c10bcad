// Stand-in for part of Unity: colliders. No physics engine: a collider is its world-space bounding box,
// which Physics queries and the trigger step (Physics.Step) test.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        // every collider created, for the queries; destroyed ones are dropped as they are met
        internal static readonly List<Collider> s_All = new List<Collider>();

        static Collider()
        {
            EngineLoop.PhysicsStep = Physics.Step;
        }

        public Collider()
        {
            s_All.Add(this);
        }

        public bool enabled = true;
        public bool isTrigger;

        internal Rigidbody attachedRigidbody { get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; } }

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public Bounds bounds { get { return ComputeBounds(); } }

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>Taking part in physics: alive, enabled, on an active object in the scene.</summary>
        internal bool IsLive
        {
            get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal static List<Collider> Live()
        {
            s_All.RemoveAll(c => c == null);
            return s_All.FindAll(c => c.IsLive);
        }

        /// <summary>World box of a local box (center, size) under the transform.</summary>
        internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 half = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                b.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return b;
        }

        internal float MaxAbsScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds ComputeBounds()
        {
            return LocalBoxToWorld(center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Bounds ComputeBounds()
        {
            float r = radius * MaxAbsScale();
            return new Bounds(transform.localToWorldMatrix.MultiplyPoint3x4(center), new Vector3(r, r, r) * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>Axis of the capsule: 0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;

        internal override Bounds ComputeBounds()
        {
            Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
            size[direction] = Mathf.Max(height, radius * 2f);
            return LocalBoxToWorld(center, size);
        }
    }
}
