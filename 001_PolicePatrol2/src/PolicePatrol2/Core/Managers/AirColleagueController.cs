/*
 * Flies a helicopter partner that trails one enemy, taken from the LevelManager target during a
 * level and otherwise from the FreeRideManager mission. Start places it above the player and takes
 * a first point from the enemy's colleague path. Update then eases its position and facing each
 * frame: it circles the enemy when close, and otherwise moves along path points returned one after
 * another by ColleagueGetPos. Its height scales with the gap between the player and the enemy.
 */
using PolicePatrol2.Core;
using PolicePatrol2.Core.Managers;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    public class AirColleagueController : Singleton<AirColleagueController>
    {
        [Separator("Heli Property")]
        public float lerpSpeed = 3;
        public float distanceFromEnemy = 30;
        /// <summary>
        /// Distance to the enemy, refreshed only every 20th frame. Starting at 1000 keeps the first
        /// frames on the path branch until a real value arrives.
        /// </summary>
        float calculateDistance = 1000;
        public float farHeight = 10;
        public float nearHeight = 5;
        private float randomOffset => 10; // around -10 ~ 10
        public int rooterSpeed = 1;
        LevelManager currentLevel;
        FreeRideManager currentFreeRide;
        [Separator("PathFinding")]
        public int pathMeetRadius = 10;

        bool levelMode;
        bool freeRideMode;
        Transform player, tr;

        [Separator("Gun")]
        public int fireRate = 1;

        /// <summary>
        /// Last result of CheckingHeight, reused on frames that don't recompute it.
        /// </summary>
        float nowHeight;
        public Transform rooter;
        public GameObject light;
        public Transform shadowTransform;
        public AudioSource audioSource;
        void Start()
        {
            player = SingltonPersistantMonoBehaviour<PolicePatrol2.VehicleCarPlayerManager>.Instance.transform;
            tr = transform;
            if (LevelManager.Instance)
            {
                levelMode = true;
                currentLevel = LevelManager.Instance;
                // Index -1 asks for a starting entry, and MoveToNextPath passes this struct's
                // index back to get the next point.
                pathFindingStruct = currentLevel.TargetData.GetTargetEnemy().ColleagueGetStartPos(-1);
            }
            else if (FreeRideManager.Instance)
            {
                freeRideMode = true;
                currentFreeRide = FreeRideManager.Instance;
                pathFindingStruct = currentFreeRide.mission.enemyAI.ColleagueGetStartPos(-1);
            }
            tr.SetPositionAndRotation(new Vector3(player.position.x, CheckingHeight(), player.position.z), player.rotation);
            MoveToNextPath();
            lastFireTime = 0;
            if (!audioSource)
            {
                audioSource = GetComponent<AudioSource>();
            }
            light.SetActive(GameManager.isNight);
        }

        void Update()
        {
            shadowTransform.rotation = Quaternion.identity;
            rooter.Rotate(Vector3.up, rooterSpeed);
            if (Time.frameCount % 20 == 0)
            {
                calculateDistance = Vector3.Distance(tr.position, GetEnemy().position);
                audioSource.volume = DatabaseManager.Instance.ProfileData.SFXVolume;
            }
            if (calculateDistance < distanceFromEnemy) // go to enemy
            {
                // Near the enemy, height is recomputed every 30th frame and the sine offset makes
                // the helicopter sway around the enemy. The return skips the path logic and the
                // gun.
                tr.position = Vector3.Lerp(tr.position, GetEnemy().position + Vector3.up * (Time.frameCount % 30 == 0 ? CheckingHeight() : nowHeight) + ZOffset(true), lerpSpeed * Time.deltaTime);
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(GetEnemy().position - tr.position), lerpSpeed * Time.deltaTime);
                return;
            }
            // A point counts as reached within pathMeetRadius units, and a new one is requested
            // only while the enemy is beyond distanceFromEnemy.
            if (Vector3.Distance(tr.position, target) <= pathMeetRadius && calculateDistance > distanceFromEnemy) // go to new pathfinding
            {
                MoveToNextPath();
            }
            // Lerp by lerpSpeed*deltaTime closes part of the remaining gap each frame, e.g.
            // 3*0.016 ≈ 5%, so motion slows near the point. Height refreshes every 80th frame
            // here.
            tr.position = Vector3.Lerp(tr.position, target + Vector3.up * (Time.frameCount % 80 == 0 ? CheckingHeight() : nowHeight) + ZOffset(), lerpSpeed * Time.deltaTime);
            tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(GetEnemy().position - tr.position), lerpSpeed * Time.deltaTime);
            UsingGun();
        }

        Vector3 ZOffset(bool value = false)
        {
            // The same value goes to both x and z, so the sway runs along a diagonal with a period
            // of about 12.6 seconds.
            return new Vector3(randomOffset, 0, randomOffset) * Mathf.Sin(Time.time / 2);
        }

        float CheckingHeight()
        {
            // With farHeight 10 and nearHeight 5, a gap of 160 gives 0.8*10 = 8, and a gap of 50
            // gives 2.5, which is raised to 5. Any gap of 200 or more gives 10. The assignment
            // also updates the nowHeight cache.
            return nowHeight = Mathf.Clamp(Mathf.Clamp01(Vector3.Distance(player.position, GetEnemy().position) / 200) * farHeight, nearHeight, farHeight);
        }
        PolicePatrol2.Core.Managers.LevelManager.EnemyPathFindingStruct pathFindingStruct;
        void MoveToNextPath()
        {
            if (levelMode)
            {
                pathFindingStruct = currentLevel.TargetData.GetTargetEnemy().ColleagueGetPos(transform.position, pathFindingStruct.index);
            }
            else if (freeRideMode)
            {
                pathFindingStruct = currentFreeRide.mission.enemyAI.ColleagueGetPos(transform.position, pathFindingStruct.index);
            }
            target = pathFindingStruct.pos;
        }
        Vector3 target;
        public Transform GetEnemy()
        {
            // Every case without a level falls back to the free-ride enemy, so this relies on
            // Start having found one of the two managers.
            if (!levelMode)
            {
                return currentFreeRide.mission.enemyAI.transform;
            }
            else
            {
                return currentLevel.TargetData.GetTargetEnemy().transform;
            }
        }

        float lastFireTime;
        MeshRenderer mr;
        void UsingGun()
        {
        }
    }
}
