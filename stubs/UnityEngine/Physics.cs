// Stand-in for part of Unity: Physics queries on collider bounds (rays and spheres against world boxes),
// trigger enter/exit and a plain rigidbody fall with OnCollisionEnter.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast"

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        //------------------------------------------------------------------------------------
        // Queries

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Nearest(Cast(start, end - start, 0f, Vector3.Distance(start, end), DefaultRaycastLayers), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Collider.Live())
            {
                if (InMask(c, layerMask) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        private static bool InMask(Collider c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        /// <summary>A ray (radius 0) or a sphere swept along direction: hits on each collider box grown by the radius, nearest first
        /// (a ray skips the boxes it starts inside; a sphere reports them at distance 0, as Unity does).</summary>
        private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f)
            {
                return hits.ToArray();
            }
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in Collider.Live())
            {
                if (!InMask(c, layerMask))
                {
                    continue;
                }
                Bounds b = c.bounds;
                if (radius == 0f && b.Contains(origin))
                {
                    continue;   // a ray does not hit a collider it starts inside, as in Unity
                }
                b.Expand(radius * 2f);
                float distance;
                if (!b.IntersectRay(ray, out distance) || distance > maxDistance)
                {
                    continue;
                }
                RaycastHit hit = new RaycastHit();
                hit.collider = c;
                hit.distance = distance;
                hit.point = ray.GetPoint(distance);
                hit.normal = FaceNormal(b, hit.point, ray.direction);
                if (radius > 0f)
                {
                    hit.point -= hit.normal * radius;
                }
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Normal of the box face nearest the point (against the ray when it starts inside).</summary>
        private static Vector3 FaceNormal(Bounds b, Vector3 point, Vector3 rayDirection)
        {
            Vector3 lo = b.min, hi = b.max;
            Vector3 normal = -rayDirection;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float dLo = Mathf.Abs(point[i] - lo[i]);
                float dHi = Mathf.Abs(point[i] - hi[i]);
                if (dLo < best)
                {
                    best = dLo;
                    normal = Vector3.zero;
                    normal[i] = -1f;
                }
                if (dHi < best)
                {
                    best = dHi;
                    normal = Vector3.zero;
                    normal[i] = 1f;
                }
            }
            return normal;
        }

        private static bool Nearest(RaycastHit[] hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        //------------------------------------------------------------------------------------
        // The physics step (run by the frame loop through EngineLoop.PhysicsStep)

        // pairs of colliders touching at the last step, by instance ids: triggers, and rigidbody contacts
        private static readonly Dictionary<long, Collider[]> s_TriggerPairs = new Dictionary<long, Collider[]>();
        private static readonly HashSet<long> s_Contacts = new HashSet<long>();

        private static long PairKey(Collider a, Collider b)
        {
            int ia = a.GetInstanceID(), ib = b.GetInstanceID();
            return ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
        }

        internal static void Step()
        {
            Rigidbody.Simulate(EngineLoop.c_FrameStep);

            List<Collider> live = Collider.Live();
            Bounds[] bounds = new Bounds[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                bounds[i] = live[i].bounds;
            }

            foreach (Collider c in live)
            {
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null)
                {
                    rb.m_Resting = false;
                }
            }

            Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();
            HashSet<long> contacts = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> newContacts = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j]))
                    {
                        continue;
                    }
                    long key = PairKey(a, b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        touching[key] = new Collider[] { a, b };
                    }
                    else if (IsMoving(a) || IsMoving(b))
                    {
                        Rest(a);
                        Rest(b);
                        contacts.Add(key);
                        if (!s_Contacts.Contains(key))
                        {
                            newContacts.Add(new KeyValuePair<Collider, Collider>(a, b));
                        }
                    }
                }
            }

            List<Collider[]> exits = new List<Collider[]>();
            foreach (KeyValuePair<long, Collider[]> pair in s_TriggerPairs)
            {
                if (!touching.ContainsKey(pair.Key))
                {
                    exits.Add(pair.Value);
                }
            }
            List<Collider[]> enters = new List<Collider[]>();
            foreach (KeyValuePair<long, Collider[]> pair in touching)
            {
                if (!s_TriggerPairs.ContainsKey(pair.Key))
                {
                    enters.Add(pair.Value);
                }
            }
            s_TriggerPairs.Clear();
            foreach (KeyValuePair<long, Collider[]> pair in touching)
            {
                s_TriggerPairs[pair.Key] = pair.Value;
            }
            s_Contacts.Clear();
            s_Contacts.UnionWith(contacts);

            foreach (Collider[] pair in exits)
            {
                Send(pair[0], "OnTriggerExit", pair[1]);
                Send(pair[1], "OnTriggerExit", pair[0]);
            }
            foreach (Collider[] pair in enters)
            {
                Send(pair[0], "OnTriggerEnter", pair[1]);
                Send(pair[1], "OnTriggerEnter", pair[0]);
            }
            foreach (KeyValuePair<Collider, Collider> pair in newContacts)
            {
                Collide(pair.Key, pair.Value);
                Collide(pair.Value, pair.Key);
            }
        }

        private static void Rest(Collider c)
        {
            if (IsMoving(c))
            {
                c.attachedRigidbody.m_Resting = true;
            }
        }

        private static bool IsMoving(Collider c)
        {
            Rigidbody rb = c.attachedRigidbody;
            return rb != null && !rb.isKinematic;
        }

        /// <summary>A falling body meeting a collider stops there and is told OnCollisionEnter.</summary>
        private static void Collide(Collider self, Collider other)
        {
            Rigidbody rb = self.attachedRigidbody;
            Collision collision = new Collision();
            collision.collider = other;
            if (rb != null && !rb.isKinematic)
            {
                rb.velocity = Vector3.zero;
            }
            if (self != null && self.gameObject != null)
            {
                self.gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static void Send(Collider to, string message, Collider other)
        {
            // a receiver of an earlier message may have destroyed either one
            if (to != null && other != null && to.gameObject != null)
            {
                to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
