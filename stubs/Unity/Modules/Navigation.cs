// Stand-in for Unity's navigation (UnityEngine.AI and the AI Navigation package Unity.AI.Navigation).
// There is no baked mesh: the whole ground is walkable, agents walk straight to their destination at their speed,
// and enabled NavMeshObstacles (boxes) are what blocks a NavMesh.Raycast.
using System;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            var d = targetPosition - sourcePosition;
            float len = d.magnitude, best = float.MaxValue;
            var ray = new Ray(sourcePosition, d);
            if (len > 1e-6f)
                foreach (var o in Object.FindObjectsOfType<NavMeshObstacle>())
                {
                    if (!o.isActiveAndEnabled) continue;
                    var local = Quaternion.Inverse(o.transform.rotation);
                    var localRay = new Ray(local * (sourcePosition - o.transform.position), local * d);
                    var b = new Bounds(Vector3.Scale(o.center, o.transform.lossyScale), Vector3.Scale(o.size, o.transform.lossyScale));
                    if (b.IntersectRay(localRay, out float t) && t <= len && t < best) best = t;
                }
            bool blocked = best <= len;
            hit = new NavMeshHit
            {
                position = blocked ? ray.GetPoint(best) : targetPosition,
                normal = blocked ? -ray.direction : Vector3.up,
                distance = blocked ? best : len,
                mask = 1,
                hit = blocked
            };
            return blocked;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask are ignored and any point is its own hit, where Unity
            // returns false for a point away from a mesh.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool ticking;

        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            this.target = target;
            hasPath = true;
            if (!ticking) { ticking = true; ModuleTicks.Run(this, Step); }
            return true;
        }

        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset) => transform.position += offset;

        bool Step()
        {
            if (!hasPath) return ticking = false;
            if (!isActiveAndEnabled || isStopped) { velocity = Vector3.zero; return true; }
            var pos = transform.position;
            var to = target - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; return true; }
            float step = speed * Time.deltaTime;
            var dir = to / dist;
            // Velocity jumps straight to full speed and rotation snaps to the heading; Unity's
            // agent eases both by its acceleration and angular speed.
            velocity = dir * speed;
            if (updatePosition) transform.position = step >= dist ? target : pos + dir * step;
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public bool carving { get; set; }
        public bool carveOnlyStationary { get; set; } = true;
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : UnityEngine.MonoBehaviour
    {
        public int buildCount { get; private set; }
        /// <summary>
        /// Only counts calls; no mesh is baked, unlike Unity.
        /// </summary>
        public void BuildNavMesh() => buildCount++;
    }

    public class NavMeshModifier : UnityEngine.MonoBehaviour
    {
        public bool ignoreFromBuild { get; set; }
    }
}
