/*
 * Runs the garage screen, where the player steps through a list of visible vehicles, buys or
 * selects one, reads its stat sliders and repair state, and opens the upgrade, shield and
 * customize sub-menus. Show builds itemsShow, which may be filtered, finds the current vehicle in
 * it, and calls InitItem to refresh the panels, mesh and logo for vehicleNow; OnGUI then eases the
 * sliders toward its stats. vehicleSelectedIndex points into itemsShow, while VehicleSelectedIndex
 * maps that entry to the database's sorted index. The nested ShopItemsDataClass lists items for
 * the chosen sub-menu and reports choices back through ApplyItemState, and Play runs CarExitGarage
 * before the supplied action.
 */
using static PolicePatrol2.DatabaseManager;
using static PolicePatrol2.DatabaseManager.VehiclesDataClass;
using static PolicePatrol2.DatabaseManager.VehiclesDataClass.VehicleDataClass;
using PolicePatrol2.Core.Managers;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Singleton-style UI page. The nested ShopItemsDataClass reaches it both through its own
    /// GarageMenuController field and through the base type's static Instance, so both must point
    /// at this live object.
    /// </summary>
    public class GarageMenuController : MonoBehaviourUI<GarageMenuController>
    {
        #region InitAction
        /// <summary>
        /// ShopItemsData.Init must run before any Set or Close call, because it creates the pooled
        /// Items array those methods index. The back-reference assigned next is what Close and
        /// ReadyToBuyItem call into.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            ShopItemsData.Init();
            ShopItemsData.GarageMenuController = this;
            // Show later removes every listener on this button and adds this one again, so it
            // stays registered exactly once after any Show.
            mechanicRepairBtn.onClick.AddListener(RepairWithMechanic);
        }
        /// <summary>
        /// Reloads the unfiltered list and starts from the stored selected index. Each sub-menu's
        /// highlighted animator is returned to the Default state and its index reset to 0, so the
        /// next Show*Items call rebuilds its selection from the first item.
        /// </summary>
        private void OnEnable()
        {
            itemsShow = DatabaseManager.Instance.VehiclesData.GetAllSortedVisibleVehicles;
            vehicleSelectedIndex = DatabaseManager.Instance.VehiclesData.indexSelected;
            InitItem(initPanels: true);
            upgradeItems[upgradeItemIndex].Play(UnselectState);
            upgradeItemIndex = 0;
            shieldUpgradeItems[shieldUpgradeItemIndex].Play(UnselectState);
            shieldUpgradeItemIndex = 0;
            customizeItems[customizeItemIndex].Play(UnselectState);
            customizeItemIndex = 0;
        }
        private void OnDisable()
        {
            if (carTemp)
            {
                Destroy(carTemp.gameObject);
            }
        }

        #endregion

        #region Choose Item

        [SerializeField] private GarageMenuController.HealthPanelClass HealthPanel;

        /// <summary>
        /// One InfoSliderClass per displayed stat. OnGUI fills each with the current value and the
        /// preview value, and OffsetUpgradeValueOn writes their difference labels.
        /// </summary>
        [SerializeField, Separator("Sliders")] private InfoSliderClass Speed;
        [SerializeField] private InfoSliderClass Acc;
        [SerializeField] private InfoSliderClass Power;
        [SerializeField] private InfoSliderClass Brake;
        [SerializeField] private InfoSliderClass Nos;
        [SerializeField] private InfoSliderClass Control;

        [SerializeField, Space(5f)] private GameObject lockPanel;
        [SerializeField] private Text lockLevelNeeded;

        [SerializeField, Space(5f)] private GameObject pricePanel;
        [SerializeField] private Text priceTxt;

        [SerializeField, Space(5f)] private GameObject selectBtn;
        [SerializeField] private GameObject selectTick;

        [SerializeField, Space(5f)] private GameObject arrowPanel;
        [SerializeField] private Button arrowRight;
        [SerializeField] private Button arrowLeft;

        /// <summary>
        /// Lerp factor, multiplied by unscaled delta time. For example, 5 × 0.02 s gives 0.1, so
        /// each call closes about a tenth of the remaining gap between slider and target.
        /// </summary>
        [SerializeField] private float sliderSpeed = 5f;

        [SerializeField] private Transform spawnPoint;
        [SerializeField] private CameraGarageController cameraGarage;

        [SerializeField] private Color sliderUpColor = Color.green;
        [SerializeField] private Color sliderDownColor = Color.red;

        /// <summary>
        /// Position within itemsShow, not within the database's sorted list; read
        /// VehicleSelectedIndex when a database index is needed.
        /// </summary>
        private int vehicleSelectedIndex;
        /// <summary>
        /// Cached database entry for the vehicle on display. InitItem reassigns it, and OnGUI, the
        /// repair methods and the shop callbacks all read it.
        /// </summary>
        private VehicleDataClass vehicleNow;

        private Transform carTemp;

        [SerializeField, Space(5f)] private Animator settingsPanel;

        [SerializeField, Space(5f)] private Animator upgradeItemsPanel;
        [SerializeField] private Animator[] upgradeItems;
        private int upgradeItemIndex;

        [SerializeField, Space(5f)] private Animator shieldUpgradeItemsPanel;
        [SerializeField] private Animator[] shieldUpgradeItems;
        private int shieldUpgradeItemIndex;

        [SerializeField, Space(5f)] private Animator customizeItemsPanel;
        [SerializeField] private Animator[] customizeItems;
        [SerializeField] private ShopItemsDataClass ShopItemsData;
        private int customizeItemIndex;

        public VehicleMeshController VehicleMesh;

        public PoliceHornController horn;

        /// <summary>
        /// Translates the position in itemsShow into the index GetSortedIndex gives for that
        /// vehicle. When itemsShow is a filtered subset, position 0 here need not be index 0 in
        /// VehiclesSorted, so every database call in this class goes through this property.
        /// </summary>
        public int VehicleSelectedIndex
        {
            get
            {
                return DatabaseManager.Instance.VehiclesData.GetSortedIndex(itemsShow[vehicleSelectedIndex]);
            }
        }
        [SerializeField] private CameraPointDataClass CamPoints;

        [SerializeField] private Animator GarageAnimator;
        [SerializeField, Space(5f)] private Animator animatorPlayBtn;
        [SerializeField] private Button playBtn;
        [SerializeField] private Button nextButton;
        [SerializeField] private SnapshotPageController SnapshotController;
        /// <summary>
        /// Set together with havePlayAction in Show, true only when a play action was supplied.
        /// ChangePlayState and orbit mode read this flag before touching the play button animator.
        /// </summary>
        private bool PlayEventState;
        private bool havePlayAction;

        /// <summary>
        /// Starts true, so the forced-online check on the play button only triggers after a
        /// CheckNetwork request has finished with an error.
        /// </summary>
        private bool internetConnection = true;

        [SerializeField, Separator("SFX")] private AudioClipPlayer buyVehicleSFX;
        [SerializeField] private AudioClipPlayer swapVehicleSFX;
        [SerializeField] private AudioClipPlayer buyUpgradeSFX;

        [SerializeField, Separator("LOGO")] private Animator carLogoRoot;
        [SerializeField] private Image carLogoImage;
        [SerializeField] private Text carNameTxt;

        /// <summary>
        /// Vehicles the player can browse, in sorted order. Show may narrow it to the supported and
        /// not-supported lists it receives.
        /// </summary>
        [SerializeField] private VehicleDataClass[] itemsShow;


        /// <summary>
        /// Which sub-menu is open. ApplyItemState switches on it first, then on the matching
        /// per-menu state.
        /// </summary>
        private enum SettingStateEnum
        {
            None, Upgrade, Customize, Shield
        }
        private SettingStateEnum settingState;

        /// <summary>
        /// Apart from None, the values follow the order of upgrade items 0 to 6 in
        /// SelectUpgradeItem: Engine, ECU, BrakeDisk, TurboCharge, Gearbox, Nitro, Tire.
        /// </summary>
        private enum UpgradeStateEnum
        {
            None, Engine, ECU, BrakeDisk, TurboCharge, Gearbox, Nitro, Tire
        }
        private UpgradeStateEnum upgradeState;
        private PreviewItemEnum previewItemTypeSelected;

        /// <summary>
        /// Apart from None, the values follow customize item indices 0 to 10 in
        /// SelectCustomizeItem.
        /// </summary>
        private enum CusomizeStateEnum
        {
            None, BodyColor, Ring, RingColor, Spoiler, CarHeight, Exhaust, MirrorWindow, Siren, SirenColor, ShieldColor, Horn
        }
        private CusomizeStateEnum customizeState;

        /// <summary>
        /// Apart from None, the values follow shield item indices 0 to 4 in
        /// SelectShieldUpgradeItem.
        /// </summary>
        private enum ShieldStateEnum
        {
            None, Front, Side, Rear, BulletProof, Cage
        }
        private ShieldStateEnum shieldState;

        /// <summary>
        /// Animator state names played on the sub-menu item buttons to highlight or un-highlight
        /// them.
        /// </summary>
        private const string SelectState = "Select";
        private const string UnselectState = "Default";

        /// <summary>
        /// Passed to ApplyItemState by the shop item handlers. Only Bought triggers the purchase
        /// sounds; Select and Preview reach only the always-run effects such as the nitro, siren
        /// and horn previews.
        /// </summary>
        private enum BuyStateEnum
        {
            Select, Preview, Bought
        }

        private const string AnimationIdleGarag = "Idle";
        /// <summary>
        /// Used both as the Animator integer parameter that picks an exit variant and as the state
        /// name played in CarExitGarage.
        /// </summary>
        private const string AnimationExitGarag = "Exit";

        [Separator("Mechanic")]
        [SerializeField] Text mechanicCountTxt;
        [SerializeField] Button mechanicRepairBtn;



        /// <summary>
        /// Moves one step through itemsShow and clamps at both ends instead of wrapping. With three
        /// items at index 2, a right press leaves the index at 2, but the refresh and swap sound
        /// still run. Landing on a bought vehicle also selects it through ApplyChoose; an unbought
        /// one only refreshes the display. Unused assets are unloaded afterwards because each
        /// refresh can load a different vehicle mesh.
        /// </summary>
        public void ChangeItem(bool right)
        {
            if (right)
            {
                if (vehicleSelectedIndex < itemsShow.Length - 1)
                {
                    vehicleSelectedIndex = vehicleSelectedIndex + 1;
                }
            }
            else
            {
                if (vehicleSelectedIndex > 0)
                {
                    vehicleSelectedIndex = vehicleSelectedIndex - 1;
                }
            }

            // Bought vehicles get their health panel refreshed before ApplyChoose, so the repair
            // state is current when InitItem redraws the rest.
            if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[VehicleSelectedIndex].bought)
            {
                HealthPanel.Init(DatabaseManager.Instance.VehiclesData.VehiclesSorted[VehicleSelectedIndex]);
                ApplyChoose();
            }
            else
            {
                InitItem();
            }
            swapVehicleSFX.PlayOneShot();
            Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// The purchase happens only inside the confirm callback of the pop-up, and cancelling just
        /// plays a click. On success the new vehicle is selected at once and the base data
        /// refreshed; if Purchase returns false, the not-enough-currency pop-up is shown instead.
        /// </summary>
        public void ApplyBuy()
        {
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            MessageClass message = MonoBehaviourSingletonEnable<UIHelper>.Instance.popUpForBuyItem;
            UnityEngine.Events.UnityAction action = () =>
            {
                if (DatabaseManager.Instance.VehiclesData.Purchase(VehicleSelectedIndex))
                {
                    buyVehicleSFX.PlayOneShot();
                    ApplyChoose();
                    MonoBehaviourSingletonEnable<BaseController>.Instance.UpdateData();
                }
                else
                {
                    MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpNeededCurrency();
                }
            };
            PopUpController.Show(message, action, () =>
            {
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            });
        }
        /// <summary>
        /// Stores the selection in the database, then runs the hint checks. The play button is
        /// shown again only when Show received a play action. InitItem comes last so the tick,
        /// settings panel and play button read the new selected index.
        /// </summary>
        public void ApplyChoose()
        {
            DatabaseManager.Instance.VehiclesData.Select(VehicleSelectedIndex);
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            HintManager.Instance.CheckSenario(HintManager.HintList.GaragGeneral1);
            HintManager.Instance.CheckSenario(HintManager.HintList.GoToShop);
            if (havePlayAction)
            {
                animatorPlayBtn.Play("Show");
                playBtn.interactable = true;
            }
            InitItem();
        }
        /// <summary>
        /// Ignored while an upgrade preview mesh is on display. A vehicle that is forced to be
        /// fixed gets the repair pop-up instead. The snapshot page opens only when the viewed
        /// vehicle is the database's current one.
        /// </summary>
        public void ApplyOrbitMode()
        {
            if (VehicleMesh.previewShow) return;

            if (vehicleNow.ForceToFix)
            {
                ShowRepairPopUp();
                return;
            }

            cameraGarage.SetToOrbitMode();
            if (DatabaseManager.Instance.VehiclesData.vehicleNow == DatabaseManager.Instance.VehiclesData.VehiclesSorted[VehicleSelectedIndex])
            {
                SnapshotController.Show(false, true);
            }
            if (MonoBehaviourSinglton<VideoRewardPopupController>.Instance)
            {
                MonoBehaviourSinglton<VideoRewardPopupController>.Instance.Hide();
            }
            animator.gameObject.SetActive(false);
            if (PlayEventState)
            {
                animatorPlayBtn.Play("Hide");
            }

            // Every panel forced hidden here is un-forced in the back action below; any new panel
            // added to one list has to be added to the other as well.
            settingsPanel.SetBool("HideForce", true);
            upgradeItemsPanel.SetBool("HideForce", true);
            shieldUpgradeItemsPanel.SetBool("HideForce", true);
            customizeItemsPanel.SetBool("HideForce", true);
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            // Pressing back returns the camera to its last static point and restores exactly what
            // this method hid, including the play button when a play action exists.
            BackEventManager.Instance.AddAction(() =>
            {
                cameraGarage.SetToStaticLastPoint();

                animator.gameObject.SetActive(true);
                if (PlayEventState)
                {
                    animatorPlayBtn.Play("Show");
                }
                SnapshotController.Hide();
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);

                settingsPanel.SetBool("HideForce", false);
                upgradeItemsPanel.SetBool("HideForce", false);
                shieldUpgradeItemsPanel.SetBool("HideForce", false);
                customizeItemsPanel.SetBool("HideForce", false);
            });
        }
        /// <summary>
        /// Refreshes everything for the vehicle at VehicleSelectedIndex. initPanels decides whether
        /// the settings and sub-menu panels are reset, and previewShow chooses between the preview
        /// mesh and the normal mesh. There are three display branches: not available (lock only),
        /// level-locked (lock plus price, with a tap handler), and unlocked (bought or priced).
        /// </summary>
        public void InitItem(bool initPanels = true, bool previewShow = false)
        {
            // The int overload of Random.Range excludes its upper bound, so the index always falls
            // within the clip array.
            AudioManager.Instance.SFX.carSelect[Random.Range(0, AudioManager.Instance.SFX.carSelect.Length)].PlayOneShot();
            vehicleNow = DatabaseManager.Instance.VehiclesData.VehiclesSorted[VehicleSelectedIndex];
            // Storing the previewed index in the database lets the play button stay visible only
            // while the previewed vehicle is also the selected one.
            DatabaseManager.Instance.VehiclesData.indexPreviewSelected = VehicleSelectedIndex;
            playBtn.gameObject.SetActive(DatabaseManager.Instance.VehiclesData.indexPreviewSelected == DatabaseManager.Instance.VehiclesData.indexSelected);
            vehicleNow.InitParametersList();
            vehicleNow.InitParametersList(PreviewItemEnum.None);

            if (initPanels)
            {
                upgradeItemsPanel.SetBool("Show", false);
                shieldUpgradeItemsPanel.SetBool("Show", false);
                customizeItemsPanel.SetBool("Show", false);
            }

            // Not-available vehicles show the lock panel with the required level but no price.
            // Their tap handler is not replaced here, so the lock button keeps whichever handler
            // the level-locked branch last set.
            if (vehicleNow.notAvailable)
            {
                selectBtn.SetActive(false);
                pricePanel.SetActive(false);
                HealthPanel.SetActive(false);
                lockPanel.SetActive(true);

                lockLevelNeeded.text = vehicleNow.levelNeeded.ToString();
                if (initPanels)
                {
                    settingsPanel.SetBool("Show", false);
                }
            }
            else if (vehicleNow.levelNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual && !vehicleNow.bought && !vehicleNow.unlockedLevel)
            {
                // Level-locked branch: the required level is above the player's visual level, the
                // car is not bought, and it has not been unlocked by level. For example,
                // levelNeeded 8 at visual level 5 lands here, showing both the lock and the price.
                selectBtn.SetActive(false);
                pricePanel.SetActive(true);
                HealthPanel.SetActive(false);
                lockPanel.SetActive(true);

                lockLevelNeeded.text = vehicleNow.levelNeeded.ToString();
                priceTxt.text = StringHelper.MoneyFormat(vehicleNow.Price);
                if (initPanels)
                {
                    settingsPanel.SetBool("Show", false);
                }

                // InitItem runs on every browse step, so old listeners are cleared first;
                // otherwise one tap would fire the handlers of every vehicle shown before. The
                // lambda reads the vehicleNow field when tapped, not when registered.
                lockPanel.GetComponent<Button>().onClick.RemoveAllListeners();
                lockPanel.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (vehicleNow.notAvailable)
                    {
                        MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate();
                    }
                    else
                    {
                        // When gems can bypass the level requirement, the combined level-and-gem
                        // unlock pop-up is offered with this vehicle's sorted index; otherwise
                        // only the needed level is shown.
                        if (vehicleNow.gemNeeded > 0)
                        {
                            MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpLevelAndGem(" \" " + vehicleNow.persianName + " \"  ﻦﯿﺷﺎﻣ ", vehicleNow.levelNeeded, vehicleNow.gemNeeded, VehicleSelectedIndex, UnlockItem.Vehicle);
                        }
                        else
                        {
                            MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpNeededLevel(vehicleNow.levelNeeded);
                        }
                    }
                });
            }
            else
            {
                // Unlocked branch: no lock, and the vehicle is either owned or simply priced.
                lockPanel.SetActive(false);

                if (vehicleNow.bought)
                {
                    pricePanel.SetActive(false);

                    // Only the database's selected vehicle gets the tick and, when panels are
                    // being reset, the settings panel that opens the upgrade menus.
                    if (DatabaseManager.Instance.VehiclesData.indexSelected == VehicleSelectedIndex)
                    {
                        selectTick.SetActive(true);
                        if (initPanels)
                        {
                            settingsPanel.SetBool("Show", true);
                        }
                    }
                    else
                    {
                        selectTick.SetActive(false);
                        if (initPanels)
                        {
                            settingsPanel.SetBool("Show", false);
                        }
                    }
                    HealthPanel.Init(vehicleNow);
                }
                else
                {
                    selectBtn.SetActive(false);
                    pricePanel.SetActive(true);
                    HealthPanel.SetActive(false);

                    if (initPanels)
                    {
                        settingsPanel.SetBool("Show", false);
                    }
                    priceTxt.text = StringHelper.MoneyFormat(vehicleNow.Price);
                }
            }

            // The arrows mirror the clamping in ChangeItem: the right arrow is hidden on the last
            // item and the left arrow on the first.
            arrowRight.gameObject.SetActive(vehicleSelectedIndex < itemsShow.Length - 1);
            arrowLeft.gameObject.SetActive(vehicleSelectedIndex > 0);

            if (previewShow)
            {
                VehicleMesh.InitPreview(VehicleSelectedIndex);
            }
            else
            {
                VehicleMesh.Init(VehicleSelectedIndex);
            }
            carLogoImage.sprite = vehicleNow.brandLogo;
            carNameTxt.text = vehicleNow.persianName;
            // Stopping before Play restarts the logo's Show animation even when it is already in
            // that state.
            carLogoRoot.StopPlayback();
            carLogoRoot.Play("Show");
        }
        /// <summary>
        /// Runs for every GUI event, which Unity may send several times per frame, so the eased
        /// sliders advance per event rather than per frame. Nothing updates while the page is
        /// hidden.
        /// </summary>
        private void OnGUI()
        {
            if (!show) return;
            // While a repair timer runs, SetValue advances the countdown text and health slider;
            // the slider colour is rechecked on every event regardless.
            if (vehicleNow.repairing)
            {
                HealthPanel.SetValue(vehicleNow, sliderSpeed);
            }
            HealthPanel.CheckSliderColor(vehicleNow);

            // Both the current and preview speeds are scaled by FakeSpeedFactor before being
            // divided by maxSpeed, so the speed bar and its label show the scaled figure.
            Speed.SetSliderValue(vehicleNow.MaxSpeedTotal * DatabaseManager.Instance.VehiclesData.FakeSpeedFactor, vehicleNow.MaxSpeedTotalPreview * DatabaseManager.Instance.VehiclesData.FakeSpeedFactor, DatabaseManager.Instance.VehiclesData.maxSpeed, sliderSpeed);

            Acc.SetSliderValue(vehicleNow.AccUI, vehicleNow.AccUIPreview, DatabaseManager.Instance.VehiclesData.maxAcc, sliderSpeed);

            Power.SetSliderValue(vehicleNow.PowerUI, vehicleNow.PowerUIPreview, DatabaseManager.Instance.VehiclesData.maxPower, sliderSpeed);

            Brake.SetSliderValue(vehicleNow.BrakeUI, vehicleNow.BrakeUIPreview, DatabaseManager.Instance.VehiclesData.maxBrake, sliderSpeed);

            Nos.SetSliderValue(vehicleNow.NOSUI, vehicleNow.NOSUIPreview, DatabaseManager.Instance.VehiclesData.maxNOS, sliderSpeed);

            Control.SetSliderValue(vehicleNow.ControlUI, vehicleNow.ControlUIPreview, DatabaseManager.Instance.VehiclesData.maxControl, sliderSpeed);
        }

        #endregion

        #region Show Hide

        /// <summary>
        /// Repeated calls while the page is already shown are ignored. Both arrows are switched on
        /// here, but the overload's InitItem call then sets them to match the list bounds.
        /// </summary>
        public override void Show()
        {
            if (show) return;

            arrowRight.gameObject.SetActive(true);
            arrowLeft.gameObject.SetActive(true);
            Show(null, null, null);
            // The mechanic counter shows an infinity sign when always-repair is active instead of
            // the remaining mechanic count.
            mechanicCountTxt.text = DatabaseManager.Instance.VehiclesData.isAlwaysRepair ? "∞" : DatabaseManager.Instance.CurrencyData.Mechanic.ToString();
        }
        /// <summary>
        /// Called with all arguments null for free browsing, which lists every visible vehicle and
        /// wires the next button to the map. Called with vehicle lists and an action for a mission,
        /// which filters the list and wires the play button to that action.
        /// </summary>
        public void Show(VehicleSelectorClass[] vehiclesSupported, VehicleSelectorClass[] vehiclesNotSupported, UnityEngine.Events.UnityAction action)
        {
            base.Show();
            StartAnimation();

            // Runs before InitItem below, so the health panel drawn in this call already reflects
            // the always-repair state.
            DatabaseManager.Instance.VehiclesData.ApplyAlwaysRepair();
            HintManager.Instance.CheckSenario(HintManager.HintList.GaragIntro);
            HintManager.Instance.CheckSenario(HintManager.HintList.GaragGeneral4);
            HintManager.Instance.CheckSenario(HintManager.HintList.Repair);
            HintManager.Instance.CheckSenario(HintManager.HintList.BuyNewCar);
            HintManager.Instance.CheckSenario(HintManager.HintList.GotoGarag);
            HintManager.Instance.CheckSenario(HintManager.HintList.GoToSettings);

            // Only the plain, argument-free entry gets a next button. The listener is reset each
            // time so repeated Show calls do not stack map navigations.
            if (vehiclesSupported == null && vehiclesNotSupported == null && action == null && nextButton != null)
            {
                nextButton.gameObject.SetActive(true);
                nextButton.onClick.RemoveAllListeners();
                nextButton.onClick.AddListener(() =>
                {
                    MonoBehaviourUI<MainPageController>.Instance.GoToMap();
                });
            }
            else if (nextButton != null)
            {
                nextButton.gameObject.SetActive(false);
            }

            // Uses the tick state left by the previous refresh; the InitItem call further down
            // sets the settings panel again for the vehicle actually shown.
            settingsPanel.SetBool("Show", selectTick.activeSelf);
            upgradeItemsPanel.SetBool("Show", false);
            shieldUpgradeItemsPanel.SetBool("Show", false);
            customizeItemsPanel.SetBool("Show", false);

            // Clears any leftover stat-difference labels from an earlier shop session.
            OffsetUpgradeValuesOff();

            // Because && binds tighter than ||, this reads as both lists null, or both lists
            // empty. Either case falls back to the full sorted visible list.
            if (vehiclesSupported == null && vehiclesNotSupported == null || vehiclesSupported.Length == 0 && vehiclesNotSupported.Length == 0)
            {
                itemsShow = DatabaseManager.Instance.VehiclesData.GetAllSortedVisibleVehicles;
            }
            else
            {
                itemsShow = DatabaseManager.Instance.VehiclesData.GetSorted(DatabaseManager.Instance.VehiclesData.GetVisibleVehicles(vehiclesSupported, vehiclesNotSupported));
            }

            // Searches itemsShow for the database's current vehicle; if it is not in the list, the
            // view starts at the first entry.
            vehicleSelectedIndex = 0;
            for (int i = 0; i < itemsShow.Length; i++)
            {
                if (DatabaseManager.Instance.VehiclesData.vehicleNow == itemsShow[i])
                {
                    vehicleSelectedIndex = i;
                    break;
                }
            }

            // If the vehicle found is owned but not yet the selected one in the database, it
            // becomes selected through ApplyChoose; otherwise only a display refresh runs.
            if (DatabaseManager.Instance.VehiclesData.indexSelected != VehicleSelectedIndex && DatabaseManager.Instance.VehiclesData.VehiclesSorted[VehicleSelectedIndex].bought)
            {
                ApplyChoose();
            }
            else
            {
                InitItem();
            }
            // Cleared on every Show so that actions from earlier Show calls cannot fire along with
            // the new one.
            playBtn.onClick.RemoveAllListeners();
            if (action != null)
            {
                PlayEventState = true;
                havePlayAction = true;
                // Checks are made in order. A vehicle that must finish its full repair, or one
                // that is forced to be fixed, gets its message. Otherwise, after the online timer,
                // above visual level 4, while offline and without the no-forced-ads flag, the
                // network pop-up appears. Only when none of these applies does the exit sequence
                // start and eventually call action.
                playBtn.onClick.AddListener(() =>
                {
                    if (DatabaseManager.Instance.VehiclesData.vehicleNow.CanPlayAfterFullRepair)
                    {
                        PopUpController.Show(HealthPanel.canPlayAfterFullRepairMessage);
                    }
                    else if (DatabaseManager.Instance.VehiclesData.vehicleNow.ForceToFix)
                    {
                        PopUpController.Show(HealthPanel.forceToFixMessage);
                    }
                    else if (Time.timeSinceLevelLoad > TimeManager.forceOnlineTimer && DatabaseManager.Instance.CurrencyData.LevelNowVisual > 4 && !internetConnection && !(bool)DatabaseManager.Instance.ProfileData.noForceAds)
                    {
                        MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpForceNetworkConnection(null, null);
                    }
                    else
                    {
                        StartCoroutine(CarExitGarage(action));
                    }
                });

                // The play button starts visible only when the vehicle on display is the selected
                // one.
                ChangePlayState(DatabaseManager.Instance.VehiclesData.indexSelected == VehicleSelectedIndex);
            }
            else
            {
                PlayEventState = false;
                havePlayAction = false;
                ChangePlayState(false);
            }

            MonoBehaviourSinglton<CameraGarageController>.Instance.SetToStatic(0);

            // Marks the garage as the current page and clears every sub-menu state, so
            // ApplyItemState does nothing until a sub-menu is opened again.
            UIManager.ChangePage = PagesEnum.Garage;
            settingState = SettingStateEnum.None;
            upgradeState = UpgradeStateEnum.None;
            customizeState = CusomizeStateEnum.None;
            shieldState = ShieldStateEnum.None;

            // StopAllCoroutines stops every coroutine on this component, including an earlier
            // network check, before a fresh one starts and updates internetConnection.
            if (!(bool)DatabaseManager.Instance.ProfileData.noForceAds && Time.timeSinceLevelLoad > TimeManager.forceOnlineTimer)
            {
                StopAllCoroutines();
                StartCoroutine(CheckNetwork());
            }

            // Random.value lies between 0 and 1, so about half of the Show calls also trigger the
            // force-update page.
            if (Random.value > 0.5f)
            {
                MonoBehaviourUI<ForceUpdatePageController>.Instance.ShowForceUpdate();
            }

            // Listeners are reset and re-added so the repair button has exactly one handler,
            // matching the one added in Awake.
            mechanicRepairBtn.onClick.RemoveAllListeners();
            mechanicRepairBtn.onClick.AddListener(RepairWithMechanic);
            mechanicCountTxt.text = DatabaseManager.Instance.VehiclesData.isAlwaysRepair ? "∞" : DatabaseManager.Instance.CurrencyData.Mechanic.ToString();
        }
        /// <summary>
        /// Closing the shop list also swaps a preview mesh back to the normal mesh and hides the
        /// stat-difference labels.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            ShopItemsData.Close();
            SnapshotController.Hide();
        }
        #endregion

        #region Selection for all

        /// <summary>
        /// SelectUpgradeItem only acts when the index changes, so a stored index of 0 is first
        /// bumped to 1 to force item 0 to be applied; as a side effect, item 1's animator receives
        /// the Default state. The back action undoes this mode: it restores the settings panel,
        /// closes the list, resets the camera, shows the arrows and re-enables play.
        /// </summary>
        public void ShowUpgradeItems()
        {
            ItemHideOnEditState(false);
            settingsPanel.SetBool("Show", false);
            upgradeItemsPanel.SetBool("Show", true);
            if (upgradeItemIndex == 0)
            {
                upgradeItemIndex = 1;
                SelectUpgradeItem(0);
            }
            else
            {
                SelectUpgradeItem(0);
            }
            ChangePlayState(false);
            BackEventManager.Instance.AddAction(() =>
            {
                settingsPanel.SetBool("Show", true);
                upgradeItemsPanel.SetBool("Show", false);
                ShopItemsData.Close();
                cameraGarage.SetToStatic(0);
                ItemHideOnEditState(true);
                ChangePlayState(true);
            });
            settingState = SettingStateEnum.Upgrade;
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            carLogoRoot.Play("Hide");
        }
        /// <summary>
        /// Does nothing when the index is already selected. An active preview mesh is replaced by
        /// the normal one before a new category is shown. Each case sets the upgrade state, the
        /// preview type used by ReadyToBuyItem, the category's item list and a camera point,
        /// approached with a factor of 1. An index above 6 only moves the highlight.
        /// </summary>
        public void SelectUpgradeItem(int index)
        {
            if (upgradeItemIndex != index)
            {
                if (VehicleMesh.previewShow)
                {
                    VehicleMesh.Init(VehicleSelectedIndex);
                }
                upgradeItems[upgradeItemIndex].Play(UnselectState);
                upgradeItemIndex = index;
                upgradeItems[upgradeItemIndex].Play(SelectState);
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);

                switch (upgradeItemIndex)
                {
                    case 0:
                        {
                            upgradeState = UpgradeStateEnum.Engine;
                            previewItemTypeSelected = PreviewItemEnum.Engine;
                            ShopItemsData.Set(vehicleNow.EngineUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Engine, 1f);
                            break;
                        }
                    case 1:
                        {
                            upgradeState = UpgradeStateEnum.ECU;
                            previewItemTypeSelected = PreviewItemEnum.ECU;
                            ShopItemsData.Set(vehicleNow.ECUUpgrade);
                            cameraGarage.SetToStatic(CamPoints.ECU, 1f);
                            break;
                        }
                    case 2:
                        {
                            upgradeState = UpgradeStateEnum.BrakeDisk;
                            previewItemTypeSelected = PreviewItemEnum.BrakeDisk;
                            ShopItemsData.Set(vehicleNow.BrakeDiskUpgrade);
                            cameraGarage.SetToStatic(CamPoints.BrakeDisk, 1f);
                            break;
                        }
                    case 3:
                        {
                            upgradeState = UpgradeStateEnum.TurboCharge;
                            previewItemTypeSelected = PreviewItemEnum.TurboCharge;
                            ShopItemsData.Set(vehicleNow.TurboChargeUpgrade);
                            cameraGarage.SetToStatic(CamPoints.TurboCharge, 1f);
                            break;
                        }
                    case 4:
                        {
                            upgradeState = UpgradeStateEnum.Gearbox;
                            previewItemTypeSelected = PreviewItemEnum.GearBox;
                            ShopItemsData.Set(vehicleNow.GearBoxUpgrade);
                            cameraGarage.SetToStatic(CamPoints.GearBox, 1f);
                            break;
                        }
                    case 5:
                        {
                            upgradeState = UpgradeStateEnum.Nitro;
                            previewItemTypeSelected = PreviewItemEnum.Nitro;
                            ShopItemsData.Set(vehicleNow.NitroUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Nitro, 1f);
                            break;
                        }
                    case 6:
                        {
                            upgradeState = UpgradeStateEnum.Tire;
                            previewItemTypeSelected = PreviewItemEnum.Tire;
                            ShopItemsData.Set(vehicleNow.TireUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Tire, 1f);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Same flow as ShowUpgradeItems, applied to the shield sub-menu, with the same bump from 0
        /// to 1 so item 0 is applied.
        /// </summary>
        public void ShowShieldUpgradeItems()
        {
            ItemHideOnEditState(false);
            settingsPanel.SetBool("Show", false);
            shieldUpgradeItemsPanel.SetBool("Show", true);
            if (shieldUpgradeItemIndex == 0)
            {
                shieldUpgradeItemIndex = 1;
                SelectShieldUpgradeItem(0);
            }
            else
            {
                SelectShieldUpgradeItem(0);
            }
            ChangePlayState(false);
            BackEventManager.Instance.AddAction(() =>
            {
                settingsPanel.SetBool("Show", true);
                shieldUpgradeItemsPanel.SetBool("Show", false);
                ShopItemsData.Close();
                cameraGarage.SetToStatic(0);
                ItemHideOnEditState(true);
                ChangePlayState(true);
            });
            settingState = SettingStateEnum.Shield;
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            carLogoRoot.Play("Hide");
        }
        /// <summary>
        /// Indices 0 to 4 map to the front, side, rear, bullet-proof glass and cage shields. Rear
        /// uses the Back camera point and bullet-proof uses AntiBullet.
        /// </summary>
        public void SelectShieldUpgradeItem(int index)
        {
            if (shieldUpgradeItemIndex != index)
            {
                if (VehicleMesh.previewShow)
                {
                    VehicleMesh.Init(VehicleSelectedIndex);
                }

                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
                shieldUpgradeItems[shieldUpgradeItemIndex].Play(UnselectState);
                shieldUpgradeItemIndex = index;
                shieldUpgradeItems[shieldUpgradeItemIndex].Play(SelectState);

                switch (shieldUpgradeItemIndex)
                {
                    case 0:
                        {
                            shieldState = ShieldStateEnum.Front;
                            previewItemTypeSelected = PreviewItemEnum.FrontShield;
                            ShopItemsData.Set(vehicleNow.FrontShieldUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Front, 1f);
                            break;
                        }
                    case 1:
                        {
                            shieldState = ShieldStateEnum.Side;
                            previewItemTypeSelected = PreviewItemEnum.SideShield;
                            ShopItemsData.Set(vehicleNow.SideShieldUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Side, 1f);
                            break;
                        }
                    case 2:
                        {
                            shieldState = ShieldStateEnum.Rear;
                            previewItemTypeSelected = PreviewItemEnum.BackShield;
                            ShopItemsData.Set(vehicleNow.BackShieldUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Back, 1f);
                            break;
                        }
                    case 3:
                        {
                            shieldState = ShieldStateEnum.BulletProof;
                            previewItemTypeSelected = PreviewItemEnum.BulletProofGlass;
                            ShopItemsData.Set(vehicleNow.BulletProofGlassUpgrade);
                            cameraGarage.SetToStatic(CamPoints.AntiBullet, 1f);
                            break;
                        }
                    case 4:
                        {
                            shieldState = ShieldStateEnum.Cage;
                            previewItemTypeSelected = PreviewItemEnum.PowerCage;
                            ShopItemsData.Set(vehicleNow.PowerCageUpgrade);
                            cameraGarage.SetToStatic(CamPoints.Cage, 1f);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Same flow as ShowUpgradeItems, applied to the customize sub-menu.
        /// </summary>
        public void ShowCustomizeItems()
        {
            ItemHideOnEditState(false);
            settingsPanel.SetBool("Show", false);
            customizeItemsPanel.SetBool("Show", true);
            if (customizeItemIndex == 0)
            {
                customizeItemIndex = 1;
                SelectCustomizeItem(0);
            }
            else
            {
                SelectCustomizeItem(0);
            }

            ChangePlayState(false);
            BackEventManager.Instance.AddAction(() =>
            {
                settingsPanel.SetBool("Show", true);
                customizeItemsPanel.SetBool("Show", false);
                ShopItemsData.Close();
                cameraGarage.SetToStatic(0);
                ItemHideOnEditState(true);
                ChangePlayState(true);
            });
            settingState = SettingStateEnum.Customize;
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            carLogoRoot.Play("Hide");
        }
        /// <summary>
        /// Indices 0 to 10 follow CusomizeStateEnum. Only Spoiler, CarHeight and Exhaust set a
        /// preview type; the rest use None. SirenColor reuses the Siren camera point, and
        /// ShieldColor and Horn use the Front point.
        /// </summary>
        public void SelectCustomizeItem(int index)
        {
            if (customizeItemIndex != index)
            {
                if (VehicleMesh.previewShow)
                {
                    VehicleMesh.Init(VehicleSelectedIndex);
                }
                customizeItems[customizeItemIndex].Play(UnselectState);
                customizeItemIndex = index;
                customizeItems[customizeItemIndex].Play(SelectState);
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);

                switch (customizeItemIndex)
                {
                    case 0:
                        {
                            customizeState = CusomizeStateEnum.BodyColor;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.BodyColorCustomize);
                            cameraGarage.SetToStatic(CamPoints.BodyColor, 1f);
                            break;
                        }
                    case 1:
                        {
                            customizeState = CusomizeStateEnum.Ring;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.RingCustomize);
                            cameraGarage.SetToStatic(CamPoints.Ring, 1f);
                            break;
                        }
                    case 2:
                        {
                            customizeState = CusomizeStateEnum.RingColor;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.RingColorCustomize);
                            cameraGarage.SetToStatic(CamPoints.RingColor, 1f);
                            break;
                        }
                    case 3:
                        {
                            customizeState = CusomizeStateEnum.Spoiler;
                            previewItemTypeSelected = PreviewItemEnum.Spoiler;
                            ShopItemsData.Set(vehicleNow.SpoilerCustomize);
                            cameraGarage.SetToStatic(CamPoints.Spoiler, 1f);
                            break;
                        }
                    case 4:
                        {
                            customizeState = CusomizeStateEnum.CarHeight;
                            previewItemTypeSelected = PreviewItemEnum.CarHeight;
                            ShopItemsData.Set(vehicleNow.CarHeightCustomize);
                            cameraGarage.SetToStatic(CamPoints.CarHeight, 1f);
                            break;
                        }
                    case 5:
                        {
                            customizeState = CusomizeStateEnum.Exhaust;
                            previewItemTypeSelected = PreviewItemEnum.Exhaust;
                            ShopItemsData.Set(vehicleNow.ExhaustCustomize);
                            cameraGarage.SetToStatic(CamPoints.Exhaust, 1f);
                            break;
                        }
                    case 6:
                        {
                            customizeState = CusomizeStateEnum.MirrorWindow;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.MirrorWindowCustomize);
                            cameraGarage.SetToStatic(CamPoints.MirrorWindow, 1f);
                            break;
                        }
                    case 7:
                        {
                            customizeState = CusomizeStateEnum.Siren;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.SirenCustomize);
                            cameraGarage.SetToStatic(CamPoints.Siren, 1f);
                            break;
                        }
                    case 8:
                        {
                            customizeState = CusomizeStateEnum.SirenColor;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.SirenColorCustomize);
                            cameraGarage.SetToStatic(CamPoints.Siren, 1f);
                            break;
                        }

                    case 9:
                        {
                            customizeState = CusomizeStateEnum.ShieldColor;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.ShieldColorCustomize);
                            cameraGarage.SetToStatic(CamPoints.Front, 1f);
                            break;
                        }
                    case 10:
                        {
                            customizeState = CusomizeStateEnum.Horn;
                            previewItemTypeSelected = PreviewItemEnum.None;
                            ShopItemsData.Set(vehicleNow.HornCustomize);
                            cameraGarage.SetToStatic(CamPoints.Front, 1f);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The select button is hidden whether editing starts or ends; only the arrows follow
        /// value.
        /// </summary>
        private void ItemHideOnEditState(bool value)
        {
            arrowRight.gameObject.SetActive(value);
            arrowLeft.gameObject.SetActive(value);
            selectBtn.SetActive(false);
        }

        #endregion

        #region Repair
        /// <summary>
        /// Repair using gem to full fix
        /// </summary>
        public void RepairNow()
        {
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            AudioManager.Instance.SFX.Garage.FastFix.PlayOneShot();
            // The false argument separates this gem path from RepairWithMechanic, which passes
            // true. HealthPanel.Init then redraws prices, panels and the slider for the changed
            // repair state.
            vehicleNow.ApplyRepairNow(false);
            HealthPanel.Init(vehicleNow);
        }
        /// <summary>
        /// Repair for increase repair time
        /// </summary>
        public void RepairIncreaseTime()
        {
            AudioManager.Instance.SFX.Garage.FastFix.PlayOneShot();
            vehicleNow.ApplyIncreaseRepairTime();
            HealthPanel.Init(vehicleNow);
            // Plays Show on the timer text's own Animator so the new, longer countdown is visibly
            // refreshed.
            HealthPanel.timerTxt.GetComponent<Animator>().Play("Show");
        }
        /// <summary>
        /// Show pop up want to repair
        /// </summary>
        public void ShowRepairPopUp()
        {
            // Reuses the force-to-fix message as the repair prompt.
            PopUpController.Show(HealthPanel.forceToFixMessage);
        }
        /// <summary>
        /// Groups the health and repair UI. Init redraws it in one step for a vehicle, SetValue
        /// advances it while a repair timer runs, and CheckSliderColor sets or pulses the fill
        /// colour.
        /// </summary>
        [System.Serializable]
        public class HealthPanelClass
        {
            public GameObject root;
            public Slider slider;
            public Image Fill;
            public Text timerTxt;
            public int lerpSpeed = 2;
            public Color fillSafeColor;
            public Color fillBrokenColor;
            public Color fillRepairingColor;
            private Color tempColor;
            /// <summary>
            /// These are assigned from string literals, so MessageClass must accept a conversion
            /// from string.
            /// </summary>
            public MessageClass forceToFixMessage = "Need to Fix";
            public MessageClass canPlayAfterFullRepairMessage = "U can play with this vehicle after full repair!";
            public Image mechanicBg;
            public GameObject defaultPanel;



            public Button increaseRepairTimePriceBtn;
            public GameObject increaseRepairPanel;
            public Text increaseRepairTimePriceTxt;

            public Button fullRepairTimePriceBtn;
            public GameObject fullRepairPanel;
            public Text repairNowPriceTxt;

            public void SetActive(bool value)
            {
                root.SetActive(value);
            }
            /// <summary>
            /// CheckRepairing runs first so every flag read below is current.
            /// </summary>
            public void Init(VehicleDataClass vehicle)
            {
                SetActive(true);
                vehicle.CheckRepairing();
                // Each assignment sets the button's interactable flag and passes that same value
                // to the panel's SetActive. The time-increase option appears only when the vehicle
                // needs fixing but is neither forced to fix nor waiting on a full repair; the
                // full-repair option appears when it is repairing or forced to fix.
                increaseRepairPanel.SetActive(increaseRepairTimePriceBtn.interactable = !vehicle.CanPlayAfterFullRepair && !vehicle.ForceToFix && vehicle.NeedToFix);
                fullRepairPanel.SetActive(fullRepairTimePriceBtn.interactable = vehicle.repairing || vehicle.ForceToFix);

                // Damaged, or still counting down: the slider jumps straight to the garage health
                // value and the prices are shown. Otherwise the slider is tweened to full over
                // lerpSpeed, and the default panel and safe colour are shown.
                if ((vehicle.repairing && vehicle.SecondsLeftToRepair > 0) || vehicle.NeedToFix)
                {
                    timerTxt.text = "";
                    defaultPanel.SetActive(false);
                    increaseRepairTimePriceTxt.text = StringHelper.MoneyFormat(vehicle.PriceToIncreaseFullRepair);
                    repairNowPriceTxt.text = vehicle.GemToRepairNow.ToString();
                    slider.value = vehicle.HealthStateInGarage;
                }
                else
                {
                    timerTxt.text = "";
                    Tween.LerpTo((value) =>
                    {
                        slider.value = value;
                    }, slider.value, 1f, lerpSpeed, true);
                    defaultPanel.SetActive(true);
                    mechanicBg.color = Fill.color = fillSafeColor;
                }
                CheckSliderColor(vehicle);
            }
            /// <summary>
            /// Called from OnGUI only while the vehicle is repairing. While seconds remain, the
            /// countdown text, eased slider and prices are updated. Once the timer hits zero, the
            /// slider snaps to 1 and CheckRepairing refreshes the vehicle's flags.
            /// </summary>
            public void SetValue(VehicleDataClass vehicle, float sliderSpeed)
            {
                if (vehicle.SecondsLeftToRepair > 0)
                {
                    timerTxt.text = TimeHelper.GetTimeStyle(vehicle.SecondsLeftToRepair);

                    slider.value = Mathf.Lerp(slider.value, vehicle.HealthStateInGarage, sliderSpeed * Time.unscaledDeltaTime);
                    increaseRepairTimePriceTxt.text = StringHelper.MoneyFormat(vehicle.PriceToIncreaseFullRepair);
                    repairNowPriceTxt.text = vehicle.GemToRepairNow.ToString();
                    fullRepairPanel.SetActive(fullRepairTimePriceBtn.interactable = vehicle.repairing);
                }
                else
                {
                    timerTxt.text = "";
                    slider.value = 1f;
                    defaultPanel.SetActive(true);
                    vehicle.CheckRepairing();
                }
            }

            /// <summary>
            /// Pulses the fill alpha between 0.4 and full. Once alpha is within 0.05 of the base
            /// colour's alpha, the target drops to 0.4; once it falls below 0.45, the target
            /// returns to 1. For a base alpha of 1, 0.97 sends it down and 0.44 sends it back up.
            /// The broken pulse eases at delta ÷ 0.2, five times delta; the repairing pulse eases
            /// at three times delta.
            /// </summary>
            public void CheckSliderColor(VehicleDataClass vehicle)
            {
                if (vehicle.CanPlayAfterFullRepair)
                {
                    if (Fill.color.a > fillRepairingColor.a - 0.05f) tempColor = new Color(fillRepairingColor.r, fillRepairingColor.g, fillRepairingColor.b, 0.4f);
                    if (Fill.color.a < 0.45f) tempColor = new Color(fillRepairingColor.r, fillRepairingColor.g, fillRepairingColor.b, 1f);
                    mechanicBg.color = Fill.color = Color.Lerp(Fill.color, tempColor, Time.unscaledDeltaTime * 3);
                }
                else if (vehicle.ForceToFix)
                {
                    if (Fill.color.a > fillBrokenColor.a - 0.05f) tempColor = new Color(fillBrokenColor.r, fillBrokenColor.g, fillBrokenColor.b, 0.4f);
                    if (Fill.color.a < 0.45f) tempColor = new Color(fillBrokenColor.r, fillBrokenColor.g, fillBrokenColor.b, 1f);
                    mechanicBg.color = Fill.color = Color.Lerp(Fill.color, tempColor, Time.unscaledDeltaTime / 0.2f);
                }
                else
                {
                    // Outside both pulsing states the colour is set at once, broken when the
                    // vehicle is close to needing a fix and safe otherwise.
                    if (vehicle.CloseToFix)
                    {
                        mechanicBg.color = Fill.color = fillBrokenColor;
                    }
                    else
                    {
                        mechanicBg.color = Fill.color = fillSafeColor;
                    }
                }
            }
        }

        #endregion

        #region Upgrade

        /// <summary>
        /// Shows the play button only when asked to, when the vehicle is bought, and when a play
        /// action exists. In the last case it returns without changes, leaving the button as it
        /// was. Any other request hides the button and makes it non-interactive.
        /// </summary>
        private void ChangePlayState(bool value)
        {
            if (value && vehicleNow.bought)
            {
                if (!PlayEventState) return;
                animatorPlayBtn.Play("Show");
                playBtn.interactable = true;
            }
            else
            {
                animatorPlayBtn.Play("Hide");
                playBtn.interactable = false;
            }
        }
        /// <summary>
        /// Routes shop feedback by the open sub-menu and its item state. Most branches only play a
        /// purchase sound on Bought, but a few run on every call: Nitro always starts the nitro
        /// preview on the mesh, Siren always plays the siren, and Horn always previews the horn.
        /// SirenColor and ShieldColor do nothing.
        /// </summary>
        private void ApplyItemState(BuyStateEnum buyState, VehicleDataClass.UpgradeClass upgradeCat = null)
        {
            switch (settingState)
            {
                case SettingStateEnum.Upgrade:
                    {

                        switch (upgradeState)
                        {
                            case UpgradeStateEnum.Engine:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Engine.PlayOneShot();
                                    }
                                    break;
                                }
                            case UpgradeStateEnum.ECU:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.ECU.PlayOneShot();
                                    }
                                    break;
                                }
                            case UpgradeStateEnum.BrakeDisk:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.BrakeDisk.PlayOneShot();
                                    }
                                    break;
                                }
                            case UpgradeStateEnum.TurboCharge:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.TurboCharge.PlayOneShot();
                                    }
                                    break;
                                }
                            case UpgradeStateEnum.Gearbox:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.GearBox.PlayOneShot();
                                    }
                                    break;
                                }
                            case UpgradeStateEnum.Nitro:
                                {
                                    VehicleMesh.PlayPreviewNitro(VehicleSelectedIndex, true);
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Nitro.PlayOneShot();
                                    }
                                    break;
                                }
                            case UpgradeStateEnum.Tire:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Tire.PlayOneShot();
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                case SettingStateEnum.Customize:
                    {
                        switch (customizeState)
                        {
                            case CusomizeStateEnum.BodyColor:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Engine.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.Ring:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Ring.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.RingColor:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.RingColor.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.Spoiler:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Spoiler.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.CarHeight:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.CarHeight.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.Exhaust:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Exhaust.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.MirrorWindow:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.MirrorWindow.PlayOneShot();
                                    }
                                    break;
                                }
                            case CusomizeStateEnum.Siren:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Siren.PlayOneShot();
                                    }
                                    VehicleMesh.PlaySirenInGarage();
                                    break;
                                }
                            case CusomizeStateEnum.SirenColor:
                                {
                                    break;
                                }
                            case CusomizeStateEnum.ShieldColor:
                                {
                                    break;
                                }
                            case CusomizeStateEnum.Horn:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Horn.PlayOneShot();
                                    }
                                    // The horn preview index is read from the database's current
                                    // vehicle rather than from the vehicleNow field.
                                    horn.HornInPreview(DatabaseManager.Instance.VehiclesData.vehicleNow.HornCustomize.indexPreviewSelected);
                                    break;
                                }

                        }
                        break;
                    }
                case SettingStateEnum.Shield:
                    {
                        switch (shieldState)
                        {
                            case ShieldStateEnum.Front:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Front.PlayOneShot();
                                    }
                                    break;
                                }
                            case ShieldStateEnum.Side:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Side.PlayOneShot();
                                    }
                                    break;
                                }
                            case ShieldStateEnum.Rear:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Rear.PlayOneShot();
                                    }
                                    break;
                                }
                            case ShieldStateEnum.BulletProof:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.BulletProof.PlayOneShot();
                                    }
                                    break;
                                }
                            case ShieldStateEnum.Cage:
                                {
                                    if (buyState == BuyStateEnum.Bought)
                                    {
                                        AudioManager.Instance.SFX.Garage.Cage.PlayOneShot();
                                    }
                                    break;
                                }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// For each stat, the difference is preview minus current, with the sign flipped when
        /// showPreviewPreviousSelected is true; that mode also plays FadeOut instead of Const.
        /// Differences are rounded to two decimals and a zero difference hides the label. For
        /// example, Acc going from 12.3 to 14.0 shows "+ 1.7" in the up colour. In reversed mode it
        /// shows "-1.7" in the down colour, with two leading spaces because ToString already writes
        /// the minus sign.
        /// </summary>
        private void OffsetUpgradeValueOn(bool showPreviewPreviousSelected = false)
        {
            int operatingValue = showPreviewPreviousSelected ? -1 : 1;
            float offsetValue = (vehicleNow.MaxSpeedTotalPreview - vehicleNow.MaxSpeedTotal) * operatingValue;
            if (offsetValue != 0f)
            {
                Speed.offsetValueAfterUpgradeTxt.enabled = true;
                Speed.SetOffsetUpgradeTxt((offsetValue > 0f ? "+ " : "  ") + (Mathf.Round(offsetValue * 100f) / 100f).ToString(), offsetValue > 0f ? sliderUpColor : sliderDownColor);
                Speed.offsetValueAfterUpgradeTxt.GetComponent<Animator>().Play(showPreviewPreviousSelected ? "FadeOut" : "Const");

            }
            else
            {
                Speed.offsetValueAfterUpgradeTxt.enabled = false;
            }

            offsetValue = (vehicleNow.AccUIPreview - vehicleNow.AccUI) * operatingValue;
            if (offsetValue != 0f)
            {
                Acc.offsetValueAfterUpgradeTxt.enabled = true;
                Acc.SetOffsetUpgradeTxt((offsetValue > 0f ? "+ " : "  ") + (Mathf.Round(offsetValue * 100f) / 100f).ToString(), offsetValue > 0f ? sliderUpColor : sliderDownColor);
                Acc.offsetValueAfterUpgradeTxt.GetComponent<Animator>().Play(showPreviewPreviousSelected ? "FadeOut" : "Const");

            }
            else
            {
                Acc.offsetValueAfterUpgradeTxt.enabled = false;
            }

            offsetValue = (vehicleNow.PowerUIPreview - vehicleNow.PowerUI) * operatingValue;
            if (offsetValue != 0f)
            {
                Power.offsetValueAfterUpgradeTxt.enabled = true;
                Power.SetOffsetUpgradeTxt((offsetValue > 0f ? "+ " : "  ") + (Mathf.Round(offsetValue * 100f) / 100f).ToString(), offsetValue > 0f ? sliderUpColor : sliderDownColor);
                Power.offsetValueAfterUpgradeTxt.GetComponent<Animator>().Play(showPreviewPreviousSelected ? "FadeOut" : "Const");

            }
            else
            {
                Power.offsetValueAfterUpgradeTxt.enabled = false;
            }

            offsetValue = (vehicleNow.BrakeUIPreview - vehicleNow.BrakeUI) * operatingValue;
            if (offsetValue != 0f)
            {
                Brake.offsetValueAfterUpgradeTxt.enabled = true;
                Brake.SetOffsetUpgradeTxt((offsetValue > 0f ? "+ " : "  ") + (Mathf.Round(offsetValue * 100f) / 100f).ToString(), offsetValue > 0f ? sliderUpColor : sliderDownColor);
                Brake.offsetValueAfterUpgradeTxt.GetComponent<Animator>().Play(showPreviewPreviousSelected ? "FadeOut" : "Const");

            }
            else
            {
                Brake.offsetValueAfterUpgradeTxt.enabled = false;
            }

            offsetValue = (vehicleNow.NOSUIPreview - vehicleNow.NOSUI) * operatingValue;
            if (offsetValue != 0f)
            {
                Nos.offsetValueAfterUpgradeTxt.enabled = true;
                Nos.SetOffsetUpgradeTxt((offsetValue > 0f ? "+ " : "  ") + (Mathf.Round(offsetValue * 100f) / 100f).ToString(), offsetValue > 0f ? sliderUpColor : sliderDownColor);
                Nos.offsetValueAfterUpgradeTxt.GetComponent<Animator>().Play(showPreviewPreviousSelected ? "FadeOut" : "Const");

            }
            else
            {
                Nos.offsetValueAfterUpgradeTxt.enabled = false;
            }

            offsetValue = (vehicleNow.ControlUIPreview - vehicleNow.ControlUI) * operatingValue;
            if (offsetValue != 0f)
            {
                Control.offsetValueAfterUpgradeTxt.enabled = true;
                Control.SetOffsetUpgradeTxt((offsetValue > 0f ? "+ " : "  ") + (Mathf.Round(offsetValue * 100f) / 100f).ToString(), offsetValue > 0f ? sliderUpColor : sliderDownColor);
                Control.offsetValueAfterUpgradeTxt.GetComponent<Animator>().Play(showPreviewPreviousSelected ? "FadeOut" : "Const");

            }
            else
            {
                Control.offsetValueAfterUpgradeTxt.enabled = false;
            }
        }
        /// <summary>
        /// Hides all six difference labels, for when a shop list opens, closes or is rebuilt.
        /// </summary>
        private void OffsetUpgradeValuesOff()
        {
            Speed.offsetValueAfterUpgradeTxt.enabled = false;
            Acc.offsetValueAfterUpgradeTxt.enabled = false;
            Power.offsetValueAfterUpgradeTxt.enabled = false;
            Control.offsetValueAfterUpgradeTxt.enabled = false;
            Brake.offsetValueAfterUpgradeTxt.enabled = false;
            Nos.offsetValueAfterUpgradeTxt.enabled = false;

        }
        #endregion

        #region Shop

        /// <summary>
        /// Slider values are normalised by the stat's maximum, while the label shows the raw
        /// current value rounded to one decimal. For example, 180 of a maximum of 240 eases the
        /// slider toward 0.75, and the label reads 180.
        /// </summary>
        [System.Serializable]
        public class InfoSliderClass
        {
            public Slider slider;
            public Slider sliderPreview;
            public Text txt;
            public Text offsetValueAfterUpgradeTxt;
            public void SetOffsetUpgradeTxt(string txt, Color c)
            {
                offsetValueAfterUpgradeTxt.color = c;
                offsetValueAfterUpgradeTxt.text = txt;
            }
            /// <summary>
            /// Both sliders ease by the same factor, so the preview bar settles at the same rate as
            /// the current bar.
            /// </summary>
            public void SetSliderValue(float sliderValue, float sliderPreviewValue, float maxValue, float changeSpeed)
            {
                slider.value = Mathf.Lerp(slider.value, sliderValue / maxValue, changeSpeed * Time.unscaledDeltaTime);
                sliderPreview.value = Mathf.Lerp(sliderPreview.value, sliderPreviewValue / maxValue, changeSpeed * Time.unscaledDeltaTime);
                txt.text = (Mathf.Round(sliderValue * 10f) / 10f).ToString();
            }
        }

        /// <summary>
        /// Pool of count item views, created once by Init. Each Set call fills the first N views
        /// from a category and hides the rest. The loop is bounded by the pool size, so entries
        /// past count are not displayed.
        /// </summary>
        [System.Serializable]
        public class ShopItemsDataClass
        {
            [SerializeField] private Transform itemParent;
            [SerializeField] private GameObject itemPrefab;
            [SerializeField] private int count = 10;
            [HideInInspector] public ItemGarageController[] Items;
            /// <summary>
            /// Index of the highlighted view. It carries over between Set calls and between
            /// categories, and is used to index Items.
            /// </summary>
            private int indexSelected;
            private int lastIndexBoughtSelected;
            private Vector2 rectOffset;
            private float itemRectSiz;
            private int activeItems;
            /// <summary>
            /// Stores a closure that re-runs the last Set call, so a purchase callback can rebuild
            /// the list with updated bought flags.
            /// </summary>
            private UnityEngine.Events.UnityAction SetAction;
            [HideInInspector]
            public GarageMenuController GarageMenuController;

            /// <summary>
            /// SetParent with its default argument keeps world transforms, so the local scale is
            /// reset to one afterwards to undo any scaling from the parent.
            /// </summary>
            public void Init()
            {
                Items = new ItemGarageController[count];
                for (int i = 0; i < count; i++)
                {
                    Items[i] = Instantiate(itemPrefab).GetComponent<ItemGarageController>();
                    Items[i].transform.SetParent(itemParent);
                    Items[i].transform.localScale = Vector3.one;
                    Items[i].gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// An empty category closes the list instead. A tap on an owned item equips it and
            /// reports Select. A tap on an unowned item previews it and reports Preview, and a
            /// second tap on the same item buys it: the success callback highlights it, reports
            /// Bought, plays the buy sound, refreshes the base data and the preview mesh, and
            /// rebuilds the list through SetAction. Buying therefore takes two taps.
            /// </summary>
            public void Set<T>(UpgradeCategoryClass<T> upgradeCat) where T : UpgradeClass
            {
                SetAction = () => Set(upgradeCat);
                if (upgradeCat.Upgrades.Length == 0)
                {
                    Close();
                    return;
                }

                activeItems = 0;
                // Runs before the views are filled so the previously equipped item is highlighted,
                // the normal mesh is restored and the reversed stat labels are drawn. Both the old
                // and new indices must be smaller than the pool size.
                ChangeSelectedItem(upgradeCat.indexSelected);
                for (int i = 0; i < Items.Length; i++)
                {
                    if (i < upgradeCat.Upgrades.Length)
                    {
                        // The for-loop variable is shared by every closure made in the loop, so a
                        // per-iteration copy is captured; otherwise every tap would use the final
                        // value of i.
                        int index = i;
                        Items[i].gameObject.SetActive(true);
                        Items[i].Init(upgradeCat.Upgrades[index].spr != null ? upgradeCat.Upgrades[index].spr : upgradeCat.defaultIcon,
                                        upgradeCat.Upgrades[index].lvl,
                                        upgradeCat.Upgrades[index].bought,
                                        upgradeCat.Upgrades[index].Price,
                                        () =>
                                        {
                                            if (upgradeCat.Upgrades[index].bought)
                                            {
                                                upgradeCat.SetItem(index);

                                                ChangeSelectedItem(index);

                                                MonoBehaviourUI<GarageMenuController>.Instance.ApplyItemState(BuyStateEnum.Select);
                                            }
                                            else
                                            {
                                                if (indexSelected == index)
                                                {
                                                    upgradeCat.Select(index, () =>
                                                    {
                                                        ChangeSelectedItem(index);

                                                        MonoBehaviourUI<GarageMenuController>.Instance.ApplyItemState(BuyStateEnum.Bought);

                                                        MonoBehaviourUI<GarageMenuController>.Instance.buyUpgradeSFX.PlayOneShot();

                                                        MonoBehaviourSingletonEnable<BaseController>.Instance.UpdateData();

                                                        MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.InitPreview(MonoBehaviourUI<GarageMenuController>.Instance.VehicleSelectedIndex);
                                                        SetAction();

                                                    });
                                                }
                                                else
                                                {
                                                    upgradeCat.SetPreviewItem(index);

                                                    ReadyToBuyItem(index);

                                                    MonoBehaviourUI<GarageMenuController>.Instance.ApplyItemState(BuyStateEnum.Preview);
                                                }
                                            }
                                        }, indexSelected == index,
                                        upgradeCat.PreLock(index));
                        activeItems++;
                    }
                    else
                    {
                        Items[i].gameObject.SetActive(false);
                    }
                }

                // Shifts the row so the selected view sits near the middle, using integer division
                // and the first view's width for all views. With 7 items 200 wide and item 1
                // selected, the offset is (3 − 1) × 200 = 400.
                itemRectSiz = Items[0].GetComponent<RectTransform>().sizeDelta.x;
                rectOffset.x = (activeItems / 2 - indexSelected) * itemRectSiz;

                itemParent.GetComponent<RectTransform>().anchoredPosition = rectOffset;
                MonoBehaviourUI<GarageMenuController>.Instance.OffsetUpgradeValuesOff();
            }

            /// <summary>
            /// Same flow as the upgrade overload, for customize categories. The views also receive
            /// each item's own lock flag and colour instead of the category's pre-lock check.
            /// </summary>
            public void Set<T>(CustomizeCategoryClass<T> customizeCat) where T : CustomizeItemClass
            {
                SetAction = () => Set(customizeCat);
                if (customizeCat.Items.Length == 0)
                {
                    Close();
                    return;
                }
                ChangeSelectedItem(customizeCat.indexSelected);

                activeItems = 0;
                for (int i = 0; i < Items.Length; i++)
                {
                    if (i < customizeCat.Items.Length)
                    {
                        int index = i;
                        Items[i].gameObject.SetActive(true);
                        Items[i].Init(customizeCat.Items[index].spr != null ? customizeCat.Items[index].spr : customizeCat.defaultIcon,
                                        customizeCat.Items[index].lvl,
                                        customizeCat.Items[index].bought,
                                        customizeCat.Items[index].Price,
                                        () =>
                                        {
                                            if (customizeCat.Items[index].bought)
                                            {
                                                customizeCat.SetItem(index);

                                                ChangeSelectedItem(index);

                                                MonoBehaviourUI<GarageMenuController>.Instance.ApplyItemState(BuyStateEnum.Select);
                                            }
                                            else
                                            {
                                                if (indexSelected == index)
                                                {
                                                    customizeCat.Select(index, () =>
                                                    {
                                                        ChangeSelectedItem(index);
                                                        MonoBehaviourUI<GarageMenuController>.Instance.ApplyItemState(BuyStateEnum.Bought);

                                                        MonoBehaviourUI<GarageMenuController>.Instance.buyUpgradeSFX.PlayOneShot();

                                                        MonoBehaviourSingletonEnable<BaseController>.Instance.UpdateData();

                                                        MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.InitPreview(MonoBehaviourUI<GarageMenuController>.Instance.VehicleSelectedIndex);
                                                        SetAction();
                                                    });
                                                }
                                                else
                                                {
                                                    customizeCat.SetPreviewItem(index);

                                                    ReadyToBuyItem(index);

                                                    MonoBehaviourUI<GarageMenuController>.Instance.ApplyItemState(BuyStateEnum.Preview);
                                                }
                                            }
                                        }, indexSelected == index,
                                        customizeCat.Items[index].Lock,
                                        customizeCat.Items[index].color);
                        activeItems++;
                    }
                    else
                    {
                        Items[i].gameObject.SetActive(false);
                    }
                }

                itemRectSiz = Items[0].GetComponent<RectTransform>().sizeDelta.x;
                rectOffset.x = (activeItems / 2 - indexSelected) * itemRectSiz;

                itemParent.GetComponent<RectTransform>().anchoredPosition = rectOffset;
                MonoBehaviourUI<GarageMenuController>.Instance.OffsetUpgradeValuesOff();
            }

            /// <summary>
            /// Hides every pooled view. It also swaps a preview mesh back to the normal one and
            /// hides the difference labels, so closing from any sub-menu leaves the shown stats and
            /// mesh matching the equipped parts.
            /// </summary>
            public void Close()
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i].gameObject.SetActive(false);
                }
                if (MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.previewShow)
                {
                    MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.Init(MonoBehaviourUI<GarageMenuController>.Instance.VehicleSelectedIndex);
                }
                // Goes through the back-reference set in Awake rather than the static Instance
                // used just above.
                GarageMenuController.OffsetUpgradeValuesOff();
            }

            /// <summary>
            /// Moves the highlight into the ready-to-buy look, shows the preview mesh, recomputes
            /// the vehicle's parameters with the open sub-menu's preview type, and shows the
            /// forward stat differences the purchase would bring.
            /// </summary>
            public void ReadyToBuyItem(int index)
            {
                Items[indexSelected].UnSelect();
                indexSelected = index;
                Items[indexSelected].ReadyToBuy();
                MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.InitPreview(MonoBehaviourUI<GarageMenuController>.Instance.VehicleSelectedIndex);
                MonoBehaviourUI<GarageMenuController>.Instance.vehicleNow.InitParametersList(MonoBehaviourUI<GarageMenuController>.Instance.previewItemTypeSelected);
                GarageMenuController.OffsetUpgradeValueOn();
            }
            /// <summary>
            /// Only a different previous index is un-highlighted, so re-selecting the same view
            /// just applies Select again. The reversed labels fade out while the normal mesh and
            /// parameters are restored for the equipped item.
            /// </summary>
            public void ChangeSelectedItem(int newIndex)
            {
                if (indexSelected != newIndex)
                {
                    Items[indexSelected].UnSelect();
                }

                indexSelected = newIndex;
                Items[indexSelected].Select();
                MonoBehaviourUI<GarageMenuController>.Instance.OffsetUpgradeValueOn(true);
                MonoBehaviourUI<GarageMenuController>.Instance.VehicleMesh.Init(MonoBehaviourUI<GarageMenuController>.Instance.VehicleSelectedIndex);
                MonoBehaviourUI<GarageMenuController>.Instance.vehicleNow.InitParametersList(MonoBehaviourUI<GarageMenuController>.Instance.previewItemTypeSelected);
            }
        }

        /// <summary>
        /// Camera targets that the Select* methods pass to the garage camera, one per sub-menu
        /// item.
        /// </summary>
        [System.Serializable]
        public class CameraPointDataClass
        {
            [Separator("Upgrade Points")] public Transform Engine;
            public Transform ECU;
            public Transform Suspention; //aboon
            public Transform TurboCharge; //raboz
            public Transform BrakeDisk; //tormoz
            public Transform GearBox;
            public Transform Nitro;
            public Transform Tire;

            [Separator("Shield Upgrade Points")] public Transform Front;
            public Transform Side;
            public Transform Back;
            public Transform AntiBullet;
            public Transform Cage;

            [Separator("Customize Points")] public Transform BodyColor;
            public Transform Ring;
            public Transform RingColor;
            public Transform Spoiler;
            public Transform CarHeight;
            public Transform Exhaust;
            public Transform MirrorWindow;
            public Transform Siren;
        }

        #endregion

        /// <summary>
        /// Clears the back stack, picks exit variant 0, 1 or 2 (the upper bound is excluded), and
        /// starts the camera exit, the start sound and the engine loop. For five seconds of
        /// unscaled time, the fog end distance grows by 2 each frame, so the total depends on frame
        /// rate: about 300 frames at 60 fps add roughly 600. The engine clip then stops and the
        /// play action runs.
        /// </summary>
        private IEnumerator CarExitGarage(UnityEngine.Events.UnityAction action)
        {
            float exitTimer = 0f;
            MonoBehaviourSingletonEnable<UIHelper>.Instance.ClearBack();

            GarageAnimator.SetInteger(AnimationExitGarag, Random.Range(0, 3));
            GarageAnimator.Play(AnimationExitGarag);
            cameraGarage.ExitGarage();

            AudioManager.Instance.SFX.playGame.PlayOneShot();
            AudioManager.Instance.PlayOneShot(DatabaseManager.Instance.VehiclesData.vehicleNow.gasLowClip, 0f);
            AudioManager.Instance.ChangeVolumeMusic(false, 1);
            while (exitTimer < 5f)
            {
                RenderSettings.fogEndDistance += 2f;
                exitTimer += Time.unscaledDeltaTime;
                yield return null;
            };
            AudioManager.Instance.Stop(DatabaseManager.Instance.VehiclesData.vehicleNow.gasLowClip);
            action();
        }
        /// <summary>
        /// Puts the garage animator back in its idle state each time the page is shown, after an
        /// earlier exit animation.
        /// </summary>
        private void StartAnimation()
        {
            GarageAnimator.Play(AnimationIdleGarag);
        }
        /// <summary>
        /// The coroutine waits until the request finishes; any non-null error marks the device
        /// offline for the play-button check, and a success marks it online again.
        /// </summary>
        private IEnumerator CheckNetwork()
        {
            WWW www = new WWW("https://www.game-studio.example/");
            yield return www;
            if (www.error != null)
            {
                internetConnection = false;
            }
            else
                internetConnection = true;
        }
        /// <summary>
        /// Checks are made in order. With no mechanics left and always-repair off, the shop opens
        /// with a back action that hides it, even for an unbought car. Next, an owned car that
        /// needs no fix gets the already-fixed pop-up, and an unowned car gets the buy-first
        /// pop-up. Otherwise one mechanic is spent unless always-repair is on, the vehicle is
        /// repaired through the mechanic path, and the health panel is redrawn.
        /// </summary>
        private void RepairWithMechanic()
        {
            if (DatabaseManager.Instance.CurrencyData.Mechanic <= 0 && !DatabaseManager.Instance.VehiclesData.isAlwaysRepair)
            {
                AddBack(MonoBehaviourUI<ShopPageController>.Instance.Hide);
                MonoBehaviourUI<ShopPageController>.Instance.Show();
            }
            else if (!vehicleNow.NeedToFix && vehicleNow.bought)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpCarFixed();
            }
            else if (!vehicleNow.bought)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.FirstBuyCar();
            }
            else
            {
                if (!DatabaseManager.Instance.VehiclesData.isAlwaysRepair)
                {
                    DatabaseManager.Instance.CurrencyData.AddMechanic(-1, AnalyticsManager.ResourceItems.Test, AnalyticsManager.ResourceID.Test);
                    mechanicCountTxt.text = DatabaseManager.Instance.CurrencyData.Mechanic.ToString();
                }
                vehicleNow.ApplyRepairNow(true);
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                AudioManager.Instance.SFX.Garage.FastFix.PlayOneShot();
                HealthPanel.Init(vehicleNow);
            }
        }
    }
}
