// Stand-in for Unity's navigation (NavMeshAgent and NavMesh in UnityEngine, as this Unity version
// has them), reduced to what the match needs: an agent moves straight to its destination at its
// speed over the ground (the world x-z plane, as on a navmesh; the remaining distance is measured
// there too), stops at stoppingDistance, keeps apart from the other enabled agents still on their
// way by their radii (but not from the one it is heading for), stepping sideways round one in its
// way, and faces its direction; a path is the straight line between two points.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { corners = new Vector3[0]; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool autoBraking = true;
        public bool isStopped;

        Vector3? target;
        Vector3 simulated;
        bool simulatedSet;

        public Vector3 velocity { get; set; }
        public Vector3 destination { get { return target ?? transform.position; } set { SetDestination(value); } }
        public bool hasPath { get { return target.HasValue; } }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return true; } }
        public Vector3 nextPosition { get { return simulatedSet ? simulated : transform.position; } set { simulated = value; simulatedSet = true; } }

        public float remainingDistance
        {
            get
            {
                if (!target.HasValue) return 0f;
                Vector3 to = target.Value;
                to.y = nextPosition.y;
                return Vector3.Distance(nextPosition, to);
            }
        }

        public bool SetDestination(Vector3 d) { target = d; isStopped = false; return true; }
        public void Stop() { isStopped = true; velocity = Vector3.zero; }
        public void Resume() { isStopped = false; }
        public void ResetPath() { target = null; velocity = Vector3.zero; }
        public bool Warp(Vector3 p) { transform.position = p; simulated = p; return true; }

        internal void Move(float dt)
        {
            if (!updatePosition && !simulatedSet) { simulated = transform.position; simulatedSet = true; }
            if (updatePosition) simulatedSet = false;
            if (!target.HasValue || isStopped) { velocity = Vector3.zero; return; }
            Vector3 from = nextPosition, to = target.Value;
            to.y = from.y;
            Vector3 d = to - from;
            if (d.magnitude <= stoppingDistance) { velocity = Vector3.zero; return; }
            float step = speed * dt;
            Vector3 next = Vector3.MoveTowards(from, to, Mathf.Min(step, d.magnitude - stoppingDistance));
            Vector3 dir = d.normalized;
            NavMeshAgent o = Blocker(from, next, to);
            if (o != null)
            {
                // Unity's agents steer round each other: step sideways, away from the one in the way.
                dir = Vector3.Cross(Vector3.up, d.normalized);
                if (Vector3.Dot(dir, o.nextPosition - from) > 0) dir = -dir;
                next = from + dir * step;
                if (Blocker(from, next, to) != null) { velocity = Vector3.zero; return; }
            }
            velocity = dir * speed;
            if (updatePosition) transform.position = next; else simulated = next;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(d.normalized);
        }

        static List<NavMeshAgent> active = new List<NavMeshAgent>();

        /// <summary>The agent that a step would come closer to than their two radii: another enabled
        /// agent still on its way (not one at rest at its destination), unless that agent is where
        /// this one is going.</summary>
        NavMeshAgent Blocker(Vector3 from, Vector3 next, Vector3 to)
        {
            foreach (var o in active)
            {
                if (o == this || !o.enabled || !o.hasPath || o.remainingDistance <= o.stoppingDistance) continue;
                Vector3 p = o.nextPosition;
                float d = Vector3.Distance(next, p);
                if (d < radius + o.radius && d < Vector3.Distance(from, p) && Vector3.Distance(to, p) > o.radius) return o;
            }
            return null;
        }

        internal static void StepAll(float dt)
        {
            active = Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<NavMeshAgent>()).ToList();
            foreach (var a in active)
                if (a.enabled) a.Move(dt);
        }
    }
}
