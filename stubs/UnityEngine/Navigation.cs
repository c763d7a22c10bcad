// Stand-in for part of Unity: navigation (pre-5.5, in namespace UnityEngine). The nav mesh is open flat
// ground: every point is on it, nothing blocks, and a path is the straight line from start to end.
namespace UnityEngine
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        LowQualityObstacleAvoidance = 1,
        MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3,
        HighQualityObstacleAvoidance = 4
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public bool hit;
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }

        public NavMeshPathStatus status { get; internal set; }

        public NavMeshPath()
        {
            status = NavMeshPathStatus.PathInvalid;
        }

        internal void SetStraight(Vector3 start, Vector3 end)
        {
            m_Corners = new Vector3[] { start, end };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.normal = Vector3.up;
            hit.distance = 0f;
            hit.hit = true;
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }

        /// <summary>Nothing blocks on open ground: false, with the hit at the target.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = targetPosition;
            hit.normal = Vector3.zero;
            hit.distance = Vector3.Distance(sourcePosition, targetPosition);
            hit.hit = false;
            return false;
        }

        /// <summary>Open ground has no triangles with edges to find.</summary>
        public static NavMeshTriangulation CalculateTriangulation()
        {
            NavMeshTriangulation t = new NavMeshTriangulation();
            t.vertices = new Vector3[0];
            t.indices = new int[0];
            return t;
        }
    }

    /// <summary>Walks straight to its destination at its speed, one step each frame.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float radius = 0.5f;
        public float baseOffset;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        private Vector3 m_Destination;
        private bool m_Stopped;

        public Vector3 velocity { get; private set; }
        public float remainingDistance { get; private set; }
        public bool pathPending { get; private set; }
        private bool m_HasPath;
        public bool isPathStale { get { return false; } }

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            pathPending = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
        }

        public void Stop()
        {
            m_Stopped = true;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
            m_Stopped = false;
        }

        internal override void EngineUpdate()
        {
            if (pathPending)
            {
                pathPending = false;
                m_HasPath = true;
            }
            if (!m_HasPath)
            {
                return;
            }
            Vector3 position = transform.position;
            remainingDistance = Vector3.Distance(position, m_Destination);
            if (m_Stopped)
            {
                return;
            }
            float dt = Time.deltaTime;
            Vector3 next = Vector3.MoveTowards(position, m_Destination, speed * dt);
            velocity = dt > 0f ? (next - position) / dt : Vector3.zero;
            remainingDistance = Vector3.Distance(next, m_Destination);
            if (updatePosition)
            {
                transform.position = next;
            }
            Vector3 heading = new Vector3(m_Destination.x - position.x, 0f, m_Destination.z - position.z);
            if (updateRotation && heading.sqrMagnitude > 1e-6f)
            {
                transform.rotation = Quaternion.LookRotation(heading);
            }
            if (remainingDistance <= 0f)
            {
                m_HasPath = false;
                velocity = Vector3.zero;
            }
        }
    }
}
