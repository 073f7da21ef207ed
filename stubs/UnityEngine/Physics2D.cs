// Stand-in for Unity's 2D physics, reduced to what the match needs: axis-aligned, scaled box and
// circle colliders, rigidbodies moved by their velocity (no collision response), contact messages
// from overlap changes, and ray, circle and point queries with layer masks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
        internal virtual float Radius { get { return -1; } }

        public Bounds bounds { get { return new Bounds(Center, (Vector3)(HalfSize * 2)); } }

        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        public bool OverlapPoint(Vector2 p) { return Physics2D.Overlaps(this, p, 0); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfSize
        {
            // The transform's rotation has no effect on the box here, unlike Unity, where a
            // BoxCollider2D turns with its transform.
            get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius
        {
            get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }

        internal override Vector2 HalfSize { get { return new Vector2(Radius, Radius); } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag;
        public float gravityScale = 1f;
        public bool isKinematic;
        public bool freezeRotation;
        public RigidbodyType2D bodyType;

        public Vector2 position { get { return transform.position; } set { transform.position = value; } }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { var e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Force ? force / mass * Time.fixedDeltaTime : force / mass;
        }

        public void MoveRotation(float angle) { rotation = angle; }
        /// <summary>
        /// The body jumps to p at once, whereas Unity's MovePosition moves it during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Colliders(int mask)
        {
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || ((1 << go.layer) & mask) == 0) continue;
                foreach (var c in go.GetComponents<Collider2D>()) if (c.Live) yield return c;
            }
        }

        internal static bool Overlaps(Collider2D c, Vector2 p, float r)
        {
            Vector2 center = c.Center;
            if (c.Radius >= 0) return (p - center).magnitude <= c.Radius + r;
            Vector2 h = c.HalfSize;
            float dx = Math.Max(Math.Abs(p.x - center.x) - h.x, 0), dy = Math.Max(Math.Abs(p.y - center.y) - h.y, 0);
            return dx * dx + dy * dy <= r * r + 1e-9f;
        }

        static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a.Radius >= 0) return Overlaps(b, a.Center, a.Radius);
            if (b.Radius >= 0) return Overlaps(a, b.Center, b.Radius);
            Vector2 d = a.Center - b.Center, s = a.HalfSize + b.HalfSize;
            return Math.Abs(d.x) <= s.x && Math.Abs(d.y) <= s.y;
        }

        /// <summary>Ray against a collider grown by r (the swept circle); distance or -1, with the normal.</summary>
        static float Cast(Collider2D c, Vector2 o, Vector2 dir, float r, out Vector2 normal)
        {
            normal = Vector2.zero;
            Vector2 center = c.Center;
            if (c.Radius >= 0)
            {
                float R = c.Radius + r;
                Vector2 m = o - center;
                float b = Vector2.Dot(m, dir), cc = Vector2.Dot(m, m) - R * R;
                if (cc <= 0) { normal = -dir; return 0; }
                float disc = b * b - cc;
                if (b > 0 || disc < 0) return -1;
                float t = -b - (float)Math.Sqrt(disc);
                normal = (o + dir * t - center).normalized;
                return t;
            }
            Vector2 h = c.HalfSize + new Vector2(r, r);
            Vector2 min = center - h, max = center + h;
            if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) { normal = -dir; return 0; }
            float tmin = 0, tmax = float.PositiveInfinity;
            int axisHit = -1; float sign = 0;
            for (int i = 0; i < 2; i++)
            {
                float oi = o[i], di = dir[i], lo = min[i], hi = max[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return -1; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float s = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tmin) { tmin = t1; axisHit = i; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            if (axisHit == 0) normal = new Vector2(sign, 0); else if (axisHit == 1) normal = new Vector2(0, sign);
            return tmin;
        }

        static List<RaycastHit2D> CastAll(Vector2 origin, float radius, Vector2 direction, float distance, int mask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (var c in Colliders(mask))
            {
                if (dir == Vector2.zero || distance <= 0)
                {
                    if (Overlaps(c, origin, radius)) hits.Add(new RaycastHit2D { collider = c, point = origin, centroid = origin });
                    continue;
                }
                float t = Cast(c, origin, dir, radius, out var n);
                if (t < 0 || t > distance) continue;
                Vector2 centroid = origin + dir * t;
                hits.Add(new RaycastHit2D
                {
                    collider = c, distance = t, normal = n, centroid = centroid,
                    point = centroid - n * radius,
                    fraction = float.IsInfinity(distance) ? 0 : t / distance,
                });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, 0, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, 0, direction, distance, layerMask).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, radius, direction, distance, layerMask).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Where(c => Overlaps(c, point, radius)).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Where(c => Overlaps(c, point, 0)).ToArray();
        }

        /// <summary>One physics step: bodies move by velocity, then contact messages from overlap changes.</summary>
        internal static void Step(float dt)
        {
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb == null) continue;
                // Velocity is applied unchanged: gravityScale, drag, mass, bodyType and
                // isKinematic play no part here. So, unlike Unity, no gravity or drag acts, and
                // even a Static body moves by its velocity.
                if (rb.velocity != Vector2.zero) go.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.angularVelocity != 0 && !rb.freezeRotation) rb.rotation += rb.angularVelocity * dt;
            }

            var all = Colliders(AllLayers).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var a = all[i]; var b = all[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (Overlaps(a, b)) now.Add((a, b));
                }

            foreach (var p in now)
            {
                bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
                bool entered = !contacts.Contains(p);
                if (trigger) { Send(p.Item1, p.Item2, entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", null); continue; }
                // Touching solid colliders get only Enter and Exit messages, whereas Unity also
                // sends OnCollisionStay2D for each step they stay in contact.
                if (entered) Send(p.Item1, p.Item2, "OnCollisionEnter2D", "collision");
            }
            foreach (var p in contacts)
            {
                if (now.Contains(p)) continue;
                bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
                Send(p.Item1, p.Item2, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger ? null : "collision");
            }
            contacts = now;
        }

        static void Send(Collider2D a, Collider2D b, string message, string kind)
        {
            Deliver(a, b, message, kind);
            Deliver(b, a, message, kind);
        }

        static void Deliver(Collider2D self, Collider2D other, string message, string kind)
        {
            if (self.destroyed || other.destroyed) return;
            object arg = other;
            if (kind != null)
            {
                // The contact is built from the two centres alone: one point halfway between them,
                // with the normal along the line joining them. It is not the actual touching point
                // that Unity's solver reports.
                Vector2 n = ((Vector2)(self.Center - other.Center)).normalized;
                var rbSelf = self.attachedRigidbody; var rbOther = other.attachedRigidbody;
                arg = new Collision2D
                {
                    collider = other, otherCollider = self,
                    contacts = new[] { new ContactPoint2D { point = (self.Center + other.Center) * 0.5f, normal = n } },
                    relativeVelocity = (rbOther != null ? rbOther.velocity : Vector2.zero) - (rbSelf != null ? rbSelf.velocity : Vector2.zero),
                };
            }
            foreach (var mb in self.gameObject.GetComponents<MonoBehaviour>())
                if (mb.awoken && !mb.destroyed) Engine.Invoke(mb, message, new[] { arg });
        }

        internal static void Reset() { contacts.Clear(); }
    }
}
