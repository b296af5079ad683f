/*
 * Runs one seated vehicle shooter that leans out of a window, fires at the player's car and ducks
 * back in, all through Animator triggers timed by Time.time and coroutines. Update is the
 * per-frame gate: a dead owner, a disabled gun, a reload in progress or the player beyond range
 * sends the shooter back in, and otherwise it starts a get-out or calls Shoot. Getting out takes
 * two steps: DoGetOut sets getOutStart, and getOutCompleted sets getOutComplete after
 * GetOutDelayTime seconds, and only then can Shoot fire. Shoot may instead turn the shooter to
 * face front or back, move it to the other seat side, or end the clip and force a reload.
 */
using UnityEngine;
using PolicePatrol2.TrafficTool;
using System.Collections;

namespace PolicePatrol2.Core.Managers
{
    public enum EnemySeatSide
    {
        Right, Left
    }
    public class EnemyCharacterAIController : MonoBehaviour
    {
        const string ShotTrigger = "Shot";
        const string GetInTrigger = "GetIn";
        const string Front = "Front";
        const string Back = "Back";
        const string SwitchForward = "SwitchForward";
        /// <summary>
        /// Seconds before a get-out counts as done, and before the mirrored scale is applied after
        /// a side change.
        /// </summary>
        const int GetOutDelayTime = 2;

        /// <summary>
        /// True when the player was ahead at the last check; it picks the Front or Back half of the
        /// get-out trigger name.
        /// </summary>
        bool ForwardCondition;
        /// <summary>
        /// True stands for the right side, matching how Awake sets it from SeatSide and what
        /// ComputePlayersSide returns.
        /// </summary>
        bool SideCondition = true;
        /// <summary>
        /// Set in Awake only when this is the sole controller under the parent, so only a lone
        /// shooter may swap sides.
        /// </summary>
        private bool AllowChangeSide;
        private EnemySeatSide SeatSide;
        [SerializeField, Tooltip("A: Righ-Norml1 , B: Left-Seat1, C: Righ-Norml2 , D: Left-Seat2")]
        private EnemyShotType AnimateType;
        [SerializeField]
        int power = 8;
        [SerializeField]
        float range = 50.0f;
        [SerializeField]
        float reloadTime = 2.0f;
        [SerializeField]
        Vector2 rateofFireRange = new Vector2(1.0f, 2.5f);
        [SerializeField]
        Vector2 percentDamage = new Vector2(70f, 100f);
        [SerializeField]
        float precentMissFire = 50.0f;
        [SerializeField]
        int clipSize = 7;
        [SerializeField]
        float vfxGunShotShowTime = 0.3f;


        /// <summary>
        /// Time.time of the last forced reload; Update keeps the shooter inside until reloadTime
        /// has passed.
        /// </summary>
        float reloadTimeStart;
        float getInTime;
        float rateofFire;
        float lastFireTime;

        /// <summary>
        /// Shots since the last reload; reaching clipSize forces a get-in.
        /// </summary>
        int fireCount;
        bool getOutComplete;
        bool getOutStart;
        [SerializeField]
        GameObject vfxGunShot;
        [SerializeField]
        AudioClip shotClip;
        [SerializeField]
        AudioClip[] missShotClip;
        AudioSource audioSource;
        Animator animator;
        float distanceOfPlayer;
        bool HitTarget;
        string GetOutTrigger
        {
            get
            {
                // For AnimateType A with the player ahead this gives "GetOutWindow_A-Front".
                return "GetOutWindow_" + AnimateType + "-" + (ForwardCondition ? Front : Back);
            }
        }
        EnemySeatSide initSeatSide
        {
            get
            {
                // A and C are right-side types and B and D left-side; any other value falls back
                // to right.
                switch (AnimateType)
                {
                    case EnemyShotType.A:
                        return EnemySeatSide.Right;
                    case EnemyShotType.B:
                        return EnemySeatSide.Left;
                    case EnemyShotType.C:
                        return EnemySeatSide.Right;
                    case EnemyShotType.D:
                        return EnemySeatSide.Left;
                }
                return EnemySeatSide.Right;
            }
        }
        public Health enemyHealth;
        Transform tr;
        private void Awake()
        {
            animator = GetComponent<Animator>();
            rateofFire = UnityEngine.Random.Range(rateofFireRange.x, rateofFireRange.y);
            audioSource = gameObject.AddComponent<AudioSource>();
            // GetComponentsInChildren also counts the parent itself if it carries this component.
            if (transform.parent.gameObject.GetComponentsInChildren<EnemyCharacterAIController>().Length == 1)
                AllowChangeSide = true;
            SeatSide = initSeatSide;
            SideCondition = SeatSide == EnemySeatSide.Right ? true : false;
            tr = transform;
            // Must come after tr is assigned, because GetEnemyHealth starts its climb from tr.
            enemyHealth = GetEnemyHealth();
        }

        bool quite;
        public void Update()
        {
            if (quite || (LevelManager.Instance && !LevelManager.Instance.GeneralProperty.allowUsingGun))
                return;
            if (enemyHealth && enemyHealth.dead)
            {
                quite = true;
                if (getOutComplete)
                    DoGetIn();
                return;
            }

            // Cached here for Shoot's miss chance and damage falloff.
            distanceOfPlayer = Vector3.Distance(transform.position, VehicleCarPlayerManager.Instance.transform.position);
            if (reloadTimeStart + reloadTime > Time.time)
            {
                if (getOutComplete)
                    DoGetIn();
                return;
            }

            if (distanceOfPlayer > range)
            {
                if (getOutComplete)
                    DoGetIn();
                return;
            }

            // getOutStart keeps this from restarting the get-out while its delay is still running.
            if (!getOutComplete && !getOutStart)
            {
                DoGetOut();
                return;
            }

            if (getOutComplete)
                Shoot();
        }
        public bool Shoot()
        {
            // rateofFire is redrawn after every shot, so the gap between shots varies within
            // rateofFireRange.
            if (!getOutComplete || lastFireTime + rateofFire > Time.time)
                return false;

            // When the player has moved between ahead and behind, the shooter only turns this
            // time, and DoSwitchForward also pushes the next shot back by one second.
            if (ForwardCondition != ComputePlayerForward())
            {
                DoSwitchForward();
                return false;
            }

            // Moving seats ducks the shooter in, flips SeatSide, mirrors the model after the delay
            // and starts a full reload with the clip count reset.
            if (SideCondition != ComputePlayersSide() && AllowChangeSide)
            {
                DoGetIn();
                SideCondition = ComputePlayersSide();
                SeatSide = SeatSide == EnemySeatSide.Right ? EnemySeatSide.Left : EnemySeatSide.Right;
                StartCoroutine(ChangeSideScale());
                reloadTimeStart = Time.time;
                fireCount = 0;
                return false;
            }
            if (fireCount >= clipSize)
            {
                DoGetIn();
                reloadTimeStart = Time.time;
                fireCount = 0;
                return false;
            }

            lastFireTime = Time.time;
            // Example: precentMissFire 50, distance 25 and range 50 give 25; Random.Range(0, 100)
            // returns 0 to 99, so rolls 26 to 99 hit, 74 chances in 100. At full range the value
            // is 50, so roughly half the shots hit.
            if (precentMissFire * distanceOfPlayer / range < UnityEngine.Random.Range(0, 100))
            {
                // Damage is power/100 times a percent from percentDamage times the square root of
                // the unused range fraction: power 8, a roll of 85 and half range give 0.08 * 85 *
                // 0.707, about 4.8, falling to zero at full range.
                VehicleCarPlayerManager.Instance.health.GunShootHit(power / 100f * UnityEngine.Random.Range(percentDamage.x, percentDamage.y) * Mathf.Pow((1 - distanceOfPlayer / range), 0.5f));
                HitTarget = true;

            }
            else
            {
                HitTarget = false;
                audioSource.Stop();
            }
            animator.SetTrigger(ShotTrigger);
            fireCount++;

            rateofFire = UnityEngine.Random.Range(rateofFireRange.x, rateofFireRange.y);

            // A flash still showing from the last shot is restarted; with no flash none is shown.
            if (vfxGunShot && !vfxGunShot.activeSelf)
            {
                StartCoroutine(MuzzleFlashEffect());
            }
            else if (vfxGunShot)
            {
                StopAllCoroutines();
                vfxGunShot.SetActive(false);
                StartCoroutine(MuzzleFlashEffect());
            }
            audioSource.volume = AudioManager.Instance.VolumeSFX * UnityEngine.Random.Range(0.7f, 0.9f);
            // While a sound is still playing, only a next-shot delay of at least one second cuts
            // it off and plays the shot clip; faster fire lets the current sound run on.
            if (audioSource.isPlaying)
            {
                if (rateofFire >= 1f)
                {
                    audioSource.Stop();
                    audioSource.PlayOneShot(shotClip);
                }
            }
            else
                audioSource.PlayOneShot(HitTarget ? shotClip : missShotClip[UnityEngine.Random.Range(0, missShotClip.Length)]);

            return true;
        }
        public void DoGetIn()
        {
            // Only a shooter that has fully leaned out can get back in; calls made during the
            // get-out delay do nothing.
            if (!getOutComplete)
                return;
            audioSource.Stop();
            getOutComplete = false;
            animator.SetTrigger(GetInTrigger);
            getInTime = Time.time;
        }
        void DoGetOut()
        {
            // Enforces reloadTime between getting in and leaning out again.
            if (Time.time < getInTime + reloadTime)
                return;
            getOutStart = true;
            StartCoroutine(getOutCompleted());
            // Facing is fixed at get-out time so that the trigger name picks the matching Front or
            // Back animation.
            ForwardCondition = ComputePlayerForward();
            animator.SetTrigger(GetOutTrigger);
            audioSource.Stop();
            if (getInTime + reloadTime < Time.time)//reset time
                fireCount = 0;

        }
        void DoSwitchForward()
        {
            animator.SetTrigger(SwitchForward);
            ForwardCondition = ComputePlayerForward();
            lastFireTime += 1;
        }
        /// <summary>
        /// Climbs up to 100 ancestors looking for Health, null when the root has none. tr is moved
        /// while climbing, so afterwards it no longer points at this object.
        /// </summary>
        private Health GetEnemyHealth()
        {
            for (int i = 0; i < 100 && tr.parent; i++)
            {
                if (tr.parent.GetComponent<Health>())
                {
                    return tr.parent.GetComponent<Health>();
                }
                else
                    tr = tr.parent;
            }
            return null;
        }

        IEnumerator MuzzleFlashEffect()
        {
            vfxGunShot.SetActive(true);
            yield return new WaitForSeconds(vfxGunShotShowTime);
            vfxGunShot.SetActive(false);
        }

        IEnumerator getOutCompleted()
        {
            yield return new WaitForSeconds(GetOutDelayTime);
            getOutComplete = true;
            getOutStart = false;
        }

        IEnumerator ChangeSideScale()
        {
            yield return new WaitForSeconds(GetOutDelayTime);
            // Any x other than exactly 1 becomes 1, so the model mirrors back and forth on each
            // side change.
            transform.localScale = transform.localScale.x == 1 ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1);
        }

        /// <summary>
        /// True when the player lies within 90 degrees of this object's forward axis, that is,
        /// ahead of it.
        /// </summary>
        bool ComputePlayerForward()
        {
            var Direction = VehicleCarPlayerManager.Instance.transform.position - transform.position;

            var angle = Vector3.Angle(Direction, transform.forward);
            if (angle < 90f)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A side change is only reported within 10 units: a right-seated shooter reports left
        /// (false) when the signed angle about the downward axis is negative, and a left-seated one
        /// reports right (true) when it is positive. Otherwise the current SideCondition is
        /// returned unchanged.
        /// </summary>
        bool ComputePlayersSide()
        {
            var position = VehicleCarPlayerManager.Instance.transform.position;

            var angle = Vector3.SignedAngle(position - transform.position, transform.forward, Vector3.down);
            var distance = Vector3.Distance(position, transform.position);
            if (SeatSide == EnemySeatSide.Right && distance < 10f)
            {
                if (Mathf.Sign(angle) < 0)
                    return false;
            }
            if (SeatSide == EnemySeatSide.Left && distance < 10f)
            {
                if (Mathf.Sign(angle) > 0)
                    return true;
            }
            return SideCondition;


        }



    }
}
