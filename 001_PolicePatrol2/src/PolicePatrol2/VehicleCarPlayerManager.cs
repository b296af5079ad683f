/*
 * Runs the player's police car as a persistent singleton. Each frame it feeds the touch input held
 * in CarTouchParameterData into VehicleController, and it lets the nested CharacterDataClass run
 * an automatic gunner that picks a target, climbs out, shoots and climbs back in. On copies the
 * selected vehicle's stats from DatabaseManager into the controller, health and sounds and then
 * activates the object. Off starts repair and hides the object. Start runs Init once and then
 * calls Off, so On must be called before the car is driven. The siren and horn run coroutines that
 * raycast ahead and ask traffic cars to change lane. Health changes are written into the database
 * vehicle record, and On reads its starting health back from there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.Core.Pool;
using PolicePatrol2.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PolicePatrol2
{
    /// <summary>
    /// The VehicleController requirement matters because Init fetches it with GetComponent and
    /// never checks the result for null.
    /// </summary>
    [RequireComponent(typeof(VehicleController))]
    public class VehicleCarPlayerManager : SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>
    {
        /// <summary>
        /// Both properties stay null until Init runs from Start, so calls such as ResetHealth or On
        /// made before Start would find them unset.
        /// </summary>
        public VehicleController controller { get; private set; }
        public Health health { get; private set; }

        public const string Tag = "Player";

        //Gunning
        private bool allowUsingGun;
        /// <summary>
        /// Init replaces this with a fresh instance, so values set in the inspector are lost. UI
        /// input writes into it, and Update reads it every frame.
        /// </summary>
        public CarTouchParameterData carTouchParameterData;
        float timerSaveHealth = 10;

        //Siren
        [SerializeField] bool TestMode;
        [SerializeField] bool editor;
        public PoliceSirenController siren;
        bool initLampsCondition;

        /// <summary>
        /// Holds the gunner state. Awake gives it a reference back to this manager, which its Init
        /// and Update depend on.
        /// </summary>
        [SerializeField] CharacterDataClass CharacterData;

        [HideInInspector]
        /// <summary> gun shooting </summary>
        public bool GunshootingState
        {
            // This is true only after DoGetOut's two-second coroutine has finished, and DoGetIn
            // sets it false again.
            get { return CharacterData.getOutComplete; }
        }

        /// <summary> between 0-1</summary>
        public float NitroCoolDown
        {
            // All three branches measure time from nitroTimer. For example, with nitroUsageTime 4
            // and 1 s since nitroTimer, an active nitro returns 0.75. With nitroFullingTime 10 and
            // 5 s elapsed, a recharging nitro returns 0.5.
            get
            {
                //Used
                if (controller.carSetting.nitroActiveState)
                {
                    return 1 - (Time.time - controller.carSetting.nitroTimer) / controller.carSetting.nitroUsageTime;
                }
                //Full usage

                if (controller.carSetting.nitroTimer + controller.carSetting.nitroFullingTime < Time.time)
                {
                    // Once the whole recharge time has passed, the value stays at exactly 1.
                    // CarTryNitro requires this value before it allows another use.
                    return 1;
                }

                //Fulling
                return (Time.time - controller.carSetting.nitroTimer) / controller.carSetting.nitroFullingTime;
            }
        }

        public float currentGearState
        {
            get
            {
                // This is a fraction of the shift-up RPM scaled by 0.8. For example, 3000 RPM with
                // shiftUpRPM 6000 gives 0.4.
                return controller.motorRPM / controller.carSetting.shiftUpRPM * 0.8f;
            }
        }

        /// <summary>
        /// This override does not call the base OnEnable. The base runs only once, from Init. Here
        /// each enable only refreshes the camera's view points when a camera controller exists.
        /// </summary>
        protected override void OnEnable()
        {
            if (MonoBehaviourSingletonAwake<VehicleCameraController>.Instance)
            {
                MonoBehaviourSingletonAwake<VehicleCameraController>.Instance.SetVehicleViewPoints();
            }
        }

        protected override void OnDisable()
        {
        }

        public void ResetHealth()
        {
            health.ResetHealth();
        }

        public void IncreaseHealth(float percent)
        {
            // Healing goes through ApplyDamage with a negative amount, so it uses the same path
            // and the same onChangeHealth event as damage.
            health.ApplyDamage(-percent);
        }

        public void SaveHealth()
        {
            // This persists the database vehicle record, whose curHealth the onChangeHealth
            // handler set in Init keeps current.
            DatabaseManager.Instance.VehiclesData.vehicleNow.SaveHealth();
        }

        void OnApplicationPause(bool pause)
        {
            // Health is saved on both pause and resume, because the pause flag is not checked.
            SaveHealth();
        }

        private IEnumerator Start() // use coroutine ,for init after init isFree and selected in other states
        {
            if (!init)
            {
                Init();
            }

            // After three frame ends, Off starts repair and deactivates the object. The car
            // therefore begins hidden until On is called.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Off();
        }

        public void charactergetOutCompleted() // call coroutine from CharacterData class
        {
            // The coroutine runs on this MonoBehaviour because the nested class cannot start
            // coroutines itself. That is why the object must be active while the character gets
            // out.
            StartCoroutine(CharacterData.getOutCompleted());
        }

        private void Awake()
        {
            // This must happen before Start. CharacterData.Init and Update both read
            // PlayerManager.
            CharacterData.thisManager(this);
        }

        /// <summary>
        /// When false, Update sends zero throttle, zero steering, no brake and no shift. This stops
        /// input without changing the stored touch values.
        /// </summary>
        public bool allowControl = true;
        private void Update()
        {
            // The gunner runs every frame before movement. It returns at once while
            // SetAllowUsingGun has not enabled the gun.
            CharacterData.Update();

            if (!allowControl)
            {
                // All four inputs are zero, so the car coasts under the controller's own physics.
                controller.UpdateMovement(0, 0, false, false);
            }
            else
            {
                controller.UpdateMovement(carTouchParameterData.accel, carTouchParameterData.steer, carTouchParameterData.brake, carTouchParameterData.shift);
                // Shift is cleared after it has been passed once. A nitro request from CarTryNitro
                // is therefore a pulse of a single frame.
                carTouchParameterData.shift = false;
            }


        }

        #region Siren

        public bool SirenState
        {
            get { return siren.sirenState; }
        }

        public void ChangeSirenState()
        {
            // Without a siren component, the siren state and traffic alarm are skipped entirely.
            if (!siren)
            {
                return;
            }

            siren.ChangeState();
            
            // The traffic alarm starts only if the toggle left the siren on. See
            // SendAlarmToTraffics.
            SendAlarmToTraffics();
        }

        public void ChangeSirenState(bool value)
        {
            // On calls this with false each time the car is activated, so vehicles without a siren
            // print this message then.
            if (!siren)
            {
                print("NoSiren");
                return;
            }
            
            siren.ChangeState(value);

            SendAlarmToTraffics();
        }

        void SendAlarmToTraffics()
        {
            if (siren.sirenState)
            {
                // A new alarm loop starts only when the siren is on, and replaces any loop still
                // running, so only one is ever in flight.
                if (alarmProcces != null)
                    StopCoroutine(alarmProcces);
                alarmProcces = StartCoroutine(AlarmToTraffics());
            }
        }

        /// <summary>
        /// This pause is used between each of the three rays in AlarmToTraffics. CharacterDataClass
        /// also reuses it as the handgun muzzle-flash time.
        /// </summary>
        const float alarmDelay = 0.3f;
        RaycastHit trafficHitResult;
        const string trafficTag = "TrafficCar";
        /// <summary>
        /// Holds the collider name of the last car that was actually told to move. The same car is
        /// not asked twice in a row, though it can be asked again after another car.
        /// </summary>
        string lastAlarmedCar;
        Coroutine alarmProcces;

        IEnumerator AlarmToTraffics()
        {

            // The siren state is only checked here, so turning the siren off ends the loop after
            // the current wait. Each call to SendAlarmToTraffics while the siren is on restarts
            // the loop.
            while (siren.sirenState)
            {
                // Each pass of the loop waits at least this long, and up to three times as long
                // when the first two rays miss.
                yield return new WaitForSeconds(alarmDelay);

                TSTrafficAISimple TrafficAI;
                // The random factor only scales and may flip the direction vector, so this ray
                // points either ahead of or behind the car. A hit counts only if it carries the
                // TrafficCar tag and is not the car alarmed last.
                if (Physics.Raycast(transform.position + Vector3.up, transform.forward * UnityEngine.Random.Range(-2f, 2f), out trafficHitResult, siren.DistanceEffect) && trafficHitResult.transform.tag == trafficTag && lastAlarmedCar != trafficHitResult.collider.name)
                {
                    // TrafficSensitivityPercent is a percentage. For example, 30 gives about a 0.3
                    // chance that a car seen by the ray reacts.
                    if (UnityEngine.Random.value < siren.TrafficSensitivityPercent * 0.01)
                    {
                        TrafficAI = trafficHitResult.transform.GetComponent<TSTrafficAISimple>();
                        // The side is judged from the direction to the car around the up axis. A
                        // car on the right (negative angle) tries the right lane first and falls
                        // back to the left lane.
                        if (Vector3.SignedAngle(trafficHitResult.transform.position - transform.position, transform.forward, transform.up) < 0)
                        {
                            if (!TrafficAI.MoveToRightLane())
                                TrafficAI.MoveToLeftLane();
                        }
                        else
                        {
                            if (!TrafficAI.MoveToLeftLane())
                            {
                                TrafficAI.MoveToRightLane();
                            }
                        }
                        
                        // The name is recorded only when the car reacted. A car that failed the
                        // chance can be tried again on the next pass.
                        lastAlarmedCar = trafficHitResult.collider.name;
                    }
                }
                else
                {
                    // When the centre ray misses, the loop waits again and then tries a parallel
                    // ray offset 2 units to the right.
                    yield return new WaitForSeconds(alarmDelay);
                    if (Physics.Raycast(transform.position + Vector3.up + transform.right * 2, transform.forward, out trafficHitResult, siren.DistanceEffect) && trafficHitResult.transform.tag == trafficTag && lastAlarmedCar != trafficHitResult.collider.name)
                    {
                        if (UnityEngine.Random.value < siren.TrafficSensitivityPercent * 0.01)
                        {
                            TrafficAI = trafficHitResult.transform.GetComponent<TSTrafficAISimple>();
                            if (Vector3.SignedAngle(trafficHitResult.transform.position - transform.position, transform.forward, transform.up) < 0)
                            {
                                if (!TrafficAI.MoveToRightLane())
                                    TrafficAI.MoveToLeftLane();
                            }
                            else
                            {
                                if (!TrafficAI.MoveToLeftLane())
                                {
                                    TrafficAI.MoveToRightLane();
                                }
                            }
                            
                            lastAlarmedCar = trafficHitResult.collider.name;
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(alarmDelay);
                        // This is the last fallback: a parallel ray offset 2 units to the left. If
                        // it also misses, the while loop checks the siren and starts over.
                        if (Physics.Raycast(transform.position + Vector3.up + -transform.right * 2, transform.forward, out trafficHitResult, siren.DistanceEffect) && trafficHitResult.transform.tag == trafficTag && lastAlarmedCar != trafficHitResult.collider.name)
                        {
                            if (UnityEngine.Random.value < siren.TrafficSensitivityPercent * 0.01)
                            {
                                TrafficAI = trafficHitResult.transform.GetComponent<TSTrafficAISimple>();
                                if (Vector3.SignedAngle(trafficHitResult.transform.position - transform.position, transform.forward, transform.up) < 0)
                                {
                                    if (!TrafficAI.MoveToRightLane())
                                        TrafficAI.MoveToLeftLane();
                                }
                                else
                                {
                                    if (!TrafficAI.MoveToLeftLane())
                                    {
                                        TrafficAI.MoveToRightLane();
                                    }
                                }
                                lastAlarmedCar = trafficHitResult.collider.name;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Horn
        public PoliceHornController hornController;
        Coroutine hornProcces;
        /// <summary>
        /// Pressing the horn again cancels a scan that is still running, so only one horn scan runs
        /// at a time.
        /// </summary>
        public void HornState()
        {
            if (hornProcces != null)
            {
                StopCoroutine(hornProcces);
                hornProcces = null;
            }

            hornProcces = StartCoroutine(SendHornToTraffics());
        }
        const string enemyTag = "Enemy";

        IEnumerator SendHornToTraffics()
        {
            // One random bonus from 0 to 0.1 is drawn per press and used by all three rays.
            float randvalue = UnityEngine.Random.Range(0f, 0.1f);
            // The scan tries a centre ray, then a ray 2 units to the right, then one 2 units to
            // the left, one frame apart. The first ray that hits a TrafficCar or Enemy ends the
            // scan. Hits with any other tag fall through to the next ray.
            if (Physics.Raycast(transform.position + Vector3.up, transform.forward, out trafficHitResult, hornController.nowHorn.rayDistance))
            {
                if (trafficHitResult.transform.tag == trafficTag)
                {
                    // Heavier cars resist the horn. For example, a 1500 kg car needs a value above
                    // 0.075, so hornPower 0.05 plus a bonus of 0.03 (0.08) moves it, while a bonus
                    // of 0.02 (0.07) does not.
                    if (randvalue + hornController.nowHorn.hornPower >
                        trafficHitResult.transform.GetComponent<Rigidbody>().mass / 20000f)
                    {
                        TSTrafficAISimple TrafficAI =
                            trafficHitResult.transform.GetComponent<TSTrafficAISimple>();
                        if (Vector3.SignedAngle(trafficHitResult.transform.position - transform.position,
                            transform.forward, transform.up) < 0)
                        {
                            if (!TrafficAI.MoveToRightLane())
                                TrafficAI.MoveToLeftLane();
                            // After the lane change is requested, the car is told to start its
                            // forced move as well.
                            TrafficAI.CarForceProcces(true);
                        }
                        else
                        {
                            if (!TrafficAI.MoveToLeftLane())
                            {
                                TrafficAI.MoveToRightLane();
                            }
                            TrafficAI.CarForceProcces(true);
                        }
                    }

                    // HornInGame is told what was hit even if the car was too heavy to move.
                    // Clearing hornProcces before leaving lets HornState know nothing is running.
                    hornController.HornInGame(trafficHitResult.collider.name);
                    hornProcces = null;
                    yield break;
                }
                else if (trafficHitResult.transform.tag == enemyTag)
                {
                    // Enemies are never moved, only reported to the horn controller.
                    hornController.HornInGame(trafficHitResult.collider.name);
                    hornProcces = null;
                    yield break;
                }
            }

            // Waiting one frame spreads the three raycasts over three frames.
            yield return null;

            if (Physics.Raycast(transform.position + Vector3.up + transform.right * 2, transform.forward,
                out trafficHitResult, hornController.nowHorn.rayDistance))
            {
                if (trafficHitResult.transform.tag == trafficTag)
                {
                    if (randvalue + hornController.nowHorn.hornPower >
                        trafficHitResult.transform.GetComponent<Rigidbody>().mass / 20000f)
                    {
                        TSTrafficAISimple TrafficAI =
                            trafficHitResult.transform.GetComponent<TSTrafficAISimple>();
                        if (Vector3.SignedAngle(trafficHitResult.transform.position - transform.position,
                            transform.forward, transform.up) < 0)
                        {
                            if (!TrafficAI.MoveToRightLane())
                                TrafficAI.MoveToLeftLane();
                            TrafficAI.CarForceProcces(true);
                        }
                        else
                        {
                            if (!TrafficAI.MoveToLeftLane())
                            {
                                TrafficAI.MoveToRightLane();
                            }
                            TrafficAI.CarForceProcces(true);
                        }
                    }

                    hornController.HornInGame(trafficHitResult.collider.name);
                    hornProcces = null;
                    yield break;
                }
                else if (trafficHitResult.transform.tag == enemyTag)
                {
                    hornController.HornInGame(trafficHitResult.collider.name);
                    hornProcces = null;
                    yield break;
                }
            }

            yield return null;

            if (Physics.Raycast(transform.position + Vector3.up + -transform.right * 2, transform.forward,
                out trafficHitResult, hornController.nowHorn.rayDistance))
            {
                if (trafficHitResult.transform.tag == trafficTag)
                {
                    if (randvalue + hornController.nowHorn.hornPower >
                        trafficHitResult.transform.GetComponent<Rigidbody>().mass / 20000f)
                    {
                        TSTrafficAISimple TrafficAI =
                            trafficHitResult.transform.GetComponent<TSTrafficAISimple>();
                        if (Vector3.SignedAngle(trafficHitResult.transform.position - transform.position,
                            transform.forward, transform.up) < 0)
                        {
                            if (!TrafficAI.MoveToRightLane())
                                TrafficAI.MoveToLeftLane();
                            TrafficAI.CarForceProcces(true);
                        }
                        else
                        {
                            if (!TrafficAI.MoveToLeftLane())
                            {
                                TrafficAI.MoveToRightLane();
                            }
                            TrafficAI.CarForceProcces(true);
                        }
                    }

                    hornController.HornInGame(trafficHitResult.collider.name);
                    hornProcces = null;
                    yield break;
                }
                else if (trafficHitResult.transform.tag == enemyTag)
                {
                    // On this ray, HornInGame receives the enemyTag string itself rather than the
                    // collider name.
                    hornController.HornInGame(enemyTag);
                    hornProcces = null;
                    yield break;
                }
            }

            yield return null;

            // A null argument tells the horn controller that none of the three rays hit a traffic
            // car or an enemy.
            hornController.HornInGame(null);
            hornProcces = null;
        }
            #endregion
            #region Nitro
        /// <summary>
        /// Nitro is not fired here directly. The method only sets the shift flag, which Update
        /// passes to the controller on the next frame.
        /// </summary>
        public bool CarTryNitro(bool shifting = true)
        {
            // Nitro is allowed only when it is not already active and NitroCoolDown has fully
            // recharged to 1.
            if (!controller.carSetting.nitroActiveState && NitroCoolDown >= 1)
            {
                carTouchParameterData.shift = true;
                // The analytics event is logged only for accepted requests, never for rejected
                // ones.
                MonoBehaviourSingltonPersistantFull<PolicePatrol2.Core.Managers.AnalyticsManager>.Instance.EventUsingAbility("Nitro");
                return true;
            }

            return false;
        }
        #endregion
        #region Control
        /// <summary>
        /// Clearing reverse throttle makes the accel property fall back to zero unless forward
        /// throttle is held.
        /// </summary>
        public void HandBrake(bool value)
        {
            carTouchParameterData.accelR = 0;
             carTouchParameterData.brake = value;
        }
        #endregion


        #region SetParameter
        [SerializeField] MeshCollider meshCollider;
        public void SetPoint(Transform targetPoint)
        {
            transform.position = targetPoint.position;
            transform.rotation = targetPoint.rotation;
        }

        /// <summary>
        /// The order here matters. The visual mesh is initialised first, then stats and health come
        /// from DatabaseManager's current vehicle, and controller.InitFromDataBase runs last, after
        /// every carSetting value and engine clip has been assigned.
        /// </summary>
        public void On()
        {
            vehicleMesh.Init();
            vehicleMesh.ResetControllers();
            // The physics collider uses the collision mesh of the selected vehicle rather than the
            // one it was built with.
            meshCollider.sharedMesh = DatabaseManager.Instance.VehiclesData.vehicleNow.collisionMesh;
            ChangeSirenState(false);
            // Default repair is applied before curHealth is read on the next line, so the car
            // spawns with its repaired health.
            DatabaseManager.Instance.VehiclesData.vehicleNow.ApplyDefaultRepair();
            health.ResetHealth(DatabaseManager.Instance.VehiclesData.vehicleNow.curHealth);
            // The object is activated before CharacterData.Init, which instantiates the gun mesh
            // and looks up the audio source on this object.
            gameObject.SetActive(true);
            CharacterData.Init();
            controller.carSetting.limitForwardSpeed = DatabaseManager.Instance.VehiclesData.vehicleNow.MaxSpeedTotal;
            controller.carSetting.limitForwardSpeedInNitro = DatabaseManager.Instance.VehiclesData.vehicleNow.MaxSpeedNitro;
            controller.carSetting.limitBackwardSpeed = DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.backwardMaxSpeed;
            controller.carSetting.carPower = DatabaseManager.Instance.VehiclesData.vehicleNow.CarPower;
            controller.carSetting.shiftPower = DatabaseManager.Instance.VehiclesData.vehicleNow.ShiftPower;
            controller.carSetting.brakePower = DatabaseManager.Instance.VehiclesData.vehicleNow.HandBrake;
            controller.carSetting.maxSteerAngle = DatabaseManager.Instance.VehiclesData.vehicleNow.MaxSteerAngle;
            controller.carSetting.brakeAutoSpeed =
                DatabaseManager.Instance.VehiclesData.vehicleNow.AutoBrake;
            controller.carSetting.shiftCenter = DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.centerOfMass;
            controller.carSetting.driftEnterTime =
                DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.enterDriftTime;
            controller.carSetting.driftEfficiency = DatabaseManager.Instance.VehiclesData.vehicleNow.DriftEffeciency;
             controller.carSetting.stiffness =
                DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.stifness;
            controller.carSetting.steerDampSpeedCurve =
                DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.steerDampSpeedCurve;
            // Gear 0 is copied unchanged. Each higher gear i gets GearEffeciency / i added, so
            // upgrades help low gears most. With efficiency 0.6, gears 1, 2 and 3 gain 0.6, 0.3
            // and 0.2.
            controller.carSetting.gears[0] = DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.gears[0];
            // The loop follows the controller's gear count, so the vehicle's ParameterBase.gears
            // must have at least that many entries.
            for (int i = 1; i < controller.carSetting.gears.Length; i++)
            {
                controller.carSetting.gears[i] = DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.gears[i] +
                                                 DatabaseManager.Instance.VehiclesData.vehicleNow.GearEffeciency / i;
            }

            controller.carSetting.nitroUsageTime = DatabaseManager.Instance.VehiclesData.vehicleNow.NitroTime;
            controller.carSetting.nitroFullingTime = DatabaseManager.Instance.VehiclesData.vehicleNow.NitroCoolTime;
            controller.GetComponent<Rigidbody>().mass =
                DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.rigidBodyWeight;
            // Body and cage power are summed and then clamped to 10 to 98. For example, 80 plus 30
            // becomes 98, and 5 plus 0 becomes 10.
            health.basePower = DatabaseManager.Instance.VehiclesData.vehicleNow.ParameterBase.bodyPower +
                               DatabaseManager.Instance.VehiclesData.vehicleNow.CagePower;
            health.basePower = Mathf.Clamp( health.basePower,10,98);
            health.addPowerFront = DatabaseManager.Instance.VehiclesData.vehicleNow.ShieldPowerFront;
            health.addPowerSide = DatabaseManager.Instance.VehiclesData.vehicleNow.ShieldPowerSide;
            health.addPowerBack = DatabaseManager.Instance.VehiclesData.vehicleNow.ShieldPowerBack;
            health.antiBullet = DatabaseManager.Instance.VehiclesData.vehicleNow.AntiBullet;
            // Quality settings are applied again after each car activation.
            GameManager.QualitySetting();
            controller.carSounds.LowEngine.clip =DatabaseManager.Instance.VehiclesData.vehicleNow.gasLowClip;
            controller.carSounds.HighEngine.clip =DatabaseManager.Instance.VehiclesData.vehicleNow.gasHighClip;
            controller.InitFromDataBase();
            hornController.Init();
        }

        /// <summary>
        /// Repair is started before the object is deactivated, so it runs while the car is hidden.
        /// </summary>
        public void Off()
        {
            DatabaseManager.Instance.VehiclesData.vehicleNow.StartRepair(true);
            gameObject.SetActive(false);

        }
        #endregion
        #region meshController

        public VehicleMeshController vehicleMesh;

        public void InitVisualVehicle()
        {
            vehicleMesh.Init();
        }

        public void SetRootCinematic(Transform parent = null)
        {
            // A null parent puts the mesh back under this car. In both cases the mesh is snapped
            // to the parent's origin with no rotation.
            vehicleMesh.transform.SetParent(parent ?? transform);
            vehicleMesh.ChangeCharacterState(true);
            vehicleMesh.transform.localPosition = Vector3.zero;
            vehicleMesh.transform.localRotation = Quaternion.identity;
        }
        #endregion

        #region init

        bool init;
        /// <summary>
        /// This runs only once; the init flag guards against repeats. Start calls it, and it also
        /// runs the base OnEnable that the override above skips.
        /// </summary>
        void Init()
        {
            if (init)
            {
                return;
            }

            init = true;
            base.OnEnable();
            controller = GetComponent<VehicleController>();
            controller.Init();
            health = GetComponent<Health>();
            // Every health change writes the truncated current health into the database vehicle
            // record. For example, 73.9 is stored as 73. On later reads this value, and SaveHealth
            // persists it.
            health.onChangeHealth += () =>
            {
                DatabaseManager.Instance.VehiclesData.vehicleNow.curHealth = (int) health.currentHealth;
            };
            carTouchParameterData = new CarTouchParameterData();
            // This animator is temporary. CharacterData.Init replaces it with the Animator on
            // vehicleMesh each time On runs.
            CharacterData.animator = GetComponent<Animator>();
        }

        public void SetAllowUsingGun(bool value)
        {
            allowUsingGun = value;
        }

        public bool GetAllowUsingGun()
        {
            return allowUsingGun;
        }


        public void CharacterArashState(bool state)
        {
            CharacterData.CharacterArash.SetActive(state);
        }

        public void CharacterFarhadState(bool state)
        {
            CharacterData.CharacterFarhad.SetActive(state);
        }

        public void TurnRealLampOnOFF(bool value = false)
        {
            controller.initRealLights(value);
        }

        /// <summary>
        /// Snaps the car onto the nearest point of the lanes listed by PoolPackActivator, facing
        /// the next point of that lane, and returns this car's transform as the cut-scene anchor.
        /// </summary>
        public Transform GetAICutScenePoint()
        {
            PoolPackActivator activator = GetComponent<PoolPackActivator>();
            float nearestDistance = float.MaxValue;
            Vector3 nearestPoint = Vector3.zero;
            // Each lane index from the occupied pack is looked up in TSMainManager's lane list,
            // and every point of every lane is compared by distance.
            for (int i = 0; i < activator.occupied.lanesData.Length; i++)
            {
                var points = TSMainManager.Instance.lanes[activator.occupied.lanesData[i].laneIndex].points;
                for (int j = 0; j < points.Length; j++)
                {
                    float distance = Vector3.Distance(transform.position, points[j].point);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestPoint = points[j].point;
                        // The car is turned each time a nearer point is found. The final heading
                        // therefore comes from the nearest point, unless that point is the last in
                        // its lane, in which case an earlier heading stays.
                        if (j < points.Length - 1)
                        {
                            transform.LookAt(points[j + 1].point);
                            // Assigning a Vector2 sets the z angle to 0, which removes any roll
                            // that LookAt produced while keeping pitch and yaw.
                            transform.eulerAngles = new Vector2(transform.eulerAngles.x, transform.eulerAngles.y);
                        }
                    }
                }
            }

            // A zero vector means no point was found, so the position is left as it is. A lane
            // point lying exactly at the world origin is also treated as not found.
            if (nearestPoint != Vector3.zero)
            {
                transform.position = nearestPoint;
            }

            return transform;
        }

        /// <summary>
        /// Holds the raw touch input. The UI writes into it, and Update passes it to
        /// VehicleController.
        /// </summary>
        [System.Serializable]
        public class CarTouchParameterData
        {
            public float accelF;
            public float accelR;
            /// <summary>
            /// Forward throttle wins whenever it is positive. Otherwise reverse throttle is used.
            /// For example, accelF 0 and accelR -0.5 gives -0.5.
            /// </summary>
            public float accel
            {
                get
                {
                    if (accelF > 0)
                    {
                        return accelF;
                    }
                    else
                    {
                        return accelR;
                    }
                }
            }

            public float steer;
            public bool brake;
            /// <summary>
            /// Acts as a one-frame trigger: Update clears it after sending it to the controller.
            /// </summary>
            public bool shift;
        }
        #endregion

        /// <summary>
        /// Runs the automatic gunner. Update picks a target, checks range and visibility, plays the
        /// get-out animation, and then fires through Shoot when the HUD reports damage. Getting
        /// back in happens whenever a shot is no longer possible or the clip runs out.
        /// </summary>
        [System.Serializable]
        /// <summary>
        /// ///////////////////////////مدیریت شخصیت
        /// </summary>

        public class CharacterDataClass
        {

            [HideInInspector]public VehicleCarPlayerManager PlayerManager;
            const string HandgunFireState = "HandgunFire";
            const string MachinegunFireState = "MachinegunFire";
            const string HandgunGetOutState = "HandgunGetOut";
            const string MachinegunGetOutState = "MachinegunGetOut";
            const string HandgunGetInState = "HandgunGetIn";
            const string MachinegunGetInState = "MachinegunGetIn";
            /// <summary>
            /// getOutStart is set while the get-out coroutine is waiting. getOutComplete is set
            /// once the character is out and may fire. Update starts a new get-out only when both
            /// are false.
            /// </summary>
            bool getOutStart;
           [HideInInspector] public bool getOutComplete;
            /// <summary>
            /// This is the number of seconds between starting the get-out animation and being
            /// allowed to shoot.
            /// </summary>
            const int GetOutDelayTime = 2;
            AudioSource audioSource;
            public Animator animator;
            /// <summary>
            /// Update replaces this every updateTargetRate seconds, so a target assigned in the
            /// inspector lasts only until the first refresh.
            /// </summary>
            [SerializeField] Health target;
            [SerializeField] Transform gunRoot;
            GameObject HandGunMesh;
            float reloadTimeStart;
            float lastFireTime;
            float getInTime;
            float lastUpdateTargetTime;
            [SerializeField] GameObject vfxGunShot;
            [Space(5)] float DamageOfGunhit;
            public UnityAction GetInAction;
            public UnityAction GetOutAction;


            DatabaseManager.GunsDataClass.GunDataClass gun;
            /// <summary>
            /// Sets how long the muzzle flash stays visible. A handgun uses the fixed 0.3 s of
            /// alarmDelay, and a machine gun uses its fire interval.
            /// </summary>
            float vfxGunShotShowTime
            {
                get
                {
                    if (HandgunType)
                    {
                        return alarmDelay;
                    }
                    else
                    {
                        return gun.Rate.Now.value;

                    }
                }
            }
            [SerializeField]
            AudioClip[] sfxReload;
            public GameObject CharacterArash;
            public GameObject CharacterFarhad;
            /// <summary>
            /// The fire interval decides the weapon style. For example, a Rate of 0.5 s counts as a
            /// handgun, and 0.1 s counts as a machine gun.
            /// </summary>
            bool HandgunType
            {
                get { return gun.Rate.Now.value >= 0.2f; }
            }



            /// <summary>
            /// This is true when no renderer was found on the target or the target's renderer is
            /// visible to any camera.
            /// </summary>
            bool CheckVisiblity
            {
                get { return !mr || mr.isVisible; }
            }

            #region init
            /// <summary>
            /// This is the fixed local pose for each new gun mesh under gunRoot.
            /// </summary>
            Vector3 gunRootLocalPos = new Vector3(-0.2f, 0.06f, 0.035f);
            Vector3 gunRootLocalRot = new Vector3(0, 0, 90);

            /// <summary>
            /// On calls this every time the car is activated. It reloads the current gun from the
            /// database and resets the get-out and muzzle-flash state.
            /// </summary>
            public void Init()
            {
                lastUpdateTargetTime = Time.time;
                gun = DatabaseManager.Instance.GunsData.Now;
                // The previous gun model is destroyed before a new one is created, so repeated On
                // calls do not stack gun meshes.
                if (HandGunMesh)
                {
                    UnityEngine.Object.Destroy(HandGunMesh);
                }
                HandGunMesh = UnityEngine.Object.Instantiate(
                   gun.PrefabMesh
                   , gunRoot);
                HandGunMesh.transform.localPosition = gunRootLocalPos;
                HandGunMesh.transform.localEulerAngles = gunRootLocalRot;
                // The animator is taken from the visual mesh, which replaces the one Init assigned
                // from the car root.
                animator = VehicleCarPlayerManager.Instance.vehicleMesh.GetComponent<Animator>();
                PlayerManager.CharacterData.getOutComplete = false;
                PlayerManager.CharacterData.getOutStart = false;
                // This assumes the singleton Instance is this same manager, because the audio
                // source is looked up on the Instance rather than on PlayerManager.
                audioSource = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.AddOrGetComponent<AudioSource>();
                shootingState = false;
                shootingTimer = 0;

            }
            #endregion

            #region aim

            bool shootingState;
            float shootingTimer;
            float distanceToTarget;
            [SerializeField]
            float updateTargetRate = 0.1f;

            /// <summary>
            /// Nothing runs until the manager's allowUsingGun is true, including the muzzle-flash
            /// countdown.
            /// </summary>
            public void Update()
            {
                if (!VehicleCarPlayerManager.Instance.allowUsingGun)
                {
                    return;
                }

                // The muzzle flash flickers in scale until its timer runs out. The timer uses
                // unscaled time, so the flash ends on schedule even when the game is slowed.
                if (shootingState)
                {
                    if (shootingTimer > 0)
                    {
                        vfxGunShot.transform.localScale = UnityEngine.Random.Range(1, 1.5f) * Vector3.one;
                        shootingTimer -= Time.unscaledDeltaTime;
                    }
                    else
                    {
                        shootingState = false;
                        vfxGunShot.SetActive(false);
                    }
                }


                // Targets are refreshed every updateTargetRate seconds. LevelManager's nearest
                // target is used first, then FreeRideManager's dynamic target. If neither manager
                // exists, the old target is kept.
                if (lastUpdateTargetTime + updateTargetRate < Time.time)
                {
                    if (LevelManager.Instance)
                    {
                        target = LevelManager.Instance.TargetData.GetNearTargetHealth(PlayerManager.transform.position);
                    }
                    else if (FreeRideManager.Instance)
                    {
                        target = FreeRideManager.Instance.DynamicTarget;
                    }

                    if (target)
                    {
                        // The renderer is cached for CheckVisiblity. With no target, the renderer
                        // from the previous target remains.
                        mr = target.GetComponentInChildren<MeshRenderer>();
                    }

                    lastUpdateTargetTime = Time.time;
                }

                
                // Without a target, or while reloading, the character climbs back in if it is out.
                if (target == null || reloadTimeStart + gun.ReloadTime.Now.value > Time.time)
                {
                    if (getOutComplete)
                        DoGetIn();
                    return;
                }

                distanceToTarget = Vector3.Distance(PlayerManager.transform.position, target.transform.position);
                // The target must be within the gun's range, no closer than the global minimum
                // fire range, and visible. Otherwise the character climbs back in.
                if (gun.Range.Now.value < distanceToTarget || DatabaseManager.Instance.GunsData.MinFireRange > distanceToTarget || !CheckVisiblity)
                {
                    if (getOutComplete)
                        DoGetIn();
                    return;
               }
                //try get out
                if (!getOutComplete && !getOutStart)
                {
                    // A new get-out is started only if none is running or complete. Firing waits
                    // on later frames until getOutCompleted finishes.
                    DoGetOut();
                    return;
                }



                if (target != null && target.currentHealth > 0)
                {

                    if (UnityEngine.Camera.main == null)
                    {
                        DamageOfGunhit=0;
                    }
                    else
                    {
                        // The HUD's Fire receives the target's position on the canvas and returns
                        // the damage to deal. Without a main camera, no shot is fired.
                        DamageOfGunhit =UI.MonoBehaviourUI<UI.VehicleControlHUDController>.Instance.Fire(UnityEngine.Camera.main.WorldToCanvasPoint(target.transform.position, MonoBehaviourSingletonEnable<UI.BaseController>.Instance.canvasRectTransform));
                    }

                    // Shoot checks getOutComplete itself as well, so the check here is a second
                    // guard.
                    if (DamageOfGunhit > 0)
                    {
                        if (getOutComplete)
                            Shoot(DamageOfGunhit);
                    }

                }
            }


            /// <summary>
            ///  we Don't Worry About The Range 
            /// </summary>
            public bool Shoot(float Damage)
            {
                // The fire interval limits the rate. For example, with Rate 0.5, shots come at
                // most every half second, however often Update calls this method.
                if (!getOutComplete || lastFireTime + gun.Rate.Now.value > Time.time)
                {
                    return false;
                }

                // An empty clip starts a reload instead of shooting. The character climbs in, and
                // Update then waits ReloadTime before trying again.
                if (fireCount >= gun.Clipsize.Now.value)
                {
                    DoGetIn();
                    reloadTimeStart = Time.time;
                    audioSource.PlayOneShot(sfxReload[UnityEngine.Random.Range(0, sfxReload.Length)]);
                    fireCount = 0;
                    return false;
                }

                lastFireTime = Time.time;
                // The base damage is scaled by gun power, by a random percentage from 50 +
                // FarhadXP/2 up to 100, and by 1.5 minus a hundredth of the target's basePower.
                // For example, damage 1, power 20, a roll of 80 and basePower 50 gives 1 × 20 ×
                // 0.8 × 1.0 = 16.
                Damage = Damage * gun.Power.Now.value * UnityEngine.Random.Range(50 + DatabaseManager.Instance.CurrencyData.FarhadXP / 2, 100) / 100f * (1.5f - target.basePower / 100f);
                target.GunShootHit(Damage);
                if (HandgunType)
                {
                    animator.SetTrigger(HandgunFireState);

                }
                else
                {
                    animator.SetTrigger(MachinegunFireState);
                }
                ++fireCount;
                UI.MonoBehaviourUI<UI.VehicleControlHUDController>.Instance.SetBulletCount(gun.Clipsize.Now.value - fireCount);
                shootingTimer = vfxGunShotShowTime; shootingState = true;
                vfxGunShot.SetActive(true);
                // Machine-gun shots play their clip only when nothing is already playing, so rapid
                // fire does not stack sounds. Every handgun shot plays its clip.
                if (!HandgunType)
                {

                    if (!audioSource.isPlaying)
                    {
                        audioSource.PlayOneShot(gun.ShotClip);

                    }
                }
                else
                {
                    audioSource.PlayOneShot(gun.ShotClip);
                }

                // In free-ride mission mode, the first shot fired before the mission has started
                // starts it and shows its popups.
                if (FreeRideManager.Instance && FreeRideManager.Instance.GetFreerideMode == FreeRideManager.FreerideMode.Mission && !FreeRideManager.Instance.mission.started)
                {

                    FreeRideManager.Instance.mission.StartMission();
                    FreeRideManager.Instance.mission.AcceptMissionPopUp();
                    UI.MonoBehaviourMinimalUI<UI.PopUpInfoController>.Instance.StartMissionWithGun();

                  
                }
                return true;
            }
            private MeshRenderer mr;
            private int fireCount;
            #endregion

            #region Get In Out

            /// <summary>
            /// Firing stops at once because getOutComplete is cleared. The time recorded here lets
            /// DoGetOut decide whether the clip has been refilled.
            /// </summary>
            void DoGetIn()
            {
                getOutComplete = false;
                if (HandgunType)
                {
                    animator.Play(HandgunGetInState);

                }
                else
                {
                    animator.Play(MachinegunGetInState);
                }
                getInTime = Time.time;
                audioSource.Stop();
                UI.MonoBehaviourUI<UI.VehicleControlHUDController>.Instance.ChangeStateAim(false);
            }

            /// <summary>
            /// This plays the get-out animation and starts the delay coroutine on the manager.
            /// Leftover fire triggers are cleared so that no old shot plays after the character is
            /// out.
            /// </summary>
            void DoGetOut()
            {
                getOutStart = true;
                if (HandgunType)
                {
                    animator.Play(HandgunGetOutState);
                }
                else
                {
                    animator.Play(MachinegunGetOutState);
                }
                PlayerManager.charactergetOutCompleted();
                animator.ResetTrigger(HandgunFireState);
                animator.ResetTrigger(MachinegunFireState);
                // The clip is refilled only if more than ReloadTime has passed since the last
                // get-in. For example, with a 3 s reload and a get-in 5 s ago, fireCount is reset.
                if (getInTime + gun.ReloadTime.Now.value < Time.time)
                {
                    fireCount = 0;
                }

                UI.MonoBehaviourUI<UI.VehicleControlHUDController>.Instance.ChangeStateAim(true);
                UI.MonoBehaviourUI<UI.VehicleControlHUDController>.Instance.SetBulletCount(gun.Clipsize.Now.value - fireCount);

            }

            /// <summary>
            /// After GetOutDelayTime seconds, the character counts as fully out and the get-out
            /// flag is cleared. Update then lets Shoot fire.
            /// </summary>
            public IEnumerator getOutCompleted()
            {
                yield return new WaitForSeconds(GetOutDelayTime);
                PlayerManager.CharacterData.getOutComplete = true;
                PlayerManager.CharacterData.getOutStart = false;
            }
            #endregion
            #region Destrory Funcs

            /// <summary>
            /// Awake calls this to give the character data its owning manager, which Init and
            /// Update use for transforms and coroutines.
            /// </summary>
            public void thisManager(VehicleCarPlayerManager PM)
            {
                PlayerManager = PM;
            }
            #endregion
        }

    }
}
