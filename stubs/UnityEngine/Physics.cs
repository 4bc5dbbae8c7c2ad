// Stand-in for the Unity engine's trigger physics (Collider, BoxCollider, SphereCollider, CapsuleCollider,
// MeshCollider, Collider2D, PolygonCollider2D, Physics2D): each fixed step the overlaps of the active,
// enabled colliders are found with simple shape tests, and OnTriggerEnter/Stay/Exit(Collider) go to the
// MonoBehaviours of both objects when at least one of the two is a trigger. No rigid-body motion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        private static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Collider()
        {
            all.Add(this);
        }

        // World shape: a capsule from a to b of radius r (a sphere when a == b), or the box min..max when box.
        internal struct Shape
        {
            internal Vector3 a, b, min, max;
            internal float r;
            internal bool box;
        }

        internal virtual Shape WorldShape() => Ball(transform.position, transform.position, 0f);

        internal static Shape Ball(Vector3 a, Vector3 b, float r) => new Shape
        {
            a = a, b = b, r = r,
            min = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r),
            max = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r)
        };

        // The world bounds of the box center +- size / 2 in the collider's local space.
        internal Shape Box(Vector3 center, Vector3 size)
        {
            // Only the world axis-aligned bounds of the box are kept, so a rotated box covers more
            // space than in Unity, which tests the oriented box.
            Shape s = new Shape { box = true, min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue) };
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -size.x : size.x, (i & 2) == 0 ? -size.y : size.y, (i & 4) == 0 ? -size.z : size.z) * 0.5f);
                s.min = new Vector3(Math.Min(s.min.x, p.x), Math.Min(s.min.y, p.y), Math.Min(s.min.z, p.z));
                s.max = new Vector3(Math.Max(s.max.x, p.x), Math.Max(s.max.y, p.y), Math.Max(s.max.z, p.z));
            }
            return s;
        }

        internal float MaxScale(int skipAxis)
        {
            Vector3 s = transform.lossyScale;
            float m = 0f;
            for (int i = 0; i < 3; i++)
                if (i != skipAxis)
                    m = Math.Max(m, Math.Abs(i == 0 ? s.x : i == 1 ? s.y : s.z));
            return m;
        }

        private bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        internal static void Step()
        {
            all.RemoveAll(c => c.destroyed);
            List<(Collider c, Shape s)> live = new List<(Collider, Shape)>();
            foreach (Collider c in all)
                if (c.Live)
                    live.Add((c, c.WorldShape()));
            live.Sort((p, q) => p.s.min.x.CompareTo(q.s.min.x));
            List<(Collider, Collider)> now = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count && live[j].s.min.x <= live[i].s.max.x; j++)
                {
                    (Collider a, Shape sa) = live[i];
                    (Collider b, Shape sb) = live[j];
                    // No Rigidbody is needed here, unlike Unity, where trigger events also need a
                    // Rigidbody on one of the two objects.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(sa, sb))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            HashSet<(Collider, Collider)> before = new HashSet<(Collider, Collider)>(touching);
            HashSet<(Collider, Collider)> after = new HashSet<(Collider, Collider)>(now);
            List<(Collider, Collider)> previous = touching;
            touching = now;
            foreach ((Collider a, Collider b) in now)
                Notify(a, b, before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach ((Collider a, Collider b) in previous)
                if (!after.Contains((a, b)))
                    Notify(a, b, "OnTriggerExit");
        }

        private static void Notify(Collider a, Collider b, string message)
        {
            if (!a.Live || !b.Live)
                return;
            foreach (Component c in a.gameObject.components.ToArray())
                if (c is MonoBehaviour m)
                    EngineHost.Send(m, message, b);
            foreach (Component c in b.gameObject.components.ToArray())
                if (c is MonoBehaviour m)
                    EngineHost.Send(m, message, a);
        }

        private static bool Overlap(Shape s, Shape t)
        {
            if (s.min.y > t.max.y || t.min.y > s.max.y || s.min.z > t.max.z || t.min.z > s.max.z)
                return false;
            if (s.box && t.box)
                return true;
            if (s.box)
                (s, t) = (t, s);
            // s is a capsule or sphere: test points along its segment.
            int steps = s.a == s.b ? 0 : 8;
            for (int k = 0; k <= steps; k++)
            {
                Vector3 p = steps == 0 ? s.a : Vector3.Lerp(s.a, s.b, k / (float)steps);
                Vector3 q = t.box ? new Vector3(Math.Clamp(p.x, t.min.x, t.max.x), Math.Clamp(p.y, t.min.y, t.max.y), Math.Clamp(p.z, t.min.z, t.max.z)) : Closest(p, t.a, t.b);
                float r = s.r + (t.box ? 0f : t.r);
                if ((p - q).sqrMagnitude <= r * r)
                    return true;
            }
            return false;
        }

        private static Vector3 Closest(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = Vector3.Dot(ab, ab);
            return len == 0f ? a : a + ab * Math.Clamp(Vector3.Dot(p - a, ab) / len, 0f, 1f);
        }

        internal static void Reset()
        {
            all.Clear();
            touching.Clear();
            Collider2D.all.Clear();
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape() => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 c = transform.TransformPoint(center);
            return Ball(c, c, radius * MaxScale(-1));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0, 1, 2: the X, Y or Z axis.
        public int direction { get; set; } = 1;

        internal override Shape WorldShape()
        {
            float half = Math.Max(height / 2f - radius, 0f);
            Vector3 axis = new Vector3(direction == 0 ? half : 0f, direction == 1 ? half : 0f, direction == 2 ? half : 0f);
            return Ball(transform.TransformPoint(center - axis), transform.TransformPoint(center + axis), radius * MaxScale(direction));
        }
    }

    // Stand-in: there are no meshes, so the collider is the box center +- size / 2 (a unit quad by default).
    public class MeshCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape() => Box(center, size);
    }

    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        public Collider2D()
        {
            all.Add(this);
        }

        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class PolygonCollider2D : Collider2D
    {
        // Corners in local space; a unit square by default.
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) && p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public static class Physics2D
    {
        // The 2D colliders under the origin point (the game casts with a zero direction only).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            Collider2D.all.RemoveAll(c => c.destroyed);
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Collider2D.all)
                if (c.isActiveAndEnabled && c.OverlapPoint(origin))
                    hits.Add(new RaycastHit2D(c));
            return hits.ToArray();
        }
    }
}
