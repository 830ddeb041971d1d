// Stand-in for Unity's physics engine: the queries (OverlapSphere, Raycast) over sphere, oriented box and mesh
// colliders, IgnoreCollision's pairs, and at each step the contacts (OnCollisionEnter) and the falls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Two shapes touch when they overlap by more than Tolerance: shapes that merely meet (distance 0 give or take
        // float error, as a beam's end on its joint) do not. Two meshes touch as soon as their hulls meet, since a
        // triangle wall is flat and overlaps another by no depth.
        internal const float Tolerance = 1e-4f;

        private static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        private static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Shapes(false)
            .Where(s => s.Overlaps(position - Vector3.one * radius, position + Vector3.one * radius) && (s.triangles == null
                ? Gjk.Distance(new[] { position }, s.points, out _, out _) <= radius + s.margin
                : s.Triangles().Any(t => Gjk.Distance(new[] { position }, t, out _, out _) <= radius)))
            .Select(s => s.collider).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var direction = ray.direction.normalized;
            bool hit = false;
            foreach (var s in Shapes(false))
            {
                if (s.Raycast(ray.origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hit = true;
                    hitInfo = new RaycastHit { collider = s.collider, point = ray.origin + direction * distance, normal = normal, distance = distance };
                }
            }
            return hit;
        }

        public static void IgnoreCollision(Collider a, Collider b)
        {
            if (a && b)
            {
                ignored.Add(Key(a, b));
            }
        }

        // The collider's world box, axis-aligned.
        internal static (Vector3, Vector3) Bounds(Collider c)
        {
            var s = Shape.Of(c, false);
            return s == null ? (c.transform.position, c.transform.position) : (s.min, s.max);
        }

        internal static void Step()
        {
            Contacts();
            Fall();
        }

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        private static (int, int) Key(Collider a, Collider b) =>
            (System.Math.Min(a.GetInstanceID(), b.GetInstanceID()), System.Math.Max(a.GetInstanceID(), b.GetInstanceID()));

        // The shapes of the colliders the scene has now; for contacts, only the solid ones on a Rigidbody.
        private static List<Shape> Shapes(bool contact) => UnityPlayer.objects.Where(o => o.Live)
            .SelectMany(o => o.components.OfType<Collider>())
            .Where(c => c && c.enabled && (!contact || !c.isTrigger && c.attachedRigidbody))
            .Select(c => Shape.Of(c, contact)).Where(s => s != null).ToList();

        // The pairs that start to touch this step get OnCollisionEnter on both sides, once all are found.
        private static void Contacts()
        {
            var shapes = Shapes(true);
            shapes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
            var now = new HashSet<(int, int)>();
            var started = new List<(Collider a, Collider b, Vector3 point, Vector3 normal)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count && shapes[j].min.x <= shapes[i].max.x; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    var key = Key(a.collider, b.collider);
                    if (a.body != b.body && !ignored.Contains(key) && a.Overlaps(b.min, b.max) && Touch(a, b, out var point, out var normal))
                    {
                        now.Add(key);
                        if (!touching.Contains(key))
                        {
                            started.Add((a.collider, b.collider, point, normal));
                        }
                    }
                }
            }
            touching = now;
            foreach (var (a, b, point, normal) in started)
            {
                if (a && b)
                {
                    Send(a, b, point, normal);
                    Send(b, a, point, -normal);
                }
            }
        }

        // GJK between the cores, against their margins; the normal points from b towards a.
        private static bool Touch(Shape a, Shape b, out Vector3 point, out Vector3 normal)
        {
            float distance = Gjk.Distance(a.points, b.points, out var pa, out var pb);
            normal = distance > 0 ? (pa - pb) / distance : (a.centre - b.centre).normalized;
            normal = normal == Vector3.zero ? Vector3.up : normal;
            point = distance > 0 ? (pa + pb + normal * (b.margin - a.margin)) / 2 : (pa + pb) / 2;
            return distance < (a.triangles != null && b.triangles != null ? Tolerance : a.margin + b.margin - Tolerance);
        }

        private static void Send(Collider self, Collider other, Vector3 point, Vector3 normal)
        {
            var contact = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
            var collision = new Collision { collider = other, contacts = new[] { contact } };
            foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb)
                {
                    UnityPlayer.Send(mb, "OnCollisionEnter", collision);
                }
            }
        }

        // Bodies linked by joints fall as one group, at their mean velocity, unless one is kinematic or frozen in place.
        private static void Fall()
        {
            var bodies = UnityPlayer.objects.Where(o => o.Live).Select(o => o.GetComponent<Rigidbody>()).Where(r => r).ToList();
            var root = bodies.ToDictionary(b => b, b => b);
            Rigidbody Find(Rigidbody b) => root[b] == b ? b : root[b] = Find(root[b]);
            foreach (var body in bodies)
            {
                foreach (var joint in body.GetComponents<Joint>().Where(j => j.connectedBody && root.ContainsKey(j.connectedBody)))
                {
                    root[Find(body)] = Find(joint.connectedBody);
                }
            }
            var moves = new List<(Transform transform, Vector3 target)>();
            foreach (var group in bodies.GroupBy(Find))
            {
                var still = group.Any(b => b.isKinematic || (b.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition);
                var v = still ? Vector3.zero : group.Aggregate(Vector3.zero, (sum, b) => sum + b.velocity) / group.Count()
                    + (group.Any(b => b.useGravity) ? gravity * Time.fixedDeltaTime : Vector3.zero);
                foreach (var body in group)
                {
                    body.velocity = v;
                    if (v.sqrMagnitude > 0)
                    {
                        moves.Add((body.transform, body.transform.position + v * Time.fixedDeltaTime));
                    }
                }
            }
            // By world position, parents first: a body whose parent moved is then already where it should be.
            foreach (var (transform, target) in moves.OrderBy(m => Depth(m.transform)))
            {
                transform.position = target;
            }
        }

        private static int Depth(Transform t) => t.parent == null ? 0 : 1 + Depth(t.parent);
    }
}
