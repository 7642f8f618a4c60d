// A plain stand-in for the Unity engine, not the engine: 2D physics with boxes aligned to the axes,
// no rotation, shapes or bounce; only what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        /// <summary>The mass is 1: an impulse is a change of velocity, a force acts for one step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    /// <summary>A box of size × |lossyScale| about the transform.</summary>
    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 size = Vector2.one;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y)));
            }
        }
    }

    public class CapsuleCollider2D : Collider2D { }

    public class PolygonCollider2D : Collider2D { }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        /// <summary>The other's body.</summary>
        public Rigidbody2D rigidbody;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        const float Gravity = 9.81f, Friction = 0.4f, Contact = 0.001f;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Engine.objects.SelectMany(o => o.components.OfType<Collider2D>()).ToList();

        /// <summary>The first collider met by the box along the way, skipping those that hold its start.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask = ~0)
        {
            // The angle is ignored here, whereas Unity rotates the box by it.
            direction = direction.normalized;
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (var c in Colliders())
            {
                var b = c.bounds;
                // For a ray, Unity by default reports a collider that holds the start point, at
                // distance 0; here such a collider is skipped.
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || Overlap(b, new Bounds(origin, default), 1e-4f)) continue;
                float enter = 0, exit = distance;
                if (Slab(origin.x, direction.x, b.min.x - size.x / 2, b.max.x + size.x / 2, ref enter, ref exit)
                    && Slab(origin.y, direction.y, b.min.y - size.y / 2, b.max.y + size.y / 2, ref enter, ref exit)
                    && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = ~0) =>
            BoxCast(origin, Vector2.zero, 0, direction, distance, layerMask);

        /// <summary>Narrows [enter, exit] to where the moving point is between lo and hi on one axis.</summary>
        static bool Slab(float from, float along, float lo, float hi, ref float enter, ref float exit)
        {
            if (Math.Abs(along) < 1e-6f) return lo <= from && from <= hi;
            float t1 = (lo - from) / along, t2 = (hi - from) / along;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        static bool Overlap(Bounds a, Bounds b, float margin) =>
            a.min.x <= b.max.x + margin && b.min.x <= a.max.x + margin && a.min.y <= b.max.y + margin && b.min.y <= a.max.y + margin;

        /// <summary>One step: gravity and velocity move the bodies, static colliders push them out, and
        /// colliders that begin to overlap or touch get their enter messages.</summary>
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            var colliders = Colliders();
            foreach (var rb in Engine.objects.SelectMany(o => o.components.OfType<Rigidbody2D>()))
            {
                rb.velocity += Vector2.down * (Gravity * rb.gravityScale * dt);
                rb.transform.position += (Vector3)(rb.velocity * dt);
                var own = rb.GetComponent<Collider2D>();
                if (own == null || own.isTrigger) continue;
                // Bodies meet only static colliders here, so two bodies pass through each other,
                // where Unity pushes them apart.
                foreach (var c in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null)) PushOut(rb, own, c.bounds);
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null) || !Overlap(a.bounds, b.bounds, Contact)) continue;
                    now.Add((a, b));
                    // Only enter messages are sent here, whereas Unity also sends stay and exit
                    // messages.
                    if (contacts.Contains((a, b)) || contacts.Contains((b, a))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Tell(a, "OnTriggerEnter2D", b);
                        Tell(b, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Tell(a, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, rigidbody = b.attachedRigidbody });
                        Tell(b, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, rigidbody = a.attachedRigidbody });
                    }
                }
            }
            contacts = now;
        }

        /// <summary>Pushes the body out along the shallower axis, taking its speed into the collider;
        /// resting on top slows it by friction.</summary>
        static void PushOut(Rigidbody2D rb, Collider2D own, Bounds b)
        {
            var a = own.bounds;
            float dx = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
            float dy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
            if (dx <= 0 || dy <= 0) return;
            var v = rb.velocity;
            if (dx < dy)
            {
                float side = Mathf.Sign(a.center.x - b.center.x);
                rb.transform.position += new Vector3(side * dx, 0);
                if (v.x * side < 0) v.x = 0;
            }
            else
            {
                float side = Mathf.Sign(a.center.y - b.center.y);
                rb.transform.position += new Vector3(0, side * dy);
                if (v.y * side < 0) v.y = 0;
                if (side > 0) v.x = Math.Sign(v.x) * Math.Max(0, Math.Abs(v.x) - Friction * Gravity * rb.gravityScale * Time.deltaTime);
            }
            rb.velocity = v;
        }

        static void Tell(Collider2D receiver, string message, object arg)
        {
            foreach (var m in receiver.gameObject.components.OfType<MonoBehaviour>().ToList()) m.Send(message, arg);
        }

        internal static void Reset() => contacts.Clear();
    }
}
