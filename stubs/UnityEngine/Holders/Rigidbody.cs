// Stand-in for UnityEngine.Rigidbody (Unity is not on this machine): holds its values without simulating; forces change velocity and angular velocity once, by Unity's ForceMode formulas, and nothing moves by itself.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        Acceleration = 5,
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        /// <summary>In the body's local space.</summary>
        public Vector3 centerOfMass;
        /// <summary>Along the body's local axes; no colliders shape it here.</summary>
        public Vector3 inertiaTensor = Vector3.one;

        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += VelocityChange(force, mode, mass);
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            Quaternion r = transform.rotation;
            Vector3 local = Quaternion.Inverse(r) * torque;
            bool byInertia = mode == ForceMode.Force || mode == ForceMode.Impulse;
            float step = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            Vector3 change = new Vector3(
                local.x * step / (byInertia ? Inertia(inertiaTensor.x) : 1f),
                local.y * step / (byInertia ? Inertia(inertiaTensor.y) : 1f),
                local.z * step / (byInertia ? Inertia(inertiaTensor.z) : 1f));
            angularVelocity += r * change;
        }

        /// <summary>The force as with AddForce, plus the torque it makes about the centre of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Force and Acceleration act over one physics step; Force and Impulse are divided by the mass.
        static Vector3 VelocityChange(Vector3 force, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / Inertia(mass));
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / Inertia(mass);
                default: return force;
            }
        }

        static float Inertia(float m) { return m > 0f ? m : 1f; }
    }
}
