/*
 * Tracks the health of a vehicle or other object and turns collisions, trigger entries and gun
 * hits into damage, then runs one-time death effects. OnCollisionEnter works out whether the other
 * collider belongs to another Health (looked up on the collider's parent) or to a plain object. It
 * then gets a speed factor from the two last speeds and picks a front, side or back impact from
 * the contact angle. Damage then comes from VehicleDamage or from an inline formula, and every
 * path ends in ApplyDamage, which subtracts, clamps, detects death and notifies listeners. The
 * shield methods write the shared dirDamageFactor field, so they must run before any damage
 * formula that reads it. DelayDamage blocks further collision damage for one second after a hit.
 */
using System;
using System.Collections;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;
using PolicePatrol2.UI.MiniMap;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PolicePatrol2
{
    public class Health : MonoBehaviour
    {
        /// <summary>
        /// Multiplier for hits on the front of the vehicle; the shield methods copy one of these
        /// three values into dirDamageFactor, and the damage formulas then scale by it.
        /// </summary>
        [Range(0, 1)]
        public float dirDamageForward = 0.75f;

        [Range(0, 1)]
        public float dirDamageSide = 0.5f;

        [Range(0, 1)]
        public float dirDamageBack = 0.25f;

        /// <summary>
        /// Maps a speed difference, divided by MaxSpeedDif, to a factor that CalculateSpeedFactor
        /// then doubles; the default straight line gives 0 to 2.
        /// </summary>
        public AnimationCurve speedFactorCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        private bool showHealth = false;

        [Separator("Config")]
        public VehicleType vehicleType;
        /// <summary>
        /// Extra shield per side; all three are added to every shield value, and the one that
        /// matches the impact direction is added again.
        /// </summary>
        public float addPowerFront;
        public float addPowerSide;
        public float addPowerBack;
        /// <summary>
        /// Gun hits on the player are divided by antiBullet + 1, so 0 leaves them unchanged.
        /// </summary>
        public int antiBullet = 0;

        public float basePower = 50f;
        /// <summary>
        /// Used in player-versus-enemy and enemy-versus-player/colleague crashes only.
        /// </summary>
        public float damageMultiplayer = 4f;

        [SerializeField]
        [Separator("Dead FX Object & Animate")]
        private GameObject deadVFXObject;
        [SerializeField]
        private AudioClipPlayer deadSFX;

        [SerializeField]
        private bool unparentVFXObject = true;
        [SerializeField]
        private bool alignVFXObject = true;
        [SerializeField]
        private bool destroyVFXObject = true;
        [SerializeField]
        private bool destroyMainObject = false;

        private MeshFilter[] meshfilters;

        private float sqrDemRange;
        private bool showHUDHealth;

        private Mesh mesh;
        private Vector3[] vertices;
        private Color[] colors;
        private float totalAdditionalPower;


        /// <summary>
        /// Maximum health; currentHealth starts here and is clamped to 0 through this value.
        /// </summary>
        [Separator("Health")]
        public int costumeHealth = 100;
        /// <summary>
        /// Set to false by DelayDamage for one second, during which OnCollisionEnter ignores new
        /// contacts.
        /// </summary>
        private bool allowDamage = true;

        #region collisions
        private Health CollidedObjectHealth;
        private ImpactDirection dirImpact;
        private float dirDamageFactor;
        private float impactDamage;
        private float weakness;
        private float speedFactor;
        private float collidedSpeedFactor;
        private float damage;

        private Rigidbody targetRigidbody;
        private Rigidbody rigBody;
        private ImpactDirection direction = ImpactDirection.Front;
        /// <summary>
        /// Scales every damage on the player; refreshed by SetLevelNowDamageFactor on enable and
        /// after each delayed-damage window.
        /// </summary>
        private float newPlayerDamageFactor = 1f;
        /// <summary>
        /// A speed difference of 200 maps to the far end of speedFactorCurve.
        /// </summary>
        private const float MaxSpeedDif = 200f;

        [SerializeField]
        private int maxParticleRate = 100;
        private Vector3 colPointToMe;
        private float colStrength;
        /// <summary>
        /// This object's collision speed, scaled by 2.7; the other vehicle reads it through
        /// CalculateSpeedFactor, and it is reset to 0 so a stale value is never reused.
        /// </summary>
        private float lastSpeed = 0f;
        private AudioSource audioSource;
        [Separator("Sound")]
        public CrashSoundStruct WeakImpactSound;
        public CrashSoundStruct MediumImpactSound;
        public CrashSoundStruct StrongImpactSound;
        private int randomClip;
        /// <summary>
        /// ColStayStart marks that contact has begun; ColStayDelayed turns true two seconds later
        /// and enables grinding damage in OnCollisionStay.
        /// </summary>
        private bool ColStayStart = false;
        private bool ColStayDelayed = false;
        private TriggerController triggerController;
        private EnemyCharacterAIController[] EnemyCharacters;
        #endregion

        /// <summary>
        /// One loudness band: PlayCrashSound picks a random clip from the first band whose
        /// maxImpactDamage is above the damage.
        /// </summary>
        [Serializable]
        public struct CrashSoundStruct
        {
            public float maxImpactDamage;
            public AudioClip[] clips;
        }

        #region shoot hit
        [Separator("Shoot Hit Data")]
        [SerializeField]
        private HitEffectDataClass HitEffectData;

        /// <summary>
        /// Shows a hit effect at a random local offset for a short time and plays a random hit
        /// sound.
        /// </summary>
        [Serializable]
        public class HitEffectDataClass
        {
            [SerializeField]
            private GameObject vfxHitPrefab;
            private GameObject vfxHit;
            [SerializeField]
            private Vector2 VFXHitXRange;
            [SerializeField]
            private Vector2 VFXHitYRange;
            [SerializeField]
            private Vector2 VFXHitZRange;
            [SerializeField]
            private float vfxHitShowTime = 0.3f;
            [SerializeField]
            private AudioClip[] SFXClips;
            private AudioClipPlayer hitClip = new AudioClipPlayer();
            private MonoBehaviour monoBehaviour;

            /// <summary>
            /// Creates the effect once as a hidden child of the owner; with no prefab set, both
            /// this and Hited do nothing.
            /// </summary>
            public void Init(MonoBehaviour monoBehaviour)
            {
                if (!vfxHitPrefab)
                {
                    return;
                }

                this.monoBehaviour = monoBehaviour;
                (vfxHit = Instantiate(vfxHitPrefab, monoBehaviour.transform)).SetActive(false);

                hitClip.volume = 1;
            }

            public void Hited()
            {
                if (!vfxHitPrefab)
                {
                    return;
                }

                // Each axis is drawn within its own min/max pair, for example X range (-1, 1)
                // places the effect up to one unit left or right.
                vfxHit.transform.localPosition = new Vector3(
                    Random.Range(VFXHitXRange.x, VFXHitXRange.y),
                    Random.Range(VFXHitYRange.x, VFXHitYRange.y),
                    Random.Range(VFXHitZRange.x, VFXHitZRange.y));

                // Flips the effect's visibility, and the coroutine hides it again after
                // vfxHitShowTime.
                vfxHit.SetActive(!vfxHit.activeSelf);

                monoBehaviour.StopCoroutine(HitedProcess());
                monoBehaviour.StartCoroutine(HitedProcess());

                // Random.Range with int bounds excludes the upper bound, so the index stays inside
                // SFXClips.
                hitClip.audioClip = SFXClips[Random.Range(0, SFXClips.Length)];
                hitClip.PlayOneShot();
            }

            private IEnumerator HitedProcess()
            {
                yield return new WaitForSeconds(vfxHitShowTime);

                vfxHit.SetActive(false);
            }
        }
        #endregion

        #region smoke
        [SerializeField]
        [Space(10), Separator("Smoke")]
        private Transform smokeRoot;
        [SerializeField]
        private GameObject smokePrefab;
        [SerializeField]
        private ParticleSystem smokeParticle;

        /// <summary>
        /// Sets the smoke emission from current health, with more smoke as health drops; for
        /// example, with maxParticleRate 100 and health 55, the rate is 100 × 45 / 100 × 0.6 = 27,
        /// and at health 20 it is 100 × 80 / 100 × 0.8 = 64.
        /// </summary>
        private void CheckSmokeParticleRate()
        {
            if (!smokeParticle)
                return;

            var emission = smokeParticle.emission;

            // Above 70 health there is no smoke at all.
            if (currentHealth > 70)
            {
                emission.rateOverTime = 0;
            }
            else if (currentHealth > 40 && currentHealth < 70)
            {
                emission.rateOverTime = maxParticleRate * (100 - currentHealth) / 100 * 0.6f;
            }
            else if (currentHealth > 5 && currentHealth < 40)
            {
                emission.rateOverTime = maxParticleRate * (100 - currentHealth) / 100 * 0.8f;
            }
            else
            {
                // Low health gets the full rate.
                emission.rateOverTime = maxParticleRate;
            }
        }
        #endregion

        public float currentHealth
        {
            get;
            private set;
        }

        /// <summary>
        /// Fraction from 0 to 1, for example 50 of 100 gives 0.5.
        /// </summary>
        public float currentHealthPercent
        {
            get
            {
                return currentHealth / costumeHealth;
            }
        }

        public delegate void OnChangeHealth();

        public event OnChangeHealth onChangeHealth;

        public bool dead
        {
            get;
            private set;
        }

        #region MonoBehaviour Event Functions
        /// <summary>
        /// Gets the root Rigidbody, adds the audio source for crash sounds and fills health. For
        /// the player, it paints every vertex of the skinned mesh white.
        /// </summary>
        private void Start()
        {
            rigBody = transform.root.GetComponent<Rigidbody>();
            audioSource = gameObject.AddComponent<AudioSource>();
            currentHealth = costumeHealth;

            if (vehicleType == VehicleType.Player)
            {
                if (GetComponentInChildren<SkinnedMeshRenderer>())
                    mesh = GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;

                if (mesh)
                {
                    vertices = mesh.vertices;
                    colors = new Color[vertices.Length];
                    for (var i = 0; i < colors.Length; i++)
                        colors[i] = Color.white;
                    mesh.colors = colors;
                }
            }

            dead = false;

            HitEffectData.Init(this);

            // A dead-effect object with no parent is copied under this vehicle and centred on it;
            // one that already has a parent is used as it is.
            if (deadVFXObject && !deadVFXObject.transform.parent)
            {
                deadVFXObject = Instantiate(deadVFXObject, transform);
                deadVFXObject.transform.localPosition = Vector3.zero;
                deadVFXObject.transform.localRotation = Quaternion.identity;
            }

            triggerController = GetComponent<TriggerController>();

            // The smoke instance starts with zero emission until ApplyDamage updates it.
            if (smokePrefab && smokeRoot)
            {
                smokeParticle = Instantiate(smokePrefab, smokeRoot).GetComponent<ParticleSystem>();
                smokeParticle.transform.localPosition = Vector3.zero;
                smokeParticle.transform.localRotation = Quaternion.identity;

                var emission = smokeParticle.emission;
                emission.rateOverTime = 0;
            }
        }

        /// <summary>
        /// Stopping coroutines also cancels a pending DelayDamage, so damage is turned back on
        /// directly here.
        /// </summary>
        protected void OnEnable()
        {
            StopAllCoroutines();
            allowDamage = true;
            SetLevelNowDamageFactor();
        }
        #endregion // MonoBehaviour Event Functions

        /// <summary>
        /// Entry point for crash damage, skipped while the one-second delay after a hit is running.
        /// </summary>
        public void OnCollisionEnter(Collision collision)
        {
            if (!allowDamage)
                return;

            // Relative velocity of 10 gives a lastSpeed of 27.
            lastSpeed = collision.relativeVelocity.magnitude * 2.7f; //Kmh
            // A collider at the root of its hierarchy, such as a wall, has no parent to look on.
            var colliderParent = collision.collider.transform.parent;
            CollidedObjectHealth = colliderParent ? colliderParent.GetComponent<Health>() : null;
            targetRigidbody = colliderParent ? colliderParent.GetComponent<Rigidbody>() : null;

            // bandit car doesnt damage after crash
            if (vehicleType == VehicleType.Enemy && currentHealth < 20)
            {
                if (!CollidedObjectHealth)
                {
                    return;
                }

                if (CollidedObjectHealth && CollidedObjectHealth.vehicleType != VehicleType.Player && CollidedObjectHealth.vehicleType != VehicleType.Colleague)
                {
                    return;
                }
            }

            //A car crashes into an another car
            if (CollidedObjectHealth) 
            {
                if (targetRigidbody)
                {
                    // Example: own lastSpeed 100 and the other's 0 gives 100 / 200 = 0.5 on the
                    // curve, which the default curve turns into 1.0.
                    speedFactor = CalculateSpeedFactor(CollidedObjectHealth.lastSpeed);
                    collidedSpeedFactor = CollidedObjectHealth.CalculateSpeedFactor(lastSpeed);
                    lastSpeed = 0f;
                }

                // The angle between the vehicle's forward axis and the direction to the first
                // contact point decides the impact side; for example, 90 degrees is a side hit.
                var Direction = (collision.contacts[0].point - transform.root.position).normalized;
                var angle = Mathf.Abs(Vector3.Angle(transform.forward, Direction));

                if (angle < 33)
                {
                    direction = ImpactDirection.Front;
                }
                else if (angle > 140)
                {
                    direction = ImpactDirection.Back;
                }
                else
                {
                    direction = ImpactDirection.Side;
                }

                VehicleDamage(CollidedObjectHealth);
            }
            else //A car crashes into object
            {
                // The player takes no crash damage from objects tagged Road.
                if (vehicleType == VehicleType.Player && collision.transform.tag == "Road")
                    return;

                // A static object counts as speed 0, so only this vehicle's own speed matters.
                speedFactor = CalculateSpeedFactor(0f);

                var Direction = (collision.contacts[0].point - transform.root.position).normalized;
                var angle = Mathf.Abs(Vector3.Angle(transform.forward, Direction));

                if (angle < 33)
                {
                    direction = ImpactDirection.Front;
                }
                else if (angle > 140)
                {
                    direction = ImpactDirection.Back;
                }
                else
                {
                    direction = ImpactDirection.Side;
                }

                // CalculateGeneralOverallShield also sets dirDamageFactor, so it must run before
                // the next line. Example: basePower 50, no extra power and a front hit gives
                // weakness 50 and damage 50 / 10 × 1 × 0.75 = 3.75.
                weakness = 100 - CalculateGeneralOverallShield();
                damage = weakness / 10f * speedFactor * dirDamageFactor ;

                ApplyDamage(damage);
                StartCoroutine(DelayDamage());
                PlayCrashSound(damage);
            }


            if (vehicleType != VehicleType.Player)
            {
                if (vehicleType == VehicleType.Enemy)
                {
                    // Enemy characters are collected only when the hit did not come from the
                    // player's hierarchy; otherwise the last collected array is reused.
                    if (collision.collider.transform.root.tag != "Player")
                    {
                        EnemyCharacters = gameObject.GetComponentsInChildren<EnemyCharacterAIController>();
                    }

                    // On a coin flip, every collected character is told to get in.
                    if(EnemyCharacters != null && EnemyCharacters.Length > 0)
                        if (Random.value > .5f)
                        {
                            foreach(EnemyCharacterAIController character in EnemyCharacters)
                                character.DoGetIn();
                        }
                }
            }
        }

        /// <summary>
        /// Returns this vehicle's shield for the current direction and sets dirDamageFactor from
        /// the given target's directional multipliers. Example: front 10, side 5, back 0 and a
        /// front hit gives 15 + 10 = 25 extra, so 75 with basePower 50.
        /// </summary>
        public float CalculateOverallShield(Health targetHealth)
        {
            var dirAddPower = 0.0f;

            switch (direction)
            {
                case ImpactDirection.Front:
                    dirDamageFactor = targetHealth.dirDamageForward;
                    dirAddPower = addPowerFront;
                    break;

                case ImpactDirection.Back:
                    dirDamageFactor = targetHealth.dirDamageBack;
                    dirAddPower = addPowerBack;
                    break;

                case ImpactDirection.Side:
                    dirDamageFactor = targetHealth.dirDamageSide;
                    dirAddPower = addPowerSide;
                    break;
            }

            totalAdditionalPower = addPowerBack + addPowerFront + addPowerSide + dirAddPower;
            return basePower + totalAdditionalPower;
        }

        /// <summary>
        /// Like CalculateOverallShield but uses this object's own multipliers and counts the
        /// matching direction twice. The same example gives 15 + 20 = 35 extra, so 85.
        /// </summary>
        public float CalculateGeneralOverallShield()
        {
            var dirAddPower = 0.0f;

            switch (direction)
            {
                case ImpactDirection.Front:
                    dirDamageFactor = dirDamageForward;
                    dirAddPower = addPowerFront;
                    break;

                case ImpactDirection.Back:
                    dirDamageFactor = dirDamageBack;
                    dirAddPower = addPowerBack;
                    break;
                case ImpactDirection.Side:
                    dirDamageFactor = dirDamageSide;
                    dirAddPower = addPowerSide;
                    break;
            }

            totalAdditionalPower = addPowerBack + addPowerFront + addPowerSide + dirAddPower * 2;
            return basePower + totalAdditionalPower;
        }

        /// <summary>
        /// Doubles the curve value of the speed difference scaled by MaxSpeedDif, as traced in
        /// OnCollisionEnter.
        /// </summary>
        private float CalculateSpeedFactor(float targetSpeed)
        {
            return speedFactorCurve.Evaluate(Mathf.Abs(lastSpeed - targetSpeed) / MaxSpeedDif) * 2;
        }

        /// <summary>
        /// Continuous contact: the first call only starts the two-second timer. After that, an
        /// enemy touching the player or a colleague loses health every physics step.
        /// </summary>
        public void OnCollisionStay(Collision collision)
        {
            // A collision's speed is kept only for the step it began in, so a later crash never
            // reads the speed of an earlier, unrelated one.
            lastSpeed = 0f;

            if (!ColStayStart) //start checking when stay
            {
                ColStayStart = true;
                StartCoroutine(CheckDelayedColStay());
                return;
            }

            if (ColStayDelayed && CollidedObjectHealth && vehicleType == VehicleType.Enemy)
            {
                if (CollidedObjectHealth.vehicleType == VehicleType.Player || CollidedObjectHealth.vehicleType == VehicleType.Colleague)
                {
                    var ShieldStrength = CollidedObjectHealth.CalculateOverallShield(this);
                    weakness = 100 - basePower;
                    // Example: basePower 50 gives weakness 50, and with a shield of 60 this is
                    // 2500 × 3600 / 100000000 = 0.09 per step.
                    damage = (weakness * weakness) * (ShieldStrength * ShieldStrength) / 100000000f;

                    ApplyDamage(damage);
                }
            }
        }

        /// <summary>
        /// Ending contact clears the stay state so the next contact waits its full two seconds
        /// again.
        /// </summary>
        private void OnCollisionExit(Collision collision)
        {
            lastSpeed = 0f;
            ColStayDelayed = false;
            ColStayStart = false;
            StopCoroutine("CheckDelayedColStay");
        }

        /// <summary>
        /// Sets ColStayDelayed only if contact is still marked as started after two seconds.
        /// </summary>
        IEnumerator CheckDelayedColStay()
        {
            yield return new WaitForSeconds(2);
            if (ColStayStart)
            {
                ColStayDelayed = true;
            }
        }

        /// <summary>
        /// Only a Target reacts: touching the player always destroys it with 100 damage.
        /// </summary>
        public void OnTriggerEnter(Collider collider)
        {
            if (vehicleType != VehicleType.Target)
                return;

            CollidedObjectHealth = collider.transform.parent ? collider.transform.parent.GetComponent<Health>() : null;

            if (vehicleType == VehicleType.Target && CollidedObjectHealth && CollidedObjectHealth.vehicleType == VehicleType.Player)
            {
                ApplyDamage(100f);
                dead = true;
            }
        }

        /// <summary>
        /// Computes crash damage by this object's type and the other's type; the other's shield is
        /// taken first, and then this object's own shield sets its dirDamageFactor. Types not
        /// listed in the cases take no damage.
        /// </summary>
        private void VehicleDamage(Health CollidedObjct)
        {
            var CollidedObjectShieldStrength = CollidedObjct.CalculateOverallShield(this);
            var shieldStrength = CalculateOverallShield(this);

            switch (vehicleType)
            {
                default:
                    return;
                case VehicleType.Player:
                    MonoBehaviourSingltonPersistantFull<AnalyticsManager>.Instance.EventCarAccident();

                    // Example: shield 50 gives weakness 50, and 2500 / 500 = 5 × speedFactor 1 × 4
                    // (enemy) × 0.75 = 15. The clamp then caps it at 50 / 5 = 10.
                    var damageMultiplyer = CollidedObjct.vehicleType == VehicleType.Enemy ? damageMultiplayer : 1f;
                    weakness = 100f - shieldStrength;
                    damage = ((weakness * weakness) / 500f) * speedFactor * damageMultiplyer * dirDamageFactor;
                    damage = Mathf.Clamp(damage, 0f, weakness / 5f);

                    ApplyDamage(damage);
                    StartCoroutine(DelayDamage());

                    if (CollidedObjct.vehicleType == VehicleType.Enemy)
                    {
                        // Hits from an enemy use ten times the damage to choose the sound band.
                        PlayCrashSound(damage * 10f);
                    }
                    else
                    {
                        PlayCrashSound(damage);
                    }
                    break;

                case VehicleType.Enemy:
                    if (CollidedObjct.vehicleType == VehicleType.Player)
                    {
                        weakness = 100f - basePower;
                        // Uses the player's speed factor, kept between weakness / 200 and 2.
                        // Example: weakness 50 and player shield 60 give 16 × 1 × 4 = 64, clamped
                        // to 16.
                        damage = (weakness / 5 + CollidedObjectShieldStrength / 10) * Mathf.Clamp(collidedSpeedFactor, weakness / MaxSpeedDif, 2f) * damageMultiplayer;
                        damage = Mathf.Clamp(damage, 0f, weakness / 5 + CollidedObjectShieldStrength / 10);

                        ApplyDamage(damage);
                        StartCoroutine(DelayDamage());
                    }
                    else if (CollidedObjct.vehicleType == VehicleType.Colleague)
                    {

                        weakness = 100f - basePower;
                        // Example: weakness 50 and colleague shield 60 give (10 + 20) × 0.5 (lower
                        // bound) × 4 = 60, clamped to at most 10 + 30 = 40 and at least 1.
                        damage = (weakness / 5 + CollidedObjectShieldStrength / 3) * Mathf.Clamp(collidedSpeedFactor, weakness/100, 2f) * damageMultiplayer;
                        damage = Mathf.Clamp(damage , 1, weakness / 5 + CollidedObjectShieldStrength / 2);

                        ApplyDamage(damage);
                        StartCoroutine(DelayDamage());
                    }
                    else
                    {
                        damage = (100f - shieldStrength) / 10f * speedFactor;
                        ApplyDamage(damage);
                        StartCoroutine(DelayDamage());
                    }
                    PlayCrashSound(damage);
                    break;

                case VehicleType.Traffic:
                    if (CollidedObjct.vehicleType == VehicleType.Player)
                    {
                        weakness = 100f - basePower;
                        // Example: weakness 50, player shield 60 and speedFactor 1 give 50 × 60 /
                        // 100 = 30.
                        damage = ((weakness) / 1) * CollidedObjectShieldStrength / 100 * speedFactor;
                        ApplyDamage(damage);
                        StartCoroutine(DelayDamage());
                    }
                    else
                    {
                        damage = (100f - shieldStrength) / 10f * speedFactor;
                        ApplyDamage(damage);
                        StartCoroutine(DelayDamage());
                    }
                    PlayCrashSound(damage);
                    break;

                case VehicleType.Obstacle:
                    // A basePower of 100 or more makes the object unbreakable. Otherwise, for
                    // example, a shield of 60 against basePower 50 gives 120 × speedFactor.
                    damage = (basePower >= 100) ? 0 : CollidedObjectShieldStrength / basePower * 100 * speedFactor;
                    ApplyDamage(damage);
                    StartCoroutine(DelayDamage());
                    break;
            }
        }

        /// <summary>
        /// Common sink for all damage: enemies update smoke from health before this hit, and
        /// showHealth objects are added to the HUD list unless already shown.
        /// </summary>
        public void ApplyDamage(float damage)
        {
            if (vehicleType == VehicleType.Enemy)
                CheckSmokeParticleRate();

            if (showHealth)
            {
                if (!showHUDHealth)
                    MonoBehaviourUI<VehicleControlHUDController>.Instance.HealthDataManager.Add(this);
            }

            currentHealth -= damage * newPlayerDamageFactor;

            // Checked before clamping, so a NaN result also counts as death. Only the hit that
            // kills runs the death effects; later hits on a dead vehicle do not repeat them.
            var wasDead = dead;
            if (!wasDead && (Single.IsNaN(currentHealth) || currentHealth <= 0))
            {
                dead = true;

                if ((vehicleType == VehicleType.Enemy)
                    || (vehicleType == VehicleType.Target))
                    OnEnemyDeath();
            }
            
            // Health never exceeds costumeHealth after a hit.
            currentHealth = Mathf.Clamp(currentHealth, 0f, costumeHealth);

            // Death effects run once, only on the hit that changes dead from false to true.
            if (dead && !wasDead)
            {
                DeadFX();
            }

            if (onChangeHealth != null)
            {
                onChangeHealth.Invoke();
            }

            // Only player hits above 1 shake the camera and update the HUD.
            if (vehicleType == VehicleType.Player && damage > 1f)
            {
                CameraShake(damage);
                MonoBehaviourUI<VehicleControlHUDController>.Instance.HealthProcces(-damage);
            }

            tempCurrentHealth = currentHealth;
        }

        /// <summary>
        /// Blocks collision damage for one second, then refreshes the player's level factor before
        /// allowing damage again.
        /// </summary>
        private IEnumerator DelayDamage()
        {
            allowDamage = false;
            yield return new WaitForSeconds(1);
            SetLevelNowDamageFactor();
            allowDamage = true;
        }

        public void SetHUDHealth(bool value)
        {
            showHUDHealth = value;
        }

        /// <summary>
        /// Restores full health, clears the dead flag and notifies listeners.
        /// </summary>
        public void ResetHealth()
        {
            currentHealth = costumeHealth;
            dead = false;

            if (onChangeHealth != null)
            {
                onChangeHealth.Invoke();
            }
        }

        /// <summary>
        /// Sets health to the given value as is, clears the dead flag and notifies listeners.
        /// </summary>
        public void ResetHealth(int curHealth)
        {
            currentHealth = curHealth;
            dead = false;

            if (onChangeHealth != null)
            {
                onChangeHealth.Invoke();
            }
        }

        public float tempCurrentHealth;

        /// <summary>
        /// Bands are checked weakest first; damage at or above the strong band's maximum plays
        /// nothing.
        /// </summary>
        private void PlayCrashSound(float maxDamage)
        {
            if (audioSource)
            {
                audioSource.volume = 1;
                if (maxDamage < WeakImpactSound.maxImpactDamage)
                {
                    if (WeakImpactSound.clips.Length > 0)
                    {
                        randomClip = Random.Range(0, WeakImpactSound.clips.Length);
                        audioSource.PlayOneShot(WeakImpactSound.clips[randomClip]);
                    }
                }
                else if (maxDamage < MediumImpactSound.maxImpactDamage)
                {
                    if (MediumImpactSound.clips.Length > 0)
                    {
                        randomClip = Random.Range(0, MediumImpactSound.clips.Length);
                        audioSource.PlayOneShot(MediumImpactSound.clips[randomClip]);
                    }
                }
                else if (maxDamage < StrongImpactSound.maxImpactDamage)
                {
                    if (StrongImpactSound.clips.Length > 0)
                    {
                        randomClip = Random.Range(0, StrongImpactSound.clips.Length);
                        audioSource.PlayOneShot(StrongImpactSound.clips[randomClip]);
                    }
                }
            }
        }

        /// <summary>
        /// Example: damage 10 vibrates with strength 15 for 0.5.
        /// </summary>
        private void CameraShake(float Strength)
        {
            MonoBehaviourSingletonAwake<VehicleCameraController>.Instance.Vibrate(Strength * 1.5f, Strength / 20);
        }

        /// <summary>
        /// Runs the trigger controller's unlock, popup, sound and offline-event actions if present,
        /// otherwise removes this object's collider. It then shows, moves and removes the dead
        /// effect.
        /// </summary>
        private void DeadFX()
        {
            if (triggerController)
            {
                if (triggerController.unlockItem)
                {
                    triggerController.UnlockItem();
                }

                if (triggerController.showCustomPopup)
                {
                    triggerController.ShowPopupMessage();
                }

                if (triggerController.AudioPlayer.audioClip)
                {
                    triggerController.AudioPlayer.Play();
                }

                if (triggerController.offlineEvent)
                {
                    OfflineEventManager.Instance.FindedItem(transform.parent);
                }
            }
            else
            {
                if (GetComponent<Collider>())
                    Destroy(GetComponent<Collider>());
            }

            if (deadVFXObject && deadVFXObject.GetComponent<Animator>())
            {
                deadVFXObject.GetComponent<Animator>().enabled = true;
                deadVFXObject.GetComponent<Animator>().Play("Show");
            }

            deadSFX.PlayOneShot();

            if (deadVFXObject && unparentVFXObject)
            {
                // Moves the effect to the top object of its hierarchy so it is not hidden or
                // destroyed along with this vehicle.
                deadVFXObject.transform.parent = deadVFXObject.transform.root;
            }

            if (deadVFXObject && destroyVFXObject)
            {
                Destroy(deadVFXObject, 0.9f);
            }

            //If need destroy main object
            if (destroyMainObject)
            {
                // Children are hidden at once and the object is destroyed one second later.
                foreach (Transform child in transform)
                { 
                    child.gameObject.SetActive(false);
                }
                Destroy(gameObject, 1f);
            }

            if (deadVFXObject && alignVFXObject)
            {
                // Copies the player's rotation but keeps only its heading, zeroing tilt and roll.
                deadVFXObject.transform.rotation = VehicleCarPlayerManager.Instance.transform.rotation;
                Vector3 EulerAngle = deadVFXObject.transform.eulerAngles;
                EulerAngle.x = 0;
                EulerAngle.z = 0;
                deadVFXObject.transform.eulerAngles = EulerAngle;
            }
            if (deadVFXObject)
            {
                deadVFXObject.SetActive(true);
            }
        }

        /// <summary>
        /// Tells the enemy AI it died and hides its minimap item; nothing happens without an
        /// EnemyAIController.
        /// </summary>
        private void OnEnemyDeath()
        {
            if (GetComponent<EnemyAIController>())
            {
                GetComponent<EnemyAIController>().Death();
                GetComponent<MiniMapItemController>().enabled = false;
            }
        }

        /// <summary>
        /// Adds health within the same 0 to costumeHealth range as damage.
        /// </summary>
        public void AddHealth(int extraHealth)
        {
            currentHealth += extraHealth;
            // Same 0 to costumeHealth range as damage.
            currentHealth = Mathf.Clamp(currentHealth, 0, costumeHealth);
        }

        /// <summary>
        /// Only the player has a level factor; it is the visual level divided by 8, kept between
        /// 0.2 and 1.0, so higher levels take more damage.
        /// </summary>
        private void SetLevelNowDamageFactor()
        {
            if (vehicleType == VehicleType.Player)
            {
                newPlayerDamageFactor = Mathf.Clamp(DatabaseManager.Instance.CurrencyData.LevelNowVisual / 8, 0.2f, 1.0f);
            }
        }

        /// <summary>
        /// Example: antiBullet 3 divides the force by 4; Bonus objects take ten times the force.
        /// The hit effect plays before damage is applied.
        /// </summary>
        public void GunShootHit(float force)
        {
            if (vehicleType == VehicleType.Player)
            {
                force /= (antiBullet + 1);
            }
            else if(vehicleType == VehicleType.Bonus)
            {
                force *= 10;
            }
            HitEffectData.Hited();
            ApplyDamage(force);
        }

        private void DeformTexture(Vector3 HitPoint)
        {
            for (var i = 0; i < vertices.Length; i++)
            {
                float distance = Vector3.Distance(HitPoint, vertices[i] + VehicleCarPlayerManager.Instance.transform.position);
                {
                    if (distance < 0.5f)
                        colors[i] = Color.black;
                    else if (distance < 1f)
                        colors[i] = (1 - distance) * 2f * Color.white;
                }
            }
            mesh.colors = colors;
        }

        /// <summary>
        /// Side of the vehicle that took a hit, chosen by contact angle.
        /// </summary>
        public enum ImpactDirection
        {
            Front = 0,
            Back = 1,
            Side = 2
        }

        /// <summary>
        /// Role of the object, which selects the damage formula, death handling and sound rules.
        /// </summary>
        public enum VehicleType
        {
            Player = 0,
            Enemy = 1,
            Traffic = 2,
            Obstacle = 3,
            Target = 4,
            Bonus = 5,
            Colleague = 6
        }
    }
}
