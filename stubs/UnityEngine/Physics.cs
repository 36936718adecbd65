// Stand-in for the Unity engine's physics (Rigidbody, Collider, BoxCollider, SphereCollider,
// CapsuleCollider, Physics queries, RaycastHit, trigger messages), written for this game's
// scripts. Plain but working: boxes (and capsules, as boxes) follow the transform's position,
// rotation and lossy scale, spheres its position and largest scale; rigidbodies integrate their
// velocity; there is no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        [NoClone] internal Vector3 m_force;

        public void AddForce(Vector3 force) => m_force += force;
        /// <summary>Like AddForce (no torque in this stand-in).</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);

        internal void Integrate(float dt)
        {
            if (isKinematic) { m_force = Vector3.zero; return; }
            var v = velocity + m_force * dt;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            m_force = Vector3.zero;
            velocity = v;
            if (v.sqrMagnitude > 0f) transform.position += v * dt;
        }
    }

    public class Collider : Component
    {
        bool m_enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_enabled; set => m_enabled = value; }

        /// <summary>The Rigidbody on this object or the nearest parent with one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.m_parent)
                {
                    var rb = t.m_go.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Usable => !m_destroyed && m_enabled && m_go != null && m_go.Live;

        /// <summary>World-space shape: an oriented box, or a sphere.</summary>
        internal virtual Shape GetShape() => new Shape { center = transform.position, rotation = transform.rotation, half = Vector3.zero };

        public Bounds bounds { get { var s = GetShape(); return new Bounds(s.center, s.AabbExtents * 2f); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        internal override Shape GetShape()
        {
            var t = transform; var s = t.lossyScale;
            return new Shape
            {
                center = t.TransformPoint(center),
                rotation = t.rotation,
                half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f
            };
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override Shape GetShape()
        {
            var t = transform; var s = t.lossyScale;
            float m = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Shape { sphere = true, center = t.TransformPoint(center), rotation = Quaternion.identity, radius = Mathf.Abs(radius) * m };
        }
    }

    /// <summary>Treated as a box: radius across, height along its direction axis (0=X, 1=Y, 2=Z).</summary>
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;
        public int direction = 1;
        internal override Shape GetShape()
        {
            var t = transform; var s = t.lossyScale;
            var e = new Vector3(radius, radius, radius);
            e[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height * 0.5f, radius);
            return new Shape { center = t.TransformPoint(center), rotation = t.rotation, half = new Vector3(Mathf.Abs(e.x * s.x), Mathf.Abs(e.y * s.y), Mathf.Abs(e.z * s.z)) };
        }
    }

    internal struct Shape
    {
        public bool sphere;
        public Vector3 center;
        public Quaternion rotation;
        public Vector3 half;     // box half extents (local axes)
        public float radius;     // sphere

        public Vector3 AabbExtents
        {
            get
            {
                if (sphere) return new Vector3(radius, radius, radius);
                var ax = rotation * Vector3.right; var ay = rotation * Vector3.up; var az = rotation * Vector3.forward;
                return new Vector3(
                    Mathf.Abs(ax.x) * half.x + Mathf.Abs(ay.x) * half.y + Mathf.Abs(az.x) * half.z,
                    Mathf.Abs(ax.y) * half.x + Mathf.Abs(ay.y) * half.y + Mathf.Abs(az.y) * half.z,
                    Mathf.Abs(ax.z) * half.x + Mathf.Abs(ay.z) * half.y + Mathf.Abs(az.z) * half.z);
            }
        }

        /// <summary>Ray from outside the shape (dir normalized); a ray starting inside does not hit.</summary>
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            if (sphere)
            {
                var oc = origin - center;
                float c = oc.sqrMagnitude - radius * radius;
                if (c < 0f) return false;
                float b = Vector3.Dot(oc, dir);
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                distance = t;
                normal = (origin + dir * t - center).normalized;
                return true;
            }
            var inv = Quaternion.Inverse(rotation);
            var o = inv * (origin - center);
            var d = inv * dir;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], h = half[i];
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < -h || oi > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
            distance = tmin;
            var n = Vector3.zero; n[axis] = sign;
            normal = rotation * n;
            return true;
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (sphere)
            {
                var d = p - center;
                return d.magnitude <= radius ? p : center + d.normalized * radius;
            }
            var inv = Quaternion.Inverse(rotation);
            var l = inv * (p - center);
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return center + rotation * l;
        }

        public bool OverlapsSphere(Vector3 c, float r) => (ClosestPoint(c) - c).sqrMagnitude <= r * r;

        public bool Overlaps(Shape o)
        {
            if (sphere) return o.OverlapsSphere(center, radius);
            if (o.sphere) return OverlapsSphere(o.center, o.radius);
            // separating axis test between two oriented boxes
            var a = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            var b = new[] { o.rotation * Vector3.right, o.rotation * Vector3.up, o.rotation * Vector3.forward };
            var t = o.center - center;
            var axes = new List<Vector3>(15);
            axes.AddRange(a); axes.AddRange(b);
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) { var c = Vector3.Cross(a[i], b[j]); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
            foreach (var ax in axes)
            {
                float ra = Mathf.Abs(Vector3.Dot(a[0], ax)) * half.x + Mathf.Abs(Vector3.Dot(a[1], ax)) * half.y + Mathf.Abs(Vector3.Dot(a[2], ax)) * half.z;
                float rb = Mathf.Abs(Vector3.Dot(b[0], ax)) * o.half.x + Mathf.Abs(Vector3.Dot(b[1], ax)) * o.half.y + Mathf.Abs(Vector3.Dot(b[2], ax)) * o.half.z;
                if (Mathf.Abs(Vector3.Dot(t, ax)) > ra + rb + 1e-6f) return false;
            }
            return true;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider => m_collider;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static void ResetAll()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            s_contacts.Clear();
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            var list = Engine.s_components;
            int n = list.Count;
            for (int i = 0; i < n; i++)
                if (list[i] is Collider c && c.Usable && (layerMask & (1 << c.m_go.layer)) != 0) yield return c;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => Raycast(origin, direction, out _, distance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) => Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return false;
            bool any = false;
            foreach (var c in Colliders(layerMask))
            {
                if (!c.GetShape().Raycast(origin, dir, distance, out float d, out Vector3 n)) continue;
                if (!any || d < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { m_collider = c, point = origin + dir * d, normal = n, distance = d };
                    any = true;
                }
            }
            return any;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) => RaycastAll(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            var r = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return r.ToArray();
            foreach (var c in Colliders(layerMask))
                if (c.GetShape().Raycast(origin, dir, distance, out float d, out Vector3 n))
                    r.Add(new RaycastHit { m_collider = c, point = origin + dir * d, normal = n, distance = d });
            r.Sort((a, b) => a.distance.CompareTo(b.distance));
            return r.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var r = new List<Collider>();
            foreach (var c in Colliders(layerMask)) if (c.GetShape().OverlapsSphere(position, radius)) r.Add(c);
            return r.ToArray();
        }

        // ---------------------------------------------------------------- simulation step

        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public bool Equals(Pair o) => ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => a.m_id * 7919 ^ b.m_id;
        }
        static HashSet<Pair> s_contacts = new HashSet<Pair>();

        internal static void Simulate(float dt)
        {
            var comps = Engine.s_components;
            int n = comps.Count;
            var colliders = new List<Collider>();
            for (int i = 0; i < n; i++)
            {
                var c = comps[i];
                if (c.m_destroyed || c.m_go == null || !c.m_go.Live) continue;
                if (c is Rigidbody rb) rb.Integrate(dt);
            }
            for (int i = 0; i < comps.Count; i++)
                if (comps[i] is Collider c && c.Usable) colliders.Add(c);

            var bodies = new Dictionary<Collider, Rigidbody>();
            var shapes = new Dictionary<Collider, Shape>();
            foreach (var c in colliders) { bodies[c] = c.attachedRigidbody; shapes[c] = c.GetShape(); }

            // pairs need a rigidbody on at least one side: test each collider with a body against all others
            var now = new HashSet<Pair>();
            foreach (var a in colliders)
            {
                var ra = bodies[a];
                if (ra == null) continue;
                var sa = shapes[a];
                var aabbA = new Bounds(sa.center, sa.AabbExtents * 2f);
                foreach (var b in colliders)
                {
                    if (ReferenceEquals(a, b) || (!a.isTrigger && !b.isTrigger)) continue;
                    var rb = bodies[b];
                    if (ReferenceEquals(ra, rb)) continue;
                    if (rb != null && b.m_id < a.m_id) continue;   // this pair is tested from b's side
                    var sb = shapes[b];
                    if (!aabbA.Intersects(new Bounds(sb.center, sb.AabbExtents * 2f))) continue;
                    if (!sa.Overlaps(sb)) continue;
                    now.Add(a.m_id < b.m_id ? new Pair { a = a, b = b } : new Pair { a = b, b = a });
                }
            }
            var old = s_contacts;
            s_contacts = now;
            foreach (var p in now)
            {
                bool stay = old.Contains(p);
                Send(p, stay ? 1 : 0);
            }
            foreach (var p in old)
            {
                if (now.Contains(p)) continue;
                if (!p.a.Usable || !p.b.Usable) continue;   // destroyed or disabled: no exit message (as Unity)
                Send(p, 2);
            }
        }

        static void Send(Pair p, int kind)
        {
            SendTo(p.a, p.b, kind);
            if (p.a.Usable && p.b.Usable) SendTo(p.b, p.a, kind);
        }
        static void SendTo(Collider self, Collider other, int kind)
        {
            var g = self.m_go;
            Deliver(g, other, kind);
            var rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.m_go, g)) Deliver(rb.m_go, other, kind);
        }
        static void Deliver(GameObject g, Collider other, int kind)
        {
            if (g == null || !g.Live) return;
            foreach (var c in g.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed || !mb.m_awoken) continue;
                var t = Engine.Messages.Get(mb.GetType());
                var m = kind == 0 ? t.OnTriggerEnter : kind == 1 ? t.OnTriggerStay : t.OnTriggerExit;
                if (m != null) Engine.Call(mb, m, other);
            }
        }
    }
}
