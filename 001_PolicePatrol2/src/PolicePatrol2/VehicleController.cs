using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace PolicePatrol2
{
    /// <summary>
    /// The player's car. VehicleCarPlayerManager gives it the touch input every frame
    /// (UpdateMovement) and the selected vehicle's tuning (carSetting, then InitFromDataBase).
    /// There is no wheel physics: each physics step integrates the forward speed (km/h) from gas,
    /// brake, hand brake and nitro, turns the car by the steer input and moves the body on flat
    /// ground; the automatic gearbox, engine sound, lamps and the HUD effect flags follow from it.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        public enum LampLightType
        {
            Double, Left, Right
        }

        [Serializable]
        public class CarSettingClass
        {
            /// <summary>Top speeds in km/h; nitro adds limitForwardSpeedInNitro to the forward one.</summary>
            public float limitForwardSpeed = 120f;
            public float limitForwardSpeedInNitro = 30f;
            public float limitBackwardSpeed = 40f;
            /// <summary>Full-gas acceleration in first gear, km/h per second; higher gears scale it by their ratio.</summary>
            public float carPower = 18f;
            /// <summary>Extra acceleration while nitro burns, km/h per second.</summary>
            public float shiftPower = 10f;
            /// <summary>A quarter of it is the braking, km/h per second, of the brake pedal and the hand brake.</summary>
            public float brakePower = 100f;
            /// <summary>Extra slowing, km/h per second, while rolling without gas.</summary>
            public float brakeAutoSpeed;
            public float maxSteerAngle = 25f;
            /// <summary>Steer angle factor by speed / limitForwardSpeed (none: 1).</summary>
            public AnimationCurve steerDampSpeedCurve;
            /// <summary>The body's centre of mass.</summary>
            public Vector3 shiftCenter;
            /// <summary>Seconds of sliding before it counts as a drift.</summary>
            public float driftEnterTime = 0.5f;
            /// <summary>How much faster the car turns while sliding (0.5: half again).</summary>
            public float driftEfficiency = 0.5f;
            /// <summary>Tyre grip: the car slides once its sideways pull passes 20 m/s² per unit.</summary>
            public float stiffness = 1f;
            /// <summary>Gear ratios: 0 is reverse, then the forward gears.</summary>
            public float[] gears = { -3f, 3.5f, 2.2f, 1.5f, 1.1f, 0.9f };
            public float idleRPM = 800f;
            public float shiftUpRPM = 6000f;
            public float shiftDownRPM = 3000f;

            public float nitroUsageTime = 2f;
            public float nitroFullingTime = 4f;
            [HideInInspector] public bool nitroActiveState;
            /// <summary>Time.time when nitro started, or when it stopped and began to refill.</summary>
            [HideInInspector] public float nitroTimer;

            /// <summary>Raised once each time the nitro has refilled.</summary>
            public event UnityAction OnNitroFull;

            bool fullAnnounced;

            public float LimitForwardSpeed
            {
                get { return nitroActiveState ? limitForwardSpeed + limitForwardSpeedInNitro : limitForwardSpeed; }
            }

            /// <summary>Stops a burning nitro; the refill starts now.</summary>
            public void CallNitroEndUsing()
            {
                if (!nitroActiveState)
                {
                    return;
                }
                nitroActiveState = false;
                nitroTimer = Time.time;
                fullAnnounced = false;
            }

            internal void StartNitro()
            {
                nitroActiveState = true;
                nitroTimer = Time.time;
            }

            internal void FillNitro()
            {
                nitroActiveState = false;
                nitroTimer = Time.time - nitroFullingTime;
                fullAnnounced = false;
            }

            internal void UpdateNitro()
            {
                if (nitroActiveState)
                {
                    if (Time.time - nitroTimer >= nitroUsageTime)
                    {
                        CallNitroEndUsing();
                    }
                }
                else if (!fullAnnounced && nitroTimer + nitroFullingTime <= Time.time)
                {
                    fullAnnounced = true;
                    OnNitroFull?.Invoke();
                }
            }
        }

        [Serializable]
        public class CarParticlesClass
        {
            /// <summary>The exhaust's nitro flames, set by VehicleMeshController when it builds the exhaust.</summary>
            public PlayerNitroController[] nitroControllers;
            /// <summary>A flame's emission rate while nitro burns (0 otherwise).</summary>
            public float ParticleEmmitMax = 30f;
        }

        [Serializable]
        public class CarLightsClass
        {
            /// <summary>The headlight; it carries the Light whose intensity the weather sets.</summary>
            public GameObject FrontRealLight;
            /// <summary>The rear lamp meshes, set by VehicleMeshController; lit at night and while braking.</summary>
            public GameObject LampMeshLeft;
            public GameObject LampMeshRight;
            /// <summary>Set while a dialogue blinks the lamps (LampLightProcess): braking leaves them alone.</summary>
            [HideInInspector] public bool calledByDialogue;
        }

        [Serializable]
        public class CarSoundsClass
        {
            /// <summary>Looping engine sounds, cross-faded by RPM.</summary>
            public AudioSource LowEngine;
            public AudioSource HighEngine;
        }

        public CarSettingClass carSetting;
        public CarParticlesClass carParticles;
        public CarLightsClass carLights;
        public CarSoundsClass carSounds;
        /// <summary>The car's camera view points, handed to VehicleCameraController.</summary>
        public Transform[] carCameraViews;
        public GameObject ShadowObjectRoot;

        const float WheelBase = 2.6f;
        const float Gravity = 9.81f;
        const float GripPerStiffness = 20f;
        const float RollingDrag = 3f;
        const float DriftDrag = 10f;
        const float RpmPerKmh = 42f;
        const float MinSlideSpeed = 5f;
        const float MinTurnSpeed = 10f;
        const float MaxDriftBank = 10f;
        const float JumpSpeed = 2f;
        const float JumpDirectorTime = 2f;
        const float CollisionHoldTime = 0.5f;
        const float LampBlinkTime = 0.25f;

        Rigidbody body;
        float accelInput;
        float steerInput;
        bool handBrakeInput;
        /// <summary>km/h along the car's forward axis, negative while reversing.</summary>
        float forwardSpeed;
        float driftTimer;
        bool airborne;
        float groundY;
        Vector3 takeoffPosition;
        float lastCollisionTime = float.MinValue;
        bool lampsOn;
        bool realLightOn;
        bool realLightAllowed = true;
        bool cameraDirectorAllowed;
        bool particlesBurning;
        Coroutine lampProcess;

        /// <summary>km/h, whichever way the car rolls.</summary>
        public float speed { get { return Mathf.Abs(forwardSpeed); } }
        public float motorRPM { get; private set; }
        /// <summary>0 while reversing or standing, else the forward gear.</summary>
        public int currentGear { get; private set; }
        public float getSpeedFactor { get { return carSetting.limitForwardSpeed > 0f ? speed / carSetting.limitForwardSpeed : 0f; } }
        /// <summary>Camera roll in degrees while drifting.</summary>
        public float driftCameraBank { get; private set; }

        public bool DriftStateAuto { get; private set; }
        public bool DriftStateManual { get; private set; }
        public bool turnbackFrontState { get; private set; }
        public bool turnBackBackState { get; private set; }
        public bool jumpingState { get; private set; }
        /// <summary>Metres flown since the take-off.</summary>
        public float jumpingLength { get; private set; }
        public bool MaxSpeedHudFX { get; private set; }
        public bool NitroMaxSpeedHudFX { get; private set; }
        public bool OverTakeHudFX { get; private set; }
        public bool collisionJustEnter { get { return Time.time - lastCollisionTime < CollisionHoldTime; } }

        public void Init()
        {
            body = GetComponent<Rigidbody>();
            ResetController();
            initRealLights(false);
            ApplyRealLight();
        }

        /// <summary>Applies the tuning the manager copied into carSetting and starts the engine with a full nitro.</summary>
        public void InitFromDataBase()
        {
            body.centerOfMass = carSetting.shiftCenter;
            ResetController();
            carSetting.FillNitro();
            PlayCarSound();
        }

        /// <summary>accel: gas 0..1, brake pedal -1..0 (reverses once stopped); brake: hand brake; shift: start nitro.</summary>
        public void UpdateMovement(float accel, float steer, bool brake, bool shift)
        {
            accelInput = Mathf.Clamp(accel, -1f, 1f);
            steerInput = Mathf.Clamp(steer, -1f, 1f);
            handBrakeInput = brake;
            if (shift && !carSetting.nitroActiveState)
            {
                carSetting.StartNitro();
            }
            carSetting.UpdateNitro();
            UpdateNitroParticles();
            UpdateLamps();
            UpdateEngineSound();
        }

        /// <summary>Sets the forward speed in km/h at once.</summary>
        public void SetSpeed(float value)
        {
            forwardSpeed = value;
            if (body)
            {
                body.velocity = FlatForward() * (forwardSpeed / 3.6f) + Vector3.up * body.velocity.y;
            }
        }

        /// <summary>Stops the car: no speed, input, drift or jump; a burning nitro ends.</summary>
        public void ResetController()
        {
            accelInput = steerInput = 0f;
            handBrakeInput = false;
            forwardSpeed = 0f;
            currentGear = 0;
            motorRPM = carSetting.idleRPM;
            driftTimer = 0f;
            driftCameraBank = 0f;
            airborne = false;
            DriftStateAuto = DriftStateManual = turnbackFrontState = turnBackBackState = false;
            jumpingState = false;
            jumpingLength = 0f;
            MaxSpeedHudFX = NitroMaxSpeedHudFX = OverTakeHudFX = false;
            carSetting.CallNitroEndUsing();
            if (body)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }

        /// <summary>The lamps' night state (on also while braking).</summary>
        public void initRealLights(bool value)
        {
            lampsOn = value;
            UpdateLamps();
        }

        public void TurnRealLightOnOFF(bool value)
        {
            realLightOn = value;
            ApplyRealLight();
        }

        /// <summary>Low quality turns the headlight off whatever the weather wants.</summary>
        public void TurnRealLightQualityOnOff(bool value)
        {
            realLightAllowed = value;
            ApplyRealLight();
        }

        public bool RealLightCondition()
        {
            return realLightOn;
        }

        public float RealLightIntensity()
        {
            return carLights.FrontRealLight.GetComponent<Light>().intensity;
        }

        /// <summary>When allowed, a take-off cuts to the director camera for the jump.</summary>
        public void AllowCameraDirector(bool value)
        {
            cameraDirectorAllowed = value;
        }

        /// <summary>Blinks the chosen lamps for duration seconds.</summary>
        public void LampLightProcess(LampLightType type, float duration)
        {
            if (lampProcess != null)
            {
                StopCoroutine(lampProcess);
            }
            lampProcess = StartCoroutine(LampBlink(type, duration));
        }

        public void PlayCarSound()
        {
            PlayLoop(carSounds.LowEngine);
            PlayLoop(carSounds.HighEngine);
        }

        public void StopCarSound()
        {
            if (carSounds.LowEngine)
            {
                carSounds.LowEngine.Stop();
            }
            if (carSounds.HighEngine)
            {
                carSounds.HighEngine.Stop();
            }
        }

        void FixedUpdate()
        {
            // Nothing moves before the manager's Init.
            if (!body)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            Accelerate(dt);
            Steer(dt);
            Move(dt);
            UpdateGearbox();
            UpdateHudFlags();
        }

        void OnCollisionEnter(Collision collision)
        {
            lastCollisionTime = Time.time;
        }

        void Accelerate(float dt)
        {
            CarSettingClass s = carSetting;
            float brake = s.brakePower * 0.25f;
            float v = forwardSpeed;
            if (accelInput > 0f)
            {
                // Gas while rolling backwards brakes first.
                if (v < 0f)
                {
                    v = Approach(v, 0f, brake * accelInput * dt);
                }
                else if (v < s.LimitForwardSpeed)
                {
                    v = Mathf.Min(v + GearPower() * accelInput * dt, s.LimitForwardSpeed);
                }
            }
            else if (accelInput < 0f)
            {
                if (v > 0f)
                {
                    v = Approach(v, 0f, brake * -accelInput * dt);
                }
                else if (v > -s.limitBackwardSpeed)
                {
                    v = Mathf.Max(v + ReversePower() * accelInput * dt, -s.limitBackwardSpeed);
                }
            }
            else
            {
                v = Approach(v, 0f, (RollingDrag + s.brakeAutoSpeed) * dt);
            }
            if (s.nitroActiveState && v >= 0f)
            {
                v = Mathf.Min(v + s.shiftPower * dt, s.LimitForwardSpeed);
            }
            if (handBrakeInput)
            {
                v = Approach(v, 0f, brake * dt);
            }
            // Above the limit (a nitro just ended) the car rolls back down to it.
            if (v > s.LimitForwardSpeed)
            {
                v = Approach(v, s.LimitForwardSpeed, (RollingDrag + s.brakeAutoSpeed) * dt);
            }
            forwardSpeed = v;
        }

        void Steer(float dt)
        {
            float v = forwardSpeed / 3.6f;
            float angle = steerInput * carSetting.maxSteerAngle * SteerDamp();
            float yaw = v / WheelBase * Mathf.Tan(angle * Mathf.Deg2Rad);
            // The tyres hold a turn up to stiffness * GripPerStiffness m/s² sideways (the hand brake
            // frees the rear, letting the car turn twice as fast); past that the car slides.
            float maxYaw = carSetting.stiffness * GripPerStiffness / Mathf.Max(Mathf.Abs(v), 1f) * (handBrakeInput ? 2f : 1f);
            bool handBrakeSlide = handBrakeInput && Mathf.Abs(steerInput) > 0.1f;
            bool gripLost = Mathf.Abs(yaw) > maxYaw;
            yaw = Mathf.Clamp(yaw, -maxYaw, maxYaw);
            if (Mathf.Abs(v) > MinSlideSpeed && (handBrakeSlide || gripLost))
            {
                yaw *= 1f + carSetting.driftEfficiency;
                forwardSpeed = Approach(forwardSpeed, 0f, (1f - Mathf.Clamp01(carSetting.driftEfficiency)) * DriftDrag * dt);
                driftTimer += dt;
            }
            else
            {
                driftTimer = 0f;
            }
            bool drifting = driftTimer > carSetting.driftEnterTime;
            DriftStateManual = drifting && handBrakeInput;
            DriftStateAuto = drifting && !handBrakeInput;
            driftCameraBank = Mathf.Lerp(driftCameraBank, drifting ? -steerInput * MaxDriftBank : 0f, dt * 3f);
            transform.rotation = Quaternion.Euler(0f, yaw * Mathf.Rad2Deg * dt, 0f) * transform.rotation;
        }

        /// <summary>
        /// Moves the car along its heading. The ground is flat at the height the car drives on: an
        /// upward push from outside (the body's vertical velocity) makes a jump that gravity ends.
        /// </summary>
        void Move(float dt)
        {
            Vector3 heading = FlatForward();
            Vector3 position = transform.position + heading * (forwardSpeed / 3.6f * dt);
            float vertical = body.velocity.y;
            if (!airborne && vertical > JumpSpeed)
            {
                airborne = true;
                groundY = position.y;
                takeoffPosition = position;
                if (cameraDirectorAllowed && VehicleCameraController.Instance)
                {
                    VehicleCameraController.Instance.DirectorCameraOn(Vector3.zero, JumpDirectorTime);
                }
            }
            if (airborne)
            {
                vertical -= Gravity * dt;
                position.y += vertical * dt;
                if (position.y <= groundY)
                {
                    position.y = groundY;
                    vertical = 0f;
                    airborne = false;
                }
                jumpingLength = Vector3.Distance(new Vector3(takeoffPosition.x, 0f, takeoffPosition.z), new Vector3(position.x, 0f, position.z));
            }
            jumpingState = airborne;
            transform.position = position;
            body.velocity = heading * (forwardSpeed / 3.6f) + Vector3.up * vertical;
        }

        void UpdateGearbox()
        {
            int top = carSetting.gears.Length - 1;
            if (top < 1 || forwardSpeed < -0.5f || (forwardSpeed < 0.5f && accelInput <= 0f))
            {
                currentGear = 0;
            }
            else
            {
                currentGear = Mathf.Clamp(currentGear, 1, top);
                float rpm = Rpm(currentGear);
                if (rpm > carSetting.shiftUpRPM && currentGear < top)
                {
                    currentGear++;
                }
                else if (rpm < carSetting.shiftDownRPM && currentGear > 1)
                {
                    currentGear--;
                }
            }
            motorRPM = Mathf.Min(Rpm(currentGear), carSetting.shiftUpRPM * 1.25f);
        }

        void UpdateHudFlags()
        {
            float top = carSetting.LimitForwardSpeed * 0.95f;
            bool turning = Mathf.Abs(steerInput) > 0.5f;
            MaxSpeedHudFX = !carSetting.nitroActiveState && forwardSpeed >= top;
            NitroMaxSpeedHudFX = carSetting.nitroActiveState && forwardSpeed >= top;
            OverTakeHudFX = forwardSpeed > carSetting.limitForwardSpeed * 0.5f;
            turnbackFrontState = handBrakeInput && turning && forwardSpeed > MinTurnSpeed;
            turnBackBackState = turning && forwardSpeed < -MinTurnSpeed;
        }

        void UpdateNitroParticles()
        {
            bool burning = carSetting.nitroActiveState;
            if (burning == particlesBurning || carParticles.nitroControllers == null)
            {
                return;
            }
            particlesBurning = burning;
            foreach (PlayerNitroController nitro in carParticles.nitroControllers)
            {
                if (nitro && nitro.nitroParticle)
                {
                    var emission = nitro.nitroParticle.emission;
                    emission.rateOverTime = burning ? carParticles.ParticleEmmitMax : 0f;
                }
            }
        }

        void UpdateLamps()
        {
            if (carLights.calledByDialogue)
            {
                return;
            }
            bool braking = handBrakeInput || (accelInput < 0f && forwardSpeed > 0.5f);
            SetLamp(carLights.LampMeshLeft, lampsOn || braking);
            SetLamp(carLights.LampMeshRight, lampsOn || braking);
        }

        IEnumerator LampBlink(LampLightType type, float duration)
        {
            bool left = type != LampLightType.Right;
            bool right = type != LampLightType.Left;
            bool on = true;
            for (float t = 0f; t < duration; t += LampBlinkTime)
            {
                SetLamp(carLights.LampMeshLeft, left && on);
                SetLamp(carLights.LampMeshRight, right && on);
                on = !on;
                yield return new WaitForSeconds(LampBlinkTime);
            }
            lampProcess = null;
            UpdateLamps();
        }

        void UpdateEngineSound()
        {
            float volume = AudioManager.Instance ? AudioManager.Instance.VolumeSFX : 1f;
            float high = Mathf.Clamp01((motorRPM - carSetting.idleRPM) / Mathf.Max(1f, carSetting.shiftUpRPM - carSetting.idleRPM));
            float pitch = Mathf.Lerp(0.8f, 1.8f, high);
            if (carSounds.LowEngine)
            {
                carSounds.LowEngine.pitch = pitch;
                carSounds.LowEngine.volume = (1f - high) * volume;
            }
            if (carSounds.HighEngine)
            {
                carSounds.HighEngine.pitch = pitch;
                carSounds.HighEngine.volume = high * volume;
            }
        }

        void ApplyRealLight()
        {
            if (carLights.FrontRealLight)
            {
                carLights.FrontRealLight.SetActive(realLightOn && realLightAllowed);
            }
        }

        /// <summary>The car's forward direction along the ground.</summary>
        Vector3 FlatForward()
        {
            Vector3 forward = transform.forward;
            forward.y = 0f;
            return forward.sqrMagnitude > 0.0001f ? forward.normalized : Vector3.forward;
        }

        float SteerDamp()
        {
            AnimationCurve curve = carSetting.steerDampSpeedCurve;
            return curve != null && curve.length > 0 ? curve.Evaluate(getSpeedFactor) : 1f;
        }

        float Ratio(int gear)
        {
            return gear < carSetting.gears.Length ? Mathf.Abs(carSetting.gears[gear]) : 1f;
        }

        float GearPower()
        {
            float first = Ratio(1);
            return first > 0f ? carSetting.carPower * Ratio(Mathf.Max(currentGear, 1)) / first : carSetting.carPower;
        }

        float ReversePower()
        {
            float first = Ratio(1);
            return first > 0f ? carSetting.carPower * Ratio(0) / first : carSetting.carPower;
        }

        float Rpm(int gear)
        {
            return carSetting.idleRPM + speed * Ratio(gear) * RpmPerKmh;
        }

        static void PlayLoop(AudioSource source)
        {
            if (source)
            {
                source.loop = true;
                if (!source.isPlaying)
                {
                    source.Play();
                }
            }
        }

        static void SetLamp(GameObject lamp, bool on)
        {
            if (lamp && lamp.activeSelf != on)
            {
                lamp.SetActive(on);
            }
        }

        static float Approach(float value, float target, float step)
        {
            return value < target ? Mathf.Min(value + step, target) : Mathf.Max(value - step, target);
        }
    }
}
