/*
 * Drives one vehicle card in the exhibition list. Set sorts the vehicle into one of four states
 * from its DatabaseManager data and the player's visual level, then shows the matching panel and
 * colors. The stored state decides what a click does in SelectItem: an info popup, an unlock
 * popup, a buy confirmation, a repair offer, or selecting the vehicle through VehiclesData and
 * ExhibitionPage. After a successful purchase or an instant repair, the card calls Set again to
 * redraw itself. While a vehicle is under repair, a coroutine counts down on the card and finishes
 * the repair when time runs out; disabling the object or calling Set stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PolicePatrol2.Core.Managers;

namespace PolicePatrol2.UI
{
    public class ExhibitionItem : MonoBehaviour
    {
        /// <summary>
        /// Seconds the selection ring takes to fill or empty.
        /// </summary>
        private const float fillAmountDuration = .15f;

        private Button btn;
        [SerializeField] private GameObject unavilableRoot;
        [SerializeField] private GameObject lockRoot;
        [SerializeField] private GameObject priceRoot;

        [SerializeField] private GameObject selectRoot;
        [SerializeField] private GameObject fixRoot;

        [SerializeField] private Text nameTxt;
        [SerializeField] private Text priceTxt;
        [SerializeField] private Text lvlNeededTxt;
        [SerializeField] private Text repairingTimeTxt;
        [SerializeField] private Image selectedImg;
        /// <summary>
        /// Running fill tween, kept so the next Select assignment can stop it; the tween's callback
        /// clears it when the tween ends.
        /// </summary>
        private Coroutine selectedImgCoroutine;
        private Coroutine selectedItemScaleCoroutine;
        [SerializeField] private Image splashImg;
        [SerializeField] private Image brandImg;
        [SerializeField] private Image bgImg;
        [SerializeField] private Image textBg;
        [SerializeField] private Image outLine;
        [SerializeField] private Color BuyBgColor;
        [SerializeField] private Color textBgColor;

        private DatabaseManager.VehiclesDataClass.VehicleDataClass item;
        private int itemIndex;
        /// <summary>
        /// State chosen by the last Set; SelectItem reads it so a click acts on what the card
        /// currently shows.
        /// </summary>
        private StateEnum state;

        public bool Select
        {
            get
            {
                // True only once the fill has fully reached 1, so while the ring is still filling
                // this reads false.
                return selectedImg.fillAmount == 1;
            }
            set
            {
                // Hands the unfinished fill tween to Tween.StopTween before starting a new one, so
                // quick toggles do not leave two fills fighting over the ring.
                if (selectedImgCoroutine != null)
                    Tween.StopTween = selectedImgCoroutine;
                selectedImgCoroutine = Tween.FillAmountLerp(selectedImg, value ? 1 : 0, fillAmountDuration, false, () =>
                {
                    selectedImgCoroutine = null;
                });

                selectedItemScaleCoroutine = Tween.ScaleToLerp(transform, Vector3.one * (value ? MonoBehaviourUI<ExhibitionPage>.Instance.selectedItemScale : 1), MonoBehaviourUI<ExhibitionPage>.Instance.changeItemSizeDuration, false, () =>
                {
                    selectedItemScaleCoroutine = null;
                });
                // The splash shows full color when selected and takes the page's UnavailableColor
                // tint otherwise.
                splashImg.color = value ? Color.white : MonoBehaviourUI<ExhibitionPage>.Instance.UnavailableColor;
            }
        }

        private void Awake()
        {
            btn = GetComponent<Button>();
            // One listener is added here for the card's whole life; SelectItem branches on state,
            // so Set never needs to rewire the button.
            btn.onClick.AddListener(SelectItem);
        }

        private void OnDisable()
        {
            // Stops the repair countdown and any tweens; Set starts the countdown again if the
            // vehicle is still repairing.
            StopAllCoroutines();
        }

        public void Set(DatabaseManager.VehiclesDataClass.VehicleDataClass item, int itemIndex)
        {
            // Stops a countdown left from an earlier Set, so only one Repairing coroutine runs per
            // card.
            StopAllCoroutines();
            this.item = item;
            this.itemIndex = itemIndex;
            nameTxt.text = item.persianName;
            lvlNeededTxt.text = item.levelNeeded.ToString();
            splashImg.sprite = item.splash;
            // Empties the selection ring, so Select reads false until something sets it again.
            selectedImg.fillAmount = 0;
            priceTxt.text = item.Price.ToString();
            brandImg.sprite = item.brandLogo;

            // Order sets precedence: notAvailable beats bought, and an owned vehicle is never
            // shown locked.
            if (item.notAvailable)
                state = StateEnum.NotAvailable;
            else if (item.bought)
                state = StateEnum.Default;
            else if (item.levelNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual && !item.unlockedLevel)
                state = StateEnum.Lock;
            else state = StateEnum.Buy;

            // Each case sets all five roots explicitly, so nothing from an earlier state stays
            // visible. The first three states differ only in which root is shown, and all of them
            // dim the splash.
            switch (state)
            {
                case StateEnum.NotAvailable:
                    unavilableRoot.SetActive(true);
                    lockRoot.SetActive(false);
                    priceRoot.SetActive(false);
                    selectRoot.SetActive(false);
                    fixRoot.SetActive(false);
                    textBg.color = outLine.color = textBgColor;
                    bgImg.color = Color.white;
                    splashImg.color = MonoBehaviourUI<ExhibitionPage>.Instance.UnavailableColor;
                    break;
                case StateEnum.Lock:
                    unavilableRoot.SetActive(false);
                    lockRoot.SetActive(true);
                    priceRoot.SetActive(false);
                    selectRoot.SetActive(false);
                    fixRoot.SetActive(false);
                    textBg.color = outLine.color = textBgColor;
                    bgImg.color = Color.white;
                    splashImg.color = MonoBehaviourUI<ExhibitionPage>.Instance.UnavailableColor;
                    break;
                case StateEnum.Buy:
                    unavilableRoot.SetActive(false);
                    lockRoot.SetActive(false);
                    priceRoot.SetActive(true);
                    selectRoot.SetActive(false);
                    fixRoot.SetActive(false);
                    textBg.color = outLine.color = textBgColor;
                    bgImg.color = Color.white;
                    splashImg.color = MonoBehaviourUI<ExhibitionPage>.Instance.UnavailableColor;
                    break;
                case StateEnum.Default:
                    unavilableRoot.SetActive(false);
                    lockRoot.SetActive(false);
                    priceRoot.SetActive(false);
                    // A forced or ongoing repair shows the fix panel and countdown in place of the
                    // select control; StartRepair(true) is called every time Set reaches this
                    // branch.
                    if (item.ForceToFix || item.repairing)
                    {
                        item.StartRepair(true);
                        fixRoot.SetActive(true);
                        selectRoot.SetActive(false);
                        StartCoroutine(Repairing());
                    }
                    else
                    {
                        fixRoot.SetActive(false);
                        selectRoot.SetActive(true);
                    }
                    textBg.color = outLine.color = Color.yellow;
                    bgImg.color = Color.green;
                    // Set has just emptied the ring, so Select is false here and the splash stays
                    // dimmed until ExhibitionPage selects the card.
                    splashImg.color = Select ? Color.white : MonoBehaviourUI<ExhibitionPage>.Instance.UnavailableColor;
                    break;
            }
        }

        private void SelectItem()
        {
            switch (state)
            {
                case StateEnum.NotAvailable:
                    MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate();
                    break;
                case StateEnum.Lock:
                    // A vehicle with a gem price gets a popup offering unlock by level or by gems;
                    // otherwise the popup only states the needed level.
                    if (item.gemNeeded > 0)
                        MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpLevelAndGem(" \" " + item.persianName + " \"  ﻦﯿﺷﺎﻣ ", item.levelNeeded, item.gemNeeded, itemIndex, UnlockItem.Vehicle);
                    else
                        MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpNeededLevel(item.levelNeeded);
                    break;
                case StateEnum.Buy:
                    AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                    MessageClass popUpBuy = MonoBehaviourSingletonEnable<UIHelper>.Instance.popUpForBuyItem;
                    UnityEngine.Events.UnityAction yesAction =
                    () =>
                    {
                        // Purchase reports success as a bool. On success the card redraws through
                        // Set from the item and becomes the page's selection; otherwise a
                        // not-enough-currency popup appears.
                        if (DatabaseManager.Instance.VehiclesData.Purchase(itemIndex))
                        {
                            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                            Set(item, itemIndex);
                            MonoBehaviourUI<ExhibitionPage>.Instance.SelectItem(this, itemIndex);
                        }
                        else
                            MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpNeededCurrency();
                    };
                    UnityEngine.Events.UnityAction noAction =
                    () =>
                    {
                        AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                    };
                    // Both buttons of the buy popup play a click, but only yes attempts the
                    // purchase.
                    PopUpController.Show(popUpBuy, yesAction, noAction);
                    break;
                case StateEnum.Default:
                    if (item.ForceToFix || item.repairing)
                    {
                        // Offers an instant repair for GemToRepairNow gems; the callback applies
                        // it and redraws the card through Set.
                        MonoBehaviourSingletonEnable<UIHelper>.Instance.RepairItem(item.GemToRepairNow, () =>
                        {
                            item.ApplyRepairNow(false);
                            Set(item, itemIndex);
                        }, AnalyticsManager.ResourceItems.Test);
                    }
                    else
                    {
                        AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
                        // Records the choice in VehiclesData before the page updates its visuals.
                        DatabaseManager.Instance.VehiclesData.Select(itemIndex);
                        MonoBehaviourUI<ExhibitionPage>.Instance.SelectItem(this, itemIndex);
                    }
                    break;
            }
        }

        private IEnumerator Repairing()
        {
            // The predicate runs every frame: it refreshes the countdown text and keeps waiting
            // while at least zero seconds remain, so with 0 seconds left it still waits, and it
            // ends only once SecondsLeftToRepair drops below zero.
            yield return new WaitWhile(() =>
            {
                repairingTimeTxt.text = TimeHelper.GetTimeStyle(item.SecondsLeftToRepair);
                return item.SecondsLeftToRepair >= 0;
            });
            // Finishing the repair swaps the fix panel back to the select control without a full
            // Set.
            item.ApplyDefaultRepair();
            fixRoot.SetActive(false);
            selectRoot.SetActive(true);
        }

        /// <summary>
        /// Numbered 0 to 3; Set picks one and SelectItem branches on it.
        /// </summary>
        public enum StateEnum
        {
            NotAvailable = 0,
            Lock = 1,
            Buy = 2,
            Default = 3,
        }
    }
}
