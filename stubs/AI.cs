// Stand-in for Unity's navigation (not Unity): the walkable ground is the flat plane y = 0, and an agent walks straight
// to its destination, facing the way it walks.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Snaps to the ground below or above the point when it is within maxDistance of it.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            if (Mathf.Abs(sourcePosition.y) > maxDistance) return false;
            hit.position = new Vector3(sourcePosition.x, 0, sourcePosition.z);
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 destination, currentVelocity;
        bool pushed;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public float height { get; set; } = 2f;
        public bool isStopped { get; set; }
        // The path is cleared on arrival (within stoppingDistance), by ResetPath and by Warp.
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public float remainingDistance => hasPath ? Flat(destination - transform.position).magnitude : 0f;
        // Set from outside, the velocity moves the agent for the next step instead of its path.
        public Vector3 velocity { get => currentVelocity; set { currentVelocity = value; pushed = true; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() => hasPath = false;

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            currentVelocity = Vector3.zero;
            return true;
        }

        public void Move(Vector3 offset) => transform.position += Flat(offset);

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        // Once a frame before Update.
        internal static void StandInStep()
        {
            foreach (NavMeshAgent agent in StandIn.Live<NavMeshAgent>())
                if (agent.enabled) agent.Walk(Time.deltaTime);
        }

        void Walk(float dt)
        {
            Transform t = transform;
            if (pushed)
            {
                pushed = false;
                t.position += Flat(currentVelocity) * dt;
                return;
            }
            if (!hasPath || isStopped) { currentVelocity = Vector3.zero; return; }
            Vector3 to = Flat(destination - t.position);
            float d = to.magnitude;
            if (d <= stoppingDistance || d < 1e-4f) { hasPath = false; currentVelocity = Vector3.zero; return; }
            Vector3 dir = to / d;
            currentVelocity = dir * speed;
            t.position += dir * Mathf.Min(speed * dt, d);
            t.rotation = Quaternion.LookRotation(dir);
            if (d - speed * dt <= stoppingDistance) hasPath = false;
        }

        // Stand-in only: for the console's `objects`.
        public override string StandInState() =>
            (hasPath ? "dest=" + destination : "no path") + (isStopped ? " stopped" : "");
    }
}
