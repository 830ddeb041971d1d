// Stand-in for Unity's physics components: colliders, Rigidbody, joints and what a contact hands to OnCollisionEnter.
// The queries, the contacts and the falls are in PhysicsWorld.cs.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePosition = 14,
    }

    public enum RigidbodyInterpolation
    {
        Extrapolate,
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;

        /// <summary>
        /// Read-only here; Unity's Rigidbody.position can also be set, which moves the body.
        /// </summary>
        public Vector3 position { get => transform.position; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
        public bool enableCollision;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class CharacterJoint : Joint
    {
    }

    public enum ConfigurableJointMotion
    {
        Limited,
    }

    [Serializable]
    public struct SoftJointLimit
    {
        public float limit;
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion;
        public ConfigurableJointMotion yMotion;
        public ConfigurableJointMotion zMotion;
        public SoftJointLimit linearLimit;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }
}
