/*
 * Turns a trigger collider into a configurable event zone. When an object whose root is tagged
 * "Player" enters, OnTriggerEnter runs a fixed sequence of optional actions picked by inspector
 * flags: cinematics, music, events, camera, slow motion, speed, dialog, unlocks, rewards, effects,
 * lights, popups and minimap zoom. OnTriggerExit undoes the actions that last only while the
 * player is inside. Start caches the player manager that most actions depend on. Update keeps a
 * shootable trigger registered as the gun target, and pickup-style actions end in DestroyMe, which
 * removes the object.
 */
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;
using PolicePatrol2.UI.MiniMap;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace PolicePatrol2
{
    /// <summary>
    /// The collider must be set as a trigger for OnTriggerEnter and OnTriggerExit to fire. A
    /// non-reusable trigger disables this collider on the player's first exit.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class TriggerController : MonoBehaviour
    {
        #region Variables
        //trigger to use only by cinematics
        public bool reusable;
        /// <summary>
        /// Runtime gate checked at the top of OnTriggerEnter. It starts true and is cleared at the
        /// end of the first player entry when reusable is false, so every later entry returns at
        /// once.
        /// </summary>
        bool reuse = true;

        //trigger to use as a shootable target
        public bool Shootable;

        /// <summary>
        /// Cached in Start from the manager's singleton. Speed, location, health, FX rotation, car
        /// light and gun steps all dereference it without a further check, except the speed and
        /// location steps, which test it first.
        /// </summary>
        VehicleCarPlayerManager playerManager;
        /// <summary>
        /// The player's transform, used by Update to compare this trigger's distance with the
        /// current target's distance.
        /// </summary>
        Transform playerTransform;

        /// <summary>
        /// Filled in Start only when this object carries a Health component. It is what Update
        /// hands to the free-ride or level manager as the shootable target.
        /// </summary>
        Health health;
        

        #region Sounds
        /// <summary>
        /// Played on entry only when it has a clip and an AudioManager instance exists.
        /// </summary>
        [Space(5)]
        //audio to play when action played
        public AudioClipPlayer AudioPlayer;
        /// <summary>
        /// On entry this clip replaces the current music through the AudioManager, if both the clip
        /// and the manager exist.
        /// </summary>
        [SerializeField]
        AudioClip ChangeMusicClip;

        //Army managers
        [Space(5)]
        [SerializeField]
        UnityEvent Events;

        /// <summary>
        /// When set, entering fails the run: LevelManager.Lose() and FreeRideManager.Lose(true) are
        /// each called if their instance exists, so both run when both managers are present.
        /// </summary>
        [Space(5)]
        [SerializeField]
        bool FailedLevel;

        /// <summary>
        /// Spawned on entry when its prefab is set. If it has no spawn point, the player's
        /// transform is assigned as the spawn point first, and that assignment persists for later
        /// entries.
        /// </summary>
        [Separator("cinematic")]
        [SerializeField]
        CinematicPlayer cinematic;
        #endregion

        #region Camera
        /// <summary>
        /// Camera fields below are read only when a VehicleCameraController instance exists at
        /// entry.
        /// </summary>
        [Separator("Director Camera")]

        //Director Camera Setting
        [Space(4)]
        [SerializeField]
        IndexNameClass CameraChange;
        /// <summary>
        /// Hides the HUD "Camera" button on entry. Exit shows the button again only when this flag
        /// is off and a view change was configured.
        /// </summary>
        [SerializeField]
        bool CameraIconDisable;
        /// <summary>
        /// On exit, returns the camera to the view index recorded on entry, so a view change lasts
        /// only while the player is inside.
        /// </summary>
        [SerializeField]
        bool CameraChangeReturn;

        /// <summary>
        /// Director camera: turned on at entry with the fields below and turned off at exit.
        /// </summary>
        [Space(2)]
        [SerializeField]
        bool CameraDirector;
        /// <summary>
        /// Passed straight to DirectorCameraOn as its time argument.
        /// </summary>
        [SerializeField]
        float CameraDirectorTime;
        /// <summary>
        /// Offset in this trigger's local axes. A non-zero value is converted to a world position
        /// around the trigger; a zero value is passed through unchanged.
        /// </summary>
        [SerializeField]
        Vector3 CameraDirectorOffset = Vector3.zero;
        /// <summary>
        /// Shake amount passed to DirectorCameraOn. It defaults to 1.
        /// </summary>
        [SerializeField]
        float CameraDirectorShake = 1f;
        /// <summary>
        /// Field-of-view value passed to DirectorCameraOn. It defaults to 20.
        /// </summary>
        [SerializeField]
        int CameraDirectorFOV = 20;
        #endregion

        #region Slowmotion
        /// <summary>
        /// Slow motion is started on entry and ended either by a realtime timer or by exit,
        /// depending on SlowmotionTime.
        /// </summary>
        [Separator("Slowmotion")]
        [Space(4)]
        [SerializeField]
        bool Slowmotion;
        /// <summary>
        /// For example, 2 ends slow motion two real seconds after entry through StopSlowmotion.
        /// Zero or a negative value leaves the ending to OnTriggerExit.
        /// </summary>
        [SerializeField]
        [Tooltip("if time > 0 keep slow by time if not keep slowmotion by trigger exit")]
        float SlowmotionTime;
        #endregion

        #region Speed 

        /// <summary>
        /// A speed of -1 (or any negative value) means no change, because the entry step only acts
        /// on values of 0 or more.
        /// </summary>
        [Separator("Speed of Player/Enemy")]
        [Space(4)]
        [SerializeField]
        float changePlayerSpeed = -1;
        /// <summary>
        /// When set, the player manager is sent to this point on entry.
        /// </summary>
        [SerializeField]
        Transform changePlayerLocation;
        /// <summary>
        /// When set and an EnemyPathController exists, the enemy path is sent to this point on
        /// entry.
        /// </summary>
        [SerializeField]
        Transform changeEnemyLocation;
        /// <summary>
        /// Applied through SetSpeedSingleEnemy only when it is 0 or more and an EnemyPathController
        /// exists.
        /// </summary>
        [Space(2)]
        [SerializeField]
        float changeEnemySpeed = -1;

        #endregion 

        #region Dialog

        /// <summary>
        /// Shown through the DialogManager on entry whenever it holds at least one message. An
        /// empty KEY is filled in first, and the filled value stays on this instance for later
        /// entries.
        /// </summary>
        [Separator("Message (Bisim)")]
        [SerializeField]
        DialogManager.MessageDataClass message;

        /// <summary>
        /// When set, entry switches the HUD alarm on.
        /// </summary>
        [SerializeField]
        bool TurnOnSiren;
        #endregion

        #region Unlock
        /// <summary>
        /// Marks this trigger as an unlock pickup. OnEnable destroys the object at once if the
        /// configured item can't be unlocked.
        /// </summary>
        [Separator("Unlock Item")]
        public bool unlockItem;
        /// <summary>
        /// Its index selects the vehicle in the database's VehiclesSorted list for both the unlock
        /// check and the unlock.
        /// </summary>
        [SerializeField]
        DatabaseManager.VehicleSelectorClass vehicleType;
        /// <summary>
        /// Chooses which upgrade or customize list of the vehicle is unlocked, checked and named in
        /// the message.
        /// </summary>
        [SerializeField]
        ItemsType itemType;
        /// <summary>
        /// Zero-based position inside the chosen list. The unlock message shows it one-based, so 0
        /// appears as 1.
        /// </summary>
        [SerializeField]
        int itemIndex;
        /// <summary>
        /// Format string for the unlock popup. {0} receives the vehicle's persianName, {1} the
        /// one-based item number and {2} the item's display name.
        /// </summary>
        [SerializeField]
        [Multiline]
        string unlockMessage;
        #endregion

        #region HealthKit
        /// <summary>
        /// A health pickup: entry shows an info line, restores health and destroys the object.
        /// </summary>
        [Separator("Health Kit")]
        [SerializeField]
        bool increaseHealth;
        /// <summary>
        /// Used both as the amount passed to the HUD and the player and as the number printed in
        /// the info text, e.g. 25 prints as "+ 25 %".
        /// </summary>
        [SerializeField]
        [Range(0, 100)]
        float healthIncreasePercent;
        /// <summary>
        /// Label placed before the percentage in the info line.
        /// </summary>
        [SerializeField]
        string healthInfoText;
        /// <summary>
        /// Replaces the info icon only when assigned; otherwise the icon already held by infoHealth
        /// stays.
        /// </summary>
        [SerializeField]
        Sprite healthInfoIcon;

        /// <summary>
        /// Reused for every health pickup display. Its text, time and sound flag are rewritten on
        /// each entry.
        /// </summary>
        VehicleControlHUDController.InfoClass infoHealth = new VehicleControlHUDController.InfoClass();
        #endregion

        #region Coin and gem
        /// <summary>
        /// A currency pickup: entry adds the amount, shows an info line and destroys the object.
        /// </summary>
        [Separator("Coin and Gem Reward")]
        [SerializeField]
        bool rewardCurrency;
        /// <summary>
        /// Coin or Gem. The switch on entry has no other cases, so any other value adds nothing but
        /// still shows the info line and destroys the object.
        /// </summary>
        [SerializeField]
        CurrencyType rewardType;
        /// <summary>
        /// Amount added and shown. With 50 and currencyInfoText "Coins" the info line reads "Coins
        /// + 50".
        /// </summary>
        [SerializeField]
        int currencyAmount;
        /// <summary>
        /// Label placed before the amount in the currency info line.
        /// </summary>
        [SerializeField]
        string currencyInfoText;
        /// <summary>
        /// Replaces the currency info icon only when assigned.
        /// </summary>
        [SerializeField]
        Sprite currencyInfoIcon;

        /// <summary>
        /// Reused for every currency display, rewritten on each entry like infoHealth.
        /// </summary>
        VehicleControlHUDController.InfoClass infoCurrency = new VehicleControlHUDController.InfoClass();
        #endregion

        #region FX
        /// <summary>
        /// Effect shown on entry. The prefab is instantiated only when it has no parent; otherwise
        /// the referenced scene object itself is activated.
        /// </summary>
        [Separator("FX")]
        [SerializeField]
        bool showFx;
        /// <summary>
        /// Must be assigned when showFx is on, because entry reads its transform without a null
        /// check.
        /// </summary>
        [SerializeField]
        GameObject fxPrefab;
        /// <summary>
        /// Destroys the shown effect one second after entry, whether it was instantiated or the
        /// scene object was reused.
        /// </summary>
        [SerializeField]
        bool destroyFX;
        #endregion

        #region CarLight
        /// <summary>
        /// Forces the player's real lights on at full intensity while inside and restores them on
        /// exit. It also switches lights on for traffic cars that enter.
        /// </summary>
        [Separator("Car Light")]
        public bool carLight;
        /// <summary>
        /// Records the player's light state at entry. Exit restores the lights from
        /// GameManager.isNight, not from this value.
        /// </summary>
        bool carLightCondition;
        /// <summary>
        /// The front light's intensity saved at entry and written back at exit, after entry has
        /// forced it to 20.
        /// </summary>
        float carLightIntensity;
        #endregion
        #region Info
        /// <summary>
        /// Shown through the HUD info manager on entry when its showInfo flag is set.
        /// </summary>
        [Separator("Info (Location)")]
        [SerializeField]
        VehicleControlHUDController.InfoClass infoToShow;
        #endregion

        #region popup
        /// <summary>
        /// Popup shown on entry unless the trigger is Shootable. The unlock step fills it before it
        /// is shown, because the popup step comes later in OnTriggerEnter.
        /// </summary>
        [Separator("Popup")]
        public bool showCustomPopup;
        [SerializeField]
        PopUpInfoController.OptionClass popupMessage;
        #endregion

        #region Minimap
        /// <summary>
        /// Minimap zoom applied on entry. The previous zoom is recorded only when this flag is set.
        /// </summary>
        [Separator("Minimap Zoom")]
        [SerializeField]
        bool minimapZoom;
        /// <summary>
        /// The minimap height value at entry, truncated to an int, used to restore the zoom on
        /// exit.
        /// </summary>
        int initZoom;
        [SerializeField]
        [Tooltip("Zoom back mini map after ontriggereExit")]
        bool minimapZoomBack;
        /// <summary>
        /// Zoom value passed to SetZoom on entry. It defaults to 500.
        /// </summary>
        [SerializeField]
        int minimapZoomCamera = 500;
        #endregion

        #region Offline Admin Part
        /// <summary>
        /// When set, exit clears the free-ride dynamic target even outside the Standard free-ride
        /// mode.
        /// </summary>
        [Separator("Offline Event")]
        public bool offlineEvent;
        #endregion

        /// <summary>
        /// The camera view index read at entry, restored on exit when CameraChangeReturn is set.
        /// </summary>
        int initCamIndex;
        /// <summary>
        /// True between the player's entry and exit. Update uses it so a shootable trigger competes
        /// for the gun target only while the player is inside.
        /// </summary>
        bool enteredTrigger;
        /// <summary>
        /// The effect object shown on entry. DestroyMe leaves it active while hiding the other
        /// children, so it can finish or be destroyed by its own timer.
        /// </summary>
        GameObject tempFx;

        #endregion

        #region KEY
        /// <summary>
        /// Builds a key from this component's instance ID, e.g. an ID of 1234 gives "KEY_1234".
        /// </summary>
        string GetSaveKey
        {
            get
            {
                return "KEY_" + GetInstanceID();
            }
        }
        #endregion

        #region Unity Functions

        /// <summary>
        /// Unlock pickups remove themselves as soon as they are enabled when the item index is out
        /// of range or the item is already unlocked, so one can't be collected twice.
        /// </summary>
        private void OnEnable()
        {

            if (unlockItem && !IsItemUnlockable())
            {
                Destroy(gameObject);
                return;
            }
        }
        /// <summary>
        /// Runs every configured action, in the order written, for a player entry. The steps are
        /// independent flags, so any mix can fire on one entry. A later step still runs even if an
        /// earlier one started DestroyMe, because destruction waits a second. Traffic cars are
        /// handled separately at the end.
        /// </summary>
        protected void OnTriggerEnter(Collider col)
        {
            // A one-shot trigger that has already fired ignores all later contacts, including
            // traffic cars.
            if (!reuse)
                return;

            // Matches on the root's tag so that any child collider of the player vehicle counts as
            // the player.
            if (col.transform.root.tag == "Player")
            {
                enteredTrigger = true;

                #region BankaiClipPlayer
                // The cinematic, sound and music steps run first, so they start before the
                // gameplay changes below.
                if (cinematic.prefab)
                {
                    if (!cinematic.spawnPoint)
                        cinematic.spawnPoint = playerManager.transform;

                    cinematic.Spawn();
                }
                if (AudioPlayer.audioClip && AudioManager.Instance)
                {
                    AudioPlayer.Play();
                }

                if (ChangeMusicClip && AudioManager.Instance)
                {
                    AudioManager.Instance.ChangeMusic(ChangeMusicClip);
                }
                #endregion
                #region Army Manager
                // Invoked on every player entry, before the failure check.
                Events.Invoke();
                if (FailedLevel)
                {
                    if (LevelManager.Instance)
                        LevelManager.Instance.Lose();
                    if (FreeRideManager.Instance)
                        FreeRideManager.Instance.Lose(true);
                }
                #endregion
                #region Camera
                // The current view index is recorded even when no view change is configured, so
                // CameraChangeReturn always has an index to go back to.
                if (VehicleCameraController.Instance)
                {
                    initCamIndex = VehicleCameraController.Instance.GetCurrentViewIndex;
                    // An index of 0 or more wins over the name; the name is used only when the
                    // index is left at its default of -1.
                    if (CameraChange.index > -1)
                    {
                        VehicleCameraController.Instance.SetView(CameraChange.index);
                    }
                    else if (!string.IsNullOrEmpty(CameraChange.name))
                    {
                        VehicleCameraController.Instance.SetView(CameraChange.name);
                    }

                    if (CameraIconDisable)
                    {
                        // The HUD instance is used without a null check here.
                        MonoBehaviourUI<VehicleControlHUDController>.Instance.HideButton("Camera");
                    }

                    // The director camera is set up only inside the VehicleCameraController check,
                    // so no director camera starts when that controller is missing.
                    if (CameraDirector)
                    {

                        Vector3 newPos = Vector3.zero;

                        newPos = CameraDirectorOffset;

                        // Maps the local offset onto this trigger's axes, e.g. (0, 2, -5) gives a
                        // point 2 units along transform.up and 5 units against transform.forward
                        // from the trigger.
                        if (CameraDirectorOffset != Vector3.zero)
                        {
                            newPos = transform.position
                                + transform.right * CameraDirectorOffset.x
                                + transform.up * CameraDirectorOffset.y
                                + transform.forward * CameraDirectorOffset.z;
                        }

                        VehicleCameraController.Instance.DirectorCameraOn(newPos, CameraDirectorTime, CameraDirectorShake, CameraDirectorFOV, false);
                    }
                }
                #endregion
                #region Slowmotion
                // Slow motion only starts while a GameManager exists. A positive SlowmotionTime
                // ends it after that many real seconds; a time of 0 or less leaves it to
                // OnTriggerExit.
                if (Slowmotion)
                {
                    // SlowMotion is called with 0.25 as its argument. The timer below still starts
                    // even when GameManager is missing.
                    if (GameManager.Instance)
                        TimeManager.SlowMotion(0.25f);

                    if (SlowmotionTime > 0)
                    {
                        StartCoroutine(StopSlowmotion(SlowmotionTime));
                    }
                }
                #endregion
                #region Player Speed
                // A negative speed is the "no change" value, so 0 is still applied.
                if (changePlayerSpeed >= 0 && playerManager)
                {
                    playerManager.controller.SetSpeed(changePlayerSpeed);
                }
                if (changePlayerLocation && playerManager)
                {
                    playerManager.SetPoint(changePlayerLocation);
                }
                if (changeEnemyLocation && EnemyPathController.Instance)
                {
                    EnemyPathController.Instance.SetPoint(changeEnemyLocation);
                }

                if (changeEnemySpeed >= 0 && EnemyPathController.Instance)
                {
                    EnemyPathController.Instance.SetSpeedSingleEnemy(changeEnemySpeed);
                }

                #endregion
                #region Information Display
                // Messages must be non-null here, since its Length is read directly.
                if (message.Messages.Length > 0)
                {
                    if (message.KEY == string.Empty)
                    {
                        // Inside a level, the key combines the root name and this object's name,
                        // e.g. "Level3" and "Gate" give "Level3Gate". Otherwise the instance ID
                        // string is used.
                        message.KEY = transform.root.GetComponent<LevelManager>() ? transform.root.name + gameObject.name : gameObject.GetInstanceID().ToString();
                    }

                    DialogManager.Instance.Show(message);
                }
                #endregion
                #region Siren TurnON
                if (TurnOnSiren)
                {
                    VehicleControlHUDController.Instance.AlarmChangeState(true);
                }
                #endregion
                #region Unlock Item
                // UnlockItem runs before the popup step below, so the popup shows the message and
                // sprite it prepares.
                if (unlockItem)
                {
                    UnlockItem();
                }
                #endregion
                #region Health Kit
                // Builds the info line, plays the repair sound, updates the HUD and the player's
                // health, then schedules destruction.
                if (increaseHealth)
                {
                    if (healthInfoIcon)
                    {
                        infoHealth.infoIcon = healthInfoIcon;
                    }

                    // With healthInfoText "Health" and 25 the text becomes "Health + 25 % ".
                    infoHealth.infoTxt = healthInfoText + " + " + healthIncreasePercent.ToString() + " % ";
                    infoHealth.timeToShow = 3;
                    infoHealth.playInfoSound = true;

                    AudioManager.Instance.SFX.Garage.FastFix.Play();
                    VehicleControlHUDController.Instance.InfoManager.Show(infoHealth, true);
                    VehicleControlHUDController.Instance.HealthProcces(healthIncreasePercent);
                    playerManager.IncreaseHealth(healthIncreasePercent);

                    // The pickup disappears one second later through DestroyMe; its children are
                    // hidden at once.
                    StartCoroutine(DestroyMe());
                }
                #endregion
                #region Cash Reward
                if (rewardCurrency)
                {
                    switch (rewardType)
                    {
                        // In free ride the coins go to the run's cache; otherwise they are added
                        // to the saved currency.
                        case CurrencyType.Coin:
                            //add cache coin
                            if (FreeRideManager.Instance)
                            {
                                FreeRideManager.Instance.AddCoinCache(currencyAmount);
                            }
                            else
                                DatabaseManager.Instance.CurrencyData.AddCoin(currencyAmount, AnalyticsManager.ResourceItems.Test, AnalyticsManager.ResourceID.Test);

                            // Called for both branches above, so free-ride coin totals also grow
                            // outside free ride.
                            DatabaseManager.Instance.CurrencyData.AddFreeRideCoin(currencyAmount, true);
                            break;
                        case CurrencyType.Gem:
                            // Same split as coins: cached in free ride, otherwise added to saved
                            // currency.
                            if (FreeRideManager.Instance)
                            {
                                FreeRideManager.Instance.AddGemCache(currencyAmount);
                            }
                            else
                                DatabaseManager.Instance.CurrencyData.AddGem(currencyAmount, AnalyticsManager.ResourceItems.Test, AnalyticsManager.ResourceID.Test);

                            // Called for both branches, matching the coin case.
                            DatabaseManager.Instance.CurrencyData.AddFreeRideGem(currencyAmount, true);
                            break;

                    }
                    if (currencyInfoIcon)
                    {
                        infoCurrency.infoIcon = currencyInfoIcon;
                    }

                    infoCurrency.infoTxt = currencyInfoText + " + " + currencyAmount;
                    infoCurrency.timeToShow = 3;
                    infoCurrency.playInfoSound = true;

                    VehicleControlHUDController.Instance.InfoManager.Show(infoCurrency, true);

                    StartCoroutine(DestroyMe());
                }
                #endregion
                #region FX
                if (showFx)
                {
                    // A parentless reference is treated as a prefab and cloned under this trigger.
                    // A reference that already has a parent is treated as a placed scene object
                    // and simply activated.
                    if (!fxPrefab.transform.parent)
                    {
                        tempFx = Instantiate(fxPrefab);

                        tempFx.transform.parent = transform;
                        // Places the clone at the sphere collider's center when this object has a
                        // SphereCollider, otherwise at the trigger's own origin.
                        tempFx.transform.localPosition = GetComponent<SphereCollider>() ? GetComponent<SphereCollider>().center : Vector3.zero;
                        // The player's world rotation is assigned as a local rotation, so the
                        // result also depends on this trigger's own rotation.
                        tempFx.transform.localRotation = playerManager.transform.rotation;
                    }
                    else
                    {
                        tempFx = fxPrefab;
                    }
                    // Activates the effect even if the prefab asset was saved inactive.
                    tempFx.SetActive(true);
                    if (destroyFX)
                    {
                        Destroy(tempFx, 1f);
                    }
                }
                #endregion
                #region CarLight
                // Stops special weather, saves the player's light state, plays a random click
                // sound and forces the real lights on with the front light at intensity 20. Exit
                // reverses each part.
                if (carLight)
                {
                    GameManager.Instance.StopSpecialWeather(true);

                    carLightCondition = playerManager.controller.RealLightCondition();
                    carLightIntensity = playerManager.controller.RealLightIntensity();

                    // Picks any index from 0 to Length - 1, because the integer Random.Range
                    // excludes its upper bound.
                    AudioManager.Instance.SFX.clickSetting[Random.Range(0, AudioManager.Instance.SFX.clickSetting.Length)].PlayOneShot();
                    playerManager.controller.TurnRealLightOnOFF(true);
                    playerManager.TurnRealLampOnOFF(true);
                    playerManager.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = 20;
                }
                #endregion
                #region Information
                if (infoToShow.showInfo)
                {
                    showInformation();
                }
                #endregion
                #region Popup
                // Shootable triggers never show the custom popup on entry.
                if (showCustomPopup && !Shootable)
                {
                    ShowPopupMessage();
                }
                #endregion
                #region minimapzoom
                if (minimapZoom)
                {
                    // The current height is saved first so exit can restore it when
                    // minimapZoomBack is set.
                    initZoom = (int)MiniMapManager.Instance.HeightSettings.valueNow;
                    MiniMapManager.Instance.HeightSettings.SetZoom(minimapZoomCamera);
                }
                #endregion

                // Clearing reuse at the end lets the first entry run every step before the trigger
                // locks.
                if (!reusable)
                {
                    reuse = false;
                }
            }
            // Traffic cars are checked independently of the player branch, so both run if one
            // collider somehow matched both tests.
            if (col.transform.tag == "TrafficCar" && carLight)
            {
                // The component is looked up on the root and used without a null check, so every
                // collider tagged "TrafficCar" needs it on its root.
                TSTrafficAISimple trafficScript = col.transform.root.GetComponent<TSTrafficAISimple>();
                
                trafficScript. TurnOnOffCarLight(true);
                trafficScript.enterTunnle = true;
            }
        }
        /// <summary>
        /// Reverts the stay-scoped effects when the player leaves. Exit has no reuse gate, so a
        /// one-shot trigger still gets this cleanup before it disables its collider and itself.
        /// </summary>
        protected void OnTriggerExit(Collider col)
        {
            if (col.transform.root.tag == "Player")
            {
                enteredTrigger = false;

                if (!CameraIconDisable)
                {
                    // The button is shown again only when entry changed the view by index or by
                    // name.
                    if (CameraChange.index >= 0 || CameraChange.name != string.Empty)
                    {
                        MonoBehaviourUI<VehicleControlHUDController>.Instance.ShowButton("Camera");
                    }

                }

                if (CameraChangeReturn)
                {
                    // Restores the view recorded on entry.
                    VehicleCameraController.Instance.SetView(initCamIndex);
                }

                if (CameraDirector)
                {
                    // Ends the director camera started on entry. The controller instance is used
                    // without a null check here.
                    VehicleCameraController.Instance.DirectorCameraOff();
                }

                // Timed slow motion is left to StopSlowmotion; only untimed slow motion ends on
                // exit.
                if (Slowmotion && SlowmotionTime <= 0)
                {
                    TimeManager.SlowMotion(false);
                }

                if (minimapZoomBack)
                {
                    // Restores the zoom saved on entry.
                    MiniMapManager.Instance.HeightSettings.SetZoom(initZoom);
                }

                if (!reusable)
                {
                    // Both the collider and this component are disabled, so no further trigger
                    // events and no Update calls occur after the first exit.
                    GetComponent<Collider>().enabled = false;
                    enabled = false;
                }

                if (carLight)
                {
                    GameManager.Instance.StopSpecialWeather(false);
                    // Lights return to the day or night state rather than to the state saved on
                    // entry, while the intensity returns to the saved value.
                    playerManager.controller.TurnRealLightOnOFF(GameManager.isNight);
                    playerManager.TurnRealLampOnOFF(GameManager.isNight);
                    playerManager.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = carLightIntensity;
                }
                if (Shootable)
                {
                    // Clears the free-ride target in Standard mode or for offline events.
                    // Otherwise, when a LevelManager exists, its extra target is cleared instead.
                    if (FreeRideManager.Instance && (FreeRideManager.Instance.GetFreerideMode == FreeRideManager.FreerideMode.Standard || offlineEvent))
                    {
                        FreeRideManager.Instance.DynamicTarget = null;
                    }
                    else if (LevelManager.Instance)
                    {
                        LevelManager.Instance.TargetData.extraTarget = null;
                    }
                }

            }
            if (col.transform.tag == "TrafficCar" && carLight)
            {
                TSTrafficAISimple trafficScript = col.transform.root.GetComponent<TSTrafficAISimple>();

                // Only the tunnel flag is reset; the traffic car's lights stay as entry left them.
                trafficScript.enterTunnle = false;
            }
        }

        /// <summary>
        /// Caches the player manager singleton and its transform. Later steps rely on it, so the
        /// player manager must exist when this Start runs.
        /// </summary>
        void Start()
        {
            playerManager = VehicleCarPlayerManager.Instance;
            playerTransform = playerManager.transform;

            // Shootable triggers need a Health component here, since Update passes this field as
            // the target.
            if (GetComponent<Health>())
            {
                health = GetComponent<Health>();
            }

        }

        #region Shootable things
        /// <summary>
        /// While the player is inside a shootable trigger, claims the gun target every 15th frame,
        /// which at 60 fps is four checks a second.
        /// </summary>
        void Update()
        {
            if (Shootable && enteredTrigger)
            {
                if (Time.frameCount % 15 == 0)
                {
                    if (FreeRideManager.Instance)
                    {
                        // Another trigger already holds the target, so this one takes over only if
                        // it is closer to the player. For example, at 8 units against the holder's
                        // 12 units, this one wins.
                        if (FreeRideManager.Instance.DynamicTarget != health && FreeRideManager.Instance.DynamicTarget)
                        {
                            if (Vector3.Distance(playerTransform.position, transform.position) < Vector3.Distance(playerTransform.position, FreeRideManager.Instance.DynamicTarget.transform.position))
                            {
                                FreeRideManager.Instance.DynamicTarget = health;
                            }
                        }
                        else
                        {
                            // Reached when the target is empty or already this trigger's health,
                            // so the assignment is idempotent in the second case.
                            FreeRideManager.Instance.DynamicTarget = health;
                        }
                    }
                    else if (LevelManager.Instance)
                    {
                        // In levels there is no distance contest; the latest trigger to run this
                        // check sets the extra target.
                        LevelManager.Instance.TargetData.extraTarget = health;
                    }
                    // Gun use is allowed again on every check while the player is inside.
                    playerManager.SetAllowUsingGun(true);
                }
            }
        }
        #endregion

        #region slowmotion
        /// <summary>
        /// Uses realtime seconds, so the wait isn't stretched by the slowed time scale.
        /// </summary>
        IEnumerator StopSlowmotion(float timer)
        {
            yield return new WaitForSecondsRealtime(timer);
            TimeManager.SlowMotion(false);
        }
        #endregion

        #region Parts Unlock
        /// <summary>
        /// Selects the database list that UnlockItem and IsItemUnlockable use. The first eleven
        /// values map to upgrade lists and the rest to customize lists.
        /// </summary>
        public enum ItemsType
        {
            Engine,
            ECU,
            TurboCharge,
            BrakeDisk,
            GearBox,
            Nitro,
            Tire,
            FrontShield,
            SideShield,
            BackShield,
            BulletProofGlass,
            PowerCage,
            Spoiler,
            CarHeight,
            Exhaust,
            BodyColor,
            Siren,
            MirrorWindow,
            Ring,
            RingColor,
            SirenColor,
            ShieldColor,
        }
        /// <summary>
        /// Unlocks one item of the chosen vehicle, fills the popup sprite from the same item and
        /// saves the vehicle. It then formats the unlock message into the popup, plays a success
        /// sound and schedules destruction. The popup is only filled here; the entry step that
        /// follows shows it.
        /// </summary>
        public void UnlockItem()
        {
            switch (itemType)
            {
                case ItemsType.Engine:

                    // Upgrade entries supply only a sprite to the popup. The customize entries
                    // further down also supply a color.
                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].EngineUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].EngineUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.ECU:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ECUUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ECUUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.TurboCharge:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TurboChargeUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TurboChargeUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.BrakeDisk:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BrakeDiskUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BrakeDiskUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.GearBox:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].GearBoxUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].GearBoxUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.Nitro:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].NitroUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].NitroUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.Tire:


                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TireUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TireUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.FrontShield:


                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].FrontShieldUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].FrontShieldUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.SideShield:


                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SideShieldUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SideShieldUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.BackShield:


                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BackShieldUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BackShieldUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.BulletProofGlass:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BulletProofGlassUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BulletProofGlassUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.PowerCage:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].PowerCageUpgrade.Upgrades[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].PowerCageUpgrade.Upgrades[itemIndex].spr;
                    }
                    break;
                case ItemsType.Spoiler:

                    // From Spoiler onward the items come from customize lists, whose popups also
                    // copy the item's color.
                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SpoilerCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SpoilerCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SpoilerCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.CarHeight:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].CarHeightCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].CarHeightCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].CarHeightCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.Exhaust:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ExhaustCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ExhaustCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ExhaustCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.BodyColor:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BodyColorCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BodyColorCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BodyColorCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.Siren:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.MirrorWindow:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].MirrorWindowCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].MirrorWindowCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].MirrorWindowCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.Ring:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.RingColor:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingColorCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingColorCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingColorCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.ShieldColor:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ShieldColorCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ShieldColorCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ShieldColorCustomize.Items[itemIndex].color;
                    }
                    break;
                case ItemsType.SirenColor:

                    DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenColorCustomize.Items[itemIndex]._lock = false;
                    if (showCustomPopup)
                    {
                        popupMessage.messageSpr = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenColorCustomize.Items[itemIndex].spr;
                        popupMessage.messageSprColor = DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenColorCustomize.Items[itemIndex].color;
                    }
                    break;
            }

            // Saves only the selected vehicle's entry, after the lock flag has been cleared.
            DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].Save();

            // With itemIndex 2 the message shows 3. The item name passes through ToPersian before
            // formatting.
            string msg = string.Format(unlockMessage, DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].persianName, itemIndex + 1, GetItemPersianName(itemType).ToPersian());

            // These popup layout values overwrite whatever the inspector set, but only for unlock
            // triggers.
            popupMessage.Scale = 0.6f;
            popupMessage.offset = new Vector2(500, 250);

            popupMessage.showBackGround = false;
            popupMessage.message = msg;

            AudioManager.Instance.SFX.Quiz.correctAnswer.Play();

            // The pickup disappears one second later, even when the popup is still to be shown.
            StartCoroutine(DestroyMe());
        }
        /// <summary>
        /// Returns true only when itemIndex is below the chosen list's length and that item is
        /// still locked. Any other case, including an item type without a case, falls to false.
        /// </summary>
        bool IsItemUnlockable()
        {
            switch (itemType)
            {
                case ItemsType.Engine:
                    // The length test comes first, so an index past the end returns false instead
                    // of indexing the list.
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].EngineUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].EngineUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.ECU:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ECUUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ECUUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.TurboCharge:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TurboChargeUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TurboChargeUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.BrakeDisk:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BrakeDiskUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BrakeDiskUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.GearBox:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].GearBoxUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].GearBoxUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.Nitro:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].NitroUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].NitroUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.Tire:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TireUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].TireUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.FrontShield:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].FrontShieldUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].FrontShieldUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.SideShield:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SideShieldUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SideShieldUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.BackShield:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BackShieldUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BackShieldUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.BulletProofGlass:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BulletProofGlassUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BulletProofGlassUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.PowerCage:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].PowerCageUpgrade.Upgrades.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].PowerCageUpgrade.Upgrades[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.Spoiler:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SpoilerCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SpoilerCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.CarHeight:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].CarHeightCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].CarHeightCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.Exhaust:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ExhaustCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ExhaustCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.BodyColor:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BodyColorCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].BodyColorCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.Siren:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.MirrorWindow:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].MirrorWindowCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].MirrorWindowCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.Ring:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.RingColor:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingColorCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].RingColorCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.ShieldColor:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ShieldColorCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].ShieldColorCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
                case ItemsType.SirenColor:
                    if (itemIndex < DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenColorCustomize.Items.Length && DatabaseManager.Instance.VehiclesData.VehiclesSorted[vehicleType.index].SirenColorCustomize.Items[itemIndex]._lock)
                    {
                        return true;
                    }
                    break;
            }

            // Reached when the item is out of range, already unlocked or of a type the switch
            // doesn't cover.
            return false;
        }
        #endregion

        /// <summary>
        /// The same HUD alarm change that the TurnOnSiren flag makes on entry, callable directly
        /// from other code.
        /// </summary>
        public void TurnSirenOn()
        {
            VehicleControlHUDController.Instance.AlarmChangeState(true);
        }

        #region Information
        /// <summary>
        /// Shows infoToShow through the HUD info manager when the entry step finds its showInfo
        /// flag set.
        /// </summary>
        void showInformation()
        {
            VehicleControlHUDController.Instance.InfoManager.Show(infoToShow, true);
        }
        #endregion
        #region Popup
        /// <summary>
        /// Sets a fixed image scale and hide value before handing the popup to the popup
        /// controller. The caller must have filled the message first.
        /// </summary>
        public void ShowPopupMessage()
        {
            popupMessage.imgLocalScale = 1f;
            popupMessage.hidePopUp = 5;
            MonoBehaviourMinimalUI<PopUpInfoController>.Instance.Show(popupMessage);
        }
        #endregion

        #region Common
        /// <summary>
        /// Hides every direct child except the shown effect at once, waits Timer scaled seconds (1
        /// by default) and then destroys this object. Several pickup steps can each start one on a
        /// single entry.
        /// </summary>
        IEnumerator DestroyMe(float Timer = 1f)
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject != tempFx)
                {
                    child.gameObject.SetActive(false);
                }
            }

            // WaitForSeconds follows the game's time scale, so slow motion lengthens this delay.
            yield return new WaitForSeconds(Timer);
            

            Destroy(this.gameObject);
        }

        /// <summary>
        /// Maps each item type to the display text used as {2} in the unlock message. Types without
        /// their own case fall to the default branch.
        /// </summary>
        string GetItemPersianName(ItemsType item)
        {
            switch (item)
            {
                case ItemsType.Engine:
                    return "موتور";
                case ItemsType.ECU:
                    return "ECU";
                case ItemsType.TurboCharge:
                    return "توربو";
                case ItemsType.BrakeDisk:
                    return "دیسک ترمز";
                case ItemsType.GearBox:
                    return "جعبه دنده";
                case ItemsType.Nitro:
                    return "نیترو";
                case ItemsType.Tire:
                    return "تایر";
                case ItemsType.FrontShield:
                    return "سپر جلو";
                case ItemsType.SideShield:
                    return "سپر کنار";
                case ItemsType.BackShield:
                    return "سپر پشت";
                case ItemsType.BulletProofGlass:
                    return "ضد گلوله";
                case ItemsType.PowerCage:
                    return "قفسه اتاق";
                case ItemsType.Spoiler:
                    return "باله پشت";
                case ItemsType.CarHeight:
                    return "تنظیم ارتفاع";
                case ItemsType.Exhaust:
                    return "اگزوز";
                case ItemsType.BodyColor:
                    return "رنگ بدنه";
                case ItemsType.Siren:
                    return "آژیر پلیس";
                case ItemsType.MirrorWindow:
                    return "آینه";
                case ItemsType.Ring:
                    return "رینگ";
                case ItemsType.RingColor:
                    return "رنگ رینگ";
                default:
                    return "";
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Describes a camera view by index or by name. The index wins whenever it is 0 or more.
        /// </summary>
        [System.Serializable]
        public class IndexNameClass
        {
            public string name;
            /// <summary>
            /// -1 means no index, so the entry step falls back to the name.
            /// </summary>
            public int index = -1;
        }
    }
}
