using System.Collections;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// Drives an AI car (an enemy or a colleague): each physics step it steers its wheels toward the
    /// EnemyAIController's steer vector and drives them up to maxSpeed (maxReverseSpeed while the AI
    /// reverses), with the torque of the gear for the speed. Speeds are in the game's speed unit,
    /// which is 2.7 times the body's velocity in m/s.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class EnemyCarController : MonoBehaviour
    {
        public const float SpeedFactor = 2.7f;

        [System.Serializable]
        public class WheelClass
        {
            public Transform wheelTrans;
            public WheelCollider wheelCol;
            public bool steer;
            public bool drive = true;
        }

        [System.Serializable]
        public class GearInfo
        {
            /// <summary>
            /// The speed up to which this gear drives.
            /// </summary>
            public float topSpeed;

            /// <summary>
            /// The share of maxTorque this gear gives.
            /// </summary>
            [Range(0, 1)]
            public float torque = 1;
        }

        public WheelClass[] wheels;
        public Transform bodyMeshRoot;
        public GameObject shadowMObject;

        public float maxSpeed = 120;
        public float maxTorque = 300;
        public float maxReverseSpeed = 30;
        public float maxSteerAngle = 35;
        public float brakeTorque = 1500;
        /// <summary>
        /// Empty: maxTorque at every speed.
        /// </summary>
        public GearInfo[] gears;

        /// <summary>
        /// The speed the car has when it starts, unless initStop holds it.
        /// </summary>
        public float defaultStartSpeed;

        /// <summary>
        /// Holds the car braked until the AI lets it go (when the player comes near).
        /// </summary>
        public bool initStop;

        public Rigidbody m_Rigidbody { get; private set; }

        private EnemyAIController ai;

        public float currentSpeed
        {
            get { return m_Rigidbody.velocity.magnitude * SpeedFactor; }
        }

        /// <summary>
        /// Negative while the car moves backward.
        /// </summary>
        public float currentSignSpeed
        {
            get { return Vector3.Dot(m_Rigidbody.velocity, transform.forward) * SpeedFactor; }
        }

        private void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody>();
            ai = GetComponent<EnemyAIController>();
        }

        /// <summary>
        /// Waits a step, so the AI (a colleague takes its leader's speed in its Start) has set the
        /// start speed.
        /// </summary>
        private IEnumerator Start()
        {
            yield return new WaitForFixedUpdate();
            if (!initStop)
            {
                SetSpeed(defaultStartSpeed / SpeedFactor);
            }
        }

        /// <summary>
        /// Sets the body moving forward at that velocity (m/s).
        /// </summary>
        public void SetSpeed(float speed)
        {
            m_Rigidbody.velocity = transform.forward * speed;
        }

        /// <summary>
        /// True while any wheel touches the ground.
        /// </summary>
        public bool GetGround()
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                if (wheels[i].wheelCol.isGrounded)
                {
                    return true;
                }
            }
            return false;
        }

        private void FixedUpdate()
        {
            if (initStop)
            {
                Drive(0, 0, brakeTorque);
                return;
            }

            Vector3 steerVector = ai ? ai.SteerVector() : transform.forward;
            bool reverse = ai && ai.isReversing();
            float angle = Vector3.SignedAngle(transform.forward, steerVector, transform.up);
            if (reverse)
            {
                // Backing up turns the car the other way.
                angle = -angle;
            }

            float limit = reverse ? maxReverseSpeed : maxSpeed;
            float motor = currentSpeed < limit ? maxTorque * GearTorque() : 0;
            float brake = currentSpeed > limit * 1.1f ? brakeTorque : 0;
            Drive(reverse ? -motor : motor, Mathf.Clamp(angle, -maxSteerAngle, maxSteerAngle), brake);
        }

        private void Update()
        {
            Vector3 position;
            Quaternion rotation;
            for (int i = 0; i < wheels.Length; i++)
            {
                wheels[i].wheelCol.GetWorldPose(out position, out rotation);
                wheels[i].wheelTrans.SetPositionAndRotation(position, rotation);
            }
        }

        private float GearTorque()
        {
            if (gears.Length == 0)
            {
                return 1;
            }
            for (int i = 0; i < gears.Length; i++)
            {
                if (currentSpeed < gears[i].topSpeed)
                {
                    return gears[i].torque;
                }
            }
            return gears[gears.Length - 1].torque;
        }

        private void Drive(float motor, float steerAngle, float brake)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                if (wheels[i].steer)
                {
                    wheels[i].wheelCol.steerAngle = steerAngle;
                }
                wheels[i].wheelCol.motorTorque = wheels[i].drive ? motor : 0;
                wheels[i].wheelCol.brakeTorque = brake;
            }
        }
    }
}
