/*
 * Drives the gun shop screen: it browses a list of gun indices from DatabaseManager, shows a 3D
 * preview and a lock, price or upgrade state for the gun under the cursor, and lets the player
 * buy, select and upgrade stats. Show builds the browse list and the cursor position, then
 * InitItem rebuilds all panels and the preview from that position. ChangeItem, ApplyBuy and the
 * Upgrade methods change database state and then refresh through InitItem or the panel Show
 * methods. Update eases the stat sliders each frame toward the values of the cached itemNow, so
 * InitItem must run before the first visible frame.
 */
using System;
using System.Linq;
using PolicePatrol2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PolicePatrol2.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Each stat has a pair of sliders and a price panel. Only one UpgradePanelDataClass is tracked
    /// as selected at a time, and that choice decides which stat's preview slider shows the next
    /// upgrade.
    /// </summary>
    public class GunStorePageController : MonoBehaviourUI<GunStorePageController>
    {
        private const string SelectState = "Select";
        private const string UnselectState = "Default";
        [Separator("Sliders")]
        [SerializeField]
        private InfoSliderClass Power;
        [SerializeField]
        private InfoSliderClass Rate;
        [SerializeField]
        private InfoSliderClass ReloadTime;
        [SerializeField]
        private InfoSliderClass Range;
        [SerializeField]
        private InfoSliderClass Clipsize;


        [Space(5)]

        [SerializeField]
        GameObject lockPanel;

        [SerializeField]
        Text lockLevelNeeded;

        [Space(5)]
        [SerializeField]
        GameObject pricePanel;

        [SerializeField]
        Text priceTxt;
        [Space(5)]
        [SerializeField]
        GameObject arrowPanel;
        [SerializeField]
        Button arrowRight;
        [SerializeField]
        Button arrowLeft;
        [SerializeField]
        Transform viewPoint;
        [SerializeField]
        CameraGarageController cameraGarage;
        [SerializeField]
        Transform spawnPoint;
        /// <summary>
        /// Position inside itemsShow, not a database index; itemsShow[itemSelectedIndex] gives the
        /// database index of the gun on screen.
        /// </summary>
        int itemSelectedIndex;
        /// <summary>
        /// Cached gun record for the current position; Update reads it every frame and the lock
        /// button listener reads it at click time.
        /// </summary>
        DatabaseManager.GunsDataClass.GunDataClass itemNow;
        /// <summary>
        /// Preview instance spawned under spawnPoint; it is destroyed before each respawn and when
        /// the component is disabled.
        /// </summary>
        Transform itemTemp;

        [Space(5)]
        [SerializeField]
        private Animator upgradeItemsPanel;
        [SerializeField]
        private UpgradePanelDataClass PowerUpgradePanel;
        [SerializeField]
        private UpgradePanelDataClass RateUpgradePanel;
        [SerializeField]
        private UpgradePanelDataClass ReloadTimeUpgradePanel;
        [SerializeField]
        private UpgradePanelDataClass RangeUpgradePanel;
        [SerializeField]
        private UpgradePanelDataClass ClipsizeUpgradePanel;
        /// <summary>
        /// Panel whose stat gets the next-upgrade preview in Update; InitItem resets it to the
        /// Power panel.
        /// </summary>
        private UpgradePanelDataClass upgradePanelSelected;
        /// <summary>
        /// Scratch flag reused by each stat block in Update; it holds no state between blocks.
        /// </summary>
        private bool showUpgradeSliderTemp;

        [SerializeField]
        Animator animatorPlayBtn;
        [SerializeField]
        Button playBtn;
        /// <summary>
        /// Together with havePlayAction, Show sets it true only when a play callback was passed.
        /// </summary>
        bool PlayEventState;

        /// <summary>
        /// Maps display order to database gun indices, for example {0, 3, 5} when only those guns
        /// are visible.
        /// </summary>
        int[] itemsShow;
        bool havePlayAction;
        /// <summary>
        /// Easing rate for the sliders; with 5 and a 0.02 s frame the lerp factor is 0.1, so each
        /// frame a bar covers a tenth of the remaining gap.
        /// </summary>
        [SerializeField]
        float sliderSpeed = 5f;

        [Separator("LOGO")]
        [SerializeField]
        private Animator gunLogoRoot;
        [SerializeField]
        private Image gunLogoImage;
        [SerializeField]
        private Text gunNameTxt;

        /// <summary>
        /// Gives a fallback list of every gun in database order, so itemsShow is not null before
        /// Show picks the visible subset.
        /// </summary>
        private void OnEnable()
        {
            itemsShow = new int[DatabaseManager.Instance.GunsData.Guns.Length];
            for (int i = 0; i < itemsShow.Length; i++)
            {
                itemsShow[i] = i;
            }

            upgradePanelSelected = PowerUpgradePanel;
        }

        /// <summary>
        /// Removes the preview model so it does not stay in the garage scene after the page is
        /// turned off.
        /// </summary>
        private void OnDisable()
        {
            if (itemTemp)
            {
                Destroy(itemTemp.gameObject);
            }
        }

        /// <summary>
        /// Moves the cursor one step and clamps it at both ends; at an end the index stays put, but
        /// the sound and the refresh still run.
        /// </summary>
        public void ChangeItem(bool right)
        {
            if (right)
            {
                if (itemSelectedIndex < itemsShow.Length - 1)
                {
                    itemSelectedIndex++;
                }
            }
            else
            {
                if (itemSelectedIndex > 0)
                {
                    itemSelectedIndex--;
                }
            }

            // Plays the shot sound of the gun now under the cursor as audible feedback for
            // browsing.
            AudioManager.Instance.Play(DatabaseManager.Instance.GunsData.Guns[itemsShow[itemSelectedIndex]].ShotClip, AudioManager.Instance.VolumeSFX);

            // An owned gun becomes the active selection as soon as it is browsed to, before
            // InitItem redraws it as selected.
            if (DatabaseManager.Instance.GunsData.Guns[itemsShow[itemSelectedIndex]].bought)
            {
                ApplyChoose();
            }

            InitItem();
        }

        /// <summary>
        /// Asks for confirmation first; the purchase runs only in the confirm callback, and the
        /// cancel callback only plays a click.
        /// </summary>
        public void ApplyBuy()
        {
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            PopUpController.Show(UIHelper.Instance.popUpForBuyItem, delegate
            {
                // Purchase reports success as a bool; on success the gun is equipped, shared data
                // is refreshed and the page is rebuilt so the price panel goes away.
                if (DatabaseManager.Instance.GunsData.Purchase(itemsShow[itemSelectedIndex]))
                {
                    AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                    ApplyChoose();
                    BaseController.Instance.UpdateData();
                    InitItem();
                }
                else
                {
                    // A failed purchase is treated as not enough currency and opens that prompt.
                    UIHelper.Instance.ShowPopUpNeededCurrency();
                }
            }, delegate
            {
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            });
        }

        /// <summary>
        /// Writes the selection to the database; the play button is revealed only when Show
        /// received a play callback.
        /// </summary>
        public void ApplyChoose()
        {
            DatabaseManager.Instance.GunsData.Select(itemsShow[itemSelectedIndex]);
            if (havePlayAction)
            {
                animatorPlayBtn.Play("Show");
                playBtn.interactable = true;
            }
        }

        /// <summary>
        /// Switches the garage camera to orbit, hides the page and its overlays, and registers a
        /// back action that reverses each of these steps.
        /// </summary>
        public void ApplyOrbitMode()
        {
            cameraGarage.SetToOrbitMode();
            // animator is inherited from the base UI class; deactivating its GameObject hides the
            // page while orbiting.
            animator.gameObject.SetActive(false);
            if (PlayEventState)
            {
                animatorPlayBtn.Play("Hide");
            }
            upgradeItemsPanel.SetBool("HideForce", true);
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
            // The back handler restores the static camera, the page, the play button (if in play
            // mode) and the upgrade panel.
            BackEventManager.Instance.AddAction(delegate
            {
                cameraGarage.SetToStaticLastPoint();
                animator.gameObject.SetActive(true);
                if (PlayEventState)
                {
                    animatorPlayBtn.Play("Show");
                }
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                upgradeItemsPanel.SetBool("HideForce", false);
            });
        }

        /// <summary>
        /// Rebuilds the whole page for itemsShow[itemSelectedIndex]: lock or price or upgrade
        /// visibility, arrow states, the 3D preview, the logo, and a reset to the Power upgrade
        /// panel. initPanels false leaves the upgrade panel animator untouched.
        /// </summary>
        public void InitItem(bool initPanels = true, bool previewShow = false)
        {
            itemNow = DatabaseManager.Instance.GunsData.Guns[itemsShow[itemSelectedIndex]];
            // A gun is locked only when all three hold: the player's level is below levelNeeded,
            // it is not owned, and it was not unlocked in another way. Example: levelNeeded 10 at
            // level 7, not bought, not unlocked, so it is locked.
            if (itemNow.levelNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual && !itemNow.bought && !itemNow.unlockedLevel)
            {
                pricePanel.SetActive(true);
                lockPanel.SetActive(true);
                priceTxt.text = StringHelper.MoneyFormat(itemNow.price);
                lockLevelNeeded.text = itemNow.levelNeeded.ToString();
                if (initPanels)
                {
                    upgradeItemsPanel.SetBool("Show", false);
                }
                
                // Listeners are cleared first so repeated InitItem calls do not stack handlers on
                // the lock button.
                lockPanel.GetComponent<Button>().onClick.RemoveAllListeners();
                lockPanel.GetComponent<Button>().onClick.AddListener(delegate
                {
                    // A gem cost above zero offers unlocking with level or gems; otherwise only
                    // the level requirement is shown.
                    if (itemNow.gemNeeded > 0)
                    {
                        UIHelper.Instance.ShowPopUpLevelAndGem(" \" " + itemNow.persianName + " \"  ﮓﻨﻔﺗ ", itemNow.levelNeeded, itemNow.gemNeeded, itemsShow[itemSelectedIndex], UnlockItem.Gun);
                    }
                    else
                    {
                        UIHelper.Instance.ShowPopUpNeededLevel(itemNow.levelNeeded);
                    }
                });
            }
            else
            {
                // Not locked: owned guns hide the price, and unowned ones show it so they can be
                // bought.
                lockPanel.SetActive(false);
                if (itemNow.bought)
                {
                    pricePanel.SetActive(false);
                    // Stat upgrades are shown only for the gun that is both owned and currently
                    // selected.
                    if (DatabaseManager.Instance.GunsData.indexSelected == itemsShow[itemSelectedIndex])
                    {
                        if (initPanels)
                        {
                            upgradeItemsPanel.SetBool("Show", true);
                        }
                    }
                    else
                    {
                        if (initPanels)
                        {
                            upgradeItemsPanel.SetBool("Show", false);
                        }
                    }
                }
                else
                {
                    // Unlocked but not owned: the price is shown and upgrades stay hidden.
                    pricePanel.SetActive(true);
                    if (initPanels)
                    {
                        upgradeItemsPanel.SetBool("Show", false);
                    }
                    priceTxt.text = StringHelper.MoneyFormat(itemNow.price);
                }
            }
            
            // Arrows follow the clamps used in ChangeItem, so neither can push past the ends of
            // itemsShow.
            arrowRight.interactable = itemSelectedIndex < itemsShow.Length - 1;
            arrowLeft.interactable = itemSelectedIndex > 0;
            // The old preview is destroyed before the new one spawns, keeping a single model at
            // spawnPoint.
            if (itemTemp)
            {
                Destroy(itemTemp.gameObject);
            }
            itemTemp = Instantiate(DatabaseManager.Instance.GunsData.Guns[itemsShow[itemSelectedIndex]].Prefab, spawnPoint).transform;
            gunNameTxt.text = itemNow.persianName;
            gunLogoImage.sprite = itemNow.splash;
            // Stopping playback and replaying Show restarts the logo animation even if it was
            // already playing.
            gunLogoRoot.StopPlayback();
            gunLogoRoot.Play("Show");
            // Muted so browsing guns does not add a footer click on top of the shot sound.
            ShowPowerUpgradePanel(true);
        }

        /// <summary>
        /// Runs only while the page is shown (inherited flag). Each stat has a main slider easing
        /// to the current value and an upgrade slider easing to the next level's value when that
        /// stat's panel is selected and upgradable, or else to the current value.
        /// </summary>
        private void Update()
        {
            if (!show)
            {
                return;
            }

            // Values are normalized by the database maxima. Time.unscaledDeltaTime keeps the
            // easing going even when time scale is zero, and Mathf.Lerp clamps the factor to 0..1
            // on long frames.
            Power.slider.value = Mathf.Lerp(Power.slider.value, itemNow.Power.Now.value / DatabaseManager.Instance.GunsData.maxPower, sliderSpeed * Time.unscaledDeltaTime);
            Power.txt.text = itemNow.Power.Now.value.ToString();
            // With the preview off, the upgrade slider matches the main slider, so no gap appears.
            showUpgradeSliderTemp = upgradePanelSelected == PowerUpgradePanel && itemNow.Power.allowUpgrade;
            Power.upgradeSlider.value = Mathf.Lerp(Power.upgradeSlider.value, showUpgradeSliderTemp ? itemNow.Power.NextUpgrade.value / DatabaseManager.Instance.GunsData.maxPower : itemNow.Power.Now.value / DatabaseManager.Instance.GunsData.maxPower, sliderSpeed * Time.unscaledDeltaTime);

            // Rate and reload time are inverted so smaller values fill more bar. Example: maxRate
            // 1 and rate 0.25 give (1 - 0.25) / 1 = 0.75.
            Rate.slider.value = Mathf.Lerp(Rate.slider.value, (DatabaseManager.Instance.GunsData.maxRate - itemNow.Rate.Now.value) / DatabaseManager.Instance.GunsData.maxRate, sliderSpeed * Time.unscaledDeltaTime);
            Rate.txt.text = itemNow.Rate.Now.value.ToString();
            showUpgradeSliderTemp = upgradePanelSelected == RateUpgradePanel && itemNow.Rate.allowUpgrade;
            Rate.upgradeSlider.value = Mathf.Lerp(Rate.upgradeSlider.value, showUpgradeSliderTemp ? (DatabaseManager.Instance.GunsData.maxRate - itemNow.Rate.NextUpgrade.value) / DatabaseManager.Instance.GunsData.maxRate : (DatabaseManager.Instance.GunsData.maxRate - itemNow.Rate.Now.value) / DatabaseManager.Instance.GunsData.maxRate, sliderSpeed * Time.unscaledDeltaTime);

            ReloadTime.slider.value = Mathf.Lerp(ReloadTime.slider.value, (DatabaseManager.Instance.GunsData.maxReload - itemNow.ReloadTime.Now.value) / DatabaseManager.Instance.GunsData.maxReload, sliderSpeed * Time.unscaledDeltaTime);
            ReloadTime.txt.text = itemNow.ReloadTime.Now.value.ToString();
            showUpgradeSliderTemp = upgradePanelSelected == ReloadTimeUpgradePanel && itemNow.ReloadTime.allowUpgrade;
            ReloadTime.upgradeSlider.value = Mathf.Lerp(ReloadTime.upgradeSlider.value, showUpgradeSliderTemp ? (DatabaseManager.Instance.GunsData.maxReload - itemNow.ReloadTime.NextUpgrade.value) / DatabaseManager.Instance.GunsData.maxReload : (DatabaseManager.Instance.GunsData.maxReload - itemNow.ReloadTime.Now.value) / DatabaseManager.Instance.GunsData.maxReload, sliderSpeed * Time.unscaledDeltaTime);

            Range.slider.value = Mathf.Lerp(Range.slider.value, itemNow.Range.Now.value / DatabaseManager.Instance.GunsData.maxRange, sliderSpeed * Time.unscaledDeltaTime);
            Range.txt.text = itemNow.Range.Now.value.ToString();
            showUpgradeSliderTemp = upgradePanelSelected == RangeUpgradePanel && itemNow.Range.allowUpgrade;
            Range.upgradeSlider.value = Mathf.Lerp(Range.upgradeSlider.value, showUpgradeSliderTemp ? itemNow.Range.NextUpgrade.value / DatabaseManager.Instance.GunsData.maxRange : itemNow.Range.Now.value / DatabaseManager.Instance.GunsData.maxRange, sliderSpeed * Time.unscaledDeltaTime);

            // The float casts make the clip size ratio fractional even if both operands are
            // integers.
            Clipsize.slider.value = Mathf.Lerp(Clipsize.slider.value, (float)itemNow.Clipsize.Now.value / DatabaseManager.Instance.GunsData.maxClipsize, sliderSpeed * Time.unscaledDeltaTime);
            Clipsize.txt.text = itemNow.Clipsize.Now.value.ToString();
            showUpgradeSliderTemp = upgradePanelSelected == ClipsizeUpgradePanel && itemNow.Clipsize.allowUpgrade;
            Clipsize.upgradeSlider.value = Mathf.Lerp(Clipsize.upgradeSlider.value, showUpgradeSliderTemp ? (float) itemNow.Clipsize.NextUpgrade.value / DatabaseManager.Instance.GunsData.maxClipsize : (float) itemNow.Clipsize.Now.value / DatabaseManager.Instance.GunsData.maxClipsize, sliderSpeed * Time.unscaledDeltaTime);
        }

        /// <summary>
        /// Ignores repeat calls while visible; otherwise opens in browse mode with all visible guns
        /// and no play action.
        /// </summary>
        public override void Show()
        {
            if (show)
            {
                return;
            }

            Show(null, null);
        }

        /// <summary>
        /// gunSupported limits the list to matching guns (null or empty means all visible guns),
        /// and action, if given, turns on the play button that runs it.
        /// </summary>
        public void Show(DatabaseManager.GunSelectorClass[] gunSupported, UnityAction action)
        {
            base.Show();

            NativeAdPopUpController.Instance.ShowAd(false);
            HintManager.Instance.CheckSenario(HintManager.HintList.GunShopIntro);
            // Primes the upgrade panel from the price panel state left by the previous item;
            // InitItem below sets it again for the current gun.
            upgradeItemsPanel.SetBool("Show", !pricePanel.activeSelf);
            if (gunSupported == null || gunSupported.Length == 0)
            {
                itemsShow = DatabaseManager.Instance.GunsData.GetAllVisibleGuns;
            }
            else
            {
                itemsShow = DatabaseManager.Instance.GunsData.GetVisibleGuns(gunSupported);
            }

            // The cursor starts on the currently selected gun when it is in the list, else on the
            // first entry.
            itemSelectedIndex = 0;
            for (int i = 0; i < itemsShow.Length; i++)
            {
                if (DatabaseManager.Instance.GunsData.indexSelected == itemsShow[i])
                {
                    itemSelectedIndex = i;
                    break;
                }
            }
            InitItem();
            // Old play listeners are cleared so a reopened page runs only the latest action.
            playBtn.onClick.RemoveAllListeners();
            if (action != null)
            {
                PlayEventState = true;
                havePlayAction = true;
                playBtn.onClick.AddListener(action);
                // Play becomes available right away only if the gun under the cursor is both
                // selected and owned.
                ChangePlayState(DatabaseManager.Instance.GunsData.indexSelected == itemsShow[itemSelectedIndex] && itemNow.bought);
            }
            else
            {
                PlayEventState = false;
                havePlayAction = false;
                ChangePlayState(false);
            }
            // Moves the garage camera to this page's fixed viewpoint.
            CameraGarageController.Instance.SetToStatic(viewPoint);
            UIManager.ChangePage = PagesEnum.GunStore;
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Shows or hides both browse arrows together.
        /// </summary>
        void ItemHideOnEditState(bool value)
        {
            arrowRight.gameObject.SetActive(value);
            arrowLeft.gameObject.SetActive(value);
        }

        /// <summary>
        /// Showing the play button also requires PlayEventState, so a page opened without an action
        /// never shows it; hiding works in any mode.
        /// </summary>
        void ChangePlayState(bool value)
        {
            if (value)
            {
                if (!PlayEventState)
                {
                    return;
                }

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
        /// Two-step control: the first press only selects the Power panel; a press while it is
        /// shown tries to buy the next level.
        /// </summary>
        public void UpgradePower()
        {
            // The panel's show flag is true only after its own Show and false after Hide, so it
            // tells whether Power is the active panel.
            if (!PowerUpgradePanel.show)
            {
                ShowPowerUpgradePanel();
                return;
            }

            // Upgrade reports success; only then is the panel refreshed with the next price and
            // the gun saved. A failed upgrade still plays the click below.
            if (itemNow.Power.allowUpgrade)
            {
                if (itemNow.Power.Upgrade())
                {
                    ShowPowerUpgradePanel();
                    itemNow.Save();
                }
            }

            // On a successful upgrade this click plays along with the one from
            // ShowPowerUpgradePanel, so two clicks are heard.
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Makes Power the one active upgrade panel and shows either the next level's price or the
        /// maxed state.
        /// </summary>
        private void ShowPowerUpgradePanel(bool muteSelect = false)
        {
            // Hides the previous panel unless it is this one, keeping at most one panel marked
            // shown.
            if (upgradePanelSelected != PowerUpgradePanel)
            {
                upgradePanelSelected.Hide();
            }

            upgradePanelSelected = PowerUpgradePanel;
            if (itemNow.Power.allowUpgrade)
            {
                PowerUpgradePanel.Show(true, itemNow.Power.NextUpgrade.price);
            }
            else
            {
                PowerUpgradePanel.Show(false);
            }
            // InitItem passes true to stay silent; user taps leave it false and get a click.
            if (!muteSelect)
            {
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            }
        }

        /// <summary>
        /// Same two-step flow as UpgradePower, for fire rate.
        /// </summary>
        public void UpgradeRate()
        {
            if (!RateUpgradePanel.show)
            {
                ShowRateUpgradePanel();
                return;
            }

            if (itemNow.Rate.allowUpgrade)
            {
                if (itemNow.Rate.Upgrade())
                {
                    ShowRateUpgradePanel();
                    itemNow.Save();
                }
            }

            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Same as ShowPowerUpgradePanel for rate, but with no mute option, so it always plays the
        /// click.
        /// </summary>
        private void ShowRateUpgradePanel()
        {
            if (upgradePanelSelected != RateUpgradePanel)
            {
                upgradePanelSelected.Hide();
            }
            upgradePanelSelected = RateUpgradePanel;
            if (itemNow.Rate.allowUpgrade)
            {
                RateUpgradePanel.Show(true, itemNow.Rate.NextUpgrade.price);
            }
            else
            {
                RateUpgradePanel.Show(false);
            }
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Same two-step flow as UpgradePower, for reload time.
        /// </summary>
        public void UpgradeReloadTime()
        {
            if (!ReloadTimeUpgradePanel.show)
            {
                ShowReloadTimeUpgradePanel();
                return;    
            }

            if (itemNow.ReloadTime.allowUpgrade)
            {
                if (itemNow.ReloadTime.Upgrade())
                {
                    ShowReloadTimeUpgradePanel();
                    itemNow.Save();
                }
            }

            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }
        /// <summary>
        /// Same switching and price or max display, for reload time; it always clicks.
        /// </summary>
        private void ShowReloadTimeUpgradePanel()
        {
            if (upgradePanelSelected != ReloadTimeUpgradePanel)
            {
                upgradePanelSelected.Hide();
            }
            upgradePanelSelected = ReloadTimeUpgradePanel;
            if (itemNow.ReloadTime.allowUpgrade)
            {
                ReloadTimeUpgradePanel.Show(true, itemNow.ReloadTime.NextUpgrade.price);
            }
            else
            {
                ReloadTimeUpgradePanel.Show(false);
            }
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Same two-step flow as UpgradePower, for range.
        /// </summary>
        public void UpgradeRange()
        {
            if (!RangeUpgradePanel.show)
            {
                ShowRangeUpgradePanel();
                return;
            }

            if (itemNow.Range.allowUpgrade)
            {
                if (itemNow.Range.Upgrade())
                {
                    ShowRangeUpgradePanel();
                    itemNow.Save();
                }
            }

            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Same switching and price or max display, for range; it always clicks.
        /// </summary>
        private void ShowRangeUpgradePanel()
        {
            if (upgradePanelSelected != RangeUpgradePanel)
            {
                upgradePanelSelected.Hide();
            }
            upgradePanelSelected = RangeUpgradePanel;
            if (itemNow.Range.allowUpgrade)
            {
                RangeUpgradePanel.Show(true, itemNow.Range.NextUpgrade.price);
            }
            else
            {
                RangeUpgradePanel.Show(false);
            }
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Same two-step flow as UpgradePower, for clip size.
        /// </summary>
        public void UpgradeClipsize()
        {
            if (!ClipsizeUpgradePanel.show)
            {
                ShowClipsizeUpgradePanel();
                return;
            }

            if (itemNow.Clipsize.allowUpgrade)
            {
                if (itemNow.Clipsize.Upgrade())
                {
                    ShowClipsizeUpgradePanel();
                    itemNow.Save();
                }
            }

            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// Same switching and price or max display, for clip size; it always clicks.
        /// </summary>
        private void ShowClipsizeUpgradePanel()
        {
            if (upgradePanelSelected != ClipsizeUpgradePanel)
            {
                upgradePanelSelected.Hide();
            }
            upgradePanelSelected = ClipsizeUpgradePanel;
            if (itemNow.Clipsize.allowUpgrade)
            {
                ClipsizeUpgradePanel.Show(true, itemNow.Clipsize.NextUpgrade.price);
            }
            else
            {
                ClipsizeUpgradePanel.Show(false);
            }
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }


        /// <summary>
        /// Scene references for one stat row: the current-value slider, the next-upgrade preview
        /// slider behind it, and the raw value text.
        /// </summary>
        [Serializable]
        public class InfoSliderClass
        {
            public Slider slider;
            public Slider upgradeSlider;
            public Text txt;
        }

        /// <summary>
        /// One stat's upgrade card; it holds its own visibility flag so the controller can tell
        /// which card is open.
        /// </summary>
        [Serializable]
        public class UpgradePanelDataClass
        {
            [SerializeField]
            Animator animator;
            [SerializeField]
            GameObject pricePanel;
            [SerializeField]
            GameObject maxPanel;
            [SerializeField]
            private Text priceTxt;

            /// <summary>
            /// Set only by Show and Hide; it tracks the last call, not the animator's actual state.
            /// </summary>
            public bool show { get; private set; }

            /// <summary>
            /// price is read only when an upgrade is allowed; otherwise the max panel replaces the
            /// price panel.
            /// </summary>
            public void Show(bool allowUpgrade, int price = 0)
            {
                show = true;
                animator.Play("Show");

                if (allowUpgrade)
                {
                    pricePanel.SetActive(true);
                    maxPanel.SetActive(false);
                    priceTxt.text = "" + price;
                }
                else
                {
                    pricePanel.SetActive(false);
                    maxPanel.SetActive(true);
                }
                
              
            }

            /// <summary>
            /// Clears the flag so the next UpgradeX press on this stat selects it again instead of
            /// buying.
            /// </summary>
            public void Hide()
            {
                show = false;

                animator.Play("Hide");
            }
        }
    }
}
