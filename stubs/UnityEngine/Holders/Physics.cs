// Stand-in for UnityEngine.Physics, Ray, RaycastHit, Collision and ContactPoint (Unity is not on this machine): no physics world; every raycast hits nothing, and collisions happen only when the host makes one.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public struct Ray
    {
        Vector3 originValue;
        Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            originValue = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin { get { return originValue; } set { originValue = value; } }
        public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }

        public Vector3 GetPoint(float distance) { return originValue + directionValue * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get { return null; } }
        public Vector3 point { get { return Vector3.zero; } }
        public Vector3 normal { get { return Vector3.zero; } }
        public float distance { get { return 0f; } }
        public Rigidbody rigidbody { get { return null; } }
        public Transform transform { get { return null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public struct ContactPoint
    {
        readonly Vector3 pointValue;
        readonly Vector3 normalValue;

        /// <summary>Stand-in only: a contact the host makes for a collision it reports.</summary>
        public ContactPoint(Vector3 point, Vector3 normal)
        {
            pointValue = point;
            normalValue = normal;
        }

        public Vector3 point { get { return pointValue; } }
        public Vector3 normal { get { return normalValue; } }
    }

    public class Collision
    {
        readonly Collider colliderValue;
        readonly Vector3 relativeVelocityValue;
        readonly ContactPoint[] contactsValue;

        /// <summary>Stand-in only: a collision with the given collider, for the host to pass to OnCollision*.</summary>
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            colliderValue = collider;
            relativeVelocityValue = relativeVelocity;
            contactsValue = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get { return colliderValue; } }
        public GameObject gameObject { get { return colliderValue != null ? colliderValue.gameObject : null; } }
        public Transform transform { get { return colliderValue != null ? colliderValue.transform : null; } }
        public Rigidbody rigidbody { get { return colliderValue != null ? colliderValue.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get { return relativeVelocityValue; } }
        public ContactPoint[] contacts { get { return contactsValue; } }
    }
}
