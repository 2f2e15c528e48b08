// Stand-in for Unity's 2D physics (Rigidbody2D, colliders, Physics2D queries and trigger messages):
// a plain box-based model written from what the game calls. Not the Unity engine. Bodies move by
// their velocity and stop against solid colliders that have no body; they pass through each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float linearDamping;
        /// <summary>False takes the body and its colliders out of physics.</summary>
        public bool simulated = true;
        internal Vector2 force;

        public float linearVelocityY { get => linearVelocity.y; set => linearVelocity.y = value; }
        /// <summary>
        /// Setting this moves the transform at once, whereas Unity applies a set
        /// Rigidbody2D.position to the transform only after the next physics step.
        /// </summary>
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        /// <summary>A force acts over the next physics step; an impulse changes velocity at once.</summary>
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) linearVelocity += f / mass;
            else force += f;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The body on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Vector2 HalfSize { get; }

        internal Vector2 Min => Center - Extent;
        internal Vector2 Max => Center + Extent;
        private Vector2 Center { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
        private Vector2 Extent { get { Vector3 s = transform.lossyScale; return new Vector2(HalfSize.x * Math.Abs(s.x), HalfSize.y * Math.Abs(s.y)); } }

        internal bool Live
        {
            get
            {
                if (!enabled || destroyed || !gameObject.activeInHierarchy) return false;
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        internal bool Overlaps(Collider2D o, float skin = 0f) =>
            Min.x < o.Max.x - skin && o.Min.x < Max.x - skin && Min.y < o.Max.y - skin && o.Min.y < Max.y - skin;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        /// <summary>
        /// The circle collides as its bounding square, so near the corners it meets things that
        /// Unity's round collider would miss.
        /// </summary>
        internal override Vector2 HalfSize => new Vector2(radius, radius);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        /// <summary>
        /// The capsule is a plain box of this size, without Unity's rounded ends.
        /// </summary>
        internal override Vector2 HalfSize => size / 2f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal override Vector2 HalfSize => size / 2f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        private const float Skin = 1e-4f, Friction = 1f;
        private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        internal static readonly HashSet<(Collider2D, Collider2D)> pairs = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        private static bool Ignored(Collider2D a, Collider2D b) =>
            ignoredLayers.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer)));

        internal static void Reset()
        {
            ignoredLayers.Clear();
            pairs.Clear();
        }

        private static List<Collider2D> Colliders() => Engine.Components<Collider2D>().Where(c => c.Live).ToList();

        /// <summary>Colliders on the layers of layerMask within radius of point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Vector2.Distance(point, Clamp(point, c.Min, c.Max)) <= radius).ToArray();
        }

        /// <summary>Clears results and fills it with the colliders overlapping collider.</summary>
        public static int OverlapCollider(Collider2D collider, List<Collider2D> results)
        {
            results.Clear();
            if (collider.Live) results.AddRange(Colliders().Where(c => c != collider && c.Overlaps(collider)));
            return results.Count;
        }

        /// <summary>Colliders the box meets as it sweeps from origin along direction, nearest first.</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance)
        {
            // angle is ignored and the box stays axis-aligned, whereas Unity rotates the cast box
            // by it.
            return Cast(origin, direction, distance, size / 2f);
        }

        /// <summary>Colliders the ray meets, nearest first; one holding the origin is met at 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return Cast(origin, direction, distance, Vector2.zero);
        }

        private static RaycastHit2D[] Cast(Vector2 origin, Vector2 direction, float distance, Vector2 half)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                Vector2 min = c.Min - half, max = c.Max + half;
                float enter = 0f, exit = distance;
                if (!Slab(origin.x, direction.x, min.x, max.x, ref enter, ref exit) || !Slab(origin.y, direction.y, min.y, max.y, ref enter, ref exit)) continue;
                hits.Add(new RaycastHit2D { collider = c, point = Clamp(origin + direction * enter, c.Min, c.Max), distance = enter });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-6f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        private static Vector2 Clamp(Vector2 p, Vector2 min, Vector2 max) =>
            new Vector2(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y));

        /// <summary>
        /// Moves each simulated body by its velocity, one axis at a time, stopping it against solid
        /// colliders without a body that it was not already inside; a body resting on one slows by
        /// friction. Then sends the trigger messages.
        /// </summary>
        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            List<Collider2D> solids = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (Rigidbody2D body in Engine.Components<Rigidbody2D>().Where(b => b.simulated))
            {
                Vector2 v = body.linearVelocity + gravity * body.gravityScale * dt + body.force / body.mass * dt;
                v /= 1f + dt * body.linearDamping;
                body.force = Vector2.zero;
                List<Collider2D> own = body.gameObject.components.OfType<Collider2D>().Where(c => c.Live && !c.isTrigger).ToList();
                for (int axis = 0; axis < 2; axis++)
                {
                    float move = (axis == 0 ? v.x : v.y) * dt;
                    if (move == 0f) continue;
                    // Pairs that already overlap before the move are not pushed, so a body inside
                    // a solid can move on through it; Unity pushes overlapping colliders apart.
                    var inside = new HashSet<(Collider2D, Collider2D)>(own.SelectMany(c => solids.Where(s => c.Overlaps(s, Skin) && !Ignored(c, s)).Select(s => (c, s))));
                    Vector3 p = body.transform.position;
                    if (axis == 0) p.x += move; else p.y += move;
                    body.transform.position = p;
                    float back = 0f;
                    foreach (Collider2D c in own)
                    {
                        foreach (Collider2D s in solids)
                        {
                            if (inside.Contains((c, s)) || Ignored(c, s) || !c.Overlaps(s, Skin)) continue;
                            float push = axis == 0 ? (move > 0 ? s.Min.x - c.Max.x : s.Max.x - c.Min.x) : (move > 0 ? s.Min.y - c.Max.y : s.Max.y - c.Min.y);
                            if (Math.Abs(push) > Math.Abs(back)) back = push;
                        }
                    }
                    if (back == 0f) continue;
                    if (axis == 0) { p.x += back; v.x = 0f; }
                    else
                    {
                        p.y += back;
                        // Friction here is the fixed Friction constant times gravity rather than
                        // coming from physics materials as in Unity. At dt 0.02, a body that lands
                        // loses about 0.196 of its x speed each step until it stops.
                        if (move < 0) v.x = Math.Sign(v.x) * Math.Max(0f, Math.Abs(v.x) - Friction * -gravity.y * dt);
                        v.y = 0f;
                    }
                    body.transform.position = p;
                }
                body.linearVelocity = v;
            }
            Triggers();
        }

        /// <summary>To each collider's object, and to its body's object where that is another one.</summary>
        private static void Message(string message, Collider2D a, Collider2D b)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                Engine.SendMessage(self.gameObject, message, other);
                Rigidbody2D body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) Engine.SendMessage(body.gameObject, message, other);
            }
        }

        /// <summary>
        /// Enter, Stay and Exit are sent while a trigger overlaps another collider of a different
        /// body; at least one of the two has a body.
        /// </summary>
        private static void Triggers()
        {
            List<Collider2D> colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || Ignored(a, b) || !a.Overlaps(b)) continue;
                    now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            }
            foreach (var (a, b) in pairs.Where(p => !now.Contains(p)).ToList()) Message("OnTriggerExit2D", a, b);
            foreach (var (a, b) in now)
            {
                if (!pairs.Contains((a, b))) Message("OnTriggerEnter2D", a, b);
                Message("OnTriggerStay2D", a, b);
            }
            pairs.Clear();
            pairs.UnionWith(now);
        }
    }
}
