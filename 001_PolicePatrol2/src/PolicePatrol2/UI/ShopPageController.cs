/*
 * Runs the in-game shop page. On Show it starts a network probe and a delayed native ad, checks
 * the BuyForceAd hint, and fills every configured slot from IAPManager data. About half the time
 * it also opens the force-update page, and it starts the video-cooldown countdown. Each ItemData
 * slot writes its reward and price texts. Its button is wired to an IAP purchase, a rewarded video
 * or the wheel-of-fortune popup, and on success it credits currency through DatabaseManager and
 * saves. InitItems has to run before any slot button is used, because Init sets the reward,
 * message and listener that the click and purchase callbacks read. Hiding the page asks IAPManager
 * to consume all products.
 */
using PolicePatrol2;
using PolicePatrol2.Core.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    public class ShopPageController : MonoBehaviourUI<ShopPageController>
    {

        /// <summary>
        /// One shop slot configured in the inspector. Its type decides both how Init fills the
        /// texts and what a click does. IAPIndex indexes IAPManager.products for Coin, Gem and
        /// Mechanic, and IAPManager.specialPacks for SpecialPacks and RemoveAd.
        /// </summary>
        [System.Serializable]
        public class ItemData
        {
            public enum TypeEnum
            {
                Coin,
                Gem,
                VideoAdsGem,
                WheelOfFortune,
                RemoveAd,
                SpecialPacks,
                VideoAdsCoin,
                Mechanic
            }
            public TypeEnum type;
            public int IAPIndex;
            public Button btn;
            [SerializeField] Text rewardTxt;
            [SerializeField] Text priceTxt;
            [SerializeField] GameObject offerHeaderPanel;
            [SerializeField] Text oldPriceTxt;
            [SerializeField] Text offerPercent;
            [SerializeField] Text remainigVideoCountTxt;
            /// <summary>
            /// This is a format string. For single-currency slots {0} receives the reward count.
            /// For special packs {0} receives the gem count and {1} the gold count.
            /// </summary>
            string rewardMessage;
            /// <summary>
            /// This is only overwritten when a non-empty message is passed, so a later Init with an
            /// empty or null value keeps the previous text.
            /// </summary>
            string remainingVideoMessage;
            public AdsManager.ZoneEnum adZone = AdsManager.ZoneEnum.AfterWin;

            /// <summary>
            /// The gem-video counter is reset to this value after each gem grant in
            /// OnGiftVideoShown.
            /// </summary>
            public const int neededVideoForGem = 5;
            int reward;
            /// <summary>
            /// Init fills the texts according to type and rebinds the button. Worked example: price
            /// 1000, newPrice 800, offPercent 20. The offer header is shown, offerPercent reads 20,
            /// priceTxt shows 800 and oldPriceTxt shows 1000, each formatted by
            /// StringHelper.MoneyFormat. With newPrice 0 the header is hidden and priceTxt shows
            /// 1000.
            /// </summary>
            public void Init(int reward, int price, string rewardMessage, int offPercent = 0, int newPrice = 0, string remainingVideoMessage = null, string remainigTimeForNextVideo = null)
            {
                this.rewardMessage = rewardMessage;
                if (!string.IsNullOrEmpty(remainingVideoMessage))
                {
                    this.remainingVideoMessage = remainingVideoMessage;
                }
                this.reward = reward;
                // Only these branches touch the texts. VideoAdsGem, VideoAdsCoin and
                // WheelOfFortune slots keep whatever their labels already show.
                switch (type)
                {
                    case TypeEnum.Coin:
                    case TypeEnum.Gem:
                    case TypeEnum.RemoveAd:
                    case TypeEnum.Mechanic:
                        // Every text reference is null-checked, so a slot prefab may leave any
                        // label unassigned.
                        if (rewardTxt)
                        {
                            rewardTxt.text = StringHelper.MoneyFormat(reward);
                        }
                        if (newPrice > 0)
                        {
                            if (offerHeaderPanel)
                            {
                                offerHeaderPanel.SetActive(true);
                            }
                            if (offerPercent)
                            {
                                offerPercent.text = offPercent.ToString();
                            }
                            if (priceTxt)
                            {
                                priceTxt.text = StringHelper.MoneyFormat(newPrice);
                            }
                            if (oldPriceTxt)
                            {
                                oldPriceTxt.text = StringHelper.MoneyFormat(price);
                            }

                        }
                        else
                        {
                            if (offerHeaderPanel)
                            {
                                offerHeaderPanel.SetActive(false);
                            }

                            if (priceTxt)
                            {
                                priceTxt.text = StringHelper.MoneyFormat(price);
                            }
                        }

                        break;

                    // Special packs display newPrice only, and the price argument is not used
                    // here.
                    case TypeEnum.SpecialPacks:
                        if (priceTxt)
                        {
                            priceTxt.text = StringHelper.MoneyFormat(newPrice);
                        }
                        break;
                }
                btn.interactable = true;
                // Init runs on every Show, so old listeners are cleared first. Without this a
                // single click would start one purchase per earlier Show.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(delegate
                {
                    // The lambda reads type, reward and IAPIndex at click time, from the values
                    // set on this slot.
                    switch (type)
                    {
                        case TypeEnum.Coin:
                            IAPManager.Instance.PurchaseProduct(instance: IAPIndex, callback: OnPurchasedCallBack);
                            Console.Log("Requested [Purchase Coin]");
                            break;
                        case TypeEnum.Gem:
                            IAPManager.Instance.PurchaseProduct(instance: IAPIndex, callback: OnPurchasedCallBack);
                            Console.Log("Requested [Purchase Gem]");
                            break;
                        case TypeEnum.Mechanic:
                            IAPManager.Instance.PurchaseProduct(instance: IAPIndex, callback: OnPurchasedCallBack);
                            Console.Log("Requested [Purchase Mechanic]");
                            break;
                        case TypeEnum.VideoAdsGem:
                            // Off Android no ad is played, and the gem video is counted as watched
                            // straight away.
                            if (!OSHelper.IsAndroidDevice)
                            {
                                OnGiftVideoShown();
                                break;
                            }
                            // A denied gem video leaves the counter unchanged and the button
                            // enabled.
                            AdsManager.Instance.RequestPlayVideo(zone: adZone, cost: false,
                                  OnDenied: (string onError) =>
                                  {

                                  },
                                  OnComplete: OnGiftVideoShown, false);
                            Console.Log("Requested [VideoAdsGem]");

                            break;
                        case TypeEnum.VideoAdsCoin:
                            if (!OSHelper.IsAndroidDevice)
                            {
                                MonoBehaviourSingletonEnable<UIHelper>.Instance.RewardCoinAd(this.reward, true);
                                break;
                            }
                            // The button stays disabled while the ad request is pending. It is
                            // re-enabled on denial, on completion, or by the delayed CallAction
                            // with delay 3, whichever happens first.
                            btn.interactable = false;
                            AdsManager.Instance.RequestPlayVideo(zone: adZone, cost: false,
                                    OnDenied: (string err) =>
                                    {
                                        btn.interactable = true;
                                    },
                                    OnComplete: () =>
                                    {

                                        // Restarting the countdown refreshes the cooldown label,
                                        // because a finished video can start a new wait.
                                        MonoBehaviourUI<ShopPageController>.Instance.CheckVideo();
                                        btn.interactable = true;
                                        MonoBehaviourSingletonEnable<UIHelper>.Instance.RewardCoinAd(this.reward, true);
                                    },
                                    false);
                            CoroutineManager.Instance.CallAction(() =>
                            {
                                btn.interactable = true;
                            }, 3, false);
                            break;
                        case TypeEnum.WheelOfFortune:
                            MonoBehaviourMinimalUI<WheelOfFortunePopUpController>.Instance.Show();
                            break;
                        case TypeEnum.RemoveAd:
                            IAPManager.Instance.PurchaseSpecialProduct(instance: IAPIndex, callback: OnPurchasedCallBack);
                            break;
                        case TypeEnum.SpecialPacks:
                            IAPManager.Instance.PurchaseSpecialProduct(instance: IAPIndex, callback: OnPurchasedCallBack);
                            break;
                        default:
                            break;
                    }
                });
                // RemoveAd is locked after the listener is attached once ads are already removed,
                // so the slot stays visible but cannot be bought again.
                if (DatabaseManager.Instance.ProfileData.noForceAds && type == TypeEnum.RemoveAd)
                {
                    btn.interactable = false;
                }
            }
            /// <summary>
            /// This is the purchase callback passed to IAPManager. Slots other than RemoveAd and
            /// SpecialPacks first show rewardMessage filled with rewardCount. They then credit the
            /// currency and save in the same call, without waiting for the popup to close. When
            /// removeAd is set, the ad-removal popup is queued to follow the reward popup once it
            /// is dismissed.
            /// </summary>
            public void OnPurchasedCallBack(int rewardCount, string productId, bool removeAd)
            {
                if (type != TypeEnum.RemoveAd && type != TypeEnum.SpecialPacks)
                {
                    PopUpController.Show(new MessageClass(string.Format(rewardMessage, rewardCount)), delegate
                    {
                        if (removeAd)
                        {
                            MonoBehaviourUI<ShopPageController>.Instance.StartCoroutine(ShowRemoveAdMsg());
                        }

                    });
                }
                switch (type)
                {
                    case TypeEnum.Coin:
                        DatabaseManager.Instance.CurrencyData.AddCoin(rewardCount, AnalyticsManager.ResourceItems.IAP, GetAnalytcsID(productId));
                        DatabaseManager.Instance.CurrencyData.Save();
                        break;
                    case TypeEnum.Gem:
                        DatabaseManager.Instance.CurrencyData.AddGem(rewardCount, AnalyticsManager.ResourceItems.IAP, GetAnalytcsID(productId));
                        DatabaseManager.Instance.CurrencyData.Save();
                        break;
                    case TypeEnum.Mechanic:
                        DatabaseManager.Instance.CurrencyData.AddMechanic(rewardCount, AnalyticsManager.ResourceItems.IAP, GetAnalytcsID(productId));
                        DatabaseManager.Instance.CurrencyData.Save();
                        break;
                    case TypeEnum.SpecialPacks:
                        // Special packs ignore rewardCount. Gems, coins and mechanics are read
                        // from specialPacks[IAPIndex], and all three are logged under the same
                        // analytics id. The save comes after the popup is opened.
                        DatabaseManager.Instance.CurrencyData.AddGem(IAPManager.Instance.specialPacks[IAPIndex].gemCount, AnalyticsManager.ResourceItems.IAP, GetSpecialAnalytcsID(productId));
                        DatabaseManager.Instance.CurrencyData.AddCoin(IAPManager.Instance.specialPacks[IAPIndex].goldCount, AnalyticsManager.ResourceItems.IAP, GetSpecialAnalytcsID(productId));
                        DatabaseManager.Instance.CurrencyData.AddMechanic(IAPManager.Instance.specialPacks[IAPIndex].mechanicCount, AnalyticsManager.ResourceItems.IAP, GetSpecialAnalytcsID(productId));

                        // Only the gem and gold counts fill the message. The mechanic count is
                        // credited but not shown.
                        PopUpController.Show(new MessageClass(string.Format(rewardMessage, IAPManager.Instance.specialPacks[IAPIndex].gemCount, IAPManager.Instance.specialPacks[IAPIndex].goldCount)), delegate
                        {
                            if (removeAd)
                            {
                                MonoBehaviourUI<ShopPageController>.Instance.StartCoroutine(ShowRemoveAdMsg());
                            }

                        });
                        DatabaseManager.Instance.CurrencyData.Save();
                        break;
                    case TypeEnum.RemoveAd:
                        // Removing ads shows no reward message. The profile flag is set and the
                        // removal popup is shown instead.
                        DatabaseManager.Instance.ProfileData.RemoveForceAds();
                        MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopupForRemovingAds();
                        DatabaseManager.Instance.CurrencyData.Save();
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// An id gets a specific analytics value only if it is also present in
            /// IAPManager.products and has a case below. Any other id falls through to
            /// ResourceID.Test.
            /// </summary>
            AnalyticsManager.ResourceID GetAnalytcsID(string ProductIDName)
            {
                foreach (Product p in IAPManager.Instance.products)
                {
                    if (p.productId == ProductIDName)
                    {
                        switch (p.productId)
                        {
                            case "Coin400k":
                                return AnalyticsManager.ResourceID.IAP_600K;
                            case "Coin1M":
                                return AnalyticsManager.ResourceID.IAP_1M;
                            case "Coin2.5M":
                                return AnalyticsManager.ResourceID.IAP_2_5M;
                            case "Coin7M":
                                return AnalyticsManager.ResourceID.IAP_7M;
                            case "Coin20M":
                                return AnalyticsManager.ResourceID.IAP_20M;
                            case "Gem100":
                                return AnalyticsManager.ResourceID.IAP_Gem100;

                        }
                    }
                }
                return AnalyticsManager.ResourceID.Test;
            }
            /// <summary>
            /// This works like GetAnalytcsID but searches specialPacks. Unmatched or unlisted ids
            /// return IAP_General.
            /// </summary>
            AnalyticsManager.ResourceID GetSpecialAnalytcsID(string ProductIDName)
            {
                foreach (SpecialPack p in IAPManager.Instance.specialPacks)
                {
                    if (p.productId == ProductIDName)
                    {
                        switch (p.productId)
                        {
                            case "SpecialPack1":
                                return AnalyticsManager.ResourceID.IAP_SpecialPack1;
                            case "SpecialPack2":
                                return AnalyticsManager.ResourceID.IAP_SpecialPack2;
                            case "SpecialPack3":
                                return AnalyticsManager.ResourceID.IAP_SpecialPack3;
                            case "RemoveAD":
                                return AnalyticsManager.ResourceID.IAP_AdRemove;
                            case "NewUserCoin":
                                return AnalyticsManager.ResourceID.IAP_OfferNewUser;

                        }
                    }
                }
                return AnalyticsManager.ResourceID.IAP_General;
            }
            /// <summary>
            /// ItemData is not a MonoBehaviour, so this coroutine is started on the page instance.
            /// Waiting for end of frame lets the popup that invoked the callback finish before the
            /// removal popup opens.
            /// </summary>
            IEnumerator ShowRemoveAdMsg()
            {
                yield return new WaitForEndOfFrame();
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopupForRemovingAds();

            }
            /// <summary>
            /// Each watched gem video lowers the stored counter by one. Worked example: at 1 the
            /// counter reaches 0, the slot's reward in gems is granted and saved, and the counter
            /// resets to 5. At 3 it becomes 2, and remainingVideoMessage is shown with 2.
            /// </summary>
            void OnGiftVideoShown()
            {
                DatabaseManager.Instance.ProfileData.SetVideoShownForGem(DatabaseManager.Instance.ProfileData.remainingVideoForGem - 1);
                if (DatabaseManager.Instance.ProfileData.remainingVideoForGem <= 0)
                {
                    PopUpController.Show(new MessageClass(string.Format(rewardMessage, reward)));
                    DatabaseManager.Instance.CurrencyData.AddGem(reward, AnalyticsManager.ResourceItems.AdReward, AnalyticsManager.ResourceID.UnForceAd);
                    DatabaseManager.Instance.CurrencyData.Save();
                    DatabaseManager.Instance.ProfileData.SetVideoShownForGem(neededVideoForGem);
                }
                else
                {
                    PopUpController.Show(new MessageClass(string.Format(remainingVideoMessage, DatabaseManager.Instance.ProfileData.remainingVideoForGem)));
                }
                // The label is written after the possible reset, so right after a grant it reads
                // 5.
                remainigVideoCountTxt.text = DatabaseManager.Instance.ProfileData.remainingVideoForGem.ToString();
            }
        }

        /// <summary>
        /// These format strings are set in the inspector and passed into each slot's Init as its
        /// reward or remaining-video message.
        /// </summary>
        [System.Serializable]
        public class MessagesClass
        {
            public string coinIAPReward;
            public string gemIAPReward;
            public string mechanicReward;
            public string specialIAPReward;
            public string videoCoinReward;
            public string videoGemReward;
            public string remainingVideo;
            public string remainigTimeForNextVideo;
        }
        public ItemData[] Items;
        /// <summary>
        /// These are the reward amounts for the video slots. Wheel of fortune also receives
        /// videoGemRewardCount, though its click only opens the wheel popup.
        /// </summary>
        public int videoCoinRewardCount = 3500;
        public int videoGemRewardCount = 1;

        public ShopSpecialOfferItem ItemOffer;

        public MessagesClass Messages;

        [SerializeField]
        Button wheelOfFortuneBtn;

        public Text rewardWatchVideoTxt;
        bool networkCheck = false;
        /// <summary>
        /// The wheel shortcut button is bound once here, since Awake runs once, unlike the slot
        /// buttons that are rebound on each Show.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            wheelOfFortuneBtn.onClick.AddListener(MonoBehaviourMinimalUI<WheelOfFortunePopUpController>.Instance.Show);
        }
        /// <summary>
        /// The network probe and native ad run as coroutines, so InitItems and CheckVideo run in
        /// this same call before either coroutine resumes.
        /// </summary>
        public override void Show()
        {
            base.Show();
            StartCoroutine(CheckNetwork());
            StartCoroutine(ShowNativeAd());
            HintManager.Instance.CheckSenario(HintManager.HintList.BuyForceAd);
            InitItems();
            // Random.value is in the range [0, 1], so the force-update page opens on roughly half
            // of the shop openings.
            if (Random.value > .5f)
                MonoBehaviourUI<ForceUpdatePageController>.Instance.ShowForceUpdate();
            CheckVideo();
        }

        /// <summary>
        /// This probes a fixed web address once per Show. Any request error opens the
        /// connection-problem popup, and a success does nothing.
        /// </summary>
        IEnumerator CheckNetwork()
        {
            yield return new WaitForEndOfFrame();
            WWW www = new WWW("https://www.studio.example/");
            yield return www;
            if (www.error != null)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpNetworkConnectionProblem();
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Consuming all products runs each time the shop closes.
            IAPManager.Instance.ConsumeAllProduct();
        }
        public void CheckVideo()
        {
            StartCoroutine(CheckVideoCoroutine());
        }
        /// <summary>
        /// The coroutine exits at once if there is no label or videos are already allowed.
        /// Otherwise it shows the label's parent and rewrites the remaining time every frame until
        /// AllowPlayVideo is true, then hides the parent again.
        /// </summary>
        IEnumerator CheckVideoCoroutine()
        {
            if (!rewardWatchVideoTxt || AdsManager.Instance.AllowPlayVideo) yield break;
            rewardWatchVideoTxt.transform.parent.gameObject.SetActive(true);
            while (!AdsManager.Instance.AllowPlayVideo)
            {

                rewardWatchVideoTxt.text = TimeHelper.GetTimeStyle((int)AdsManager.Instance.AllowPlayTimeVideo);
                Debug.Log("CheckVideo::" + TimeHelper.GetTimeStyle((int)AdsManager.Instance.AllowPlayTimeVideo));
                yield return new WaitForEndOfFrame();
            }
            rewardWatchVideoTxt.transform.parent.gameObject.SetActive(false);
            Debug.Log("CheckVideo::Deactived Panel");
        }

        /// <summary>
        /// The registered back action undoes what this method does: it hides the cheat page,
        /// restores this page's footer and re-enables the base footer back button.
        /// </summary>
        public void ShowCheatCode()
        {
            MonoBehaviourUI<CheatCodePageController>.Instance.Show();
            SetSelfStateFooter(false);
            AddBack(() =>
            {
                MonoBehaviourUI<CheatCodePageController>.Instance.Hide();
                SetSelfStateFooter(true);
                MonoBehaviourSingletonEnable<BaseController>.Instance.BackBtnFooterState(true);
            });
            AudioManager.Instance.SFX.PlayClick();
        }

        /// <summary>
        /// The offer item is filled first. Then each slot's Init receives data chosen by its type.
        /// </summary>
        void InitItems()
        {
            ItemOffer.Init(OfferManager.Instance.GetItem);
            for (int i = 0; i < Items.Length; i++)
            {
                switch (Items[i].type)
                {
                    case ShopPageController.ItemData.TypeEnum.Coin:
                        // The product's GetRealCount goes in as price and its price as newPrice.
                        // The offer layout is used whenever that price is above zero, with
                        // OffPrecent as the percentage.
                        Items[i].Init(IAPManager.Instance.products[Items[i].IAPIndex].currencyCount, IAPManager.Instance.products[Items[i].IAPIndex].GetRealCount, Messages.coinIAPReward, IAPManager.Instance.products[Items[i].IAPIndex].OffPrecent, IAPManager.Instance.products[Items[i].IAPIndex].price);
                        break;
                    case ShopPageController.ItemData.TypeEnum.Gem:
                        Items[i].Init(IAPManager.Instance.products[Items[i].IAPIndex].currencyCount, IAPManager.Instance.products[Items[i].IAPIndex].GetRealCount, Messages.gemIAPReward, IAPManager.Instance.products[Items[i].IAPIndex].OffPrecent, IAPManager.Instance.products[Items[i].IAPIndex].price);
                        break;
                    case ShopPageController.ItemData.TypeEnum.Mechanic:
                        Items[i].Init(IAPManager.Instance.products[Items[i].IAPIndex].currencyCount, IAPManager.Instance.products[Items[i].IAPIndex].GetRealCount, Messages.mechanicReward, IAPManager.Instance.products[Items[i].IAPIndex].OffPrecent, IAPManager.Instance.products[Items[i].IAPIndex].price);
                        break;
                    case ShopPageController.ItemData.TypeEnum.VideoAdsGem:
                        // When ads are already removed the gem-video slot is not initialised, and
                        // the ad-removal popup opens instead. This happens once for each such slot
                        // on every Show.
                        if (!DatabaseManager.Instance.ProfileData.noForceAds)
                            Items[i].Init(videoGemRewardCount, 0, Messages.videoGemReward, remainingVideoMessage: Messages.remainingVideo);
                        else
                        {
                            MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopupForRemovingAds();
                        }

                        break;
                    case ShopPageController.ItemData.TypeEnum.VideoAdsCoin:
                        // The empty remaining message is ignored by Init. The time message is
                        // accepted but Init does not use it.
                        Items[i].Init(videoCoinRewardCount, 0, Messages.videoCoinReward, remainingVideoMessage: "", remainigTimeForNextVideo: Messages.remainigTimeForNextVideo);

                        break;
                    case ShopPageController.ItemData.TypeEnum.WheelOfFortune:
                        Items[i].Init(videoGemRewardCount, 0, Messages.videoGemReward);
                        break;
                    case ShopPageController.ItemData.TypeEnum.SpecialPacks:
                        // The pack price is passed as newPrice because that is the only value Init
                        // displays for SpecialPacks.
                        Items[i].Init(0, 0, Messages.specialIAPReward, 0, IAPManager.Instance.specialPacks[Items[i].IAPIndex].price);
                        break;
                    case ShopPageController.ItemData.TypeEnum.RemoveAd:
                        // This repeats the lock that Init already applies when ads are removed.
                        Items[i].Init(0, IAPManager.Instance.specialPacks[Items[i].IAPIndex].price, Messages.specialIAPReward, 0, IAPManager.Instance.specialPacks[Items[i].IAPIndex].price);
                        if (DatabaseManager.Instance.ProfileData.noForceAds)
                        {
                            Items[i].btn.interactable = false;
                        }
                        break;
                    default:
                        Items[i].Init(0, 0, "");
                        break;
                }

            }
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores timeScale, so the native ad still appears two seconds
        /// after Show even while the game is paused.
        /// </summary>
        IEnumerator ShowNativeAd()
        {
            yield return new WaitForSecondsRealtime(2);
            SingletonFullMonoBehaviour<NativeAdPopUpController>.Instance.ShowAd(false);
        }
    }
}
