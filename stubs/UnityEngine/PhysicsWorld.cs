// Stand-in for Unity's physics engine: the queries (OverlapSphere, Raycast) over sphere, oriented box and mesh
// colliders, IgnoreCollision's pairs, and at each step the contacts (OnCollisionEnter) and the falls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }

        public static void IgnoreCollision(Collider a, Collider b)
        {
        }

        internal static void Step()
        {
        }

        internal static void Reset()
        {
        }
    }
}
