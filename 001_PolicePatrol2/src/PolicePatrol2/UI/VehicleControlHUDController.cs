/*
 * Runs the driving HUD for the player's car. Touch pedals, arrow keys, tilt and an on-screen wheel
 * become steer, throttle and brake values, which the code writes into the player car manager's
 * carTouchParameterData. Update reads the car controller back each frame to refresh speed, gear,
 * RPM, nitro and health. Show wires the health and nitro events once, then resets the HUD to the
 * saved control type; Hide swaps the main menu root back in. Serializable helper classes nested in
 * this controller run the floating health bars, the objective arrow, the pause menu, countdowns,
 * the pursuit gauge, voiced dialogue, info toasts, the GPS map and the continue panel. They start
 * their coroutines on the HUD singleton and reach its private fields through Instance.
 */
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI.MiniMap;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using PolicePatrol2.Core;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Members such as show, animator, AddBack, RemoveLastBack and Instance are not declared in
    /// this class, so they come from the MonoBehaviourUI base, which this class fills with its own
    /// type.
    /// </summary>
    public class VehicleControlHUDController : MonoBehaviourUI<VehicleControlHUDController>
    {
        //--- Public Variables
        public GameObject HUDFX_Root;
        public GameObject lightningRoot;
        /// <summary>
        /// Overlay that Update turns off after more than two unscaled seconds once something else
        /// activates it. Show hides it outright and zeroes the delay.
        /// </summary>
        public GameObject loadingWipe;

        //--- Serializable Variables
        [SerializeField] private Text _speedText;
        [SerializeField] private Text _gearText;
        [Separator("Health")]
        public Animator healthAnimator;
        public Text healthCounter;
        Coroutine healthCoroutine;
        [SerializeField] private Slider _healthBar;
        [SerializeField] private Image _rpmIndicator;
        [SerializeField] private GameObject defaultController;
        [SerializeField] private GameObject gyroController;
        [SerializeField] private GameObject simpleKEYController;
        [SerializeField] private GameObject steerController;
        [SerializeField] private Image _gassPedalImage;
        [SerializeField] private Image _brakePedalImage;
        [SerializeField] private Image _handBrakeImage;
        [SerializeField] private Image _arrowRighteImage;
        [SerializeField] private Image _arrowLeftImage;
        [SerializeField] private Image _steerImage;
        [SerializeField] private Image _steerLogo;
        [SerializeField] float _turnCoef = 0.2f;
        /// <summary>
        /// When true, BrakeDown feeds full throttle whenever the brake is released.
        /// ChangeController overwrites this per control type, so the inspector value only lasts
        /// until the first Show.
        /// </summary>
        [SerializeField] bool autoGas = true;

        [SerializeField] private EventTrigger steerTrigger;

        [Space]
        [SerializeField] private GameObject[] alarmEffects;

        [SerializeField] private Button hornBtn;
        [SerializeField] private Animator hornAnimator;

        [SerializeField] private GameObject ColleagueButton;
        [SerializeField] private GameObject airColleagueButton;


        /// <summary>
        /// Remembered visibility of the siren and nitro groups. Show re-shows a group only while
        /// its flag is true, so a group hidden with SirenShowHUD(false) or NitroShowHUD(false)
        /// stays hidden across later Show calls.
        /// </summary>
        private bool SirenShowHUDFlag = true;
        private bool NitroShowHUDFlag = true;
        /// <summary>
        /// Car controller cached from the player car manager in Awake or Show. Update and
        /// PauseClass.NosieSpeedGage read speed and gear from it.
        /// </summary>
        private VehicleController controller;

        [Header("Nitro Setting"), SerializeField]
        Image nitroStateImg;
        [SerializeField]
        Image nitroStateImgOnIndicator;
        [SerializeField]
        GameObject nitroEffect;
        [SerializeField]
        Button nitroBtn;

        [Space(4)]
        [SerializeField]
        Text FPSTxt;

        [Space(5)]
        public HealthDataManagerClass HealthDataManager;


        public ArrowManagerClass ArrowManager;

        [Header("Paddle Images Setting")]
        [Range(0f, 1f)]
        public float pointerUpOpacity = 0.7f;

        [Header("Pause Game"), SerializeField]
        private Button pauseGamebtn;
        [SerializeField]
        PauseClass Pause;

        [Space(10)]
        [SerializeField]
        Text timerTxt;

        public OutOfArenaDataClass OutOfArenaData;

        public PursuitDataClass pursuitData;

        public BisimManagerClass BisimManager;

        [SerializeField]
        BisimManagerClass.BisimReceiveClass bisimTest;

        [SerializeField]
        ShowMessageInfoClass ShowMessageInfo;

        /// <summary>
        /// Set true by Show and false by Hide, so other code can tell whether the HUD is up.
        /// </summary>
        [HideInInspector]
        public bool isShowing;

        /// <summary>
        /// Guards the one-time event subscriptions in Show, so repeated Show calls do not stack
        /// handlers on the health, nitro and button events.
        /// </summary>
        private bool init;

        #region Aim
        [SerializeField]
        private Color aimedColor = Color.green;
        [SerializeField]
        private Color aimNormalColor = Color.red;
        [SerializeField]
        private Color aimedAreaColor = Color.green;
        [SerializeField]
        private Color aimNormaArealColor = Color.red;
        [Separator("Aim")]
        [SerializeField]
        private RectTransform aimRoot;
        [SerializeField]
        private RectTransform aimTarget;
        [SerializeField]
        private Image aimImg;
        [SerializeField]
        private Text bulletCountTxt;

        /// <summary>
        /// Local y of the aim frame captured in Awake. The "Normal" and "FPS-GunShot" camera cases
        /// reuse it, while the other cases set fixed positions.
        /// </summary>
        float initAimFramePos;
        float initAimFrameScale;
        /// <summary>
        /// Per-XP gain on the aim follow speed in Fire. The lerp rate there is Time.deltaTime ×
        /// (0.5 + XP × 0.04), so a scaled XP of 25 gives a rate of 1.5 per second.
        /// </summary>
        private const float AimingSpeedFactor = 0.04f;
        #endregion

        /// <summary>
        /// Time.time after which Fire draws a new aim noise offset. The offset in aimNoiseAmount
        /// has the same value on both axes, so the reticle always drifts along the diagonal.
        /// </summary>
        private float aimNoiseTimer;
        private Vector2 aimNoiseAmount;
        /// <summary>
        /// Signed wheel input in the range −1.4 to 1.4. The pointer handlers write it, and Update
        /// applies it through SteerRotate while steerEnter is set.
        /// </summary>
        private float steerAmount;
        private bool steerExit;
        private bool steerEnter;
        /// <summary>
        /// Euler angles for the wheel image; only z is changed, and it eases toward the target
        /// angle rather than jumping.
        /// </summary>
        private Vector3 steerAngular;
        /// <summary>
        /// Center of the steer touch area in screen pixels: the rect width is scaled by
        /// Screen.width/2048 and halved, and the height by Screen.height/1152 and divided by 1.1.
        /// Example: a 400×300 rect on a 1024×576 screen gives (100, 136.4).
        /// </summary>
        private Vector2 steerRectCenter => new Vector2(steerTrigger.GetComponent<RectTransform>().rect.width * Screen.width / 2048 / 2, steerTrigger.GetComponent<RectTransform>().rect.height * Screen.height / 1152 / 1.1f);
        /// <summary>
        /// Length of the center vector itself, measured from the screen origin, used to normalise
        /// touch distances. For the center (100, 136.4) above, the radius is about 169 pixels.
        /// </summary>
        private float steerRectRadius => steerRectCenter.magnitude;
        /// <summary>
        /// Aim lock state kept across Fire calls. The Started flags mark a running timer coroutine,
        /// and the Locked and UnLocked flags are set by CheckLockedOnTarget and
        /// CheckUnLockedOnTarget when their waits end.
        /// </summary>
        private bool LockedOnAimTarget;
        private bool StartedLockingAimTarget;
        private bool UnLockedOnAimTarget;
        private bool StartedUnLockingAimTarget;
        Image aimTargetImage;

        [Separator("Info Location")]
        public InfoManagerClass InfoManager;

        /// <summary>
        /// Stored XP multiplied by the level-based factor below. Fire divides the noise by it and
        /// CheckLockedOnTarget divides the lock time by it, so a zero result makes both divisions
        /// infinite.
        /// </summary>
        private float FarhadXP => DatabaseManager.Instance.CurrencyData.FarhadXP * tempFarhadXPFirstPlayer;
        /// <summary>
        /// 2 × (8 − visual level), clamped to 1..10. Level 3 gives 10, level 6 gives 4, and level 8
        /// or higher gives 1, so low levels get the biggest boost.
        /// </summary>
        private float tempFarhadXPFirstPlayer => Mathf.Clamp(2 * (8 - DatabaseManager.Instance.CurrencyData.LevelNowVisual), 1, 10) ;

        /// <summary>
        /// Selected gun index spread over 0..1. With 5 guns, index 2 gives 2/4 = 0.5; a single gun
        /// gives 0 because the divisor is held at 1.
        /// </summary>
        private float GunFrameSize => (float)DatabaseManager.Instance.GunsData.indexSelected / Mathf.Max(1, DatabaseManager.Instance.GunsData.Guns.Length - 1);
        [Separator("ScreenCapture")]
        [SerializeField] SnapshotPageController ScreenCapture = null;

        [Separator("GPS")]
        public GPSClass GPS;

        [SerializeField]
        ContinueClass Continue;

        [Separator( "In Extra Root")]
        [SerializeField]
        Button cinematicSkipBtn;

        /// <summary>
        /// Unscaled seconds counted while loadingWipe is active; Show resets it to zero.
        /// </summary>
        float loadingIntroDelay;
        #region Public Methods
        /// <summary>
        /// Prepares the HUD each time it appears. The first call wires events; every call then
        /// resyncs health, nitro, siren, timer, control layout, aim and GPS with current data and
        /// starts a network check.
        /// </summary>
        public override void Show()
        {
            base.Show();
            isShowing = true;
            loadingWipe.SetActive(false);
            loadingIntroDelay = 0;

            // Looks up the controller only when it is not already cached, so a car set up after
            // Awake still gets picked up here.
            if (!controller && SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
            {
                controller = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller;
            }
            if (!init)
            {
                // Health changes refresh the bar, and a full nitro lights the glow. The nitro
                // button clears the glow only when CarTryNitro reports success, so a failed try
                // leaves it lit.
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.health.onChangeHealth += HealthState;
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carSetting.OnNitroFull += NitroFulledHandle;
                nitroBtn.onClick.AddListener(() =>
                {
                    if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.CarTryNitro())
                    {

                        NitroDeactived();
                    }
                });
                init = true;
            }
            // Syncs the readouts to the current state. AlarmChangeState(false) only acts when the
            // siren is on, because it returns early when the state already matches.
            HealthState();
            NitroDeactived();
            AlarmChangeState(false);
            if (SirenShowHUDFlag)
            {
                SirenShowHUD(true);
            }
            if (NitroShowHUDFlag)
            {
                NitroShowHUD(true);
            }
            OutOfArenaData.Deactive();
            timerTxt.text = "";
            // Rebuilds the control layout from the saved profile; this also zeroes the steer and
            // reverse inputs and sets autoGas.
            ChangeController(DatabaseManager.Instance.ProfileData.ControlType);
            foreach (var alarm in alarmEffects)
                alarm.SetActive(false);
            // Hides the aim, swaps in the current gun's target sprite and clears all four lock
            // flags, so a lock from an earlier session does not carry over into the first Fire
            // call.
            ChangeStateAim(false);
            aimTargetImage = aimTarget.GetComponent<Image>();
            aimTargetImage.sprite = DatabaseManager.Instance.GunsData.Now.aimTargetSpr;
            LockedOnAimTarget = false;
            StartedLockingAimTarget = false;
            UnLockedOnAimTarget = false;
            StartedUnLockingAimTarget = false;
            // Shows every HUD child whose name contains "Camera", using the substring match in
            // ShowButton.
            ShowButton("Camera");
            GPS.ChangeState(true);
            if (DatabaseManager.Instance.ProfileData.showFPSInGame)
                FPSTxt.gameObject.SetActive(true);
            else
                FPSTxt.gameObject.SetActive(false);
            _steerLogo.sprite = DatabaseManager.Instance.VehiclesData.vehicleNow.brandLogo;

            // Hides the main menu root while driving; Hide turns it back on.
            MonoBehaviourSingletonEnable<BaseController>.Instance.MenuRoot.SetActive(false);
            healthAnimator.gameObject.SetActive(false);

            // The network check result is stored in internetConnection, which Pause.Restart reads
            // to decide whether to play a video ad.
            StartCoroutine(MonoBehaviourUI<VehicleControlHUDController>.Instance.CheckNetwork());
        }

        /// <summary>
        /// Reverses Show: drops every floating health bar, hides the health popup and brings back
        /// the main menu root.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            isShowing = false;
            HealthDataManager.Off();
            healthAnimator.gameObject.SetActive(false);
            MonoBehaviourSingletonEnable<BaseController>.Instance.MenuRoot.SetActive(true);
        }
        #endregion

        #region Unity Events
        /// <summary>
        /// Sets up child helpers in order. The health container must exist before any Add call, and
        /// the steer triggers must be registered before SteerStop zeroes the wheel.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            HealthDataManager.Init(transform);
            ArrowManager.Init();
            Pause.Init();
            // Removes existing listeners before adding one, so the skip button ends the cinematic
            // through a single handler, and only when a CinematicController exists.
            cinematicSkipBtn.onClick.RemoveAllListeners();
            cinematicSkipBtn.onClick.AddListener(() =>
            {
                if (CinematicController.Instance != null)
                {
                    CinematicController.Instance.EndCinematic();

                }
            });
            // Captures the designer-set frame placement before any ChangeAimSizByCam call moves
            // it.
            initAimFramePos = aimImg.rectTransform.localPosition.y;
            initAimFrameScale = aimImg.rectTransform.localScale.x;
            GPS.Init();
            Continue.Init();
            SetupSteerTriggers();
            // steerAngular starts at zero, so this leaves the wheel upright. SteerPress(0) clears
            // the steer input if the car manager already exists.
            SteerStop();
            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance != null)
            {
                controller = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller;
            }
            hornBtn.interactable = true;
            hornBtn.onClick.AddListener(HornState);
        }

        
        /// <summary>
        /// Dims every pedal and arrow image to the released opacity before the first touch arrives.
        /// </summary>
        void Start()
        {
            _gassPedalImage.color = new Color(_gassPedalImage.color.r, _gassPedalImage.color.g, _gassPedalImage.color.b, pointerUpOpacity);
            _brakePedalImage.color = new Color(_brakePedalImage.color.r, _brakePedalImage.color.g, _brakePedalImage.color.b, pointerUpOpacity);
            _handBrakeImage.color = new Color(_handBrakeImage.color.r, _handBrakeImage.color.g, _handBrakeImage.color.b, pointerUpOpacity);
            _arrowRighteImage.color = new Color(_arrowRighteImage.color.r, _arrowRighteImage.color.g, _arrowRighteImage.color.b, pointerUpOpacity);
            _arrowLeftImage.color = new Color(_arrowLeftImage.color.r, _arrowLeftImage.color.g, _arrowLeftImage.color.b, pointerUpOpacity);
           

        }
        /// <summary>
        /// Per-frame HUD refresh, skipped while the page is hidden or the player car has no
        /// controller.
        /// </summary>
        void Update()
        {
            if (!show || !SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller)
            {
                return;
            }

            HealthDataManager.Update();
            
            if (ArrowManager.target) ArrowManager.Update();
            if (FPSTxt.gameObject.activeSelf) FPSTxt.text = GetFPS();
            // Speed is truncated to an int before scaling, then rounded. For example, a speed of
            // 57.9 becomes 57, and with a factor of 1.2 that is 68.4, shown as "68".
            _speedText.text = Mathf.RoundToInt((int)controller.speed * DatabaseManager.Instance.VehiclesData.FakeSpeedFactor).ToString();
            // Gears above zero show their number. Otherwise the text is "R" above a speed of 2 and
            // "N" at or below it.
            _gearText.text =  controller.currentGear > 0 ? controller.currentGear.ToString() : (controller.speed > 2 ? "R" : "N").ToString();
            _rpmIndicator.fillAmount = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.currentGearState;
            if (DatabaseManager.Instance.ProfileData.ControlType == DatabaseManager.ProfileDataClass.ControlTypeEnum.Gyro)
            {
                // Tilt steering: the accelerometer x is clamped to ±1 and doubled, giving a steer
                // range of ±2, wider than the ±1.4 of the wheel.
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.steer = Mathf.Clamp(Input.acceleration.x, -1, 1) * 2;
            }

            nitroStateImg.fillAmount = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.NitroCoolDown;
            nitroStateImgOnIndicator.fillAmount = nitroStateImg.fillAmount;

            // The wheel is driven only in Steer mode. While steerEnter is set it follows
            // steerAmount; while steerExit is set, SteerStop eases it back a step each frame.
            if (DatabaseManager.Instance.ProfileData.ControlType == DatabaseManager.ProfileDataClass.ControlTypeEnum.Steer)
            {
                if (steerEnter)
                {
                    SteerRotate(steerAmount);
                }
                if (steerExit)
                {
                    SteerStop();
                }
            }

            // Shakes the pause button once speed goes past 100.
            Pause.NosieSpeedGage();
            if (loadingWipe.activeSelf)
            {
                // Unscaled time, so the wipe still clears while the game is paused.
                loadingIntroDelay += Time.unscaledDeltaTime;
                if (loadingIntroDelay > 2)
                {
                    loadingWipe.SetActive(false);
                }
            }
        }

        #endregion

        #region Alarm
        /// <summary>
        /// Toggle form: asks for the opposite of the manager's current siren state.
        /// </summary>
        public void AlarmChangeState()
        {
            AlarmChangeState(!SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.SirenState);
        }

        public void AlarmChangeState(bool value)
        {
            // ChangeSirenState flips the state rather than setting it, so this guard keeps a
            // request for the current state from turning the siren off or on by mistake.
            if (value == SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.SirenState)
            {
                return;
            }
            foreach (var alarm in alarmEffects)
                alarm.SetActive(value);

            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.ChangeSirenState();
        }
        #endregion

        #region Horn
        /// <summary>
        /// Sounds the horn through the car manager and replays the button's Show animation on every
        /// press.
        /// </summary>
        public void HornState()
        {
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.HornState();
            hornAnimator.Play("Show");
        }

        public void HornOnOff(bool value)
        {
            hornBtn.interactable = value;
        }
        #endregion

        #region Colleague
        /// <summary>
        /// Calls the ground colleague when a level or free-ride manager exists. Both branches make
        /// the same call, and outside either mode canCol stays false.
        /// </summary>
        public void Colleague()
        {
            AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
            bool canCol = false;
            if (LevelManager.Instance)
            {
                canCol = ColleagueManager.Instance.InitColleague();
            }
            else if (FreeRideManager.Instance)
            {
                canCol = ColleagueManager.Instance.InitColleague();
            }
            // On success the button hides, and ColleagueBtnShowAgain may bring it back after 20
            // real seconds.
            if (canCol)
            {
                ColleagueButton.SetActive(false);
                StartCoroutine(ColleagueBtnShowAgain());
            }
            else
            {
                // On failure the game pauses on the Colleague page, and a back action returns to
                // the HUD and resumes.
                TimeManager.PauseGame();
                UIManager.ChangePage = PagesEnum.Colleague;
                AddBack(() =>
                {
                    UIManager.ChangePage = PagesEnum.HUD;
                    TimeManager.ResumeGame();
                });
            }
        }

        /// <summary>
        /// Showing the button also plays the arrow sound and its Show animation; hiding it is
        /// silent.
        /// </summary>
        public void ColleagueButtonShow(bool value)
        {
            ColleagueButton.SetActive(value);
            if (value)
            {
                AudioManager.Instance.SFX.ArrowUI.PlayOneShot();
                ColleagueButton.GetComponent<Animator>().Play("Show");
            }
        }
        public void AirColleagueButtonShow(bool value)
        {
            airColleagueButton.SetActive(value);
            if (value)
            {
                AudioManager.Instance.SFX.ArrowUI.PlayOneShot();
                airColleagueButton.GetComponent<Animator>().Play("Show");
            }
        }
        /// <summary>
        /// Waits 20 realtime seconds, unaffected by time scale. The button returns only while fewer
        /// than 3 colleagues have been used, and in free ride only in Mission mode.
        /// </summary>
        IEnumerator ColleagueBtnShowAgain()
        {
            yield return new WaitForSecondsRealtime(20);
            if (ColleagueManager.Instance.colleagueCounter < 3)
            {
                if (FreeRideManager.Instance)
                {
                    if (FreeRideManager.Instance.GetFreerideMode == FreeRideManager.FreerideMode.Mission)
                    {
                        ColleagueButton.SetActive(true);
                    }
                }
                else
                    ColleagueButton.SetActive(true);
            }
        }
        /// <summary>
        /// Same flow as Colleague for the air unit, except that nothing here brings the button back
        /// after a success; AirColleagueButtonShow has to do that.
        /// </summary>
        public void AirColleague()
        {
            AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
            bool canCol = false;
            if (LevelManager.Instance)
            {
                canCol = ColleagueManager.Instance.InitAirCollegue();
            }
            else if (FreeRideManager.Instance)
            {
                canCol = ColleagueManager.Instance.InitAirCollegue();
            }
            if (canCol)
            {
                airColleagueButton.SetActive(false);
                
            }
            else
            {
                TimeManager.PauseGame();
                UIManager.ChangePage = PagesEnum.Colleague;
                AddBack(() => {
                    UIManager.ChangePage = PagesEnum.HUD;
                    TimeManager.ResumeGame();
                });
            }
        }
        #endregion

        /// <summary>
        /// Stores the choice for later Show calls and toggles the parent object that holds every
        /// siren effect.
        /// </summary>
        public void SirenShowHUD(bool value)
        {
            SirenShowHUDFlag = value;
            alarmEffects[0].transform.parent.gameObject.SetActive(value);
        }
        public void NitroShowHUD(bool value)
        {
            NitroShowHUDFlag = value;
            nitroBtn.transform.parent.gameObject.SetActive(value);
        }
        /// <summary>
        /// Event handler for a full nitro charge; it lights the glow effect that NitroDeactived
        /// clears.
        /// </summary>
        void NitroFulledHandle()
        {
            nitroEffect.SetActive(true);
        }

        void NitroDeactived()
        {
            nitroEffect.SetActive(false);
        }

        #region Paddles
        /// <summary>
        /// Throttle input: any amount above zero shows the pedal at full opacity. The write is
        /// skipped when no car manager exists, so the call is harmless before the car spawns.
        /// </summary>
        public void GasDown(float amount)
        {
            _gassPedalImage.color = new Color(_gassPedalImage.color.r, _gassPedalImage.color.g, _gassPedalImage.color.b, amount > 0 ? 1 : pointerUpOpacity);
            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
            {
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.accelF = amount;
            }
        }
        /// <summary>
        /// Colors the bar by health fraction: below 0.2 red, below 0.4 orange, below 0.7 yellow,
        /// otherwise green. For example, 0.3 is orange and 0.7 is green.
        /// </summary>
        public void HealthState()
        {
            float persentage = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.health.currentHealthPercent;
            _healthBar.value = persentage;
            _healthBar.image.color = persentage < .2f ? Color.red : persentage < .4f ? new Color(1f, .5f, 0f) : persentage < .7f ? Color.yellow : Color.green;
        }
        /// <summary>
        /// Restarts the popup: a running one is stopped and hidden first, so rapid health changes
        /// show only the latest value.
        /// </summary>
        public void HealthProcces(float value)
        {
            if (healthCoroutine != null)
            {
                StopCoroutine(healthCoroutine);
                healthAnimator.gameObject.SetActive(false);
                healthCoroutine = null;
            }
            healthCoroutine = StartCoroutine(HealthProccesCoroutine(value));


        }
        /// <summary>
        /// Gains are truncated and losses rounded. A value of 12.7 shows "+ 12" in green; −12.7
        /// shows "-13" in red with the damage animation.
        /// </summary>
        IEnumerator HealthProccesCoroutine(float value)
        {
            healthAnimator.gameObject.SetActive(true);
            if (value > 0)
            {
                healthCounter.text = "+ " + (int)value;
                healthCounter.color = Color.green;
                healthAnimator.Play("Show");
            }
            else
            {
                healthCounter.text = Mathf.RoundToInt(value).ToString();
                healthCounter.color = Color.red;
                healthAnimator.Play("Show_Damage");
            }
            // Scaled-time waits: one second showing, then one second for the hide animation,
            // before the object is disabled and the slot is cleared.
            yield return new WaitForSeconds(1);
            healthAnimator.Play((value > 0 ? "Hide" : "Hide_Damage"));
            yield return new WaitForSeconds(1);
            healthAnimator.gameObject.SetActive(false);
            healthCoroutine = null;
        }

        /// <summary>
        /// Reverse input: the pedal lights only for negative amounts, and the amount goes to
        /// accelR.
        /// </summary>
        public void BrakeDown(float amount)
        {
            _brakePedalImage.color = new Color(_brakePedalImage.color.r, _brakePedalImage.color.g, _brakePedalImage.color.b, amount < 0 ? 1 : pointerUpOpacity);
            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
            {
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.accelR = amount;
            }
            if (autoGas)
            {
                // With autoGas on, releasing the brake (amount 0) gives full throttle, and
                // pressing it cuts the throttle to 0.
                GasDown(amount == 0 ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets the steer input and lights only the arrow on the side of the sign; zero dims both
        /// arrows.
        /// </summary>
        public void SteerPress(float amount)
        {
            _arrowRighteImage.color = new Color(_arrowRighteImage.color.r, _arrowRighteImage.color.g, _arrowRighteImage.color.b, amount > 0 ? 1 : pointerUpOpacity);
            _arrowLeftImage.color = new Color(_arrowLeftImage.color.r, _arrowLeftImage.color.g, _arrowLeftImage.color.b, amount < 0 ? 1 : pointerUpOpacity);
            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
            {
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.steer = amount;
            }
        }

        /// <summary>
        /// Dims both arrows but clears the steer input only if it still equals this button's value.
        /// For example, after pressing right (1), releasing left (−1) leaves the steer at 1.
        /// </summary>
        public void SteerRelease(float amount)
        {
            _arrowRighteImage.color = new Color(_arrowRighteImage.color.r, _arrowRighteImage.color.g, _arrowRighteImage.color.b, pointerUpOpacity);
            _arrowLeftImage.color = new Color(_arrowLeftImage.color.r, _arrowLeftImage.color.g, _arrowLeftImage.color.b, pointerUpOpacity);

            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.steer != amount)
                return;
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.steer = 0;
        }

        /// <summary>
        /// Adds drag, down and up handlers to the wheel's EventTrigger at runtime. The up handler
        /// runs SteerStop once, so the continued easing back relies on steerExit in Update.
        /// </summary>
        void SetupSteerTriggers()
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener((data) => { steerOnDrag((PointerEventData)data); });
            steerTrigger.triggers.Add(entry);

            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerDown;
            entry2.callback.AddListener((data) => { steerOnDown((PointerEventData)data); });
            steerTrigger.triggers.Add(entry2);

            EventTrigger.Entry entry3 = new EventTrigger.Entry();
            entry3.eventID = EventTriggerType.PointerUp;
            entry3.callback.AddListener((data) => { SteerStop(); });
            steerTrigger.triggers.Add(entry3);
        }
        /// <summary>
        /// Steering strength is the touch's distance from the center over the radius, times 1.4,
        /// capped at 1.4. A touch at half the radius gives 0.7, and the sign comes from which side
        /// of the center x it is on.
        /// </summary>
        void steerOnDrag(PointerEventData data)
        {
            float distance = Mathf.Clamp((Vector2.Distance(data.position, steerRectCenter) / steerRectRadius) * 1.4f, 0f, 1.4f);
            steerAmount = data.position.x > steerRectCenter.x ? distance : -distance;
        }

        /// <summary>
        /// Same as a drag but scaled and capped at 1.2, so the first touch steers less sharply than
        /// a drag can.
        /// </summary>
        void steerOnDown(PointerEventData data)
        {
            float distance = Mathf.Clamp((Vector2.Distance(data.position, steerRectCenter) / steerRectRadius) * 1.2f, 0f, 1.2f);
            steerAmount = data.position.x > steerRectCenter.x ? distance : -distance;
        }
        /// <summary>
        /// Starts wheel tracking; Update then calls SteerRotate each frame.
        /// </summary>
        public void SteeringStart()
        {
            steerEnter = true;
            steerExit = false;
        }
        /// <summary>
        /// Eases the wheel toward −amount × 100 degrees at a rate of 4 × deltaTime. For example,
        /// 1.4 aims for −140°. The steer input comes from steerAmount, not from the parameter.
        /// </summary>
        public void SteerRotate(float amount)
        {
            steerAngular.z = Mathf.Lerp(steerAngular.z, -amount * 100, Time.deltaTime * 4f);
            _steerImage.GetComponent<RectTransform>().localEulerAngles = steerAngular;
            SteerPress(steerAmount);
        }
        /// <summary>
        /// Ends tracking: Update switches to SteerStop, and the steer input is cleared at once.
        /// </summary>
        public void SteeringStop()
        {
            steerExit = true;
            steerEnter = false;
            steerAmount = 0;
            SteerRelease(0);
        }
        /// <summary>
        /// One easing step toward upright at 8 × deltaTime. At 60 fps the wheel closes about 13% of
        /// the angle per frame, so −140° becomes about −121° on the next frame.
        /// </summary>
        public void SteerStop()
        {
            steerAmount = 0;
            steerAngular.z = Mathf.Lerp(steerAngular.z, 0, Time.deltaTime * 8f);
            _steerImage.GetComponent<RectTransform>().localEulerAngles = steerAngular;
            SteerPress(steerAmount);
        }
        /// <summary>
        /// A fast upward drag fires nitro: the per-event y delta must exceed Screen.height × 5/360,
        /// which is 15 pixels on a 1080-pixel-high screen.
        /// </summary>
        public void OnDragNitro(BaseEventData data)
        {
            if ((data as PointerEventData).delta.y > Screen.height * 5f / 360)
            {
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.CarTryNitro();
            }
        }

        /// <summary>
        /// A fast downward drag past the same 15-pixel-per-event threshold resets the handbrake
        /// image and state, then engages the handbrake.
        /// </summary>
        public void OnDragHandBrake(BaseEventData data)
        {
            if ((data as PointerEventData).delta.y < Screen.height * -5f / 360)
            {
                OnHandBrakeUp();
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.HandBrake(true);
            }
        }

        /// <summary>
        /// Button-held handbrake: full-opacity image and brake on. OnHandBrakeUp releases both.
        /// </summary>
        public void HandBrake()
        {
            _handBrakeImage.color = new Color(_handBrakeImage.color.r, _handBrakeImage.color.g, _handBrakeImage.color.b, 1);
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.HandBrake(true);
        }
        public void OnHandBrakeUp()
        {
            _handBrakeImage.color = new Color(_handBrakeImage.color.r, _handBrakeImage.color.g, _handBrakeImage.color.b, pointerUpOpacity);
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.HandBrake(false);
        }
        #endregion
        public void ChangeCam()
        {
            VehicleCameraController.Instance.NextViewPoint();
        }

        /// <summary>
        /// Maps a menu index to a control type: 0 default, 1 gyro, 2 simple, 3 steer. Any other
        /// index keeps the saved type, yet it is still reapplied and the game resumes.
        /// </summary>
        public void ChangeControllerInHUD(int index)
        {
            switch (index)
            {
                case 0:
                    DatabaseManager.Instance.ProfileData.ControlType = DatabaseManager.ProfileDataClass.ControlTypeEnum.Default;
                    break;
                case 1:
                    DatabaseManager.Instance.ProfileData.ControlType = DatabaseManager.ProfileDataClass.ControlTypeEnum.Gyro;
                    break;
                case 2:
                    DatabaseManager.Instance.ProfileData.ControlType = DatabaseManager.ProfileDataClass.ControlTypeEnum.Simple;
                    break;
                case 3:
                    DatabaseManager.Instance.ProfileData.ControlType = DatabaseManager.ProfileDataClass.ControlTypeEnum.Steer;
                    break;
            }
            ChangeController(DatabaseManager.Instance.ProfileData.ControlType);
            TimeManager.ResumeGame();
        }
        /// <summary>
        /// Resets the reverse and steer inputs, then enables only the matching control layout. Gyro
        /// and Simple drive with automatic full throttle; Default and Steer start with zero
        /// throttle.
        /// </summary>
        public void ChangeController(DatabaseManager.ProfileDataClass.ControlTypeEnum index)
        {
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.accelR = 0f;
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.carTouchParameterData.steer = 0f;
            switch (index)
            {
                // Unlisted values leave the layout unchanged but keep the zeroed inputs.
                default:
                    return;
                case DatabaseManager.ProfileDataClass.ControlTypeEnum.Default:
                    defaultController.SetActive(true);
                    gyroController.SetActive(false);
                    simpleKEYController.SetActive(false);
                    steerController.SetActive(false);
                    autoGas = false;
                    GasDown(0f);
                    break;
                case DatabaseManager.ProfileDataClass.ControlTypeEnum.Gyro:
                    defaultController.SetActive(false);
                    gyroController.SetActive(true);
                    simpleKEYController.SetActive(false);
                    steerController.SetActive(false);
                    autoGas = true;
                    GasDown(1f);
                    break;
                case DatabaseManager.ProfileDataClass.ControlTypeEnum.Simple:
                    defaultController.SetActive(false);
                    gyroController.SetActive(false);
                    simpleKEYController.SetActive(true);
                    steerController.SetActive(false);
                    autoGas = true;
                    GasDown(1f);
                    break;
                case DatabaseManager.ProfileDataClass.ControlTypeEnum.Steer:
                    defaultController.SetActive(false);
                    gyroController.SetActive(false);
                    simpleKEYController.SetActive(false);
                    steerController.SetActive(true);
                    autoGas = false;
                    GasDown(0f);
                    break;
            }
        }
        /// <summary>
        /// Smoothed frame time for GetFPS, a field separate from Time.deltaTime.
        /// </summary>
        float deltaTime = 0.0f;
        /// <summary>
        /// Exponential average with a 0.1 weight. At a steady 60 fps the first reading is 1/0.00167
        /// ≈ 600, and later readings settle toward 60 over about 30 frames.
        /// </summary>
        string GetFPS()
        {
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
            float fps = 1.0f / deltaTime;
            return string.Format("fps " + (int)fps);
        }
        #region Timer
        /// <summary>
        /// Whole-second timer text. It is blank when the time is zero or less, or while the
        /// out-of-arena countdown owns the screen.
        /// </summary>
        public void SetTime(int time)
        {
            timerTxt.text = (time > 0 && !OutOfArenaData.active) ? TimeHelper.GetTimeStyleWithoutZeroMinutes(time) : "";
        }

        /// <summary>
        /// Millisecond variant with the same blanking rules.
        /// </summary>
        public void SetTime(float time)
        {
            timerTxt.text = ((time > 0 && !OutOfArenaData.active) ? TimeHelper.GetTimeStyleMiliSec(time) : "");
        }

        public void ClearTime()
        {
            timerTxt.text = "";
        }
        #endregion

        public void ShowInfoMessage(string message, float showTime, bool priority)
        {
            ShowMessageInfo.ShowMesssage(message, showTime, priority);
        }

        /// <summary>
        /// Hides or shows the HUD's root object without changing isShowing.
        /// </summary>
        public void ChangeStateRoot(bool value)
        {
            animator.gameObject.SetActive(value);
        }

        public void TurnOnHUDSFX(bool value)
        {
            HUDFX_Root.SetActive(value);
        }
        public void TurnOnLightningFX(bool value)
        {
            lightningRoot.SetActive(value);
        }

        public void ChangeStateCinematicButton(bool value)
        {
            cinematicSkipBtn.transform.parent.gameObject.SetActive(value);
        }
        #region Aim

        /// <summary>
        /// Moves the aim target toward screenPoint in canvas-centered coordinates and returns a hit
        /// quality. It returns 1 when the shot is locked and inside the aim frame, 0.5 when locked
        /// outside the frame, and 0 in every other case.
        /// </summary>
        public float Fire(Vector2 screenPoint)
        {
            float fine = 0;
            // Every 0.1 s the noise is redrawn as a value between −800 and 1000 divided by the
            // scaled XP. At XP 100 the offset is between −8 and 10 units on both axes.
            if (aimNoiseTimer < Time.time)
            {
                aimNoiseTimer = Time.time + .1f;
                aimNoiseAmount = UnityEngine.Random.Range(-800f, 1000f) / FarhadXP * Vector2.one;//!!!دقت
            }
            // A point outside the canvas half-extents returns 0 before the target moves or the
            // colors change.
            if (Mathf.Abs( screenPoint.x) > MonoBehaviourSingletonEnable<BaseController>.Instance.canvasRectTransform.sizeDelta.x / 2
                || Mathf.Abs( screenPoint.y) > MonoBehaviourSingletonEnable<BaseController>.Instance.canvasRectTransform.sizeDelta.y/ 2)
            { return 0; }
            aimTarget.localPosition = Vector3.Lerp(aimTarget.localPosition, screenPoint + aimNoiseAmount, Time.deltaTime * (0.5f+FarhadXP * AimingSpeedFactor));
            // Inside the aim frame rect the frame turns to the aimed color and the hit score gains
            // 0.5.
            if (screenPoint.x < aimRoot.localPosition.x + aimRoot.rect.width / 2)
            {
                if (screenPoint.x > aimRoot.localPosition.x - aimRoot.rect.width / 2)
                {
                    if (screenPoint.y < aimRoot.localPosition.y + aimRoot.rect.height / 2)
                    {
                        if (screenPoint.y > aimRoot.localPosition.y - aimRoot.rect.height / 2)
                        {
                            aimImg.color = aimedAreaColor;
                            fine = 0.5f;
                        }
                        else
                        {
                            aimImg.color = aimNormaArealColor;
                        }
                    }
                    else
                    {
                        aimImg.color = aimNormaArealColor;
                    }
                }
                else
                {
                    aimImg.color = aimNormaArealColor;
                }
            }
            else
            {
                aimImg.color = aimNormaArealColor;
            }
           

            // Lock zone: within a quarter of the target's size from its center, so the zone covers
            // the central half of the target in each axis.
            if (screenPoint.x < aimTarget.localPosition.x + aimTarget.rect.width / 4)
            {
                if (screenPoint.x > aimTarget.localPosition.x - aimTarget.rect.width / 4)
                {
                    if (screenPoint.y < aimTarget.localPosition.y + aimTarget.rect.height / 4)
                    {
                        if (screenPoint.y > aimTarget.localPosition.y - aimTarget.rect.height / 4)
                        {
                            aimTargetImage.color = aimedColor;

                            // The first frame inside starts the lock timer once and drops any
                            // pending unlock, so a brief pass through the zone does not count
                            // against the player.
                            if (!LockedOnAimTarget)
                            {
                                if (!StartedLockingAimTarget)
                                {
                                    StartCoroutine(CheckLockedOnTarget()); 
                                }
                                StopCoroutine(CheckUnLockedOnTarget());
                                StartedUnLockingAimTarget = false;

                            }
                            else
                            {
                                // Only a completed lock returns a score; before that, the frame
                                // score falls through to the final return of 0.
                                return fine + .5f;

                            }
                        }
                        else
                        {
                            // Leaving the zone starts a one-second unlock timer. After it fires,
                            // the next call outside the zone clears all four flags, so re-entering
                            // needs a fresh lock wait.
                            if (!StartedUnLockingAimTarget)
                            {
                                StartCoroutine(CheckUnLockedOnTarget()); 
                            }
                            if (UnLockedOnAimTarget)
                            {
                                LockedOnAimTarget = false;
                                StartedLockingAimTarget = false;
                                StartedUnLockingAimTarget = false;
                                UnLockedOnAimTarget = false;
                            }
                            aimTargetImage.color = aimNormalColor;

                        }
                    }
                    else
                    {
                        if (!StartedUnLockingAimTarget)
                        {
                            StartCoroutine(CheckUnLockedOnTarget());
                        }
                        if (UnLockedOnAimTarget)
                        {
                            LockedOnAimTarget = false;
                            StartedLockingAimTarget = false;
                            StartedUnLockingAimTarget = false;
                            UnLockedOnAimTarget = false;
                        }
                        aimTargetImage.color = aimNormalColor;
                    }
                }
                else
                {
                    if (!StartedUnLockingAimTarget)
                    {
                        StartCoroutine(CheckUnLockedOnTarget());
                    }
                    if (UnLockedOnAimTarget)
                    {
                        LockedOnAimTarget = false;
                        StartedLockingAimTarget = false;
                        StartedUnLockingAimTarget = false;
                        UnLockedOnAimTarget = false;
                    }
                    aimTargetImage.color = aimNormalColor;
                }
            }
            else
            {
                if (!StartedUnLockingAimTarget)
                {
                    StartCoroutine(CheckUnLockedOnTarget());
                }
                if (UnLockedOnAimTarget)
                {
                    LockedOnAimTarget = false;
                    StartedLockingAimTarget = false;
                    StartedUnLockingAimTarget = false;
                    UnLockedOnAimTarget = false;
                }

                aimTargetImage.color = aimNormalColor;
            }
            return 0;
        }
        /// <summary>
        /// Lock time shrinks with XP: 10 / XP scaled seconds, so an XP of 20 locks after 0.5 s and
        /// an XP of 5 after 2 s.
        /// </summary>
        IEnumerator CheckLockedOnTarget()
        {
            StartedLockingAimTarget = true;

            yield return new WaitForSeconds(10 / FarhadXP);
            LockedOnAimTarget = true;
        }

        /// <summary>
        /// One scaled second outside the zone before the lock is allowed to drop.
        /// </summary>
        IEnumerator CheckUnLockedOnTarget()
        {
            StartedUnLockingAimTarget = true;

            yield return new WaitForSeconds(1);
            UnLockedOnAimTarget = true;
        }

        public void ChangeStateAim(bool value)
        {
            aimImg.gameObject.SetActive(value);
            aimTarget.gameObject.SetActive(value);
        }

        /// <summary>
        /// Places and scales the aim frame per camera. Unknown names reset it to the origin at
        /// scale 1, and every scale is further enlarged by the gun size factor.
        /// </summary>
        public void ChangeAimSizByCam(string CameraName)
        {
            switch (CameraName)
            {
                case "Normal":
                    OffsetAimFrame(50, initAimFramePos, 1);
                    break;
                case "FPS-GunShot":
                    OffsetAimFrame(50, initAimFramePos, 1.2f);
                break;
                case "Heli":
                    OffsetAimFrame(-50, 250, 1.6f);
                    break;
                case "Back":
                    OffsetAimFrame(0, 200, 1.2f);
                    break;
                default:
                    OffsetAimFrame(0, 0, 1);
                    break;
            }
        }

        /// <summary>
        /// The final scale is scale × (1 + GunFrameSize). For example, "Heli" at 1.6 with a gun
        /// factor of 0.5 gives 2.4.
        /// </summary>
        void OffsetAimFrame(float RectposX, float Rectposy, float scale)
        {
            aimImg.rectTransform.localPosition = new Vector3(RectposX, Rectposy, 0);

            aimImg.rectTransform.localScale = Vector3.one * scale * (1+GunFrameSize);
        }

        public void SetBulletCount(int count)
        {
            bulletCountTxt.text = count.ToString();
        }
        #endregion

        #region ButtonHandler
        /// <summary>
        /// Substring match on the names of the HUD root's direct children, so one key can show
        /// several children.
        /// </summary>
        public void ShowButton(string button)
        {
            foreach (Transform t in animator.transform)
            {
                if (t.name.Contains(button))
                {
                    t.gameObject.SetActive(true);
                }
            }
        }
        public void HideButton(string button)
        {
            foreach (Transform t in animator.transform)
            {
                if (t.name.Contains(button))
                {
                    t.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Affects every direct child of the HUD root, including panels that are not buttons.
        /// </summary>
        public void ShowAllButton()
        {
            foreach (Transform t in animator.transform)
            {
                t.gameObject.SetActive(true);
            }
        }
        public void HideAllButton()
        {
            foreach (Transform t in animator.transform)
            {
                t.gameObject.SetActive(false);
            }
        }
        #endregion

        #region Continue
        /// <summary>
        /// Opens the continue countdown. The continue callback decides whether to close it, and the
        /// failed action runs when time runs out.
        /// </summary>
        public void ShowContinuePanel(ContinueClass.ContinueDelegate continueAction, UnityAction failedAction, int gemCount)
        {
            Continue.Show(continueAction, failedAction, gemCount);
        }
        #endregion

        /// <summary>
        /// Hides the HUD root while the snapshot page is up; ScreenCaptureHide restores both.
        /// </summary>
        public void ScreenCaptureShow(bool cameraDirector = false, bool share = true)
        {
            animator.gameObject.SetActive(false);
            ScreenCapture.Show(cameraDirector,share);
        }
        public void ScreenCaptureHide()
        {
            animator.gameObject.SetActive(true);

            ScreenCapture.Hide();
        }
        /// <summary>
        /// Result of the last CheckNetwork run; Restart shows its video ad only when this is true.
        /// </summary>
        private bool internetConnection;
        /// <summary>
        /// Waits for the end of the frame, then makes a web request. Any error marks the network as
        /// down, and no reply leaves the last value unchanged.
        /// </summary>
        IEnumerator CheckNetwork()
        {
            yield return new WaitForEndOfFrame();

            WWW www = new WWW("https://www.gamestudio.example/");
            yield return www;

            if (www.error != null)
            {
                internetConnection = false;
            }
            else
            {
                internetConnection = true;
            }
        }

    /// <summary>
    /// Pool of floating health bars for targets near the player. Entries are reused when inactive
    /// rather than destroyed, and the HUD's Update moves each active bar every frame.
    /// </summary>
    [Serializable]
    public class HealthDataManagerClass
    {
        [SerializeField]
        GameObject prefab;
        Transform parentItems;
        [SerializeField]
        float allowDistanceShow = 30;
        [SerializeField]
        float minSize = 0.1f;

        /// <summary>
        /// Every bar ever created. Inactive entries are free slots for Add.
        /// </summary>
        List<HealthControllerClass> lst = new List<HealthControllerClass>();
        /// <summary>
        /// Creates the container under the HUD with identity position and scale; Add needs it to
        /// parent new bars.
        /// </summary>
        public void Init(Transform parent)
        {
            parentItems = new GameObject("HealthData").AddComponent<RectTransform>();
            parentItems.SetParent(parent);
            parentItems.localPosition = Vector3.zero;
            parentItems.localScale = Vector3.one;
        }

        /// <summary>
        /// Static distance check against the HUD singleton's limit, so both nested entries and
        /// outside code can call it without an instance.
        /// </summary>
        public static bool FailedDistance(Vector3 pos)
        {
           return (Vector3.Distance(SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.transform.position, pos)
                 > MonoBehaviourUI<VehicleControlHUDController>.Instance.HealthDataManager.allowDistanceShow);
           
        }

        /// <summary>
        /// Ignores targets beyond the show distance, then reuses the first inactive bar. It
        /// instantiates a new prefab only when every bar is busy, so the pool grows to the peak
        /// number of visible targets.
        /// </summary>
        public void Add(Health newTarget)
        {
            if (FailedDistance(newTarget.transform.position)) return;
            if (lst.Count != 0)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    if (!lst[i].healthRoot.activeSelf)
                    {
                        lst[i].Set(newTarget);
                        return;
                    }
                }
            }
            GameObject temp = Instantiate(prefab);
            temp.transform.SetParent(parentItems);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector2.one;
            Slider slider = temp.GetComponentInChildren<Slider>();
            HealthControllerClass data = new HealthControllerClass(temp, slider);
            lst.Add(data);
            data.Set(newTarget);
        }
        /// <summary>
        /// Only active bars are updated; each one can switch itself off inside its own Update.
        /// </summary>
        public void Update()
        {
            if (lst.Count > 0)
            {
               
                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i].healthRoot.activeSelf)
                    {
                        lst[i].Update();
                    }
                }
            }
        }

        /// <summary>
        /// Releases every active bar and tells each target its HUD bar is gone.
        /// </summary>
        public void Off()
        {
            if (lst.Count != 0)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i].healthRoot.activeSelf)
                    {
                        lst[i].Off();
                    }
                }
            }
        }
        /// <summary>
        /// One floating bar bound to a single Health target.
        /// </summary>
        [Serializable]
        public class HealthControllerClass
        {
            /// <summary>
            /// Scaling range for this bar: full size at zero distance, shrinking to the minSize
            /// floor at 70 units or more.
            /// </summary>
            float maxDistance = 70;
            float minSize = 0.15f;
            public GameObject healthRoot;
            Slider slider;
            public Health target;

            public HealthControllerClass(GameObject healthRoot, Slider slider)
            {
                this.healthRoot = healthRoot;
                this.slider = slider;
            }
            /// <summary>
            /// Releases the bar when the target is gone, its health is exactly 0, or it is beyond
            /// the show distance. Otherwise the bar follows the target on screen and shows its
            /// health.
            /// </summary>
            public void Update()
            {
                if (!target || target.currentHealthPercent == 0 || FailedDistance(target.transform.position))
                {
                    Off();
                    return;
                }
                // Projects a point 1.5 units above the target through the main camera onto the
                // screen.
                healthRoot.transform.position =
                    RectTransformUtility.WorldToScreenPoint(Camera.main,target.transform.position + new Vector3(0,1.5f,0));
                slider.value = target.currentHealthPercent;
                SetSize();
            }

            /// <summary>
            /// Size is 1 − distance/70, floored at 0.15. A target 35 units away draws at 0.5; one
            /// at 65 or more draws at 0.15.
            /// </summary>
            public  void SetSize()
            {
                float distance = Vector3.Distance(SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.transform.position, target.transform.position);

                distance = 1 - Mathf.Clamp(distance, 0, maxDistance) / maxDistance;
                distance = Mathf.Clamp(distance, minSize, 1);
                slider.transform.localScale = Vector2.one * distance;

            }

            /// <summary>
            /// Frees the slot for reuse and clears the target's HUD flag before dropping the
            /// reference.
            /// </summary>
            public void Off()
            {
                healthRoot.SetActive(false);
                target.SetHUDHealth(false);
                target = null;
            }

            /// <summary>
            /// Binds the target, shows the bar and flags the target as having a HUD bar.
            /// </summary>
            public void Set(Health target)
            {
                this.target = target;
                healthRoot.SetActive(true);
                target.SetHUDHealth(true);
            }
        }
    }

    /// <summary>
    /// On-screen arrow that turns toward the current target and fades with distance. The HUD calls
    /// Update only while a target is set.
    /// </summary>
    [Serializable]
    public class ArrowManagerClass
    {
        const string Show = "Show";
        public float damping = 3f;
        public float minimumAlpha = 0.2f;
        /// <summary>
        /// Distance at which the arrow color reaches colorFar; nearer targets blend linearly from
        /// colorNear.
        /// </summary>
        public float devideDistanceColor = 8;
        /// <summary>
        /// First inspector value of distanceLimitShow, kept so ResetArrowDistance can restore it
        /// after other code changes the limit.
        /// </summary>
        float distanceLimitShowInit;
        public float distanceLimitShow = 10;

        public Transform target { get; private set; }
        public Image spr;

        Transform tr;

        Animator animator;

        public Text targetCounterTxt;

        public Image targetCounterFrame;


        public Color colorNear = Color.green;
        public Color colorFar = Color.red;

        Color ClrTemp;
        Vector3 vecTemp;
        float dis;
        /// <summary>
        /// While false, Update does nothing and SetTarget ignores new targets, until Active is
        /// called.
        /// </summary>
        bool activated = true;
        /// <summary>
        /// Last target set, so repeated SetTarget calls with the same transform skip the animation
        /// and sound.
        /// </summary>
        Transform currentTarget;

        /// <summary>
        /// Caches the arrow transform and its parent's animator. The show limit is captured only on
        /// the first Init, because later calls see a nonzero stored value.
        /// </summary>
        public void Init()
        {
            activated = true;
            tr = spr.transform;
            animator = spr.transform.parent.GetComponent<Animator>();
            if (distanceLimitShowInit == 0)
            {
                distanceLimitShowInit = distanceLimitShow;
            }
            
        }

        public void ResetArrowDistance()
        {
            distanceLimitShow = distanceLimitShowInit;
        }

        public void Update()
        {
            if (!activated)
            {
                return;
            }
            Rotate();
            ChangeAlpha();
        }
        public void Active()
        {
            activated = true;
        }
        /// <summary>
        /// Clears the target and hides the arrow and counter, so the HUD stops calling Update until
        /// a new target is set and Active is called.
        /// </summary>
        public void Deactive()
        {
            activated = false;
            target = null;
            tr.gameObject.SetActive(false);
            targetCounterTxt.gameObject.SetActive(false);
            targetCounterFrame.gameObject.SetActive(false);
            currentTarget = null;
            if (animator)
            {
                animator.StopPlayback();
            }
        }

        /// <summary>
        /// Skips repeats and calls made while deactivated. Otherwise it reveals the arrow, replays
        /// its Show animation and stores the target.
        /// </summary>
        public void SetTarget(Transform target)
        {
            if (target == currentTarget || !activated)
            {
                return;
            }
            if (!tr.gameObject.activeSelf)
            {
                tr.gameObject.SetActive(true);
            }
            if (animator)
            {
                animator.Play(Show);
            }
            AudioManager.Instance.SFX.ArrowUI.PlayOneShot();
            this.target = target;
            AudioManager.Instance.SFX.ArrowUI.PlayOneShot();
            currentTarget = target;
        }

        /// <summary>
        /// A count of zero hides the counter and frame; any other count shows them with the number.
        /// </summary>
        public void SetTargetCount(int Counter)
        {
            if (!targetCounterTxt)
            {
                return;
            }
            if (Counter == 0)
            {
                targetCounterTxt.gameObject.SetActive(false);
                targetCounterFrame.gameObject.SetActive(false);
            }
            else
            {
                targetCounterTxt.gameObject.SetActive(true);
                targetCounterTxt.text = Counter.ToString();
                targetCounterFrame.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Eases the arrow's z angle toward the value returned by VectorHelper.DistanceY, with
        /// LerpAngle taking the short way round.
        /// </summary>
        void Rotate()
        {
            dis = VectorHelper.DistanceY(SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.transform, target.position);
            vecTemp = tr.eulerAngles;
            vecTemp.z = Mathf.LerpAngle(vecTemp.z, dis, damping * Time.deltaTime);
            tr.eulerAngles = vecTemp;
        }
        /// <summary>
        /// Beyond the show limit, the arrow takes a color blended by distance over
        /// devideDistanceColor, with fixed minimumAlpha. For example, 4 units with a divisor of 8
        /// gives the midpoint color. Inside the limit, the sprite is disabled and the alpha is 0.
        /// </summary>
        void ChangeAlpha()
        {
            dis = Vector3.Distance(SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.transform.position, target.position);
            if (dis > distanceLimitShow)
            {
                if (!spr.enabled)
                {
                    spr.enabled = true;
                }
                ClrTemp = spr.color;
                ClrTemp = Color.Lerp(colorNear, colorFar, dis / devideDistanceColor);
                ClrTemp.a = minimumAlpha;
            }
            else
            {
                if (spr.enabled)
                {
                    spr.enabled = false;
                }
                ClrTemp.a = 0;
            }
            // The counter frame always takes the same color as the arrow, including the zero
            // alpha.
            spr.color = targetCounterFrame.color = ClrTemp;

        }
    }

    /// <summary>
    /// Pause menu: freezes the game, routes the camera into a render texture behind the menu and
    /// handles resume, settings, restart and exit.
    /// </summary>
    [Serializable]
    public class PauseClass
    {
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Button pauseBtn;
        [SerializeField]
        private Button resumeBtn;
        [SerializeField]
        private Button settingBtn;
        [SerializeField]
        private Button restartBtn;
        [SerializeField]
        private Button mainMenuBtn;
        /// <summary>
        /// Render texture that the main camera draws into while paused; every exit path sets the
        /// target texture back to null.
        /// </summary>
        [SerializeField]
        private RenderTexture BlurScreen;

        [Separator( "Video Ad")]
        [SerializeField]
        AdsPlayer videoAdsPlayer;

        /// <summary>
        /// The paused state is read from whether the menu object is active.
        /// </summary>
        public bool CheckPauseState
        {
            get { return animator.gameObject.activeSelf; }
        }
        /// <summary>
        /// Removes existing listeners before adding, so calling Init again does not make a button
        /// fire twice.
        /// </summary>
        public void Init()
        {
            pauseBtn.onClick.RemoveAllListeners();
            pauseBtn.onClick.AddListener(Pause);
            resumeBtn.onClick.RemoveAllListeners();
            resumeBtn.onClick.AddListener(Resume);
            settingBtn.onClick.RemoveAllListeners();
            settingBtn.onClick.AddListener(Setting);
            restartBtn.onClick.RemoveAllListeners();
            restartBtn.onClick.AddListener(Restart);
            mainMenuBtn.onClick.RemoveAllListeners();
            mainMenuBtn.onClick.AddListener(ExitGame);
        }

        /// <summary>
        /// Opens the pause menu. It does nothing while a dialogue is playing, because
        /// BisimIsPlaying blocks it.
        /// </summary>
        public void Pause()
        {
            if (MonoBehaviourUI<VehicleControlHUDController>.Instance.BisimManager.BisimIsPlaying)
            {
                return;
            }
            // Refreshes the network flag that Restart checks before showing an ad.
            MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(MonoBehaviourUI<VehicleControlHUDController>.Instance.CheckNetwork());
            MonoBehaviourSingletonEnable<BaseController>.Instance.MenuRoot.SetActive(false);
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.StopCarSound();
            AudioManager.Instance.ChangeVolumeMusic(false, 1);
            animator.gameObject.SetActive(true);
            animator.Play("Show");
            TimeManager.PauseGame();
            AnalyticsManager.Instance.EventUsingAbility("Paused");
            Camera.main.targetTexture = BlurScreen;
            // Turns the siren off and shows the snapshot page in director mode without a share
            // option.
            MonoBehaviourUI<VehicleControlHUDController>.Instance.AlarmChangeState(false);
            MonoBehaviourUI<VehicleControlHUDController>.Instance.ScreenCapture.Show(true, false);
            // Restart and main menu are hidden during time trials, leaving only resume and
            // settings.
            if (TimeTrialManager.Instance)
            {
                restartBtn.gameObject.SetActive(false);
                mainMenuBtn.gameObject.SetActive(false);
            }
            else
            {
                restartBtn.gameObject.SetActive(true);
                mainMenuBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Undoes Pause in reverse: camera back to screen, music and car sound restored, menu
        /// hidden, quality reapplied, time resumed and the director camera turned off.
        /// </summary>
        public void Resume()
        {
            if (Camera.main)
                Camera.main.targetTexture = null;
            AudioManager.Instance.ChangeVolumeMusic(true, 1);
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.PlayCarSound();
            animator.gameObject.SetActive(false);
            animator.Play("Hide");
            GameManager.QualitySetting();
            TimeManager.ResumeGame();
            MonoBehaviourUI<VehicleControlHUDController>.Instance.ScreenCapture.Hide();
            VehicleCameraController.Instance.DirectorCameraOff();
        }

        /// <summary>
        /// Switches from the HUD to the settings page. The back action reopens the in-game scene
        /// root and calls Pause again, so the player returns to the pause menu rather than to
        /// driving.
        /// </summary>
        void Setting()
        {
            MonoBehaviourSingletonEnable<BaseController>.Instance.MenuRoot.SetActive(true);
            UIManager.CurrentPage = PagesEnum.Setting;
            UIManager.ClosePage = PagesEnum.HUD;
            UIManager.OpenPageJust = PagesEnum.Setting;
            
            MonoBehaviourUI<VehicleControlHUDController>.Instance.ScreenCapture.Hide();
            VehicleCameraController.Instance.DirectorCameraOff();
            MonoBehaviourUI<VehicleControlHUDController>.Instance.AddBack(() =>
            {
                UIManager.ClosePage = PagesEnum.Setting;
                SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SwtichToMyState();
                UIManager.OpenPageJust = PagesEnum.HUD;
                Pause();

            });
        }

        /// <summary>
        /// Resumes first, then reloads whichever mode manager is present. In a level it also logs
        /// the quit against the current chapter and level names.
        /// </summary>
        void Restart()
        {
            if (Camera.main)
                Camera.main.targetTexture = null;
            AudioManager.Instance.ChangeVolumeMusic(true, 1);
            animator.gameObject.SetActive(false);
            animator.Play("Hide");
            Resume();
            if (LevelManager.Instance)
            {
                LevelManager.OpenLevelNow();
            }
            if (FreeRideManager.Instance)
            {
                FreeRideManager.OpenLevelNow();
            }
            if (TimeTrialManager.Instance)
            {
                TimeTrialManager.OpenLevelNow();
            }
            DialogManager.Instance.Hide();
            if (Camera.main)
                Camera.main.targetTexture = null;
            MonoBehaviourUI<VehicleControlHUDController>.Instance.ScreenCapture.Hide();
            VehicleCameraController.Instance.DirectorCameraOff();
            if (LevelManager.Instance)
            {
                AnalyticsManager.Instance.ProgressLevelsQuit(DatabaseManager.Instance.ChapterData.ChaptersData[LevelManager.chapterIndex].name, DatabaseManager.Instance.ChapterData.ChaptersData[LevelManager.chapterIndex].levels[LevelManager.levelIndex].name);
            }

            // The ad plays only when the last network check succeeded.
            if (MonoBehaviourUI<VehicleControlHUDController>.Instance.internetConnection == true)
            {
                videoAdsPlayer.Play(() =>
                {
                });
            }
        }

        /// <summary>
        /// Leaves the current mode. Free ride ends with a loss and returns early, before the main
        /// menu switch, the health save, the quit log and the ad.
        /// </summary>
        void ExitGame()
        {
            if (Camera.main)
                Camera.main.targetTexture = null;
           AudioManager.Instance.ChangeVolumeMusic(true, 1);
            animator.gameObject.SetActive(false);
            animator.Play("Hide");
            if (LevelManager.Instance)
            {
                LevelManager.Instance.ClearLevel();
            }
            if (FreeRideManager.Instance)
            {
                FreeRideManager.Instance.Lose(true);
                DialogManager.Instance.Hide();
                AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.MainMenu);
                 MonoBehaviourUI<VehicleControlHUDController>.Instance.ScreenCapture.Hide();
                VehicleCameraController.Instance.DirectorCameraOff();
                return;
            }
            if (TimeTrialManager.Instance)
            {
                TimeTrialManager.Instance.ClearLevel();
            }
            UIManager.ChangePage = PagesEnum.MainMenu;
            DialogManager.Instance.Hide();
            AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.MainMenu);
            DatabaseManager.Instance.VehiclesData.vehicleNow.SaveHealth();
            MonoBehaviourUI<VehicleControlHUDController>.Instance.ScreenCapture.Hide();
            VehicleCameraController.Instance.DirectorCameraOff();
            if (LevelManager.Instance != null)
            {
                AnalyticsManager.Instance.ProgressLevelsQuit(DatabaseManager.Instance.ChapterData.ChaptersData[LevelManager.chapterIndex].name, DatabaseManager.Instance.ChapterData.ChaptersData[LevelManager.chapterIndex].levels[LevelManager.levelIndex].name);
            }
            // Unlike Restart, this path plays the ad without checking the network flag.
            videoAdsPlayer.Play(null);
        }

        Vector3 pausebtnNoiseRot;
        float pausebtnScale;
        /// <summary>
        /// Wobble starts above a speed of 100 and saturates at 200. At a speed of 150 the excess is
        /// 50, giving a rotation of ±2.5° and a scale of 1 ± 0.05 that oscillate with time.
        /// </summary>
        public void NosieSpeedGage()
        {
            float speed = Mathf.Clamp(MonoBehaviourUI<VehicleControlHUDController>.Instance.controller.speed - 100f, 0, 100);
            pausebtnNoiseRot.z = speed / 20 * Mathf.Sin(speed * Time.time);
            pausebtnScale = 1 + speed / 1000 * Mathf.Cos(speed * Time.time);
            pauseBtn.transform.localEulerAngles = pausebtnNoiseRot;
            pauseBtn.transform.localScale = Vector3.one * pausebtnScale;
        }


    }

    /// <summary>
    /// Countdown panel with a looping timer sound that runs its coroutine on the HUD, calls the
    /// failed action at zero, then hides itself.
    /// </summary>
    [Serializable]
    public class OutOfArenaDataClass
    {
        [SerializeField]
        Animator animator;
        [SerializeField]
        Text timerTxt;
        [SerializeField]
        Text cautionTxt;

        /// <summary>
        /// Also read by SetTime, so the normal timer text stays blank while this countdown shows.
        /// </summary>
        public bool active { get; private set; }
        float timer;
        Coroutine TimerCoroutine;
        UnityAction FailedAction;

        /// <summary>
        /// Starts the countdown. cautionMsg and ZeroMessege default to fixed texts, and the text
        /// color defaults to red when no cautionColor is given.
        /// </summary>
        public void Active(float time, UnityAction FailedAction = null, bool ShowCaution = true, string cautionMsg = "( ﺭﺍﺮﻓ ﻝﺎﺣ ﺭﺩ) ﻩﺩﻭﺪﺤﻣ ﺯﺍ ﺝﺭﺎﺧ", string ZeroMessege = "ﺪﺷ مﺎﻤﺗ ﺖﻗﻭ", Color? cautionColor = null)
        {
            // A second call while running, or a negative time, is ignored, so only Deactive or the
            // countdown reaching zero can restart it.
            if (active || time < 0) { return; }
            AudioManager.Instance.SFX.Quiz.wrongAnswer.Play();
            AudioManager.Instance.SFX.Quiz.timer.PlayLoop();
            animator.Play("Show");
            active = true;
            timer = time;
            timerTxt.text = TimeHelper.GetZeroValue((int)timer);
            cautionTxt.gameObject.SetActive(ShowCaution);
            cautionTxt.text = cautionMsg;
            timerTxt.color = cautionTxt.color = cautionColor ?? Color.red;
            TimerCoroutine = MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(Timer(ZeroMessege));
            this.FailedAction = FailedAction;
        }
        /// <summary>
        /// Stops the sound and the coroutine and hides the panel; it does nothing when the panel is
        /// not active.
        /// </summary>
        public void Deactive()
        {
            if (!active) { return; }
            AudioManager.Instance.SFX.Quiz.timer.Stop();
            animator.Play("Hide");
            active = false;
            if (TimerCoroutine != null)
            {
                MonoBehaviourUI<VehicleControlHUDController>.Instance.StopCoroutine(TimerCoroutine);
            }
        }
        /// <summary>
        /// Counts down in scaled time. From 1 second down, the text switches to ZeroMessege. For
        /// example, 3.4 shows "3" style values until the last second.
        /// </summary>
        IEnumerator Timer(string ZeroMessege)
        {
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                timerTxt.text = timer >= 1 ? TimeHelper.GetZeroValue((int)timer) : ZeroMessege;

                yield return null;
            }
            if (FailedAction != null)
            {
                FailedAction();
            }
            Deactive();
        }
    }

    /// <summary>
    /// Chase gauge: maps the distance to the target into 0..1 between the seen zone and the escape
    /// distance.
    /// </summary>
    [Serializable]
    public class PursuitDataClass
    {
        [SerializeField]
        Animator pursuitAnimator;
        [SerializeField]
        Slider pursuitSlider;
        [SerializeField]
        Color pursuitColorSafe = Color.blue;
        [SerializeField]
        Color pursuitColorAlarm = Color.red;
        [SerializeField]
        Image pursuitIcon;

        float escapeDistance;
        float seenZone;
        float nowDis;
        /// <summary>
        /// Normalised position: with a seen zone of 50 and an escape distance of 150, a distance of
        /// 100 gives 0.5. The icon is safe-colored at 0.5 and alarm-colored at both 0 and 1.
        /// </summary>
        public void UpdatePosition(float nowDistance)
        {
            nowDis = Mathf.Clamp01((nowDistance - (seenZone)) / (escapeDistance - seenZone));
            pursuitSlider.value = nowDis;
            pursuitAnimator.SetFloat("Blend", nowDis);
            pursuitIcon.color = Color.Lerp(pursuitColorAlarm,pursuitColorSafe, (-Mathf.Abs(nowDis-0.5f)+0.5f)*2);
        }

        /// <summary>
        /// Toggles the gauge and stores the zone bounds. Passing false still overwrites the bounds
        /// with the defaults unless they are given.
        /// </summary>
        public void SetActive(bool value, float seenZone = 50, float escapeZone = 150)
        {
            pursuitAnimator.gameObject.SetActive(value);
            escapeDistance = escapeZone;
            this.seenZone = seenZone;
        }
    }
    /// <summary>
    /// Event keys used to look up default dialogue sets in BisimRiceiveDefault.
    /// </summary>
    public enum BisimDefaultReceiveEnum
    {
        Collision,
        CollisionDeath,
        EnemyScape,
    }

    /// <summary>
    /// Speaker keys matched against BisimTalkerData by GetTalker.
    /// </summary>
    public enum BisimTalkerEnum
    {
        None,
        Arash,
        Farhad,
        PoilceStation,
        PoliceCommander,
    }

    /// <summary>
    /// Plays queued dialogue lines with a speaker name, portrait and optional voice. Only one
    /// sequence runs at a time, and a priority sequence replaces the current one.
    /// </summary>
    [Serializable]
    public class BisimManagerClass
    {
        [Separator(" Ref ")]
        [SerializeField]
        Text nameTxt;
        [SerializeField]
        Text messageTxt;
        [SerializeField]
        Image talkerImg;

        /// <summary>
        /// Pause refuses to open while this is true. ApplyReceiveClear and the end of ApplyPlay
        /// reset it.
        /// </summary>
        public bool BisimIsPlaying;

        public Animator animator;

        public BisimTalkerDataClass[] BisimTalkerData;

        public BisimReceiveDefinedClass[] BisimRiceiveDefault;

        AudioSource audioSource;

        /// <summary>
        /// Running dialogue coroutine; null means idle, which Play uses to decide whether a
        /// non-priority request gets through.
        /// </summary>
        Coroutine coroutine;

        [SerializeField, Range(0, 1)]
        float volumeVoice = 1;


        /// <summary>
        /// Uses the first entry whose type matches and plays a random variant from it.
        /// </summary>
        public void Play(BisimDefaultReceiveEnum type)
        {
            BisimReceiveClass data = null;
            for (int i = 0; i < BisimRiceiveDefault.Length; i++)
            {
                if (BisimRiceiveDefault[i].type == type)
                {
                    data = BisimRiceiveDefault[i].GetRandom();
                    break;
                }
            }
            Play(data);
        }
        /// <summary>
        /// A non-priority request is dropped while another runs. Otherwise the current one is
        /// stopped, and an empty sequence ends playback without showing anything.
        /// </summary>
        public void Play(BisimReceiveClass data)
        {
            if (coroutine != null && !data.priority)
            {
                return;
            }
            ApplyReceiveClear();
            if (data.datas.Length == 0)
            {
                return;
            }
            coroutine = MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(ApplyPlay(data));
        }

        /// <summary>
        /// Ducks the music, then shows each line in order. A line with a voice waits until the clip
        /// stops; one without waits its duration in scaled seconds. At the end the music is
        /// restored and the panel hidden.
        /// </summary>
        IEnumerator ApplyPlay(BisimReceiveClass data)
        {
            BisimIsPlaying = true;
            if(data.datas.Length == 0) {
                yield break;
            }
            AudioManager.Instance.ChangeVolumeMusic(false, 1);
            int index = 0;
            messageTxt.text = "";
            animator.Play("Show");
            while (index <= data.datas.Length - 1)
            {
                nameTxt.text = GetTalker(data.datas[index].talker).name;
                talkerImg.sprite = GetTalker(data.datas[index].talker).talkingSprite;
                messageTxt.text = data.datas[index].message;
                if (data.datas[index].voice)
                {
                    audioSource = AudioManager.Instance.Play(data.datas[index].voice);
                    while (audioSource.isPlaying)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    audioSource = null;
                }
                else
                {
                    yield return new WaitForSeconds(data.datas[index].duration);
                }
                index++;
            }
            AudioManager.Instance.ChangeVolumeMusic(true, 1);
            animator.Play("Hide");
            BisimIsPlaying = false;
            coroutine = null;
        }

        /// <summary>
        /// Returns a blank entry when the speaker is unlisted, so the line shows an empty name and
        /// no portrait instead of failing.
        /// </summary>
        BisimTalkerDataClass GetTalker(BisimTalkerEnum talker)
        {
            for (int i = 0; i < BisimTalkerData.Length; i++)
            {
                if (BisimTalkerData[i].type == talker)
                { return BisimTalkerData[i];}
            }
            return new BisimTalkerDataClass();

        }

        /// <summary>
        /// Always clears BisimIsPlaying. When a sequence is running it also stops the coroutine and
        /// voice, restores the music and hides the panel.
        /// </summary>
        public void ApplyReceiveClear()
        {
            BisimIsPlaying = false;
            if (coroutine == null)
            {
                return;
            }
            MonoBehaviourUI<VehicleControlHUDController>.Instance.StopCoroutine(coroutine);
            coroutine = null;
            if (audioSource)
            {
                audioSource.Stop();
                audioSource = null;
            }
            AudioManager.Instance.ChangeVolumeMusic(true, 1);
            animator.Play("Hide");
        }

        [Serializable]
        public class BisimTalkerDataClass
        {
            public string name;
            public BisimTalkerEnum type;
            public Sprite talkingSprite;

        }
        [Serializable]
        public class BisimReceiveDefinedClass
        {
            public string name;
            public BisimDefaultReceiveEnum type;
            public BisimReceiveClass[] BisimRecieve;

            /// <summary>
            /// Reseeds Unity's random generator from the whole seconds of Time.time, then picks an
            /// index from 0 to Length − 1.
            /// </summary>
            public BisimReceiveClass GetRandom()
            {
                UnityEngine.Random.InitState((int)Time.time);
                return BisimRecieve[UnityEngine.Random.Range(0, BisimRecieve.Length)];
            }
        }

        [Serializable]
        public class BisimReceiveClass
        {
            public bool priority;
            public DataClass[] datas;

            [Serializable]
            public class DataClass
            {
                public string message;
                public AudioClip voice;
                [Tooltip(" If does not exist Voice , use this ")]
                public float duration;
                public BisimTalkerEnum talker;

            }
        }
    }

    /// <summary>
    /// Timed toast text. A priority call replaces the one on screen; a normal call is dropped while
    /// another shows.
    /// </summary>
    [Serializable]
    public class ShowMessageInfoClass
    {
        [SerializeField]
        Animator animator;
        [SerializeField]
        Text txt;

        Coroutine coroutine;
        public void ShowMesssage(string message, float showTime, bool priority)
        {
            if (coroutine != null)
            {
                if (!priority)
                {
                    return;
                }
                MonoBehaviourUI<VehicleControlHUDController>.Instance.StopCoroutine(coroutine);
                coroutine = null;
            }
            coroutine = MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(ShowMesssageProcess(message, showTime));
        }

        /// <summary>
        /// Scaled-time wait, then hide, then the slot is cleared for the next message.
        /// </summary>
        IEnumerator ShowMesssageProcess(string message, float showTime)
        {
            txt.text = message;
            animator.Play("Show");
            yield return new WaitForSeconds(showTime);
            animator.Play("Hide");
            coroutine = null;
        }
    }

    /// <summary>
    /// Inspector data for one info toast, passed to InfoManagerClass.Show.
    /// </summary>
    [Serializable]
    public class InfoClass
    {
        public bool showInfo;
        public float timeToShow;
        public string infoTxt;
        public Sprite infoIcon;
        public bool playInfoSound;
        public bool priority;
        public Color iconColor = Color.white;
    }

    /// <summary>
    /// Info toast with duplicate suppression and a priority hold.
    /// </summary>
    [Serializable]
    public class InfoManagerClass
    {
        [SerializeField]
        float duplicateTime = 15;
        [SerializeField]
        Text textShow;
        [SerializeField]
        Image iconShow;
        [SerializeField]
        Animator animator;
        [SerializeField]
        Sprite defaultIcon;

        float lastTimeShow;
        string lastInfo;
        /// <summary>
        /// Set while a priority toast is on screen and cleared when it hides; while set, every Show
        /// call is refused.
        /// </summary>
        bool Priority;
        public void Show(InfoClass InfoData, bool Force = false)
        {
            // Because && binds tighter than ||, a pending priority toast blocks even forced calls.
            // The same text within duplicateTime seconds of the last hide is skipped unless
            // forced.
            if (!Force && ((lastTimeShow + duplicateTime > Time.time) && textShow.text == InfoData.infoTxt) || Priority)
            {
                return;
            }
            Priority = InfoData.priority;
            // Empty text keeps the previous message on screen with the new icon.
            if (textShow && !string.IsNullOrEmpty(InfoData.infoTxt))
            {
                textShow.text = InfoData.infoTxt;
            }
            if (InfoData.playInfoSound)
            {
                AudioManager.Instance.SFX.PlayNotif();
            }
            iconShow.sprite = InfoData.infoIcon ? InfoData.infoIcon : defaultIcon;
            iconShow.color = InfoData.iconColor;
            animator.gameObject.SetActive(true);
            animator.Play("Show");
            // After timeToShow, hides the toast, records the time for the duplicate check and
            // releases the priority hold.
            CoroutineManager.Instance.CallAction(() =>
            {
                animator.Play("Hide");
                lastTimeShow = Time.time;
                animator.gameObject.SetActive(false);
                Priority = false;
            }, InfoData.timeToShow);
        }

    }

    /// <summary>
    /// Switches the minimap between its normal corner view and a paused full-screen map, with zoom
    /// buttons changing the map height.
    /// </summary>
    [Serializable]
    public class GPSClass
    {
        [SerializeField]
        Animator animator;
        [SerializeField]
        Button fullscreenBtn;
        [SerializeField]
        Button miniMapBtn;
        [SerializeField]
        Button zoomInBtn;
        [SerializeField]
        Button zoomOutBtn;
        [SerializeField]
        float animationDuration = 0.2f;

        /// <summary>
        /// True while the full-screen map is open; it guards both transitions against double calls.
        /// </summary>
        bool isOpen;

        public void Init()
        {
            fullscreenBtn.onClick.AddListener(ShowFullScreen);
            miniMapBtn.onClick.AddListener(ShowMiniMap);
            // The minimap button also drops the back entry that ShowFullScreen added, so the back
            // stack does not keep a stale close action.
            miniMapBtn.onClick.AddListener(MonoBehaviourUI<VehicleControlHUDController>.Instance.RemoveLastBack);
            zoomInBtn.onClick.AddListener(() =>
            {
                MiniMapManager.Instance.ChangeHeight(false);
                AudioManager.Instance.SFX.clickFotter[0].PlayOneShot();
            });

            zoomOutBtn.onClick.AddListener(() =>
            {
                MiniMapManager.Instance.ChangeHeight(true);
                AudioManager.Instance.SFX.clickFotter[1].PlayOneShot();
            });
        }
        #region Public Methods
        public void Reset()
        {
            isOpen = false;
        }

        /// <summary>
        /// Calls MiniMapManager.ChangeState(true), resets the height and marks the map closed; the
        /// value argument is not read.
        /// </summary>
        public void ChangeState(bool value)
        {
            MiniMapManager.Instance.ChangeState(true);
            MiniMapManager.Instance.HeightSettings.SetDefault();
            isOpen = false;
        }

        void ShowHelp()
        {
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Opens the full map at maximum height and pauses the game. The back action registered
        /// here runs ShowMiniMap, so back closes the map as well as the button does.
        /// </summary>
        public void ShowFullScreen()
        {
            if (isOpen)
            { return; }
            isOpen = true;
            MiniMapManager.Instance.ChangeMapSize(true);
            MiniMapManager.Instance.HeightSettings.SetMax();
            MiniMapManager.Instance.GPSstate = true;
            TimeManager.PauseGame();
            MonoBehaviourSingletonEnable<UIHelper>.Instance.AddBack(ShowMiniMap);
            AudioManager.Instance.SFX.clickSetting[UnityEngine.Random.Range(0, AudioManager.Instance.SFX.clickSetting.Length)].PlayOneShot();
            animator.gameObject.SetActive(true);
            animator.Play("Show");
            MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(ShowFullScreenProcess());
        }

        IEnumerator ShowFullScreenProcess()
        {
            yield return new WaitForSecondsRealtime(animationDuration);
        }

        /// <summary>
        /// Starts closing: the height is reset at once, and the resize and resume happen in
        /// ShowMiniMapProcess.
        /// </summary>
        void ShowMiniMap()
        {
            if (!isOpen)
            { return; }
            isOpen = false;
            animator.Play("Hide");
            MiniMapManager.Instance.HeightSettings.SetDefault();
            MiniMapManager.Instance.GPSstate = false;
            AudioManager.Instance.SFX.BackButton[UnityEngine.Random.Range(0, AudioManager.Instance.SFX.BackButton.Length)].PlayOneShot();
            MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(ShowMiniMapProcess());
        }

        /// <summary>
        /// Realtime waits let the steps run while the game is paused: the map shrinks halfway
        /// through the hide animation, and the panel is disabled and time resumed at the end.
        /// </summary>
        IEnumerator ShowMiniMapProcess()
        {
            yield return new WaitForSecondsRealtime(animationDuration / 2);
            MiniMapManager.Instance.ChangeMapSize(false);
            yield return new WaitForSecondsRealtime(animationDuration / 2);
            animator.gameObject.SetActive(false);
            TimeManager.ResumeGame();
        }
        #endregion 
    }
    /// <summary>
    /// Continue offer: a gem-priced retry with a countdown. Retry succeeds only when the continue
    /// callback returns true; otherwise the timer keeps running until failure.
    /// </summary>
    [Serializable]
    public class ContinueClass
    {
        [SerializeField]
        Animator animator;
        [SerializeField]
        Text timerTxt;
        [SerializeField]
        Image timerImg;
        [SerializeField]
        Text gemTxt;
        [SerializeField]
        Button retryBtn;
        [SerializeField]
        float animationDuration = 0.3f;
        /// <summary>
        /// Countdown length in seconds; the fill image runs from 1 down to 0 over this span.
        /// </summary>
        [SerializeField]
        int time = 10;

        /// <summary>
        /// Holds ShowProccess first and then the countdown coroutine, so a Retry during the show
        /// animation stops the countdown from ever starting.
        /// </summary>
        Coroutine timerCoroutine;
        ContinueDelegate continueAction;
        UnityAction failedAction;

        public void Init()
        {
            retryBtn.onClick.AddListener(Retry);
        }
      

        public void Show(ContinueDelegate continueAction, UnityAction failedAction, int gemCount)
        {
            this.continueAction = continueAction;
            this.failedAction = failedAction;
            gemTxt.text = gemCount.ToString();
            timerCoroutine = MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(ShowProccess());
        }

        IEnumerator ShowProccess()
        {
            animator.gameObject.SetActive(true);
            animator.Play("Show");
            yield return new WaitForSecondsRealtime(animationDuration);
            timerCoroutine = MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(TimerProccess());
        }

        /// <summary>
        /// Counts down in unscaled time. While the shop or a popup is open, the time resets to
        /// full, so the player never loses time while buying gems.
        /// </summary>
        IEnumerator TimerProccess()
        {
            float t = time;
            timerImg.fillAmount = 1;
            while (t > 0)
            {
                if (!ShopPageController.Instance.show && !PopUpController.isOpen)
                {
                    t -= Time.unscaledDeltaTime;
                    timerImg.fillAmount = t / time;
                    timerTxt.text = ((int)t).ToString();
                }
                else
                {
                    t = time;
                }
                yield return new WaitForEndOfFrame();
            }
            // On timeout, the failed action runs before the panel hides.
            if (failedAction != null)
            {
                failedAction.Invoke();
            }
            Hide();
        }

        /// <summary>
        /// Plays the hide animation and disables the panel after half the animation length, in
        /// realtime.
        /// </summary>
        public void Hide()
        {
            MonoBehaviourUI<VehicleControlHUDController>.Instance.StartCoroutine(HideProccess());
        }

        IEnumerator HideProccess()
        {
            animator.Play("Hide");
            yield return new WaitForSecondsRealtime(animationDuration / 2);
            animator.gameObject.SetActive(false);
        }
        /// <summary>
        /// Closes the panel only when the continue callback reports success; a false result leaves
        /// the countdown running.
        /// </summary>
        void Retry()
        {
            if (continueAction != null && continueAction.Invoke())
            {
                MonoBehaviourUI<VehicleControlHUDController>.Instance.StopCoroutine(timerCoroutine);
                Hide();
            }
        }

        /// <summary>
        /// Callback that tries to continue and returns whether it succeeded.
        /// </summary>
        public delegate bool ContinueDelegate();
    }

    }
}
