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

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var centre = new[] { position };
            var found = new List<Collider>();
            foreach (var s in Shapes(false))
            {
                if (s.Overlaps(position - Vector3.one * radius, position + Vector3.one * radius) && (s.triangles == null
                    ? Gjk.Distance(centre, s.points, out _, out _) <= radius + s.margin
                    : s.Triangles().Any(t => Gjk.Distance(centre, t, out _, out _) <= radius)))
                {
                    found.Add(s.collider);
                }
            }
            return found.ToArray();
        }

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

        public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (!a || !b)
            {
                return;
            }
            if (ignore)
            {
                ignored.Add(Key(a, b));
            }
            else
            {
                ignored.Remove(Key(a, b));
            }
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

        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // The shapes of the colliders the scene has now; for contacts, only the solid ones on a Rigidbody.
        private static List<Shape> Shapes(bool contact)
        {
            var shapes = new List<Shape>();
            foreach (var go in UnityPlayer.objects.Where(o => o.Live))
            {
                foreach (var c in go.components.OfType<Collider>().Where(c => c && c.enabled))
                {
                    var body = contact && !c.isTrigger ? c.attachedRigidbody : null;
                    if ((!contact || body) && Shape.Of(c, contact) is Shape s)
                    {
                        s.body = body;
                        shapes.Add(s);
                    }
                }
            }
            return shapes;
        }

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

        // Bodies linked by joints fall as one group, unless one of the group is kinematic or frozen in place.
        private static void Fall()
        {
            var bodies = UnityPlayer.objects.Where(o => o.Live).Select(o => o.GetComponent<Rigidbody>()).Where(r => r).ToList();
            var index = new Dictionary<Rigidbody, int>();
            for (int i = 0; i < bodies.Count; i++)
            {
                index[bodies[i]] = i;
            }
            var root = Enumerable.Range(0, bodies.Count).ToArray();
            int Find(int i) => root[i] == i ? i : root[i] = Find(root[i]);
            foreach (var body in bodies)
            {
                foreach (var joint in body.GetComponents<Joint>())
                {
                    if (joint.connectedBody && index.TryGetValue(joint.connectedBody, out int other))
                    {
                        root[Find(index[body])] = Find(other);
                    }
                }
            }
            int n = bodies.Count;
            var still = new bool[n];
            var falls = new bool[n];
            var momentum = new Vector3[n];
            var sum = new Vector3[n];
            var mass = new float[n];
            var count = new int[n];
            for (int i = 0; i < n; i++)
            {
                var b = bodies[i];
                int r = Find(i);
                still[r] |= b.isKinematic || (b.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition;
                falls[r] |= b.useGravity;
                momentum[r] += b.velocity * b.mass;
                mass[r] += b.mass;
                sum[r] += b.velocity;
                count[r]++;
            }
            var moves = new List<(Rigidbody body, Vector3 target, int depth)>();
            for (int i = 0; i < n; i++)
            {
                int r = Find(i);
                var v = still[r] ? Vector3.zero : (mass[r] > 0 ? momentum[r] / mass[r] : sum[r] / count[r]) + (falls[r] ? gravity * Time.fixedDeltaTime : Vector3.zero);
                bodies[i].velocity = v;
                if (v.sqrMagnitude > 0)
                {
                    int depth = 0;
                    for (var t = bodies[i].transform; t.parent != null; t = t.parent)
                    {
                        depth++;
                    }
                    moves.Add((bodies[i], bodies[i].transform.position + v * Time.fixedDeltaTime, depth));
                }
            }
            // By world position, parents first: a body whose parent moved is then already where it should be.
            foreach (var (body, target, _) in moves.OrderBy(m => m.depth))
            {
                body.transform.position = target;
            }
        }
    }
}
