// Stand-in for the Unity engine (UnityEngine): 2D colliders, bodies, layers, triggers and queries.
// Trigger messages go to both sides each frame two enabled colliders overlap and at least one is
// a trigger (OnTriggerStay2D), and OnTriggerExit2D when they part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Balls", "Protection" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public enum ForceMode2D { Force, Impulse }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    /// <summary>
    /// Bodies only drift by velocity in Simulate; unlike Unity, no gravity, drag or collision
    /// response is applied, so gravityScale is never read.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
            => velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.deltaTime / mass;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly List<Component> parts = new List<Component>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Register(Component c) => parts.Add(c);

        internal static void Reset()
        {
            parts.Clear();
            touching.Clear();
        }

        static bool Live(Component c) => c.Alive && !c.gameObject.prefab && c.gameObject.activeInHierarchy && (!(c is Collider2D col) || col.enabled);

        static IEnumerable<Collider2D> Colliders(int layerMask)
            => parts.OfType<Collider2D>().Where(c => Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0);

        static Vector2 Center(Collider2D c) => c.transform.position;

        static float Radius(CircleCollider2D c) => c.radius * Math.Max(Math.Abs(c.transform.lossyScale.x), Math.Abs(c.transform.lossyScale.y));

        /// <summary>
        /// Boxes stay axis-aligned here whatever the transform's rotation, whereas Unity turns a
        /// box collider with its transform.
        /// </summary>
        static Vector2 Half(BoxCollider2D c) => new Vector2(c.size.x * Math.Abs(c.transform.lossyScale.x), c.size.y * Math.Abs(c.transform.lossyScale.y)) / 2;

        static Vector2 Turn(Vector2 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }

        // Whether a circle touches a box of half size half, turned by angle degrees.
        static bool CircleTouchesBox(Vector2 center, float radius, Vector2 boxCenter, Vector2 half, float angle)
        {
            Vector2 local = Turn(center - boxCenter, -angle);
            Vector2 nearest = new Vector2(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y));
            return (local - nearest).sqrMagnitude < radius * radius;
        }

        static bool TouchesCircle(Collider2D c, Vector2 center, float radius)
        {
            if (c is CircleCollider2D circle)
            {
                float r = Radius(circle) + radius;
                return (Center(c) - center).sqrMagnitude < r * r;
            }
            return CircleTouchesBox(center, radius, Center(c), Half((BoxCollider2D)c), 0);
        }

        static bool TouchesBox(Collider2D c, Vector2 boxCenter, Vector2 half, float angle)
        {
            if (c is CircleCollider2D circle) return CircleTouchesBox(Center(c), Radius(circle), boxCenter, half, angle);
            Vector2 d = Center(c) - boxCenter, h = Half((BoxCollider2D)c);
            return Math.Abs(d.x) < half.x + h.x && Math.Abs(d.y) < half.y + h.y;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D circle) return TouchesCircle(b, Center(a), Radius(circle));
            return TouchesBox(b, Center(a), Half((BoxCollider2D)a), 0);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => Colliders(layerMask).Where(c => TouchesCircle(c, point, radius)).ToArray();

        // With a zero direction or distance the hit is what lies under the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // The ray is sampled every 0.05 units and capped at 1000, so thin colliders can be
            // stepped over and far ones missed, unlike Unity's exact cast.
            float reach = direction.sqrMagnitude == 0 ? 0 : Math.Min(distance, 1000f);
            for (float s = 0; s <= reach; s += 0.05f)
                foreach (Collider2D c in Colliders(layerMask))
                    if (TouchesCircle(c, origin + direction.normalized * s, 1e-4f)) return new RaycastHit2D { collider = c };
            return default;
        }

        // What the box touches as it moves along the direction, nearest first.
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Collider2D[] candidates = Colliders(layerMask).ToArray();
            float step = Math.Max(0.05f, Math.Min(size.x, size.y) / 2);
            for (float s = 0; s <= distance + step / 2; s += step)
                foreach (Collider2D c in candidates)
                    if (!hits.Any(h => h.collider == c) && TouchesBox(c, origin + direction.normalized * Math.Min(s, distance), size / 2, angle))
                        hits.Add(new RaycastHit2D { collider = c });
            return hits.ToArray();
        }

        internal static void Simulate(float deltaTime)
        {
            parts.RemoveAll(p => p.destroyed);
            foreach (Rigidbody2D body in parts.OfType<Rigidbody2D>().Where(Live).ToArray())
                body.transform.position += (Vector3)(body.velocity * deltaTime);

            Collider2D[] live = Colliders(~0).ToArray();
            bool[] listens = live.Select(c => c.gameObject.components.Any(m => m is MonoBehaviour && (Engine.Receives(m, "OnTriggerStay2D") || Engine.Receives(m, "OnTriggerExit2D")))).ToArray();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            // Unlike Unity, neither collider needs a Rigidbody2D for the pair to count, and no
            // OnTriggerEnter2D is sent when contact begins.
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if ((listens[i] || listens[j]) && (live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject && Overlap(live[i], live[j]))
                        now.Add((live[i], live[j]));
            foreach ((Collider2D a, Collider2D b) in now)
            {
                if (Live(a) && Live(b)) Engine.SendToObject(a.gameObject, "OnTriggerStay2D", b);
                if (Live(a) && Live(b)) Engine.SendToObject(b.gameObject, "OnTriggerStay2D", a);
            }
            foreach ((Collider2D a, Collider2D b) in touching.Where(p => !now.Contains(p)))
            {
                if (a.Alive && a.gameObject.activeInHierarchy) Engine.SendToObject(a.gameObject, "OnTriggerExit2D", b);
                if (b.Alive && b.gameObject.activeInHierarchy) Engine.SendToObject(b.gameObject, "OnTriggerExit2D", a);
            }
            touching = now;
        }

        internal static void MouseDown(Vector2 point)
        {
            foreach (GameObject go in Colliders(~0).Where(c => TouchesCircle(c, point, 1e-4f)).Select(c => c.gameObject).Distinct().ToArray())
                Engine.SendToObject(go, "OnMouseDown");
        }
    }
}
