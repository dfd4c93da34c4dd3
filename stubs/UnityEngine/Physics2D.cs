// Stand-in for the Unity engine (not on this machine): 2D colliders, bodies and the area and ray
// queries, on the axis-aligned boxes of the colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Vector3 a = transform.TransformPoint(local.min), b = transform.TransformPoint(local.max);
                var box = new Bounds();
                // Only the min and max corners go through the transform, so under rotation this
                // box can leave out parts of the shape that Unity's world-space bounds would
                // enclose.
                box.SetMinMax(new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)),
                              new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)));
                return box;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Bounds LocalBounds() { return new Bounds((Vector3)offset, (Vector3)size); }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override Bounds LocalBounds()
        {
            if (points.Length == 0) return base.LocalBounds();
            var box = new Bounds();
            box.SetMinMax(new Vector3(points.Min(p => p.x), points.Min(p => p.y)) + (Vector3)offset,
                          new Vector3(points.Max(p => p.x), points.Max(p => p.y)) + (Vector3)offset);
            return box;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic, fixedAngle;
        public Vector2 velocity;
        public float gravityScale = 1;
        /// <summary>
        /// Mass is ignored and the force acts as on a body of mass 1, unlike Unity, which divides
        /// by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force * Time.deltaTime; }
        internal void Simulate()
        {
            if (isKinematic) return;
            velocity += Physics2D.gravity * gravityScale * Time.deltaTime;
            transform.position += (Vector3)(velocity * Time.deltaTime);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static List<(Collider2D, Collider2D)> touching = new List<(Collider2D, Collider2D)>(); // in scene order

        /// <summary>Trigger messages: a pair of colliders, one a trigger, whose bounds overlap: Enter, Stay, then Exit.</summary>
        internal static void UpdateTriggers()
        {
            Collider2D[] all = Live(~0);
            var now = new List<(Collider2D, Collider2D)>();
            // Unlike Unity, no Rigidbody2D is needed on either collider for a trigger pair to get
            // messages.
            foreach (Collider2D a in all.Where(c => c.isTrigger))
                foreach (Collider2D b in all)
                {
                    if (a.gameObject == b.gameObject || (b.isTrigger && now.Contains((b, a)))) continue;
                    Bounds p = a.bounds, q = b.bounds;
                    if (p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y) now.Add((a, b));
                }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
            touching = now;
        }
        internal static void ResetTriggers() { touching.Clear(); }
        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var (to, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                foreach (MonoBehaviour mb in to.gameObject.GetComponents<MonoBehaviour>())
                    if (!mb.destroyed && !other.destroyed && mb.awoken) Engine.Call(mb, message, other);
        }

        static Collider2D[] Live(int mask)
        {
            return Engine.objects.ToList().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToArray();
        }

        /// <summary>
        /// The default mask ~0 covers every layer, while Unity's default also leaves out the Ignore
        /// Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int layerMask = ~0)
        {
            float minx = Math.Min(a.x, b.x), maxx = Math.Max(a.x, b.x), miny = Math.Min(a.y, b.y), maxy = Math.Max(a.y, b.y);
            return Live(layerMask).Where(c =>
            {
                Bounds box = c.bounds;
                return box.min.x <= maxx && box.max.x >= minx && box.min.y <= maxy && box.max.y >= miny;
            }).ToArray();
        }
        public static Collider2D OverlapArea(Vector2 a, Vector2 b, int layerMask = ~0) { return OverlapAreaAll(a, b, layerMask).FirstOrDefault(); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~0)
        {
            Vector2 d = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (Collider2D c in Live(layerMask))
            {
                Bounds box = c.bounds;
                float enter = 0, exit = distance;
                bool hit = true;
                for (int axis = 0; axis < 2 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, v = axis == 0 ? d.x : d.y;
                    float lo = axis == 0 ? box.min.x : box.min.y, hi = axis == 0 ? box.max.x : box.max.y;
                    if (Math.Abs(v) < 1e-9f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                    hit = enter <= exit;
                }
                if (hit && enter < best.distance) best = new RaycastHit2D { collider = c, distance = enter, point = origin + d * enter };
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }
    }
}
