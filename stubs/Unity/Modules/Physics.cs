// Stand-in for Unity's 3D physics (Physics queries, colliders, Rigidbody, CharacterController, Collision).
// Queries and trigger/collision messages are answered from the active, enabled colliders' world shapes
// (sphere, capsule, oriented box). Bodies move by their velocity; there is no gravity (no ground to land on) and no
// contact resolution.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider self, Collider other)
        { this.point = point; this.normal = normal; thisCollider = self; otherCollider = other; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    public class Collision
    {
        readonly ContactPoint[] points;
        /// <summary>
        /// Unity fills contacts from the solver's manifold, but this stub always builds exactly one
        /// contact: the point of other nearest to self's center. Its normal points from that point
        /// toward self's center, and falls back to Vector3.up when the center lies inside other.
        /// </summary>
        internal Collision(Collider self, Collider other)
        {
            collider = other;
            var p = other.Shape.Closest(self.Shape.Center);
            var n = self.Shape.Center - p;
            points = new[] { new ContactPoint(p, n.sqrMagnitude > 1e-12f ? n.normalized : Vector3.up, self, other) };
        }
        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public ContactPoint[] contacts => (ContactPoint[])points.Clone();
        public ContactPoint GetContact(int index) => points[index];
    }

    // A collider's world shape: 0 sphere (c, r), 1 capsule (segment a-b, r), 2 oriented box (c, q, h).
    internal struct PhysShape
    {
        public int kind;
        public Vector3 c, a, b, h;
        public Quaternion q;
        public float r;

        public static PhysShape Sphere(Vector3 c, float r) => new PhysShape { kind = 0, c = c, a = c, b = c, r = r, q = Quaternion.identity };
        public static PhysShape Capsule(Vector3 a, Vector3 b, float r) => new PhysShape { kind = 1, c = (a + b) * 0.5f, a = a, b = b, r = r, q = Quaternion.identity };
        public static PhysShape Box(Vector3 c, Quaternion q, Vector3 h) => new PhysShape { kind = 2, c = c, q = q, h = h };

        public Vector3 Center => c;
        public float BoundingRadius => kind == 2 ? h.magnitude : (b - a).magnitude * 0.5f + r;

        public static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a; float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        // The point of the shape (surface or inside) nearest to p.
        public Vector3 Closest(Vector3 p)
        {
            if (kind == 2)
            {
                var l = Quaternion.Inverse(q) * (p - c);
                l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
                return c + q * l;
            }
            var s = OnSegment(a, b, p);
            var d = p - s; float m = d.magnitude;
            return m <= r ? p : s + d / m * r;
        }

        public float Distance(Vector3 p) => (Closest(p) - p).magnitude;

        public Bounds Bounds
        {
            get
            {
                if (kind != 2)
                {
                    var bb = new Bounds(a, new Vector3(2 * r, 2 * r, 2 * r));
                    bb.Encapsulate(new Bounds(b, new Vector3(2 * r, 2 * r, 2 * r)));
                    return bb;
                }
                Vector3 x = q * new Vector3(h.x, 0, 0), y = q * new Vector3(0, h.y, 0), z = q * new Vector3(0, 0, h.z);
                var e = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                return new Bounds(c, e * 2f);
            }
        }

        public static bool Overlap(in PhysShape s, in PhysShape o)
        {
            if (s.kind == 2 && o.kind == 2) return BoxBox(s, o);
            if (s.kind == 2) return Overlap(o, s);
            if (o.kind == 2)
            {
                if (s.kind == 0) return o.Distance(s.c) <= s.r;
                float len = (s.b - s.a).magnitude;
                int n = Math.Min(64, (int)Math.Ceiling(len / Math.Max(1e-3f, s.r * 0.5f)) + 1);
                for (int i = 0; i <= n; i++) if (o.Distance(Vector3.Lerp(s.a, s.b, (float)i / n)) <= s.r) return true;
                return false;
            }
            return SegmentDistance(s.a, s.b, o.a, o.b) <= s.r + o.r;
        }

        static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            if (a <= 1e-12f && e <= 1e-12f) return r.magnitude;
            if (a <= 1e-12f) { s = 0; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f) { t = 0; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-12f ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        // Separating-axis test of two oriented boxes.
        static bool BoxBox(in PhysShape A, in PhysShape B)
        {
            var ax = new[] { A.q * Vector3.right, A.q * Vector3.up, A.q * Vector3.forward };
            var bx = new[] { B.q * Vector3.right, B.q * Vector3.up, B.q * Vector3.forward };
            var axes = new List<Vector3>(15);
            axes.AddRange(ax); axes.AddRange(bx);
            foreach (var u in ax) foreach (var v in bx) { var cr = Vector3.Cross(u, v); if (cr.sqrMagnitude > 1e-8f) axes.Add(cr.normalized); }
            var d = B.c - A.c;
            foreach (var L in axes)
            {
                float ra = A.h.x * Math.Abs(Vector3.Dot(ax[0], L)) + A.h.y * Math.Abs(Vector3.Dot(ax[1], L)) + A.h.z * Math.Abs(Vector3.Dot(ax[2], L));
                float rb = B.h.x * Math.Abs(Vector3.Dot(bx[0], L)) + B.h.y * Math.Abs(Vector3.Dot(bx[1], L)) + B.h.z * Math.Abs(Vector3.Dot(bx[2], L));
                if (Math.Abs(Vector3.Dot(d, L)) > ra + rb) return false;
            }
            return true;
        }

        // Ray (unit dir) against this shape grown by `grow`; false if the origin starts inside or nothing is hit.
        public bool Raycast(Vector3 o, Vector3 d, float maxDist, float grow, out float t, out Vector3 normal)
        {
            t = 0; normal = -d;
            if (Distance(o) <= grow) return false;
            float best = float.PositiveInfinity; var bestN = Vector3.zero;
            if (kind == 2)
            {
                var iq = Quaternion.Inverse(q);
                Vector3 lo = iq * (o - c), ld = iq * d, e = h + new Vector3(grow, grow, grow);
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > e[i]) return false; continue; }
                    float t1 = (-e[i] - lo[i]) / ld[i], t2 = (e[i] - lo[i]) / ld[i];
                    if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                if (axis < 0 || tmin < 0f) return false;
                var ln = Vector3.zero; ln[axis] = ld[axis] > 0 ? -1f : 1f;
                best = tmin; bestN = q * ln;
            }
            else
            {
                float rr = r + grow;
                Sphere(o, d, a, rr, ref best, ref bestN);
                if (kind == 1)
                {
                    Sphere(o, d, b, rr, ref best, ref bestN);
                    var ab = b - a; float len = ab.magnitude;
                    if (len > 1e-6f)
                    {
                        var u = ab / len; var m = o - a;
                        var dp = d - u * Vector3.Dot(d, u); var mp = m - u * Vector3.Dot(m, u);
                        float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - rr * rr;
                        float disc = qb * qb - 4f * qa * qc;
                        if (qa > 1e-12f && disc >= 0f)
                        {
                            float tt = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                            float s = Vector3.Dot(m + d * tt, u);
                            if (tt >= 0f && s >= 0f && s <= len && tt < best) { best = tt; bestN = (o + d * tt - (a + u * s)).normalized; }
                        }
                    }
                }
            }
            if (best > maxDist) return false;
            t = best; normal = bestN;
            return true;
        }

        static void Sphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float best, ref Vector3 n)
        {
            var m = o - c; float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
            if (disc < 0f) return;
            float t = -b - (float)Math.Sqrt(disc);
            if (t >= 0f && t < best) { best = t; n = (o + d * t - c).normalized; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody>(true) : null;
        public Bounds bounds => Shape.Bounds;
        /// <summary>
        /// A plain Collider with no override has the shape of a zero-radius point at its
        /// transform's position, so queries and overlap checks reach it only when they touch that
        /// point.
        /// </summary>
        internal virtual PhysShape Shape => PhysShape.Sphere(transform.position, 0f);
        internal bool Live => enabled && gameObject != null && gameObject.activeInHierarchy;

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Live || !Shape.Raycast(ray.origin, ray.direction, maxDistance, 0f, out float t, out var n)) return false;
            hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(t), normal = n, distance = t };
            return true;
        }

        /// <summary>
        /// Unity steps physics in its own loop, but this stub has every live collider's FixedUpdate
        /// call Physics.Step. Step uses the frame count and time to run only once per fixed update,
        /// so a scene with no enabled collider gets no trigger or collision messages.
        /// </summary>
        void FixedUpdate() => Physics.Step();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override PhysShape Shape
        {
            get
            {
                var s = transform.lossyScale;
                return PhysShape.Box(transform.TransformPoint(center), transform.rotation,
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override PhysShape Shape
        {
            get
            {
                var s = transform.lossyScale;
                return PhysShape.Sphere(transform.TransformPoint(center), radius * Math.Max(MaxAbs(s.x, s.y), Math.Abs(s.z)));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override PhysShape Shape => CapsuleShape(this, center, radius, height, direction);

        internal static PhysShape CapsuleShape(Collider c, Vector3 center, float radius, float height, int direction)
        {
            var s = c.transform.lossyScale; var t = c.transform;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = Math.Abs(s[direction]), across = direction == 0 ? MaxAbs(s.y, s.z) : direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y);
            float r = radius * across, half = Math.Max(0f, height * along * 0.5f - r);
            var w = t.TransformPoint(center); var dir = t.rotation * axis;
            return PhysShape.Capsule(w - dir * half, w + dir * half, r);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; } = true;
        internal override PhysShape Shape => CapsuleCollider.CapsuleShape(this, center, radius, height, 1);

        /// <summary>
        /// Unlike Unity, this Move runs no sweep and stops at nothing, so the transform always
        /// shifts by the full motion. isGrounded comes only from the sign of motion.y, not from
        /// touching ground. For example, motion (0, -0.1, 0) gives Below, and (0, 0.1, 0) gives
        /// None even under a ceiling.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!Live) return CollisionFlags.None;
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            isGrounded = motion.y <= 0f;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>
        /// The transform moves at once. Unity applies MovePosition during the next physics step
        /// instead.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        /// <summary>
        /// Velocity changes at the moment of the call, where Unity gathers forces and applies them
        /// in the next physics step. Reading velocity right after AddForce therefore already shows
        /// the change here. For example, Force (10, 0, 0) on mass 2 with fixedDeltaTime 0.02 adds
        /// 0.1 to x at once.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / Math.Max(1e-6f, mass) * dt; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / Math.Max(1e-6f, mass); break;
                default: velocity += force; break;
            }
        }

        /// <summary>
        /// Only integration happens here: useGravity and drag have no effect, rotation and angular
        /// motion are absent, and there is no contact response. The FreezePosition flags zero an
        /// axis only for this step's movement. The stored velocity keeps that component, which is
        /// not the case in Unity.
        /// </summary>
        void FixedUpdate()
        {
            if (isKinematic || velocity.sqrMagnitude < 1e-12f) return;
            var v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            float dt = Time.fixedDeltaTime;
            transform.position += v * dt;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int IgnoreRaycastLayer = 4;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        static List<Collider> Colliders(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.Live && (triggers || !c.isTrigger) && ((1 << c.gameObject.layer) & mask) != 0) list.Add(c);
            return list;
        }

        static RaycastHit Hit(Collider c, Vector3 point, Vector3 normal, float distance)
            => new RaycastHit { m_Collider = c, point = point, normal = normal, distance = distance };

        // All hits of a sphere (radius 0 = a ray) moved along direction; startOverlaps adds colliders touching it at the start.
        static List<RaycastHit> Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance, int mask, QueryTriggerInteraction q, bool startOverlaps)
        {
            var hits = new List<RaycastHit>();
            var d = direction.normalized;
            if (d.sqrMagnitude < 1e-12f) return hits;
            foreach (var c in Colliders(mask, q))
            {
                var s = c.Shape;
                if (s.Distance(origin) <= radius)
                {
                    if (startOverlaps && radius > 0f) hits.Add(Hit(c, Vector3.zero, -d, 0f));
                    continue;
                }
                if (!s.Raycast(origin, d, maxDistance, radius, out float t, out var n)) continue;
                var center = origin + d * t;
                hits.Add(Hit(c, radius > 0f ? s.Closest(center) : center, n, t));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            var d = direction.normalized;
            if (d.sqrMagnitude < 1e-12f) return hits.ToArray();
            if (orientation.x == 0 && orientation.y == 0 && orientation.z == 0 && orientation.w == 0) orientation = Quaternion.identity;
            var h = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
            float rb = h.magnitude;
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
            {
                var s = c.Shape;
                if (PhysShape.Overlap(PhysShape.Box(center, orientation, h), s)) { hits.Add(Hit(c, Vector3.zero, -d, 0f)); continue; }
                float reach = rb + s.BoundingRadius, tc = Vector3.Dot(s.Center - center, d);
                if ((s.Center - (center + d * tc)).magnitude > reach) continue;
                float t0 = Math.Max(0f, tc - reach), t1 = Math.Min(maxDistance, tc + reach);
                // Unity computes an exact box sweep, but this stub approximates it. It steps the
                // box along the direction in increments of about the smaller of the two shapes'
                // thinnest extents, with at least 0.02 and at most 4000 steps over the reachable
                // span. At the first overlap it bisects up to 12 times, so the reported distance
                // can be off by up to about 1e-4 or step/4096.
                float step = Math.Max(0.02f, Math.Min(Math.Min(h.x, Math.Min(h.y, h.z)) * 2f, s.kind == 2 ? Math.Min(s.h.x, Math.Min(s.h.y, s.h.z)) * 2f : s.r * 2f));
                step = Math.Max(step, (t1 - t0) / 4000f);
                float prev = t0;
                for (float t = t0; t <= t1 + step * 0.5f; prev = t, t += step)
                {
                    float tt = Math.Min(t, t1);
                    if (!PhysShape.Overlap(PhysShape.Box(center + d * tt, orientation, h), s)) continue;
                    float lo = prev, hi = tt;
                    for (int i = 0; i < 12 && hi - lo > 1e-4f; i++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        if (PhysShape.Overlap(PhysShape.Box(center + d * mid, orientation, h), s)) hi = mid; else lo = mid;
                    }
                    var at = center + d * hi; var p = s.Closest(at); var n = at - p;
                    hits.Add(Hit(c, p, n.sqrMagnitude > 1e-12f ? n.normalized : -d, hi));
                    break;
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            foreach (var c in Colliders(layerMask, queryTriggerInteraction)) if (c.Shape.Distance(position) <= radius) list.Add(c);
            return list.ToArray();
        }

        // ---- trigger and collision messages, stepped once per fixed update by the first collider that runs ----
        static int lastStepFrame = -1;
        static float lastStepTime = -1f;
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        internal static void Step()
        {
            if (Time.frameCount == lastStepFrame && Time.time == lastStepTime) return;
            lastStepFrame = Time.frameCount; lastStepTime = Time.time;
            var all = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>()) if (c.Live) all.Add(c);
            var shapes = all.ConvertAll(c => c.Shape);
            var bodies = all.ConvertAll(c => c.attachedRigidbody);
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving = trigger
                        ? ra != null || rb != null || a is CharacterController || b is CharacterController
                        : (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
                    if (!moving) continue;
                    var ka = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (!PhysShape.Overlap(shapes[i], shapes[j])) continue;
                    now[ka] = trigger;
                }
            var before = touching;
            touching = now;
            foreach (var kv in now)
                Send(kv.Key.Item1, kv.Key.Item2, kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && kv.Key.Item1 != null && kv.Key.Item2 != null && kv.Key.Item1.Live && kv.Key.Item2.Live)
                    Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
        }

        static void Send(Collider a, Collider b, bool trigger, string phase)
        {
            Deliver(a, b, trigger, phase);
            if (a != null && b != null) Deliver(b, a, trigger, phase);
        }

        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            if (self == null || other == null || self.gameObject == null) return;
            object arg = trigger ? (object)other : new Collision(self, other);
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && body.gameObject != null)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
