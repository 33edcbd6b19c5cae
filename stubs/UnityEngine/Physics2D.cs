// Stand-in for Unity (UnityEngine 2D physics): bodies move by velocity and gravity, a hinge joint's body follows its connected body, colliders overlap-test each fixed step and send OnTrigger*2D / OnCollision*2D; queries test the same shapes. No collision response.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D type;
        public RigidbodyType2D bodyType { get => type; set { type = value; if (value == RigidbodyType2D.Static) { v = Vector2.zero; angularVelocity = 0f; } } }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        public float gravityScale = 1f, mass = 1f, angularVelocity;
        [NonSerialized] Vector2 v;
        public Vector2 velocity
        {
            get => v;
            set => v = new Vector2((constraints & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0 : value.x, (constraints & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0 : value.y);
        }
        public Vector2 position
        {
            get => transform.position;
            set { var t = transform; t.position = new Vector3(value.x, value.y, t.position.z); }
        }
        [NonSerialized] Vector2 force;
        [NonSerialized] Vector2? moveTo;
        public void AddForce(Vector2 f) => AddForce(f, ForceMode2D.Force);
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void MovePosition(Vector2 p) => moveTo = p;
        public bool IsTouching(Collider2D collider) => Physics2D.Touching(this, collider);

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { force = Vector2.zero; moveTo = null; return; }
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            var keep = KeepBodiesUnder();
            if (moveTo.HasValue) { position = moveTo.Value; moveTo = null; }
            else if (v != Vector2.zero) position += v * dt;
            if (angularVelocity != 0f && (constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
                transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
            keep();
        }

        // Unity simulates each body in world space: the bodies under this one stay where they are when it moves (call the result after the move).
        internal Action KeepBodiesUnder()
        {
            var under = new List<(Transform t, Vector3 p, Quaternion r)>();
            foreach (var rb in GetComponentsInChildren<Rigidbody2D>())
                if (rb != this && rb.simulated) under.Add((rb.transform, rb.transform.position, rb.transform.rotation));
            return () => { foreach (var (t, p, r) in under) { t.position = p; t.rotation = r; } };
        }
    }

    // Unity's hinge joint, plain: the connected body carries the dynamic body holding the joint (no forces, motor or limits).
    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Shape2D Shape();
        internal Vector2 Center(out float angle, out Vector2 scale)
        {
            var t = transform;
            Quaternion r = t.rotation;
            Vector3 ls = t.lossyScale;
            scale = new Vector2(Math.Abs(ls.x), Math.Abs(ls.y));
            angle = r.eulerAngles.z * Mathf.Deg2Rad;
            return t.position + r * new Vector3(offset.x * ls.x, offset.y * ls.y, 0);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape2D Shape()
        {
            Vector2 c = Center(out float a, out Vector2 s);
            return new Shape2D { c = c, h = new Vector2(size.x * s.x, size.y * s.y) * 0.5f, cos = (float)Math.Cos(a), sin = (float)Math.Sin(a) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape2D Shape()
        {
            Vector2 c = Center(out float a, out Vector2 s);
            return new Shape2D { c = c, circle = true, r = radius * Math.Max(s.x, s.y), cos = 1 };
        }
    }

    // A circle (r) or a box (half size h) rotated by (cos, sin) around its centre c.
    internal struct Shape2D
    {
        public Vector2 c, h;
        public float r, cos, sin;
        public bool circle;
        public Vector2 ToLocal(Vector2 p) { Vector2 d = p - c; return new Vector2(d.x * cos + d.y * sin, -d.x * sin + d.y * cos); }
        public Vector2 ToWorldDir(Vector2 d) => new Vector2(d.x * cos - d.y * sin, d.x * sin + d.y * cos);
        public bool Contains(Vector2 p)
        {
            if (circle) return (p - c).sqrMagnitude <= r * r;
            Vector2 l = ToLocal(p);
            return Math.Abs(l.x) <= h.x && Math.Abs(l.y) <= h.y;
        }
        Vector2 Closest(Vector2 p)
        {
            Vector2 l = ToLocal(p);
            return c + ToWorldDir(new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y)));
        }
        public static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.circle && b.circle) return (a.c - b.c).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
            if (a.circle || b.circle)
            {
                Shape2D ci = a.circle ? a : b, bx = a.circle ? b : a;
                return bx.Contains(ci.c) || (bx.Closest(ci.c) - ci.c).sqrMagnitude <= ci.r * ci.r;
            }
            // Separating axes of two rotated boxes.
            foreach (var ax in new[] { new Vector2(a.cos, a.sin), new Vector2(-a.sin, a.cos), new Vector2(b.cos, b.sin), new Vector2(-b.sin, b.cos) })
            {
                float d = Math.Abs(Vector2.Dot(b.c - a.c, ax));
                if (d > a.Radius(ax) + b.Radius(ax)) return false;
            }
            return true;
        }
        float Radius(Vector2 ax) => h.x * Math.Abs(Vector2.Dot(ax, new Vector2(cos, sin))) + h.y * Math.Abs(Vector2.Dot(ax, new Vector2(-sin, cos)));

        // Distance along the unit direction d from o to the shape (0 if o is inside), or -1.
        public float Ray(Vector2 o, Vector2 d, float max, out Vector2 normal)
        {
            normal = -d;
            if (Contains(o)) return 0f;
            if (circle)
            {
                Vector2 m = o - c;
                float bq = Vector2.Dot(m, d), cq = m.sqrMagnitude - r * r, disc = bq * bq - cq;
                if (bq > 0f || disc < 0f) return -1f;
                float t = -bq - (float)Math.Sqrt(disc);
                if (t > max) return -1f;
                normal = (o + d * t - c).normalized;
                return t;
            }
            Vector2 lo = ToLocal(o), ld = new Vector2(d.x * cos + d.y * sin, -d.x * sin + d.y * cos);
            float tmin = 0f, tmax = max; int axis = -1; float sign = 0;
            for (int i = 0; i < 2; i++)
            {
                float p = i == 0 ? lo.x : lo.y, dd = i == 0 ? ld.x : ld.y, e = i == 0 ? h.x : h.y;
                if (Math.Abs(dd) < 1e-9f) { if (p < -e || p > e) return -1f; continue; }
                float t1 = (-e - p) / dd, t2 = (e - p) / dd, s = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return -1f;
            }
            if (axis >= 0) normal = ToWorldDir(axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign));
            return tmin;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    /// <summary>
    /// Only the other collider is recorded. The contact points and relative velocity that Unity's
    /// Collision2D carries are absent, so hits are known only by which collider was touched.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        sealed class Contact { public Collider2D a, b; public bool trigger; }
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) p, (Collider2D, Collider2D) q)
                => ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2) || ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1);
            public int GetHashCode((Collider2D, Collider2D) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
        static Dictionary<(Collider2D, Collider2D), Contact> contacts = new Dictionary<(Collider2D, Collider2D), Contact>(new PairComparer());

        static Physics2D()
        {
            Host.Resetting += () => { gravity = new Vector2(0f, -9.81f); contacts.Clear(); };
        }

        // Whether one of the body's colliders touched the collider at the last step.
        internal static bool Touching(Rigidbody2D body, Collider2D collider)
        {
            foreach (var c in contacts.Values)
                if (ReferenceEquals(c.a, collider) && c.b.attachedRigidbody == body || ReferenceEquals(c.b, collider) && c.a.attachedRigidbody == body) return true;
            return false;
        }

        // Colliders that take part: enabled, on an active object, their body (if any) simulated.
        static List<Collider2D> Live(int mask)
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || (mask & (1 << c.gameObject.layer)) == 0) continue;
                var rb = c.attachedRigidbody;
                if (rb != null && !rb.simulated) continue;
                list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// Runs only when called and returns true on every call. It applies no drag, torque, motors
        /// or joint limits, and nothing is integrated between calls.
        /// </summary>
        public static bool Simulate(float step)
        {
            // A dynamic body holding a joint moves with its connected body, not by itself.
            var held = new List<(Rigidbody2D body, Rigidbody2D to, Vector2 was)>();
            foreach (var j in Object.FindObjectsOfType<HingeJoint2D>())
            {
                var body = j.GetComponent<Rigidbody2D>();
                if (j.isActiveAndEnabled && body != null && body.bodyType == RigidbodyType2D.Dynamic && j.connectedBody != null && j.connectedBody.simulated && j.connectedBody.gameObject.activeInHierarchy)
                    held.Add((body, j.connectedBody, j.connectedBody.position));
            }
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb != null && rb.simulated && rb.gameObject.activeInHierarchy && !held.Exists(h => h.body == rb)) rb.Step(step);
            foreach (var (body, to, was) in held)
            {
                body.velocity = to.velocity;
                if (to.position != was) { var keep = body.KeepBodiesUnder(); body.position += to.position - was; keep(); }
            }

            var cols = Live(-1);
            var shapes = new Shape2D[cols.Count];
            var bodies = new Rigidbody2D[cols.Count];
            for (int i = 0; i < cols.Count; i++) { shapes[i] = cols[i].Shape(); bodies[i] = cols[i].attachedRigidbody; }

            var now = new Dictionary<(Collider2D, Collider2D), Contact>(new PairComparer());
            var events = new List<(string msg, Contact c)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (ra != null && ra == rb) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // Unity: a trigger needs a non-static body on one side; a collision a dynamic one (kinematic contacts off).
                    bool pair = trigger ? Moving(ra) || Moving(rb) : Dynamic(ra) || Dynamic(rb);
                    if (!pair || !Shape2D.Overlap(shapes[i], shapes[j])) continue;
                    Collider2D a = cols[i], b = cols[j];
                    var key = (a, b);
                    contacts.TryGetValue(key, out var old);
                    if (old != null && old.trigger != trigger) { events.Add((old.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", old)); old = null; }
                    var c = old ?? new Contact { a = a, b = b, trigger = trigger };
                    now[key] = c;
                    events.Add((trigger ? (old == null ? "OnTriggerEnter2D" : "OnTriggerStay2D") : (old == null ? "OnCollisionEnter2D" : "OnCollisionStay2D"), c));
                }
            foreach (var kv in contacts)
                if (!now.ContainsKey(kv.Key)) events.Add((kv.Value.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", kv.Value));
            contacts = now;

            foreach (var (msg, c) in events)
            {
                Send(msg, c.a, c.b, c.trigger);
                Send(msg, c.b, c.a, c.trigger);
            }
            return true;
        }

        static bool Moving(Rigidbody2D rb) => rb != null && rb.bodyType != RigidbodyType2D.Static;
        static bool Dynamic(Rigidbody2D rb) => rb != null && rb.bodyType == RigidbodyType2D.Dynamic;

        // To the collider's object and, if different, its body's object; the argument is the other side.
        static void Send(string msg, Collider2D self, Collider2D other, bool trigger)
        {
            if (self == null) return;
            object arg = trigger ? other : new Collision2D { collider = other };
            GameObject go = self.gameObject;
            go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            if (d == Vector2.zero) return hits.ToArray();
            foreach (var c in Live(layerMask))
            {
                float t = c.Shape().Ray(origin, d, distance, out Vector2 n);
                if (t >= 0f) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + d * t, normal = n });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var all = OverlapPointAll(point, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
            => Live(layerMask).FindAll(c => c.Shape().Contains(point)).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var probe = new Shape2D { c = point, r = radius, circle = true, cos = 1 };
            return Live(layerMask).FindAll(c => Shape2D.Overlap(probe, c.Shape())).ToArray();
        }
    }
}
