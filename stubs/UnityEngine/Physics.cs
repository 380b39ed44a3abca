// Stand-in for Unity's 2D physics (UnityEngine): Rigidbody2D with gravity, forces and landing on
// static solid colliders; box and capsule colliders as boxes scaled with the transform;
// Physics2D.OverlapCircle; trigger enter/stay/exit messages; the default material's friction (0.4)
// on a body resting on the ground; a body moving sideways stopping at a static solid collider's side
// (not at the one it stands on). No rotation or bouncing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1, mass = 1;
        internal Vector2 force;

        /// <summary>The z angle of the transform in degrees, -180 to 180.</summary>
        public float rotation
        {
            get { float z = transform.rotation.eulerAngles.z; return z > 180 ? z - 360 : z; }
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }

        /// <summary>ForceMode2D.Force: applied over the next physics step.</summary>
        public void AddForce(Vector2 f) => force += f;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        internal abstract Vector2 Size { get; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }

        internal (Vector2 min, Vector2 max) Box()
        {
            Vector2 c = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            Vector2 half = new Vector2(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)) / 2;
            return (c - half, c + half);
        }

        internal bool Live => !destroyed && enabledState && gameObject.activeInHierarchy;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>The first enabled collider on the mask's layers within radius of point, triggers included.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Engine.components.OfType<Collider2D>().FirstOrDefault(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 &&
                Distance(point, c.Box()) <= radius);

        static float Distance(Vector2 p, (Vector2 min, Vector2 max) b)
        {
            float dx = Math.Max(Math.Max(b.min.x - p.x, 0), p.x - b.max.x), dy = Math.Max(Math.Max(b.min.y - p.y, 0), p.y - b.max.y);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            var colliders = Engine.components.OfType<Collider2D>().Where(c => c.Live).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            foreach (var rb in Engine.components.OfType<Rigidbody2D>().ToArray())
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy || rb.bodyType == RigidbodyType2D.Static) continue;
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                    rb.velocity += new Vector2(0, Gravity * rb.gravityScale) * dt + rb.force / rb.mass * dt;
                rb.force = Vector2.zero;
                Vector2 delta = rb.velocity * dt;
                if (rb.bodyType == RigidbodyType2D.Dynamic && delta.x != 0) delta.x = Stop(rb, delta.x, colliders, bodies);
                if (rb.bodyType == RigidbodyType2D.Dynamic && delta.y < 0) delta.y = Land(rb, delta.y, colliders, bodies, dt);
                rb.transform.position += (Vector3)delta;
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            var boxes = colliders.Select(c => c.Box()).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (!colliders[i].isTrigger && !colliders[j].isTrigger) continue;
                    if (bodies[i] is null && bodies[j] is null || ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (Overlap(boxes[i], boxes[j])) now.Add((colliders[i], colliders[j]));
                }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed).ToList())
                Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        /// <summary>Each box of the body's live colliders with each box of a static object's solid collider.</summary>
        static IEnumerable<((Vector2 min, Vector2 max) own, (Vector2 min, Vector2 max) solid)> Solids(Rigidbody2D rb,
            List<Collider2D> colliders, List<Rigidbody2D> bodies)
        {
            foreach (var own in rb.gameObject.components.OfType<Collider2D>().Where(c => c.Live))
                for (int i = 0; i < colliders.Count; i++)
                {
                    var s = colliders[i];
                    if (s.isTrigger || ReferenceEquals(bodies[i], rb) || bodies[i] is Rigidbody2D other && other.bodyType != RigidbodyType2D.Static) continue;
                    yield return (own.Box(), s.Box());
                }
        }

        /// <summary>A body moving down stops on top of a solid collider of a static object; friction slows it there.</summary>
        static float Land(Rigidbody2D rb, float dy, List<Collider2D> colliders, List<Rigidbody2D> bodies, float dt)
        {
            bool landed = false;
            foreach (var (b, top) in Solids(rb, colliders, bodies))
                if (b.min.x < top.max.x && b.max.x > top.min.x && b.min.y >= top.max.y - 0.05f && b.min.y + dy < top.max.y)
                {
                    dy = top.max.y - b.min.y;
                    rb.velocity.y = 0;
                    landed = true;
                }
            if (landed)
                rb.velocity.x = Math.Sign(rb.velocity.x) * Math.Max(0, Math.Abs(rb.velocity.x) + 0.4f * Gravity * rb.gravityScale * dt);
            return dy;
        }

        /// <summary>A body moving sideways stops at the side of a solid collider of a static object it does not stand on.</summary>
        static float Stop(Rigidbody2D rb, float dx, List<Collider2D> colliders, List<Rigidbody2D> bodies)
        {
            foreach (var (b, side) in Solids(rb, colliders, bodies))
            {
                if (b.min.y >= side.max.y - 0.05f || b.max.y <= side.min.y) continue;
                if (dx > 0 && b.max.x <= side.min.x + 0.05f && b.max.x + dx > side.min.x) dx = side.min.x - b.max.x;
                else if (dx < 0 && b.min.x >= side.max.x - 0.05f && b.min.x + dx < side.max.x) dx = side.max.x - b.min.x;
                else continue;
                rb.velocity.x = 0;
            }
            return dx;
        }

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var s in pair.a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Call(s, message, pair.b);
            foreach (var s in pair.b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Call(s, message, pair.a);
        }
    }
}
