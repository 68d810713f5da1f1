// Stand-in for Unity's UnityEngine.Physics2D and RaycastHit2D: the fixed step of the 2D world
// (Simulate: bodies move, then trigger messages), and the queries (casts and overlaps) over the
// bounds of the enabled colliders on the mask's layers, triggers included.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// <summary>Pairs of layers whose colliders don't meet (the project's layer collision matrix).</summary>
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }
            else { ignored.Remove((layer1, layer2)); ignored.Remove((layer2, layer1)); }
        }

        /// <summary>The collider pairs that touched on the last step, for Enter, Stay and Exit.</summary>
        static List<(Collider2D, Collider2D)> touching = new List<(Collider2D, Collider2D)>();

        /// <summary>
        /// Called by the engine once per fixed step, after FixedUpdate: moves the bodies, then sends
        /// OnTriggerEnter2D/Stay2D/Exit2D to both sides of each pair of overlapping colliders where one
        /// is a trigger and one belongs to a body, on layers that meet.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var colliders = Active().ToArray();
            var owners = new Rigidbody2D[colliders.Length];
            var bounds = new Bounds[colliders.Length];
            for (int i = 0; i < colliders.Length; i++)
            {
                owners[i] = colliders[i].GetComponentInParent<Rigidbody2D>();
                bounds[i] = colliders[i].bounds;
            }
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                if (body.simulated) body.Step(dt, colliders, owners, bounds);

            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                if (IsLive(colliders[i], owners[i])) bounds[i] = colliders[i].bounds;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (!colliders[i].isTrigger || !IsLive(colliders[i], owners[i])) continue;
                for (int j = 0; j < colliders.Length; j++)
                {
                    if (j == i || colliders[j].isTrigger && j > i || owners[i] == owners[j]
                        || ignored.Contains((colliders[i].gameObject.layer, colliders[j].gameObject.layer))) continue;
                    if (IsLive(colliders[j], owners[j]) && Overlap(bounds[i], bounds[j])) now.Add(j < i ? (colliders[j], colliders[i]) : (colliders[i], colliders[j]));
                }
            }
            foreach (var pair in now)
                Send(pair, Touched(touching, pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching)
                if (!Touched(now, pair)) Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        static List<Collider2D> active;
        static int activeVersion = -1;

        /// <summary>The colliders on active objects, gathered again once objects have changed.</summary>
        static List<Collider2D> Active()
        {
            if (activeVersion == Engine.Version) return active;
            Collider2D.all.RemoveAll(c => c.destroyed);
            active = Collider2D.all.FindAll(c => c.gameObject.activeInHierarchy);
            activeVersion = Engine.Version;
            return active;
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, size, direction, distance, layerMask);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask);
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            var box = new Bounds(point, size);
            foreach (var c in Queried(layerMask))
                if (Overlap(box, c.bounds)) return c;
            return null;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (var c in Queried(layerMask))
            {
                Bounds b = c.bounds;
                float dx = Math.Max(Math.Abs(point.x - b.center.x) - b.extents.x, 0f);
                float dy = Math.Max(Math.Abs(point.y - b.center.y) - b.extents.y, 0f);
                if (dx * dx + dy * dy <= radius * radius) return c;
            }
            return null;
        }

        /// <summary>
        /// Sweeps a box of the given size (zero for a ray) from origin along direction and returns the
        /// nearest collider it meets within distance. A collider the box starts in is hit at distance 0
        /// with the normal against the direction.
        /// </summary>
        static RaycastHit2D Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hit = new RaycastHit2D();
            foreach (var c in Queried(layerMask))
            {
                Bounds b = c.bounds;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                if (!Slab(origin.x - b.center.x, dir.x, b.extents.x + size.x * 0.5f, 0, ref enter, ref exit, ref axis)
                    || !Slab(origin.y - b.center.y, dir.y, b.extents.y + size.y * 0.5f, 1, ref enter, ref exit, ref axis)
                    || enter > exit || exit < 0f || enter > distance) continue;
                float at = Math.Max(enter, 0f);
                if (hit && at >= hit.distance) continue;
                Vector2 normal = enter < 0f ? -dir : axis == 0 ? new Vector2(-Math.Sign(dir.x), 0f) : new Vector2(0f, -Math.Sign(dir.y));
                Vector2 centroid = origin + dir * at;
                hit = new RaycastHit2D
                {
                    collider = c,
                    distance = at,
                    normal = normal,
                    point = centroid - new Vector2(normal.x * size.x, normal.y * size.y) * 0.5f
                };
            }
            return hit;
        }

        /// <summary>Narrows [enter, exit] to the times the moving point is within half of the center on one axis.</summary>
        static bool Slab(float from, float d, float half, int thisAxis, ref float enter, ref float exit, ref int axis)
        {
            if (d == 0f) return from >= -half && from <= half;
            float t1 = (-half - from) / d, t2 = (half - from) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > enter) { enter = t1; axis = thisAxis; }
            if (t2 < exit) exit = t2;
            return true;
        }

        /// <summary>The enabled colliders on active objects on the mask's layers, but not those of an unsimulated body.</summary>
        static IEnumerable<Collider2D> Queried(int layerMask)
        {
            foreach (var c in Active())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && IsLive(c, c.GetComponentInParent<Rigidbody2D>()))
                    yield return c;
        }

        static bool IsLive(Collider2D c, Rigidbody2D body)
        {
            return c.enabled && (body == null || body.simulated);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        static bool Touched(List<(Collider2D, Collider2D)> pairs, (Collider2D, Collider2D) pair)
        {
            foreach (var p in pairs)
                if (ReferenceEquals(p.Item1, pair.Item1) && ReferenceEquals(p.Item2, pair.Item2)
                    || ReferenceEquals(p.Item1, pair.Item2) && ReferenceEquals(p.Item2, pair.Item1)) return true;
            return false;
        }

        static void Send((Collider2D, Collider2D) pair, string message)
        {
            SendTo(pair.Item1, pair.Item2, message);
            SendTo(pair.Item2, pair.Item1, message);
        }

        /// <summary>Sends the message to the collider's object and, if elsewhere, to its body's object.</summary>
        static void SendTo(Collider2D self, Collider2D other, string message)
        {
            if (!self) return;
            self.gameObject.SendMessage(message, other);
            var body = self.GetComponentInParent<Rigidbody2D>();
            if (body && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other);
        }
    }
}
