/*
 * Drives an AI enemy car, or a colleague car trailing it, by turning path points and raycast
 * sensor hits into a smoothed steering vector that SteerVector returns. Each frame Update keeps a
 * separate target transform on the current path point: MoveToNextPath advances it once the car is
 * within pathMeetRadius, and SetPath rebuilds the path from the nearest traffic lane when the
 * target is farther than maxDistanceResetPath. GetSteer blends the pull toward the target with
 * SteeringBehaviours, which also runs a stuck/reverse state machine. Every refreshTime seconds the
 * distance to the player sets maxSpeed through the zone thresholds. A non-colleague drops
 * breadcrumb positions into lastPosList, and colleagues walk along those breadcrumbs through
 * ColleagueGetPos.
 */
using System.Collections;
using System.Collections.Generic;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.Core.Pool;
using UnityEngine;

namespace PolicePatrol2
{
    public class EnemyAIController : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Start sets this to true only on the colleague branch.
        /// </summary>
        public bool Started;

        /// <summary>
        /// Only gates a play-mode gizmo sphere on the first lane point of spawnRoadPack, and only
        /// in Dynamic mode.
        /// </summary>
        [SerializeField] bool TestMode;
        /// <summary>
        /// Start forces this to false, so the debug rays and zone spheres show only if it is
        /// switched back on during play.
        /// </summary>
        public bool showDebugRays = true;
        /// <summary>
        /// Rebuilt on every SteeringBehaviours call from forward plus the current steer, then built
        /// up per sensor hit; it is also the value that call returns.
        /// </summary>
        private Vector3 lastSteerVect = Vector3.zero;
        /// <summary>
        /// Divisor on the path-following pull. It is 1 when nothing is sensed and grows as 1 +
        /// traffic term + obstacle term, so sensor hits weaken the pull toward the target.
        /// </summary>
        private float rayHitEffect = 1;

        [Separator("Path Finding")]
        public LevelManager.PathFindingType pathFindingType = LevelManager.PathFindingType.Dynamic;
        private RoadPackController spawnRoadPack;
        [HideInInspector] public Transform target;
        /// <summary>
        /// The car counts as having reached the target within this distance. MoveToNextPath drops
        /// it to 5 near a critical point and to connectorPathMeetRadius on connectors, then puts it
        /// back to defaultPathMeetRadius.
        /// </summary>
        public float pathMeetRadius = 50f;
        /// <summary>
        /// If the target is farther than this, Update calls SetPath to rebuild from the nearest
        /// lane. This happens in Static mode too.
        /// </summary>
        public float maxDistanceResetPath = 100f;
        /// <summary>
        /// Start overwrites this with the inspector's pathMeetRadius, so the 50 here only matters
        /// before Start runs.
        /// </summary>
        private float defaultPathMeetRadius = 50;
        private float connectorPathMeetRadius = 30f;
        private float roadWidth = 25f;
        /// <summary>
        /// In Dynamic mode, records whether allPath currently holds a lane (true) or a connector
        /// (false). MoveToNextPath flips it each time a segment runs out.
        /// </summary>
        private bool isLane = true;
        public EnemyPathController enemyPath;
        public Vector3[] allPath;
        /// <summary>
        /// Each point is used once: it is removed as soon as a target point lands within 8 units of
        /// it.
        /// </summary>
        public List<Vector3> criticalPoints;
        /// <summary>
        /// While set, Update caps maxSpeed at 30 every frame, overriding the zone speeds.
        /// </summary>
        private bool criticalPointState;
        private int currentPath;
        private float defaultSeperationDistance;
        private TSMainManager trafficManager;
        private TSPoints tempPoint;
        private float tempDistance;
        private Vector3 tempPointPos;
        /// <summary>
        /// nearestLane is the lane being followed; MoveToNextPath replaces it with the connector's
        /// nextLane. nearestLanePoint is only the starting index that SetPath chose.
        /// </summary>
        private int nearestLane;
        private int nearestLanePoint;
        private float nearestDistance;
        /// <summary>
        /// Chosen when entering a connector and read again on the next switch to find the lane that
        /// follows it.
        /// </summary>
        private int selectedConnector;

        /// <summary>
        /// Weights for the steering blend. pathFollowing scales the pull toward the target (scaled
        /// again by the speed ratio in GetSteer); avoidTraffic and avoidObstacle scale the two
        /// terms of rayHitEffect.
        /// </summary>
        [System.Serializable]
        public class WeightsClass
        {
            public float pathFollowing;
            public float avoidTraffic;
            public float avoidObstacle;

            WeightsClass()
            {
                avoidTraffic = 1f;
                avoidObstacle = 1f;
                pathFollowing = 3f;
            }
        }
        public WeightsClass weights;

        /// <summary>
        /// Sensor ray length is (detectionLength + speed * velocitySensorMultiplier) * sensor
        /// localScale.z * lastReverseCount. For example 8 + 40 * 0.25 = 18 units at scale 1 and
        /// count 1. Hits farther than maximumContainmentDistance still count as hits but add no
        /// avoidance vector.
        /// </summary>
        [System.Serializable]
        public class LimitAndInfluence
        {
            public float maximumContainmentDistance = 50f;
            public float detectionLength = 8f;
            public float velocitySensorMultiplier = 0.25f;

            LimitAndInfluence()
            {

            }
        }
        public LimitAndInfluence limitersAndInfluencers;

        /// <summary>
        /// State for the stuck/reverse cycle in SteeringBehaviours. It goes forward, then reverses
        /// after a stall, then has a cooldown (justReverseFinished), then goes forward again.
        /// forceForward, set by ReverseCheck, lets a reverse end early.
        /// </summary>
        [System.Serializable]
        public class ReversingVariables
        {
            [HideInInspector] public float reverseTimeOutCounter;
            [HideInInspector] public bool reversing;
            [HideInInspector] public bool justReverseFinished;
            [HideInInspector] public bool justForwardFinished;
            [HideInInspector] public bool forceForward;
            [HideInInspector] public bool forceBackward;
            /// <summary>
            /// At or below this speed, the stall timer runs; once it passes reverseTimeOutIn
            /// seconds, reversing starts.
            /// </summary>
            public float minVelocityForReverseTimeOut = 0.25f;
            public float reverseTimeOutIn = 0.25f;
            public float reversingRayLength = 4f;
            [HideInInspector] public Vector3 lastReversePos = Vector3.zero;
            /// <summary>
            /// Ranges from 1 to 4. It goes up by one when a new reverse starts within 10 units of
            /// the last one and resets to 1 otherwise. It lengthens the sensor rays, the front
            /// probe in ReverseCheck and the longest reverse time.
            /// </summary>
            [HideInInspector] public int lastReverseCount = 1;

            public ReversingVariables() { }
        }
        public ReversingVariables reverseControl;

        /// <summary>
        /// Traffic avoidance is scaled by (1 - value), and the same value is applied as a yaw
        /// torque to the traffic car that was hit.
        /// </summary>
        [Tooltip("0: change way - 1: keep straight and do not change way"), Range(0, 1f)]
        public float wildnessEfficiency = 0f;

        public Transform[] sensors;
        Vector3 steerVector;
        Vector3 lerpsteerVector;
        bool didHit = false;
        public LayerMask useSensorsOn;
        public LayerMask obstacleSensorsOn;
        EnemyAIController[] allAgents;

        /// <summary>
        /// Base speed for the zone rules: maxSpeed is set to fractions or multiples of it. It only
        /// grows while IncrementallySpeed is on.
        /// </summary>
        float defaultMaxSpeed;
        float distanceToPlayer;

        /// <summary>
        /// Distance bands around the player. Beyond escapeZone the car slows to escapeSpeedPercent.
        /// Beyond seenZone it drops to seenSpeedPercent after seenZoneDelayTime. Inside seenZone it
        /// drives at full defaultMaxSpeed.
        /// </summary>
        [System.Serializable]
        public class EscapeZone
        {
            [HideInInspector] public float lastRefresh;
            public float seenZone = 200f;
            [HideInInspector] public bool isOutofZone;
            [HideInInspector] public bool isOutofSeenZone;
            [Range(0, 1f)]
            public float seenSpeedPercent = 0.75f;
            public float escapeZone = 300f;
            [Range(0, 1f)]
            public float escapeSpeedPercent = 0.25f;
            public float refreshTime = 2f;
            /// <summary>
            /// Counts down only while out of the seen zone, so the car keeps its current speed for
            /// seenZoneDelayTime before slowing down.
            /// </summary>
            [HideInInspector] public float tempCountDown;
            public float seenZoneDelayTime = 2f;

            public EscapeZone() { }
        }

        public EscapeZone zones;
        public EnemyCarController carController;
        public LevelManager.TargetDataClass.TargetClass targetClassRef;
        private Transform playerTr;
        bool initialized;
        RaycastHit hitResult;

        Rigidbody rigBody;
        /// <summary>
        /// Start sets currentOnAirDelay to delayTimeOnAir, so a car airborne from the start
        /// triggers CheckGrounding on its first frame. Once grounded, the timer resets to 0 and a
        /// full 3 seconds in the air is needed.
        /// </summary>
        bool isOnAir;
        float delayTimeOnAir = 3f;
        float currentOnAirDelay;

        [Separator("Locator")]
        public GameObject Locator;
        public bool hideLocatorAtStart;

        public AudioSource hornAudioPlayer;
        /// <summary>
        /// Makes SeenCount go up once per entry into the seen zone. It is cleared only when the car
        /// goes past the escape zone.
        /// </summary>
        private bool zoneTrigger;

        [Separator("Colleague")]
        public bool Colleague;
        private float colleagueUpdatePosTimer;
        public LevelManager.EnemyPathFindingStruct colleagueTargetPath;
        public PoliceSirenController colleageSiren;
        /// <summary>
        /// Breadcrumb trail kept by the leading enemy. Each entry's index is the list count when it
        /// was added, and colleagues pass that index back to get the next crumb.
        /// </summary>
        public List<LevelManager.EnemyPathFindingStruct> lastPosList = new List<LevelManager.EnemyPathFindingStruct>();

        private float pathFollowingWeight;
        private float avoidTrafficWeight;
        private float avoidObstacleWeight;

        private bool levelMode;
        private bool freeRideMode;
        private LevelManager currentLevel;
        private FreeRideManager currentFreeRide;

        private Vector3 velocity => carController.m_Rigidbody.velocity;

        /// <summary>
        /// Length of the forward traffic-alarm rays. For example trafficPassEfficiency 0.5 gives
        /// 100 units.
        /// </summary>
        private float distanceEffect => 200f * trafficPassEfficiency;

        #endregion

        /// <summary>
        /// Order matters here: target and carController must exist before the path setup and before
        /// MoveToNextPath. defaultMaxSpeed is read before maxSpeed is lowered to the seen-zone
        /// speed.
        /// </summary>
        private void Start()
        {
            rigBody = GetComponent<Rigidbody>();
            // ResetMass restores this value after traffic collisions.
            defaultMass = rigBody.mass;

            // If a LevelManager exists, level mode wins and free-ride mode is not checked.
            if (LevelManager.Instance)
            {
                levelMode = true;
                currentLevel = LevelManager.Instance;
            }
            else if (MonoBehaviourSinglton<FreeRideManager>.Instance)
            {
                freeRideMode = true;
                currentFreeRide = MonoBehaviourSinglton<FreeRideManager>.Instance;
            }

            if (!hornAudioPlayer)
            {
                hornAudioPlayer = GetComponent<AudioSource>();
            }

            defaultPathMeetRadius = pathMeetRadius;

            // The target is a separate scene object, so it can move along the path on its own.
            // OnDestroy removes it together with this agent.
            target = new GameObject("PathFinder " + name).transform;
            carController = GetComponent<EnemyCarController>();
            playerTr = VehicleCarPlayerManager.Instance.transform;
            currentPath = 0;

            if (!Colleague)
            {
                // Static mode expects enemyPath to be assigned already, in the inspector or
                // through SetAgentPath. Dynamic mode builds allPath from the traffic lanes.
                switch (pathFindingType)
                {
                    case LevelManager.PathFindingType.Static:
                        allPath = enemyPath.GetPath();
                        criticalPoints = enemyPath.GetCritacalPoints();
                        break;
                    case LevelManager.PathFindingType.Dynamic:
                        SetPath();
                        break;
                    default:
                        break;
                }

                // With an empty path, the target is parked 10 units ahead so the car still has a
                // direction.
                if (allPath.Length != 0)
                {
                    target.position = allPath[0];
                }
                else
                {
                    target.position = transform.position + transform.forward * 10f;
                }
            }
            else
            {
                // A colleague spawns on the leader's breadcrumb trail (seven crumbs back when
                // there are enough), faces the leader, and copies the leader's speed clamped to
                // 60–90. For example, a leader at 120 gives 90 and a leader at 40 gives 60.
                Started = true;

                if (levelMode)
                {
                    colleagueTargetPath = currentLevel.TargetData.GetTargetEnemy().ColleagueGetStartPos();

                    transform.position = colleagueTargetPath.pos;
                    currentLevel.TargetData.GetTargetEnemy().GetStartRot(transform);

                    carController.defaultStartSpeed = Mathf.Clamp(currentLevel.TargetData.GetTargetEnemy().carController.currentSpeed, 60, 90);
                }
                else
                {
                    colleagueTargetPath = currentFreeRide.mission.enemyAI.ColleagueGetStartPos();

                    transform.position = colleagueTargetPath.pos;
                    currentFreeRide.mission.enemyAI.GetStartRot(transform);

                    carController.defaultStartSpeed = Mathf.Clamp(currentFreeRide.mission.enemyAI.carController.currentSpeed, 60, 90);
                }

                target.position = colleagueTargetPath.pos;
                // For a colleague this only picks a breadcrumb once the level or mission has
                // started; otherwise the target stays on the spawn position.
                MoveToNextPath();

                if (colleageSiren)
                {
                    colleageSiren.ChangeState();
                }
            }

            defaultMaxSpeed = carController.maxSpeed;
            initMaxTorqe = carController.maxTorque;
            // The car starts at the seen-zone speed. For example, maxSpeed 200 with
            // seenSpeedPercent 0.75 starts at 150, until the first zone refresh decides otherwise.
            carController.maxSpeed = defaultMaxSpeed * zones.seenSpeedPercent;
            currentOnAirDelay = delayTimeOnAir;
            // Update does nothing until GetInitialized sees the target and sets initialized.
            StartCoroutine(GetInitialized());
            StartCoroutine(AlarmToTraffics());
            if (hideLocatorAtStart)
            {
                if (Locator)
                {
                    Locator.SetActive(false);
                }
            }

            showDebugRays = false;
        }

        private void OnDestroy()
        {
            if (target)
            {
                Destroy(target.gameObject);
            }
        }


        

        #region Colleague

        /// <summary>
        /// Adds the current position as a crumb unless it is within 2 units of the last one, so a
        /// stopped car does not flood the list.
        /// </summary>
        public void ColleagueUpdatePos()
        {
            if (lastPosList.Count > 0 && Vector3.Distance(lastPosList[lastPosList.Count - 1].pos, transform.position) < 2)
            {
                return;
            }

            LevelManager.EnemyPathFindingStruct posData = new LevelManager.EnemyPathFindingStruct();
            posData.pos = transform.position;
            posData.index = lastPosList.Count;
            lastPosList.Add(posData);
        }

        /// <summary>
        /// Drops the oldest crumb. An empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public void ColleagueRemoved()
        {
            lastPosList.RemoveAt(0);
        }

        /// <summary>
        /// With reset &gt; 0, the index is Count - reset; for example Count 20 and reset 15 gives
        /// index 5, so the list needs at least reset entries. Otherwise the index is Count - 7 when
        /// there are more than 6 crumbs (Count 10 gives 3), else 0.
        /// </summary>
        public LevelManager.EnemyPathFindingStruct ColleagueGetStartPos(int reset = -1)
        {
            return lastPosList[reset > 0 ? (lastPosList.Count - reset) : lastPosList.Count > 6 ? lastPosList.Count - 7 : 0];
        }

        /// <summary>
        /// Puts a fallen or lost colleague back 15 crumbs behind the leader. It faces the leader,
        /// restores its start speed converted by SpeedFactor, and picks the next crumb.
        /// </summary>
        public void ResetColleague()
        {
            if (levelMode)
            {
                colleagueTargetPath = currentLevel.TargetData.GetTargetEnemy().ColleagueGetStartPos(15);

                transform.position = colleagueTargetPath.pos;
                currentLevel.TargetData.GetTargetEnemy().GetStartRot(transform);
            }
            else
            {
                colleagueTargetPath = currentFreeRide.mission.enemyAI.ColleagueGetStartPos(15);

                transform.position = colleagueTargetPath.pos;
                currentFreeRide.mission.enemyAI.GetStartRot(transform);
            }

            carController.SetSpeed(carController.defaultStartSpeed / EnemyCarController.SpeedFactor);
            MoveToNextPath();
        }

        /// <summary>
        /// Turns the given car to look at this agent, keeping only yaw so it is not pitched or
        /// rolled.
        /// </summary>
        public void GetStartRot(Transform collegue)
        {
            collegue.LookAt(transform.position);
            collegue.eulerAngles = new Vector3(0, collegue.eulerAngles.y, 0);
        }

        /// <summary>
        /// Starts one crumb past the colleague's current index. If the trail is not that long yet,
        /// it records the leader's position so a newer crumb may exist. Otherwise it skips crumbs
        /// that are farther from the leader than the colleague is, because those lie behind it. For
        /// example, with the colleague 30 from the leader and crumbs at 50 and then 25, it returns
        /// the 25 crumb. The index is clamped to the last crumb.
        /// </summary>
        public LevelManager.EnemyPathFindingStruct ColleagueGetPos(Vector3 currentColleaguePOS, int id)
        {
            id++;

            if (lastPosList.Count <= id)
            {
                ColleagueUpdatePos();
            }
            else
            {
                while (lastPosList.Count > id && Vector3.Distance(currentColleaguePOS, transform.position) < Vector3.Distance(lastPosList[id].pos, transform.position))
                {
                    id++;
                }
            }

            return lastPosList[id > lastPosList.Count - 1 ? lastPosList.Count - 1 : id];
        }

        /// <summary>
        /// True when the colleague is already closer to the leader than its target crumb, meaning
        /// it has passed the crumb and should move on. Always false when ColleagueManager reports
        /// no colleague.
        /// </summary>
        public bool CheckColleagueTargetPos(Vector3 currentColleaguePOS, int index)
        {
            if (ColleagueManager.isExistCollegue)
            {
                if (Vector3.Distance(currentColleaguePOS, transform.position) < Vector3.Distance(lastPosList[index > lastPosList.Count - 1 ? lastPosList.Count - 1 : index].pos, transform.position))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion


        /// <summary>
        /// Steering runs every frame. The zone block returns early on some refresh frames, so on
        /// those frames path advance, breadcrumbs, the guardrail check and the flying check are
        /// skipped.
        /// </summary>
        private void Update()
        {
            if (!target || !initialized)
            {
                return;
            }

            // After SpeedUpAfteDeadline, base speed grows by 0.25 per second and torque compounds
            // by 0.5% of itself per second, capped at twice the starting torque. For example,
            // torque 1000 grows by about 5 in the first second.
            if (IncrementallySpeed)
            {
                defaultMaxSpeed += Time.deltaTime / 4f;
                carController.maxTorque += Time.deltaTime * (carController.maxTorque / 200f);
                carController.maxTorque = Mathf.Clamp(carController.maxTorque, 0f, initMaxTorqe * 2);
            }

            // Counts time in the air; past delayTimeOnAir, each airborne frame nudges the car with
            // CheckGrounding.
            if (!carController.GetGround())
            {
                currentOnAirDelay += Time.deltaTime;
                isOnAir = true;
                if (currentOnAirDelay > delayTimeOnAir)
                {
                    CheckGrounding();
                }
            }
            else
            {
                currentOnAirDelay = 0f;
                isOnAir = false;
            }

            GetSteer();
            if (zones.isOutofSeenZone && zones.tempCountDown > 0)
            {
                zones.tempCountDown -= Time.deltaTime;
            }
            // Zone rules run only every refreshTime seconds, so speed changes in steps rather than
            // every frame.
            if (zones.lastRefresh + zones.refreshTime < Time.time)
            {
                zones.lastRefresh = Time.time;
                distanceToPlayer = Vector3.Distance(transform.position, playerTr.position);

                //check colleagues speed
                if (Colleague)
                {
                    float defaultDist = 250;
                    // A colleague speeds up with distance to the leader: maxSpeed = base *
                    // clamp(dist / 250, 1, 2). For example, 400 units away gives 1.6x. When
                    // neither mode is active, the distance to its own target is used.
                    Vector3 colTarget = levelMode ? currentLevel.TargetData.GetTargetEnemy().transform.position : freeRideMode ? currentFreeRide.mission.enemyAI.transform.position : target.position;
                    float currentDist = Vector3.Distance(transform.position, colTarget);

                    carController.maxSpeed = defaultMaxSpeed * Mathf.Clamp(currentDist / defaultDist, 1f, 2f);

                    return;
                }

                //chech out of zone
                if (distanceToPlayer > zones.escapeZone && !Colleague)
                {
                    if (!IncrementallySpeed)
                    {
                        carController.maxSpeed = defaultMaxSpeed * zones.escapeSpeedPercent;
                    }
                    else
                    {
                        carController.maxSpeed = defaultMaxSpeed;
                    }

                    zones.isOutofZone = true;
                    zones.isOutofSeenZone = true;
                    zones.tempCountDown = zones.seenZoneDelayTime;
                    zoneTrigger = false;
                    return;
                }
                else
                {
                    zones.isOutofZone = false;
                }

                //chech out of seen zone
                if (distanceToPlayer > zones.seenZone && !Colleague)
                {
                    zones.isOutofSeenZone = true;
                    carController.initStop = false;
                    if (zones.tempCountDown <= 0)
                    {
                        if (!IncrementallySpeed)
                        {
                            carController.maxSpeed = defaultMaxSpeed * zones.seenSpeedPercent;
                        }
                        else
                        {
                            carController.maxSpeed = defaultMaxSpeed;
                        }
                        return;
                    }
                }
                else
                {
                    zones.isOutofSeenZone = false;
                    zones.tempCountDown = zones.seenZoneDelayTime;
                    carController.maxSpeed = defaultMaxSpeed;
                    carController.initStop = false;


                    if (currentLevel && !currentLevel.PursuitData.isPursuit)
                    {
                        currentLevel.allowColleague();
                    }
                    if (!zoneTrigger && targetClassRef != null)
                    {
                        targetClassRef.SeenCount++;
                        zoneTrigger = true;
                    }
                }
            }

            if (criticalPointState)
            {
                carController.maxSpeed = 30;
            }

            //chech target change need, use empty gameobject's distance for check
            float distance = Vector3.Distance(transform.position, target.position);
            if (distance > maxDistanceResetPath)
            {
                SetPath();
            }
            else if (distance <= pathMeetRadius)
            {
                MoveToNextPath();
            }
             
            //update collegues last path
            if (Time.time > colleagueUpdatePosTimer)
            {
                if (!Colleague)
                {
                    colleagueUpdatePosTimer = Time.time + Mathf.Clamp((int)(50 / carController.currentSpeed), 0.2f, 2f);
                    ColleagueUpdatePos();
                }

                else
                {
                    colleagueUpdatePosTimer = Time.time + alarmDelay;
                    if (levelMode)
                    {
                        if (currentLevel.TargetData.GetTargetEnemy().CheckColleagueTargetPos(transform.position, colleagueTargetPath.index))
                        {
                            MoveToNextPath();
                        }
                    }
                    else if (freeRideMode)
                    {
                        if (currentFreeRide.mission.enemyAI.CheckColleagueTargetPos(transform.position, colleagueTargetPath.index))
                        {
                            MoveToNextPath();
                        }
                    }
                }
            }

            // Every sixth frame, when slower than half of maxSpeed and in Dynamic mode, it checks
            // whether an obstacle blocks the straight line to the target.
            if ((Time.frameCount % 6) == 0 && carController.currentSpeed < carController.maxSpeed / 2 && pathFindingType == LevelManager.PathFindingType.Dynamic)
            {
                RayCheckGaurdRailMiddle();
            }

            checkFlying();

            if (Colleague)
            {
                // A colleague that falls below y = -12 is put back onto the leader's trail.
                if (transform.position.y < -12f)
                {
                    ResetColleague();
                }
            }
        }


        #region On Steer Behaviour

        /// <summary>
        /// With initStop set, nothing is recomputed, so SteerVector keeps returning the last
        /// smoothed value.
        /// </summary>
        private void GetSteer()
        {
            if (carController.initStop)
            {
                return;
            }

            // The pull toward the target is weaker at low speed. For example, weight 3 at 40 of
            // 100 speed gives 3 * 0.5 = 1.5, since the ratio is clamped to 0.5–1.
            pathFollowingWeight = weights.pathFollowing * Mathf.Clamp(carController.currentSpeed / carController.maxSpeed, .5f, 1f);

            if (target)
            {
                steerVector = (target.position - transform.position).normalized;
                if (!reverseControl.forceForward)
                {
                    // A target more than 165° away is almost directly behind, so the car starts
                    // reversing instead of turning, unless a reverse is being forced to end.
                    if (Vector3.Angle(transform.forward, steerVector) > 165f)
                    {
                        reverseControl.reversing = true;
                        reverseControl.justForwardFinished = true;
                    }
                }
                // Sensor hits (rayHitEffect) and guardrail avoidance divide down the pull, so
                // avoidance takes over when something is close.
                steerVector *= pathFollowingWeight / rayHitEffect / avoidGaurdrail;


            }
            else
            {
                steerVector = transform.forward;
            }

            steerVector += SteeringBehaviours();

            // Smoothing rate is clamp(speed / 50, 2, 5) per second. For example, speed 150 gives
            // 3, so faster cars react more sharply.
            lerpsteerVector = Vector3.Lerp(lerpsteerVector, steerVector, Time.deltaTime * Mathf.Clamp((carController.currentSpeed / 50), 2f, 5f));

            if (showDebugRays)
            {
                Debug.DrawRay(transform.position, steerVector.normalized * 5f, Color.black);
            }
        }

        public Vector3 SteerVector()
        {
            return lerpsteerVector;
        }
        #endregion

        #region AI brains

        /// <summary>
        /// Draws each sensor at its base detection length scaled by its localScale.z, the target as
        /// a green sphere, and the zone radii when debug rays are on.
        /// </summary>
        private void OnDrawGizmos()
        {

            Gizmos.color = Color.red;
            if (sensors == null)
            {
                sensors = new Transform[0];
            }

            if (sensors.Length == 0)
            {
                return;
            }

            for (int i = 0; i < sensors.Length; i++)
            {
                if (sensors[i])
                {
                    Gizmos.DrawRay(sensors[i].position, sensors[i].forward * limitersAndInfluencers.detectionLength * sensors[i].localScale.z);
                }
            }

            if (target)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(target.position, 1f);
                Gizmos.color = Color.red;
            }

            if (showDebugRays)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(transform.position, zones.seenZone);
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(transform.position, zones.escapeZone);
            }

            if (Application.isPlaying)
            {
                if (pathFindingType == LevelManager.PathFindingType.Dynamic)
                {
                    Gizmos.color = Color.cyan;
                    if (TestMode)
                    {
                        Gizmos.DrawSphere(trafficManager.lanes[spawnRoadPack.lanesData[0].laneIndex].points[spawnRoadPack.lanesData[0].pointIndexes[0]].point, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Casts every sensor and builds a steering offset from the hits: traffic pushes sideways
        /// by angle and closeness, and other obstacles add to avoidObstacleWeight. It also updates
        /// rayHitEffect and didHit, and advances the reverse state machine. While reversing, it
        /// returns straight backward instead.
        /// </summary>
        private Vector3 SteeringBehaviours()
        {
            Vector3 _weightedCollisionVector = Vector3.zero;
            float angle = 0f;
            float sensorSteerAngle = 0f;
            lastSteerVect = (transform.forward + steerVector).normalized;
            // This local only tracks hits in this call; the field of the same name is set from the
            // result near the end.
            bool didHit = false;
            float distance = 0f;
            RaycastHit hit = new RaycastHit();
            float hitDistance = 0;
            float maxHitDistance = 0f;
            avoidTrafficWeight = 0;
            avoidObstacleWeight = 0;


            // Check if necessary object if is Hit and adapt the colllision vector to this 

            if (!reverseControl.reversing)
            {
                for (int i = 0; i < sensors.Length; i++)
                {
                    //adapt detection length due to sensors directions
                    distance = (limitersAndInfluencers.detectionLength + carController.currentSpeed * limitersAndInfluencers.velocitySensorMultiplier) * sensors[i].localScale.z * reverseControl.lastReverseCount;

                    sensorSteerAngle = Vector3.Angle(sensors[i].forward, lastSteerVect);
                    // Sensors pointing well away from the intended direction are shortened. For
                    // example, at 90° the length is divided by 4.5.
                    if (sensorSteerAngle > 45)
                    {
                        distance /= sensorSteerAngle / 20;
                    }

                    //if sensor notice us something
                    if (Physics.Raycast(new Ray(sensors[i].position, sensors[i].forward), out hit, distance, useSensorsOn))
                    {
                        // Colleagues ignore cars tagged Enemy so they do not swerve around the
                        // leader or each other.
                        if (Colleague && hit.collider.transform.root.tag == "Enemy")
                        {
                            continue;
                        }

                        didHit = true;
                        _weightedCollisionVector = Vector3.zero;
                        //gettingdistance for changing sensor weight
                        hitDistance = hit.distance;
                        // Keeps the farthest hit of this call; it sets the probe length for the
                        // sideways escape below.
                        maxHitDistance = maxHitDistance > hitDistance ? maxHitDistance : hitDistance;
                        if (hitDistance <= limitersAndInfluencers.maximumContainmentDistance)
                        {
                            //set main weight for avoiding obstacle
                            _weightedCollisionVector = hit.normal;
                            //if hittin' to other traffics
                            if (hit.collider.transform.root.tag == trafficTag)
                            {
                                Rigidbody trafficBody = hit.collider.transform.root.GetComponent<Rigidbody>();
                                // Scales traffic avoidance by how fast the gap closes relative to
                                // the car's own speed, clamped to 0–2, using the traffic body's
                                // velocity converted by SpeedFactor and weighted by its angle to
                                // the sensor.
                                float speedBasedFactor = Mathf.Clamp(Mathf.Abs(carController.currentSpeed + (trafficBody.velocity * EnemyCarController.SpeedFactor * Vector3.Angle(sensors[i].forward, trafficBody.velocity) / 180).magnitude) / carController.currentSpeed, 0, 2);
                                //find signed angle between center sensor and collectd vector
                                angle = Vector3.SignedAngle(sensors[i].forward, lastSteerVect, Vector3.up);
                                // The weight falls off with the cube of the angle between sensor
                                // and steering, and linearly with hit distance. For example, at
                                // 0°, a hit at half range and factor 1 gives 0.5; at 45° it gives
                                // 0.125 * 0.5 = 0.0625.
                                avoidTrafficWeight += Mathf.Pow((90 - Mathf.Abs(angle)) / 90, 3) * ((distance - hitDistance) / distance) * speedBasedFactor;

                                // Pushes sideways toward the side the steering already leans
                                // relative to this sensor: a positive signed angle around up means
                                // right.
                                _weightedCollisionVector = transform.right * (angle > 0 ? 1 : -1) * avoidTrafficWeight;
                                _weightedCollisionVector *= (1 - wildnessEfficiency);
                                trafficBody.AddTorque(Vector3.up * wildnessEfficiency);
                            }
                            //if hitting otherthings (like roadblock, object, other enemy or gaurdrail)
                            else
                            {
                                sensorSteerAngle = Vector3.Angle(sensors[i].forward, lastSteerVect);
                                // Closer obstacles weigh more, linearly. If the first sensor is
                                // almost aligned with the steering, the weight triples and the
                                // sideways direction comes from RayCheckStucked.
                                avoidObstacleWeight += (distance - hitDistance) / distance;
                                if (sensorSteerAngle < 5f && i == 0)
                                {
                                    avoidObstacleWeight += (distance - hitDistance) / distance * 2;
                                    _weightedCollisionVector = transform.right * RayCheckStucked((hitDistance + 4f)) * 2;
                                }
                            }

                            if (showDebugRays)
                            {
                                Debug.DrawRay(hit.point, _weightedCollisionVector * 2, Color.cyan);
                            }
                        }

                        angle = Vector3.SignedAngle(transform.forward, sensors[i].forward, transform.up);
                        // Each hitting sensor adds forward plus its avoidance vector, weighted by
                        // its localScale.z, so longer sensors influence the result more.
                        lastSteerVect += (transform.forward + _weightedCollisionVector) * sensors[i].localScale.z;

                        if (showDebugRays)
                        {
                            Debug.DrawLine(sensors[i].position, hit.point, Color.yellow);
                        }
                    }
                }
            }
            else
            {
                // While reversing, the returned offset points straight backward, and ReverseCheck
                // decides whether the reverse can end early.
                lastSteerVect = -transform.forward;
                ReverseCheck();
            }

            // For example, traffic weight 0.5 with maneuverEfficiency 0.5 and avoidTraffic 1 gives
            // 0.25, and obstacle weight 0.5 with avoidObstacle 1 and guardrail 1 gives 0.5, so
            // rayHitEffect = 1.75.
            rayHitEffect = 1f + (RayTrafficEffect() * weights.avoidTraffic) + (avoidObstacleWeight * weights.avoidObstacle / avoidGaurdrail);
            //same level non range problems
            if (avoidObstacleWeight > 1f || avoidTrafficWeight > 1f)
            {
                // If avoidance is strong but the summed steering still points almost straight
                // ahead (within 5°), it is replaced by a sideways move sized by how strong the
                // avoidance is.
                if (Vector3.Angle(transform.forward, lastSteerVect) < 5)
                {
                    lastSteerVect = transform.right * RayCheckStucked((maxHitDistance + 2f)) * (rayHitEffect - 1f);
                }
            }

            Vector3 fixedReturn = lastSteerVect;

            // The public flag is set whenever the returned vector is non-zero, not only when a
            // sensor hit.
            this.didHit = lastSteerVect == Vector3.zero ? didHit : true;


            //check reverse needing
            if (!reverseControl.reversing)
            {
                // A stall at or below minVelocityForReverseTimeOut for reverseTimeOutIn seconds
                // starts a reverse. A reverse started within 10 units of the previous one raises
                // lastReverseCount, capped at 4.
                if (carController.currentSpeed <= reverseControl.minVelocityForReverseTimeOut && !reverseControl.justReverseFinished)
                {
                    reverseControl.reverseTimeOutCounter += Time.deltaTime;
                    if (reverseControl.reverseTimeOutCounter >= reverseControl.reverseTimeOutIn)
                    {
                        reverseControl.reverseTimeOutCounter = 0;
                        reverseControl.reversing = true;
                        reverseControl.justForwardFinished = true;
                        if (Vector3.Distance(transform.position, reverseControl.lastReversePos) < 10f)
                        {
                            reverseControl.lastReverseCount = reverseControl.lastReverseCount < 4 ? reverseControl.lastReverseCount + 1 : reverseControl.lastReverseCount;
                        }
                        else
                        {
                            reverseControl.lastReverseCount = 1;
                        }
                        reverseControl.lastReversePos = transform.position;
                        return fixedReturn;
                    }
                }
                else if (reverseControl.justReverseFinished)
                {
                    reverseControl.reverseTimeOutCounter += Time.deltaTime;
                    if (carController.currentSignSpeed > 20 || reverseControl.reverseTimeOutCounter > reverseControl.reverseTimeOutIn * 4)
                    {
                        reverseControl.forceForward = false;
                        reverseControl.justReverseFinished = false;
                        reverseControl.reverseTimeOutCounter = 0;
                        return fixedReturn;
                    }
                }
            }
            else
            {
                reverseControl.reverseTimeOutCounter += Time.deltaTime;
                // A reverse ends when it was flagged to stop and the car is already backing faster
                // than 10 * count, or after 2 * count seconds; for example count 3 gives 6
                // seconds. The integer arithmetic gives exactly 2 * count.
                if (((reverseControl.forceForward && carController.currentSignSpeed < -10 * reverseControl.lastReverseCount) || reverseControl.reverseTimeOutCounter > 4 * reverseControl.lastReverseCount / 2))
                {
                    reverseControl.reverseTimeOutCounter = 0;
                    reverseControl.reversing = false;
                    reverseControl.justReverseFinished = true;
                }
            }
            return fixedReturn;
        }

        /// <summary>
        /// Probes four forward diagonals from the first sensor and returns a side factor for the
        /// first clear one. With direction -1, the order is shallow left (-0.5), shallow right
        /// (0.5), steep left (-1), steep right (1). It returns 0 when all are blocked. Callers
        /// multiply the result by transform.right.
        /// </summary>
        private float RayCheckStucked(float Length = 4f)
        {
            Vector3 pos = sensors[0].position;
            int direction = Random.value > 0.5f ? 1 : -1;
            direction = -1;
            if (!Physics.Raycast(pos, (transform.forward * 2 + transform.right * direction).normalized, Length, useSensorsOn))
            {
                if (showDebugRays)
                {
                    Debug.DrawRay(pos, (transform.forward * 2 + transform.right * direction).normalized * Length, Color.magenta);
                }
                return 0.5f * direction;
            }
            else if (!Physics.Raycast(pos, (transform.forward * 2 - transform.right * direction).normalized, Length, useSensorsOn))
            {
                return -0.5f * direction;
            }
            else if (!Physics.Raycast(pos, (transform.forward + transform.right * direction).normalized, Length, useSensorsOn))
            {
                return direction;
            }
            else if (!Physics.Raycast(pos, (transform.forward - transform.right * direction).normalized, Length, useSensorsOn))
            {
                return -1 * direction;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Alternates on each call between a rear probe and a front probe, so only one ray is cast
        /// per frame while reversing.
        /// </summary>
        private bool reverseCheckSwitch = false;
        private void ReverseCheck()
        {
            if (reverseCheckSwitch)
            {
                // Something close behind (within reversingRayLength) means the reverse should end.
                if (Physics.Raycast(transform.position, -transform.forward, reverseControl.reversingRayLength, useSensorsOn.value))
                {
                    reverseControl.forceForward = true;
                }
                reverseCheckSwitch = !reverseCheckSwitch;
                if (showDebugRays)
                {
                    Debug.DrawRay(transform.position, -transform.forward * reverseControl.reversingRayLength, Color.white);
                }
            }
            else
            {
                // A clear road ahead for detectionLength / 2 * count (4 units with the defaults)
                // also ends the reverse.
                if (!Physics.Raycast(transform.position, transform.forward, limitersAndInfluencers.detectionLength / 2 * reverseControl.lastReverseCount, useSensorsOn.value))
                {
                    reverseControl.forceForward = true;
                }
                reverseCheckSwitch = !reverseCheckSwitch;
                if (showDebugRays)
                {
                    Debug.DrawRay(transform.position, transform.forward * limitersAndInfluencers.detectionLength / 2 * reverseControl.lastReverseCount, Color.white);
                }
            }
        }

        bool avoidingGaruard;
        float avoidGaurdrail = 1f;
        float detectGaurdrailCounter = 0f;
        int delayUpdateCheckTarget = 5;
        /// <summary>
        /// Casts from the car to the target against obstacleSensorsOn. When blocked, it adds one
        /// frame's deltaTime per call, and once the counter is above zero it rebuilds the path and
        /// sets the counter to -1. Starting from 0, the first blocked call triggers at once. After
        /// that, at 60 fps with calls every 6 frames, about 60 blocked calls (about 6 seconds) are
        /// needed before the next rebuild. It returns true right after a rebuild.
        /// </summary>
        bool RayCheckGaurdRailMiddle()
        {
            int direction = 1;
            Vector3 targetDif = target.position - transform.position;
            RaycastHit hit;

            if (Physics.Raycast(this.transform.position, targetDif.normalized, out hit, targetDif.magnitude, obstacleSensorsOn))
            {
                if (!avoidingGaruard)
                {
                    detectGaurdrailCounter += Time.deltaTime;

                    if (detectGaurdrailCounter > 0f)
                    {
                        SetPath();
                        detectGaurdrailCounter = -1;
                        return true;
                    }
                }
            }
            else
            {
                // While the line to the target is clear, the counter sinks back toward -1 by the
                // same per-call step.
                if (detectGaurdrailCounter > -1f)
                {
                    detectGaurdrailCounter -= Time.deltaTime;
                }
            }

            if (avoidingGaruard)
            {
                detectGaurdrailCounter = Mathf.Clamp(detectGaurdrailCounter, 0, 1);

                detectGaurdrailCounter -= Time.deltaTime * 10f;

                if (detectGaurdrailCounter < 0)
                {
                    avoidGaurdrail = 1f;
                    detectGaurdrailCounter = 0;
                    avoidingGaruard = false;
                }
            }

            if (avoidingGaruard)
            {
                direction = Vector3.SignedAngle(transform.forward, target.position - transform.position, Vector3.up) > 0 ? 1 : -1;
                if (!Physics.Raycast(transform.position, transform.right * direction, 30f, useSensorsOn))
                {
                    detectGaurdrailCounter = Mathf.Clamp(detectGaurdrailCounter, 0, 0.2f);
                    detectGaurdrailCounter -= Time.deltaTime;

                    if (detectGaurdrailCounter < 0)
                    {
                        avoidGaurdrail = 1f;
                        detectGaurdrailCounter = 0;
                        avoidingGaruard = false;
                    }
                }

                if (showDebugRays)
                {
                    Debug.DrawRay(transform.position, this.transform.right * direction * 28, Color.red);
                }
            }



            if (avoidGaurdrail == 1f)
            {
                return false;
            }

            return true;
        }







        #endregion

        #region Helpers

        /// <summary>
        /// When airborne and rising faster than 3 units/s, pushes down in proportion to the upward
        /// speed. For example, vy 5 gives a downward force of 5000.
        /// </summary>
        private void checkFlying()
        {
            if (rigBody.velocity.y > 3 && isOnAir)
            {
                rigBody.AddForce(Vector3.down * 1000f * rigBody.velocity.y);
            }
        }

        /// <summary>
        /// After a long time in the air, nudges the body 2 units per second backward when nearly
        /// stopped (speed below 10), otherwise forward, to help it settle back onto the ground.
        /// </summary>
        private void CheckGrounding()
        {
            if (carController.currentSpeed < 10)
            {
                rigBody.MovePosition(transform.position - transform.forward * Time.deltaTime * 2);
            }
            else
            {
                rigBody.MovePosition(transform.position + transform.forward * Time.deltaTime * 2);
            }
        }

        /// <summary>
        /// A null argument leaves the current path controller unchanged.
        /// </summary>
        public void SetAgentPath(EnemyPathController enemyPath)
        {
            if (enemyPath)
            {
                this.enemyPath = enemyPath;
            }
        }

        /// <summary>
        /// A null argument leaves the current road pack unchanged.
        /// </summary>
        public void SetSpawnedRoadPack(RoadPackController roadPack)
        {
            if (roadPack)
            {
                spawnRoadPack = roadPack;
            }
        }
        #endregion

        #region Public Extentions
        public bool isReversing()
        {
            return reverseControl.reversing;
        }
        public bool SomethingDetected()
        {
            return didHit;
        }
        public float RayHitEffect()
        {
            return rayHitEffect;
        }
        /// <summary>
        /// Traffic avoidance weight scaled by maneuverEfficiency. This is the traffic term of
        /// rayHitEffect before the avoidTraffic weight.
        /// </summary>
        public float RayTrafficEffect()
        {
            return avoidTrafficWeight * maneuverEfficiency;
        }
        /// <summary>
        /// From now on Update raises base speed and torque every frame, and the zone rules stop
        /// lowering speed below the base.
        /// </summary>
        public void SpeedUpAfteDeadline()
        {
            IncrementallySpeed = true;
        }
        /// <summary>
        /// Disabling the component stops Update, so maxSpeed stays 0. Each colleague is told to
        /// pick its next target, and the locator is hidden.
        /// </summary>
        public void Death()
        {
            enabled = false;
            carController.maxSpeed = 0;
            if (ColleagueManager.Instance.colleagueCounter > 0)
            {
                for (int i = 0; i < ColleagueManager.Instance.colleagueCounter; i++)
                {
                    if (ColleagueManager.Instance.Colleague[i].GetComponent<EnemyAIController>())
                    {
                        ColleagueManager.Instance.Colleague[i].GetComponent<EnemyAIController>().MoveToNextPath();
                    }
                }
            }
            TurnLocatorOn(false);
        }

        public void TurnLocatorOn(bool value)
        {
            if (Locator)
            {
                Locator.SetActive(value);
            }
        }

        #endregion

        #region V3.0 New Changes

        /// <summary>
        /// Picks the active road pack whose position is nearest the car. Inside it, picks the lane
        /// point nearest the car within 5 units of height, and follows that lane from that point to
        /// its end. PoolPackActivator.activeLst must hold at least one pack. A pack with no lanes
        /// leaves the path as it was.
        /// </summary>
        private void SetPath()
        {
            trafficManager = TSMainManager.Instance;
            isLane = true;
            spawnRoadPack = PoolPackActivator.activeLst[0];
            for (int i = 1; i < PoolPackActivator.activeLst.Count; i++)
            {
                if (Vector3.Distance(PoolPackActivator.activeLst[i].transform.position, transform.position) < Vector3.Distance(spawnRoadPack.transform.position, transform.position))
                {
                    spawnRoadPack = PoolPackActivator.activeLst[i];
                }
            }

            if (spawnRoadPack.lanesData.Length == 0)
                return;
            nearestLane = 0;
            nearestLanePoint = 0;
            nearestDistance = 100000f;
            for (int i = 0; i < spawnRoadPack.lanesData.Length; i++)
            {
                for (int j = 0; j < trafficManager.lanes[spawnRoadPack.lanesData[i].laneIndex].points.Length; j++)
                {
                    tempPointPos = trafficManager.lanes[spawnRoadPack.lanesData[i].laneIndex].points[j].point;
                    tempDistance = Vector3.Distance(tempPointPos, transform.position);
                    // Points more than 5 units above or below the car are skipped, so a lane at
                    // another height is not chosen even if it is closer.
                    if (tempDistance < nearestDistance && Mathf.Abs(tempPointPos.y - transform.position.y) < 5)
                    {
                        nearestLane = spawnRoadPack.lanesData[i].laneIndex;
                        nearestDistance = tempDistance;
                        nearestLanePoint = j;
                    }
                }
            }

            List<Vector3> myPoints = new List<Vector3>();
            for (int j = nearestLanePoint; j < trafficManager.lanes[nearestLane].points.Length; j++)
            {
                myPoints.Add(trafficManager.lanes[nearestLane].points[j].point);
            }

            allPath = myPoints.ToArray();
            currentPath = 0;

            if (allPath.Length != 0)
            {
                target.position = allPath[0];
            }
            else
            {
                target.position = transform.position + transform.forward * 10f;
            }
        }

        /// <summary>
        /// Advances the target along the path. Static paths loop back to the start and handle
        /// critical points. Dynamic paths alternate between a lane and a random connector leaving
        /// it. Colleagues ask the leader for their next breadcrumb.
        /// </summary>
        private void MoveToNextPath()
        {
            if (!Colleague)
            {
                switch (pathFindingType)
                {
                    case LevelManager.PathFindingType.Static:
                        // A Static path wraps to index 0 after its last point, so the car loops
                        // the route.
                        if (currentPath + 1 < allPath.Length)
                        {
                            currentPath++;
                        }
                        else
                        {
                            currentPath = 0;
                        }
                        target.position = allPath[currentPath];

                        // A target within 8 units of a critical point shrinks the meet radius to
                        // 5, turns on the 30 speed cap and consumes that point. Otherwise the
                        // defaults are restored.
                        if (criticalPoints.Count > 0)
                        {
                            for (int i = 0; i < criticalPoints.Count; i++)
                            {
                                if (Vector3.Distance(target.position, criticalPoints[i]) < 8)
                                {
                                    pathMeetRadius = 5f;
                                    criticalPoints.Remove(criticalPoints[i]);
                                    criticalPointState = true;
                                    return;
                                }
                                else
                                {
                                    pathMeetRadius = defaultPathMeetRadius;
                                    criticalPointState = false;
                                }
                            }
                        }
                        else
                        {
                            pathMeetRadius = defaultPathMeetRadius;
                            criticalPointState = false;
                        }
                        break;
                    case LevelManager.PathFindingType.Dynamic:
                        // At least one point is always kept ahead of currentPath, because the
                        // target's rotation needs the next point. When fewer than two remain, the
                        // next lane or connector segment is loaded.
                        if ((currentPath + 2) < allPath.Length)
                        {
                            currentPath++;
                        }
                        else//if finded points are finished get new points
                        {
                            List<Vector3> myPoints = new List<Vector3>();
                            if (isLane)
                            {
                                isLane = false;
                                // Retries random picks until it finds a connector whose
                                // previousLane is the current lane, so the connector starts where
                                // the car is.
                                selectedConnector = UnityEngine.Random.Range(0, trafficManager.lanes[nearestLane].connectors.Length);
                                while (trafficManager.lanes[nearestLane].connectors[selectedConnector].previousLane != nearestLane)
                                {
                                    selectedConnector = UnityEngine.Random.Range(0, trafficManager.lanes[nearestLane].connectors.Length);
                                }

                                pathMeetRadius = connectorPathMeetRadius;
                                for (int j = 0; j < trafficManager.lanes[nearestLane].connectors[selectedConnector].points.Length; j++)
                                {
                                    myPoints.Add(trafficManager.lanes[nearestLane].connectors[selectedConnector].points[j].point);
                                }
                                allPath = myPoints.ToArray();
                            }
                            else
                            {
                                isLane = true;
                                pathMeetRadius = defaultPathMeetRadius;
                                // Leaving a connector moves onto its nextLane, which is followed
                                // from its first point with the normal meet radius.
                                nearestLane = trafficManager.lanes[nearestLane].connectors[selectedConnector].nextLane;
                                for (int j = 0; j < trafficManager.lanes[nearestLane].points.Length; j++)
                                {
                                    myPoints.Add(trafficManager.lanes[nearestLane].points[j].point);
                                }
                                allPath = myPoints.ToArray();
                            }
                            currentPath = 0;
                        }
                        // Points the target toward the following path point; this needs a segment
                        // with at least two points.
                        target.SetPositionAndRotation(allPath[currentPath], Quaternion.LookRotation(allPath[currentPath + 1] - allPath[currentPath]));
                        break;
                }
            }
            else
            {
                // Colleagues do not move to new breadcrumbs until the level or free-ride mission
                // has started.
                if ((currentLevel && currentLevel.levelStart) || (currentFreeRide && currentFreeRide.mission.started))
                {
                    if (levelMode)
                    {
                        colleagueTargetPath = currentLevel.TargetData.GetTargetEnemy().ColleagueGetPos(transform.position, colleagueTargetPath.index);
                        target.position = colleagueTargetPath.pos;
                    }
                    else if (freeRideMode)
                    {
                        colleagueTargetPath = currentFreeRide.mission.enemyAI.ColleagueGetPos(transform.position, colleagueTargetPath.index);
                        target.position = colleagueTargetPath.pos;
                    }
                }
            }
        }

        /// <summary>
        /// Probability that traffic ahead is told to change lanes, checked each alarm tick. It also
        /// scales the alarm ray length through distanceEffect.
        /// </summary>
        [Separator("AI Handling")]

        [Tooltip("0: Just Pass Traffic - 1: Traffics will Change Lane"), Range(0, 1f)]
        public float trafficPassEfficiency = 0.5f;

        /// <summary>
        /// Scales the traffic avoidance weight in RayTrafficEffect. Lower values make rayHitEffect
        /// smaller.
        /// </summary>
        [Tooltip("0: Reduce Speed - 1: Keep Speed on manuver"), Range(0, 1f)]
        public float maneuverEfficiency = 0.5f;

        /// <summary>
        /// Period of the traffic alarm and of a colleague's breadcrumb-passed check.
        /// </summary>
        private const float alarmDelay = .5f;
        RaycastHit trafficHitResult;
        float defaultMass;

        private const string trafficTag = "TrafficCar";
        private bool IncrementallySpeed = false;
        private float IncrementalSpeed = 0;
        float initMaxTorqe;

        /// <summary>
        /// Runs once per frame until the target exists, then caches every EnemyAIController in the
        /// scene and unlocks Update.
        /// </summary>
        IEnumerator GetInitialized()
        {
            while (!initialized)
            {
                if (target)
                {
                    allAgents = FindObjectsOfType<EnemyAIController>();
                    initialized = true;
                }
                yield return null;
            }

            yield return null;
        }
        /// <summary>
        /// Every alarmDelay seconds it casts a ray ahead from the center. If that misses traffic,
        /// it waits a frame and tries 2 units to the right, then another frame and 2 units to the
        /// left. Any traffic hit has trafficPassEfficiency chance to be told to change lanes, and
        /// the horn plays at the SFX volume. The center ray matches the root tag, while the side
        /// rays match the hit transform's own tag.
        /// </summary>
        IEnumerator AlarmToTraffics()
        {
            while (true)
            {
                yield return new WaitForSeconds(alarmDelay);
                if (Physics.Raycast(transform.position, transform.forward, out trafficHitResult, distanceEffect) && trafficHitResult.transform.root.tag == trafficTag)
                {
                    if (UnityEngine.Random.value < trafficPassEfficiency)
                    {
                        trafficHitResult.transform.GetComponent<TSTrafficAISimple>().ChangeLane(true);
                        hornAudioPlayer.volume = AudioManager.Instance.VolumeSFX;
                        hornAudioPlayer.Play();
                    }
                }
                else
                {
                    yield return new WaitForEndOfFrame();

                    if (Physics.Raycast(transform.position + transform.right * 2, transform.forward, out trafficHitResult, distanceEffect) && trafficHitResult.transform.tag == trafficTag)
                    {
                        if (UnityEngine.Random.value < trafficPassEfficiency)
                        {
                            trafficHitResult.transform.GetComponent<TSTrafficAISimple>().ChangeLane(true);
                            hornAudioPlayer.volume = AudioManager.Instance.VolumeSFX;
                            hornAudioPlayer.Play();
                        }
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                        if (Physics.Raycast(transform.position + -transform.right * 2, transform.forward, out trafficHitResult, distanceEffect))
                        {
                            if (trafficHitResult.transform.tag == trafficTag)
                            {
                                if (UnityEngine.Random.value < trafficPassEfficiency)
                                {
                                    trafficHitResult.transform.GetComponent<TSTrafficAISimple>().ChangeLane(true);
                                    hornAudioPlayer.volume = AudioManager.Instance.VolumeSFX;
                                    hornAudioPlayer.Play();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Knocks traffic sideways along the traffic car's own right axis, with the sign chosen by
        /// which side it was hit on. The speed is currentSpeed * clamp(mass ratio, 0, 1)^2 * 0.1;
        /// for example speed 100 with equal masses gives 10. Mass is restored one second later.
        /// </summary>
        private void OnCollisionEnter(Collision col)
        {
            if (col.gameObject.tag == trafficTag)
            {
                int returnDir = Vector3.SignedAngle(col.transform.position - transform.position, transform.forward, Vector3.up) > 0 ? -1 : 1;
                col.rigidbody.velocity = col.transform.right * (carController.currentSpeed * Mathf.Pow(Mathf.Clamp(rigBody.mass / col.rigidbody.mass, 0f, 1f), 2) * 0.1f) * returnDir;
                Invoke("ResetMass", 1);
            }
        }

        /// <summary>
        /// Flips the traffic car's spin on every contact step, so it does not keep rotating into
        /// this car while they touch.
        /// </summary>
        private void OnCollisionStay(Collision col)
        {
            if (col.gameObject.tag == trafficTag)
            {
                col.rigidbody.angularVelocity = -col.rigidbody.angularVelocity;
            }
        }

        /// <summary>
        /// Invoked one second after hitting traffic; puts the body back to the mass recorded in
        /// Start.
        /// </summary>
        void ResetMass()
        {
            rigBody.mass = defaultMass;
        }

        #endregion

    }
}
