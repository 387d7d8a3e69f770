// Stand-in for the Unity engine (not Unity's code): Physics queries, the per-frame step and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Every world shape is an axis-aligned core box (lo..hi) swept by a sphere of radius r: a box has r 0,
    // a sphere a point core, a capsule a vertical segment. Sweeping one such shape past another is a ray
    // against the other grown by the first one's core half size and radius, so one ray test serves all.
    internal struct Shape
    {
        public Vector3 lo, hi;
        public float r;
        public Shape(Vector3 lo, Vector3 hi, float r) { this.lo = lo; this.hi = hi; this.r = r; }

        public Shape Grow(Vector3 ext, float rad) => new Shape(lo - ext, hi + ext, r + rad);
        public Vector3 Center => (lo + hi) * 0.5f;

        // Signed distance: negative inside.
        public float Sdf(Vector3 p)
        {
            float d = (p - Vector3.Max(lo, Vector3.Min(p, hi))).magnitude;
            if (d > 0f) return d - r;
            return -MathF.Min(MathF.Min(MathF.Min(p.x - lo.x, hi.x - p.x), MathF.Min(p.y - lo.y, hi.y - p.y)),
                MathF.Min(p.z - lo.z, hi.z - p.z)) - r;
        }

        public Vector3 Normal(Vector3 p)
        {
            Vector3 q = p - Vector3.Max(lo, Vector3.Min(p, hi));
            if (r > 0f && q.sqrMagnitude > 1e-9f) return q.normalized;
            // On or in a box: the nearest face.
            Vector3 n = Vector3.up;
            float best = float.MaxValue;
            void Face(float dist, Vector3 dir)
            {
                dist = MathF.Abs(dist);
                if (dist < best) { best = dist; n = dir; }
            }
            Face(p.x - lo.x, new Vector3(-1f, 0f, 0f)); Face(hi.x - p.x, new Vector3(1f, 0f, 0f));
            Face(p.y - lo.y, new Vector3(0f, -1f, 0f)); Face(hi.y - p.y, new Vector3(0f, 1f, 0f));
            Face(p.z - lo.z, new Vector3(0f, 0f, -1f)); Face(hi.z - p.z, new Vector3(0f, 0f, 1f));
            return n;
        }

        // Strict overlap: shapes that only touch do not overlap.
        public static bool Overlap(Shape a, Shape b)
        {
            Vector3 g = Vector3.Max(a.lo - b.hi, b.lo - a.hi);
            if (g.x < 0f && g.y < 0f && g.z < 0f) return true;
            return Vector3.Max(g, Vector3.zero).magnitude - a.r - b.r < 0f;
        }

        // mode 0: a start inside hits at 0 (Raycast); 1: start overlaps are ignored (SphereCast);
        // 2: a start overlap blocks only motion into the shape (moving bodies).
        public bool Ray(Vector3 o, Vector3 d, float max, int mode, out float t, out Vector3 n)
        {
            t = 0f;
            n = -d;
            if (Sdf(o) <= 0f)
            {
                if (mode == 0) return true;
                n = Normal(o);
                return mode == 2 && Vector3.Dot(d, n) < 0f;
            }
            float t0 = 0f, t1 = max;
            if (!Slab(o.x, d.x, lo.x - r, hi.x + r, ref t0, ref t1) || !Slab(o.y, d.y, lo.y - r, hi.y + r, ref t0, ref t1)
                || !Slab(o.z, d.z, lo.z - r, hi.z + r, ref t0, ref t1))
                return false;
            // From the grown box's entry, march by the distance (exact at once for boxes, converges on rounded parts).
            t = t0;
            for (int i = 0; i < 80 && t <= t1; i++)
            {
                Vector3 p = o + d * t;
                float s = Sdf(p);
                if (s < 1e-4f)
                {
                    n = Normal(p);
                    return Vector3.Dot(d, n) < 0f;
                }
                t += s;
            }
            return false;
        }

        private static bool Slab(float o, float d, float a, float b, ref float t0, ref float t1)
        {
            if (MathF.Abs(d) < 1e-9f) return o >= a && o <= b;
            float ta = (a - o) / d, tb = (b - o) / d;
            t0 = MathF.Max(t0, MathF.Min(ta, tb));
            t1 = MathF.Min(t1, MathF.Max(ta, tb));
            return t0 <= t1;
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1, DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);
        // Gap kept between a moved body and what stopped it.
        internal const float Skin = 0.005f;
        private static List<(Collider a, Collider b)> _touching = new List<(Collider a, Collider b)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Query(ray.origin, ray.direction, maxDistance, 0f, 0, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Query(origin, direction, maxDistance, 0f, 0, layerMask, queryTriggerInteraction, out hitInfo);

        // Like Unity, colliders the sphere already overlaps at the start are not reported.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
            => Query(origin, direction, maxDistance, radius, 1, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);

        // Shapes are world-aligned, so a turned box is tested as the axis-aligned box around it.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0f, 0f), ay = orientation * new Vector3(0f, halfExtents.y, 0f),
                az = orientation * new Vector3(0f, 0f, halfExtents.z);
            Vector3 h = new Vector3(MathF.Abs(ax.x) + MathF.Abs(ay.x) + MathF.Abs(az.x), MathF.Abs(ax.y) + MathF.Abs(ay.y) + MathF.Abs(az.y),
                MathF.Abs(ax.z) + MathF.Abs(ay.z) + MathF.Abs(az.z));
            return Live(layerMask).FindAll(c => Shape.Overlap(new Shape(center - h, center + h, 0f), c.World())).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Live(layerMask, queryTriggerInteraction).Exists(c => Shape.Overlap(new Shape(position, position, radius), c.World()));

        private static bool Query(Vector3 origin, Vector3 direction, float max, float radius, int mode, int mask,
            QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default;
            return direction.sqrMagnitude > 0f && Cast(Live(mask, q), origin, direction.normalized, max, Vector3.zero, radius, mode, out hit);
        }

        // Enabled colliders on active objects on the mask's layers; UseGlobal hits triggers, as Unity's default does.
        internal static List<Collider> Live(int mask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
                if (c != null && c.enabled && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && q == QueryTriggerInteraction.Ignore))
                    list.Add(c);
            return list;
        }

        internal static List<Collider> Solid(Predicate<Collider> keep) => Live().FindAll(c => !c.isTrigger && keep(c));

        internal static bool Under(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
                if (t == root) return true;
            return false;
        }

        // Nearest hit of a core box of half size ext swept by radius rad, from o along the unit direction d.
        internal static bool Cast(List<Collider> cols, Vector3 o, Vector3 d, float max, Vector3 ext, float rad, int mode, out RaycastHit hit)
        {
            hit = default;
            bool any = false;
            foreach (var c in cols)
                if (c.World().Grow(ext, rad).Ray(o, d, max, mode, out float t, out Vector3 n) && t <= max && (!any || t < hit.distance))
                {
                    any = true;
                    hit = new RaycastHit { point = o + d * t - n * rad, normal = n, distance = t, collider = c };
                }
            return any;
        }

        // Moves c along d by up to len, stopping Skin short of the first solid; returns the distance moved.
        internal static float Sweep(List<Collider> cols, ref Vector3 c, Vector3 d, float len, Vector3 ext, float rad, out RaycastHit hit)
        {
            hit = default;
            if (len <= 0f) return 0f;
            float moved = Cast(cols, c, d, len, ext, rad, 2, out hit) ? MathF.Max(0f, hit.distance - Skin) : len;
            c += d * moved;
            return moved;
        }

        // Nothing moves while the game is paused (timeScale 0), as in Unity.
        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            foreach (var rb in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None))
                if (rb != null && rb.gameObject.activeInHierarchy) rb.Step(dt);

            // A trigger pair counts when one side has a Rigidbody or is a CharacterController (Unity's rule).
            var live = Live();
            var shapes = live.ConvertAll(c => c.World());
            var bodies = live.ConvertAll(c => c.attachedRigidbody);
            var now = new List<(Collider a, Collider b)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject) continue;
                    if (bodies[i] != null ? bodies[i] == bodies[j] : bodies[j] == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                    if (Shape.Overlap(shapes[i], shapes[j])) now.Add((a, b));
                }
            var before = _touching;
            _touching = now;
            foreach (var p in now) Send(p, Has(before, p) ? "OnTriggerStay" : "OnTriggerEnter");
            // Pairs gone apart, or with a side disabled, deactivated or destroyed.
            foreach (var p in before)
                if (!Has(now, p)) Send(p, "OnTriggerExit");
        }

        private static bool Has(List<(Collider a, Collider b)> list, (Collider a, Collider b) p)
            => list.Exists(x => ReferenceEquals(x.a, p.a) && ReferenceEquals(x.b, p.b) || ReferenceEquals(x.a, p.b) && ReferenceEquals(x.b, p.a));

        private static void Send((Collider a, Collider b) p, string message)
        {
            To(p.a, message, p.b);
            To(p.b, message, p.a);
        }

        // The collider's object hears it, and its Rigidbody's object when that is another one.
        private static void To(Collider c, string message, Collider other)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            Host.Send(c.gameObject, message, other);
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) Host.Send(rb.gameObject, message, other);
        }
    }
}
