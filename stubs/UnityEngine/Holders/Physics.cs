// Stand-in for UnityEngine.Physics, Ray, RaycastHit, Collision and ContactPoint (Unity is not on this machine): no physics world; every raycast hits nothing and nothing collides.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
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
    }

    public struct RaycastHit
    {
        public Collider collider { get { return null; } }
        public Vector3 point { get { return Vector3.zero; } }
        public Vector3 normal { get { return Vector3.zero; } }
        public float distance { get { return 0f; } }
        public Transform transform { get { return null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // This is always false, whatever the scene holds, unlike Unity, which reports whether
            // the ray meets a collider within maxDistance on the masked layers.
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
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

        public Vector3 point { get { return pointValue; } }
    }

    public class Collision
    {
        readonly Collider colliderValue;
        readonly Vector3 relativeVelocityValue;
        readonly ContactPoint[] contactsValue;

        public Collider collider { get { return colliderValue; } }
        /// <summary>
        /// These give the collider's own object and transform, unlike Unity, which gives those of
        /// the attached Rigidbody when there is one.
        /// </summary>
        public GameObject gameObject { get { return colliderValue != null ? colliderValue.gameObject : null; } }
        public Transform transform { get { return colliderValue != null ? colliderValue.transform : null; } }
        public Rigidbody rigidbody { get { return colliderValue != null ? colliderValue.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get { return relativeVelocityValue; } }
        public ContactPoint[] contacts { get { return contactsValue; } }
    }
}
