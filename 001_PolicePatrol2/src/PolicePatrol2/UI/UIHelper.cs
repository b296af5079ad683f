using PolicePatrol2.Core.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The game's common popups and UI data: each ShowPopUp... shows its message (set in the
    /// inspector) through PopUpController; the back stack calls go to BackEventManager.
    /// </summary>
    public class UIHelper : MonoBehaviourSingletonEnable<UIHelper>
    {
        [System.Serializable]
        public class SpriteListClass
        {
            public Sprite[] sprs;

            /// <summary>
            /// The sprite at index, clamped to the list; none for an empty list.
            /// </summary>
            public Sprite GetSpr(int index)
            {
                if (sprs.Length == 0)
                {
                    return null;
                }
                return sprs[Mathf.Clamp(index, 0, sprs.Length - 1)];
            }
        }

        /// <summary>
        /// The map's list icons and titles, by MapChapteList value.
        /// </summary>
        [System.Serializable]
        public class MapChapterListIconClass
        {
            public Sprite[] icons;
            public string[] titles;

            public Sprite ReturnIcon(MapChapteList item)
            {
                return (int)item < icons.Length ? icons[(int)item] : null;
            }

            public string ReturnText(MapChapteList item)
            {
                return (int)item < titles.Length ? titles[(int)item] : "";
            }
        }

        public MapChapterListIconClass mapChapterListICON;

        /// <summary>
        /// Counts the result page's Next presses made while its check flag is set.
        /// </summary>
        public static int backActionDebuger;

        /// <summary>
        /// Star sprites by star count (0 to 3).
        /// </summary>
        public SpriteListClass StarData;
        /// <summary>
        /// Badge sprites by badge index.
        /// </summary>
        public SpriteListClass BadgeData;
        public PopUpInsertController.DesignClass NamePopUpDesign;
        public PopUpInsertController.DesignClass EmailPopUpDesign;
        public PopUpListController.DesignClass CityPopUpDesign;
        public PopUpListController.DesignClass GenderPopUpDesign;
        public PopUpListController.DesignClass AgePopUpDesign;

        public MessageClass popUpForBuyItem;
        [SerializeField]
        MessageClass neededCurrencyMessage;
        [SerializeField]
        MessageClass neededGemCurrencyMessage;
        [SerializeField]
        MessageClass existInNextUpdateMessage;
        /// <summary>
        /// {0} the item's name, {1} the level needed, {2} the gems that unlock it now.
        /// </summary>
        [SerializeField]
        MessageClass levelAndGemMessage;
        /// <summary>
        /// {0} the level needed.
        /// </summary>
        [SerializeField]
        MessageClass neededLevelMessage;
        [SerializeField]
        MessageClass lockLevelMessage;
        [SerializeField]
        MessageClass lockItemMessage;
        [SerializeField]
        MessageClass preDependencyLockItemMessage;
        [SerializeField]
        MessageClass forceNetworkConnectionMessage;
        [SerializeField]
        MessageClass networkConnectionProblemMessage;
        [SerializeField]
        MessageClass waitForNextTurnMessage;
        [SerializeField]
        MessageClass carFixedMessage;
        [SerializeField]
        MessageClass firstBuyCarMessage;
        [SerializeField]
        MessageClass exitGameMessage;
        [SerializeField]
        MessageClass askForRateUsMessage;
        [SerializeField]
        MessageClass removingAdsMessage;
        /// <summary>
        /// {0} the coins earned.
        /// </summary>
        [SerializeField]
        MessageClass rewardCoinAdMessage;
        /// <summary>
        /// {0} the gems the repair costs.
        /// </summary>
        [SerializeField]
        MessageClass repairItemMessage;

        /// <summary>
        /// Whether any popup (message, info, list or input) is open.
        /// </summary>
        public bool IsShowingAPopUp
        {
            get
            {
                foreach (MonoBehaviourMinimalUI popup in FindObjectsOfType<MonoBehaviourMinimalUI>(true))
                {
                    if (popup.show)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void AddBack(UnityAction action)
        {
            BackEventManager.Instance.AddAction(action);
        }

        public void ClearBack()
        {
            BackEventManager.Instance.ClearActions();
        }

        public void ShowPopUpNeededCurrency()
        {
            PopUpController.Show(neededCurrencyMessage);
        }

        public void ShowPopUpNeededGemCurrency()
        {
            PopUpController.Show(neededGemCurrencyMessage);
        }

        public void ShowPopUpExistInNextUpdate()
        {
            PopUpController.Show(existInNextUpdateMessage);
        }

        /// <summary>
        /// Offers to unlock a vehicle or gun below its level for gems. Yes pays the gems through
        /// the item's UnlockLevelNeeded and an unlocked gun is shown again without its lock; without
        /// enough gems the gem popup follows.
        /// </summary>
        public void ShowPopUpLevelAndGem(string itemName, int level, int gem, int index, UnlockItem item)
        {
            // A lock still shown for an item already bought free asks nothing, so it is never paid twice.
            if (item == UnlockItem.Vehicle ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].unlockedLevel : DatabaseManager.Instance.GunsData.Guns[index].unlockedLevel)
            {
                return;
            }
            PopUpController.Show(string.Format(levelAndGemMessage.message, itemName, level, gem), () =>
            {
                bool unlocked = item == UnlockItem.Vehicle
                    ? DatabaseManager.Instance.VehiclesData.UnlockLevelNeeded(index)
                    : DatabaseManager.Instance.GunsData.UnlockLevelNeeded(index);
                if (unlocked)
                {
                    BaseController.Instance.UpdateData();
                    if (item == UnlockItem.Gun)
                    {
                        MonoBehaviourUI<GunStorePageController>.Instance.InitItem();
                    }
                    else if (MonoBehaviourUI<ExhibitionPage>.Instance.show)
                    {
                        MonoBehaviourUI<ExhibitionPage>.Instance.Show();
                    }
                    else
                    {
                        MonoBehaviourUI<GarageMenuController>.Instance.InitItem();
                    }
                }
                else
                {
                    ShowPopUpNeededGemCurrency();
                }
            }, () => { });
        }

        public void ShowPopUpNeededLevel(int level)
        {
            PopUpController.Show(string.Format(neededLevelMessage.message, level));
        }

        public void ShowPopUpLockLevel()
        {
            PopUpController.Show(lockLevelMessage);
        }

        public void ShowPopUpLockItem()
        {
            PopUpController.Show(lockItemMessage);
        }

        public void ShowPopUpPreDependencyLockItem()
        {
            PopUpController.Show(preDependencyLockItemMessage);
        }

        public void ShowPopUpForceNetworkConnection(UnityAction yes, UnityAction no)
        {
            PopUpController.Show(forceNetworkConnectionMessage, yes, no);
        }

        /// <summary>
        /// The action, if any, runs when the popup is closed.
        /// </summary>
        public void ShowPopUpNetworkConnectionProblem(UnityAction action = null)
        {
            PopUpController.Show(networkConnectionProblemMessage, action);
        }

        public void ShowPopUpWaitForNextTurn()
        {
            PopUpController.Show(waitForNextTurnMessage);
        }

        public void ShowPopUpCarFixed()
        {
            PopUpController.Show(carFixedMessage);
        }

        public void FirstBuyCar()
        {
            PopUpController.Show(firstBuyCarMessage);
        }

        /// <summary>
        /// Yes quits the game.
        /// </summary>
        public void ShowPopUpExitGame()
        {
            PopUpController.Show(exitGameMessage, Application.Quit, () => { });
        }

        /// <summary>
        /// Yes runs rate; no only closes.
        /// </summary>
        public void ShowPopupAskForRateUs(UnityAction rate)
        {
            PopUpController.Show(askForRateUsMessage, rate, () => { });
        }

        public void ShowPopupForRemovingAds()
        {
            PopUpController.Show(removingAdsMessage);
        }

        /// <summary>
        /// Grants the coins of a watched video and saves them; display also tells the player.
        /// </summary>
        public void RewardCoinAd(int reward, bool display)
        {
            DatabaseManager.Instance.CurrencyData.AddCoin(reward, AnalyticsManager.ResourceItems.AdReward, AnalyticsManager.ResourceID.UnForceAd);
            DatabaseManager.Instance.CurrencyData.Save();
            BaseController.Instance.UpdateData();
            if (display)
            {
                PopUpController.Show(string.Format(rewardCoinAdMessage.message, reward));
            }
        }

        /// <summary>
        /// Asks to repair now for gem gems. Yes runs the action, which makes the repair and its
        /// charge (ApplyRepairNow), so item, the charge's analytics kind, is not used here; without
        /// enough gems the gem popup shows instead.
        /// </summary>
        public void RepairItem(int gem, UnityAction action, AnalyticsManager.ResourceItems item)
        {
            PopUpController.Show(string.Format(repairItemMessage.message, gem), () =>
            {
                if (DatabaseManager.Instance.CurrencyData.Gem < gem)
                {
                    ShowPopUpNeededGemCurrency();
                }
                else
                {
                    action();
                }
            }, () => { });
        }
    }
}
