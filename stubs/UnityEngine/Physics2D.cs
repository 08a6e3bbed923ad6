// Stand-in for the Unity engine's 2D physics (UnityEngine.Physics2D and the 2D colliders): plain
// geometry over the active colliders (circles, boxes, polygons by their bounds, tile map cells)
// filtered by layer masks. Each frame a Rigidbody2D moves by its velocity (stopped by solid
// colliders), and the trigger and collision messages are sent from the overlaps found.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        /// <summary>
        /// Drag is stored but never read by this stub's simulation, whereas Unity uses it to slow
        /// the body's velocity every physics step.
        /// </summary>
        public float drag;
        public bool simulated = true;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.TransformPoint(offset);
        internal float Scale => Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));

        /// <summary>The shapes of the collider in world space: circles (radius &gt; 0) or boxes.</summary>
        internal abstract IEnumerable<Physics2D.Shape> Shapes();

        public Bounds bounds
        {
            get
            {
                var shapes = Shapes().ToList();
                if (shapes.Count == 0) return new Bounds(Center, Vector3.zero);
                float minX = shapes.Min(s => s.center.x - s.half.x), maxX = shapes.Max(s => s.center.x + s.half.x);
                float minY = shapes.Min(s => s.center.y - s.half.y), maxY = shapes.Max(s => s.center.y + s.half.y);
                return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2), new Vector3(maxX - minX, maxY - minY));
            }
        }

        public bool OverlapPoint(Vector2 p) => Shapes().Any(s => s.Distance(p) <= 0);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override IEnumerable<Physics2D.Shape> Shapes() { yield return Physics2D.Shape.Circle(Center, radius * Scale); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override IEnumerable<Physics2D.Shape> Shapes()
        {
            Vector3 s = transform.lossyScale;
            yield return Physics2D.Shape.Box(Center, new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2, transform.eulerAngles.z);
        }
    }


    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> paths = new List<Vector2[]>();
        public int pathCount { get => paths.Count; set { while (paths.Count < value) paths.Add(new Vector2[0]); while (paths.Count > value) paths.RemoveAt(paths.Count - 1); } }
        public Vector2[] points { get => paths.Count > 0 ? paths[0] : new Vector2[0]; set => SetPath(0, value); }
        public void SetPath(int index, Vector2[] path) { if (index >= paths.Count) pathCount = index + 1; paths[index] = path; }

        /// <summary>A polygon counts by its bounds.</summary>
        internal override IEnumerable<Physics2D.Shape> Shapes()
        {
            // A polygon is reduced to the box around its points, whereas Unity tests the outline
            // itself. So here a point inside that box but outside the outline still overlaps and
            // is hit.
            var world = paths.SelectMany(p => p).Select(p => (Vector2)transform.TransformPoint(p + offset)).ToList();
            if (world.Count == 0) yield break;
            float minX = world.Min(p => p.x), maxX = world.Max(p => p.x), minY = world.Min(p => p.y), maxY = world.Max(p => p.y);
            yield return Physics2D.Shape.Box(new Vector2((minX + maxX) / 2, (minY + maxY) / 2), new Vector2((maxX - minX) / 2, (maxY - minY) / 2), 0);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collision2D
    {
        /// <summary>
        /// Only the other collider is carried. Unity's Collision2D also holds contact points,
        /// relative velocity and the own collider, and this stub has no members for them.
        /// </summary>
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Skin = 0.01f;

        /// <summary>A circle (radius &gt; 0) or a box rotated by angle degrees about its center.</summary>
        internal struct Shape
        {
            public Vector2 center, half;
            public float radius, angle;

            public static Shape Circle(Vector2 c, float r) => new Shape { center = c, radius = r, half = new Vector2(r, r) };
            public static Shape Box(Vector2 c, Vector2 half, float angle)
            {
                var s = new Shape { center = c, half = half, angle = angle };
                if (angle % 180 != 0)
                {
                    // Keep the unrotated half size for tests; widen the bounds for the AABB.
                    s.boxHalf = half;
                    float a = angle * Mathf.Deg2Rad, c2 = Mathf.Abs(Mathf.Cos(a)), s2 = Mathf.Abs(Mathf.Sin(a));
                    s.half = new Vector2(half.x * c2 + half.y * s2, half.x * s2 + half.y * c2);
                }
                else s.boxHalf = half;
                return s;
            }
            public Vector2 boxHalf;

            Vector2 Local(Vector2 p)
            {
                Vector2 d = p - center;
                if (angle == 0) return d;
                float a = -angle * Mathf.Deg2Rad, c = Mathf.Cos(a), s = Mathf.Sin(a);
                return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
            }

            /// <summary>Signed distance from a point to the shape (negative inside).</summary>
            public float Distance(Vector2 p)
            {
                if (radius > 0) return (p - center).magnitude - radius;
                Vector2 l = Local(p);
                float dx = Mathf.Abs(l.x) - boxHalf.x, dy = Mathf.Abs(l.y) - boxHalf.y;
                float outside = new Vector2(Mathf.Max(dx, 0), Mathf.Max(dy, 0)).magnitude;
                return outside + Mathf.Min(Mathf.Max(dx, dy), 0);
            }

            /// <summary>Whether the shape meets the other (boxes against boxes by separating axes
            /// of both, circles by distance).</summary>
            public bool Overlaps(Shape o)
            {
                if (radius > 0) return o.Distance(center) <= radius;
                if (o.radius > 0) return Distance(o.center) <= o.radius;
                foreach (Vector2 axis in Axes().Concat(o.Axes()))
                {
                    (float a0, float a1) = Project(axis); (float b0, float b1) = o.Project(axis);
                    if (a1 < b0 || b1 < a0) return false;
                }
                return true;
            }

            IEnumerable<Vector2> Axes()
            {
                float a = angle * Mathf.Deg2Rad;
                yield return new Vector2(Mathf.Cos(a), Mathf.Sin(a));
                yield return new Vector2(-Mathf.Sin(a), Mathf.Cos(a));
            }

            (float, float) Project(Vector2 axis)
            {
                float a = angle * Mathf.Deg2Rad;
                Vector2 ux = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * boxHalf.x, uy = new Vector2(-Mathf.Sin(a), Mathf.Cos(a)) * boxHalf.y;
                float c = Vector2.Dot(center, axis), r = Mathf.Abs(Vector2.Dot(ux, axis)) + Mathf.Abs(Vector2.Dot(uy, axis));
                return (c - r, c + r);
            }
        }

        internal static IEnumerable<Collider2D> ActiveColliders()
            => Engine.LiveObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static IEnumerable<Collider2D> Candidates(int layerMask)
            => ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape q = Shape.Circle(point, Mathf.Max(radius, 1e-4f));
            return Candidates(layerMask).Where(c => c.Shapes().Any(s => s.Overlaps(q))).ToArray();
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Shape q = Shape.Box(point, size / 2, angle);
            return Candidates(layerMask).Where(c => c.Shapes().Any(s => s.Overlaps(q))).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
            => Candidates(layerMask).Where(c => c.OverlapPoint(point)).ToArray();

        /// <summary>Marches a circle of the given radius along the ray; each collider is hit where the
        /// circle first touches it.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask))
            {
                List<Shape> shapes = c.Shapes().ToList();
                if (shapes.Count == 0) continue;
                // An infinite distance is cut to 1000 units here, so colliders further along the
                // ray are missed, whereas Unity's ray has no such end.
                float limit = float.IsInfinity(distance) ? 1000f : distance;
                float travelled = 0;
                while (travelled <= limit)
                {
                    Vector2 p = origin + dir * travelled;
                    float gap = shapes.Min(s => s.Distance(p)) - radius;
                    if (gap <= Skin)
                    {
                        Shape nearest = shapes.OrderBy(s => s.Distance(p)).First();
                        // For a circle cast the normal points from the nearest shape's centre
                        // toward the cast circle, and BoxNormal ignores the box's rotation. These
                        // normals can therefore differ from the surface normal Unity reports.
                        Vector2 normal = (p - nearest.center).normalized;
                        if (radius <= 0 && nearest.radius <= 0) normal = BoxNormal(nearest, p);
                        hits.Add(new RaycastHit2D
                        {
                            collider = c, distance = travelled, fraction = limit > 0 ? travelled / limit : 0,
                            point = p - normal * radius, normal = normal
                        });
                        break;
                    }
                    travelled += Mathf.Max(gap, Skin);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static Vector2 BoxNormal(Shape box, Vector2 p)
        {
            Vector2 d = p - box.center;
            return Mathf.Abs(d.x) / Mathf.Max(box.boxHalf.x, 1e-4f) > Mathf.Abs(d.y) / Mathf.Max(box.boxHalf.y, 1e-4f)
                ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => CircleCastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => CircleCastAll(origin, 0, direction, distance, layerMask);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
            => RaycastAll(start, end - start, (end - start).magnitude, layerMask);

        #region simulation
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static bool hooked;

        /// <summary>Hooked into the frame by the first body or collider query.</summary>
        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            // Here bodies move and messages go out before FixedUpdate, whereas Unity runs its
            // physics step after FixedUpdate.
            Engine.BeforeFixedUpdate += Simulate;
        }

        static void Simulate()
        {
            List<Collider2D> colliders = ActiveColliders().ToList();
            foreach (Rigidbody2D body in Engine.LiveObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
            {
                // No gravity is applied, so a Dynamic body moves only by the velocity set on it,
                // whereas in Unity it also falls by its gravity scale.
                if (!body.simulated || body.bodyType == RigidbodyType2D.Static || body.velocity == Vector2.zero) continue;
                Move(body, body.velocity * Time.deltaTime, colliders);
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (Touching(a, b)) now.Add((a, b));
                }
            }
            foreach (var pair in now) Notify(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Item1 != null && pair.Item2 != null) Notify(pair, "Exit");
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static bool Touching(Collider2D a, Collider2D b)
        {
            var sb = b.Shapes().ToList();
            return a.Shapes().Any(s => sb.Any(t => s.Overlaps(GrowBy(t, Skin * 2))));
        }

        static Shape GrowBy(Shape s, float d)
        {
            if (s.radius > 0) return Shape.Circle(s.center, s.radius + d);
            return Shape.Box(s.center, s.boxHalf + new Vector2(d, d), s.angle);
        }

        static void Notify((Collider2D a, Collider2D b) pair, string phase)
        {
            // Collision messages go out for any pair that has a body, including kinematic against
            // kinematic or static. Unity reports those pairs only when full kinematic contacts are
            // enabled.
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                // Disabled scripts are skipped here, whereas Unity sends trigger and collision
                // messages to disabled MonoBehaviours too.
                if (!mb.isActiveAndEnabled) continue;
                if (trigger) Engine.Send(mb, "OnTrigger" + phase + "2D", other);
                else Engine.Send(mb, "OnCollision" + phase + "2D", new Collision2D { collider = other });
            }
        }

        /// <summary>Moves a body one axis at a time; a solid collider of another body or of the stage
        /// stops the axis it would be pushed into.</summary>
        static void Move(Rigidbody2D body, Vector2 step, List<Collider2D> colliders)
        {
            List<Collider2D> own = colliders.Where(c => c.attachedRigidbody == body && !c.isTrigger).ToList();
            List<Collider2D> solids = body.bodyType == RigidbodyType2D.Kinematic ? new List<Collider2D>()
                : colliders.Where(c => !c.isTrigger && c.attachedRigidbody != body).ToList();
            foreach (Vector2 axis in new[] { new Vector2(step.x, 0), new Vector2(0, step.y) })
            {
                if (axis == Vector2.zero) continue;
                Vector3 before = body.transform.position;
                bool blockedBefore = Blocked(own, solids);
                body.transform.position = before + (Vector3)axis;
                // A blocked axis only has its position put back and the velocity is left as it
                // was, whereas Unity's solver removes the velocity into the contact.
                if (!blockedBefore && Blocked(own, solids)) body.transform.position = before;
            }
        }

        static bool Blocked(List<Collider2D> own, List<Collider2D> solids)
        {
            foreach (Collider2D c in own)
            {
                var mine = c.Shapes().ToList();
                if (solids.Any(s => s.Shapes().Any(t => mine.Any(m => m.Overlaps(t))))) return true;
            }
            return false;
        }
        #endregion
    }
}
