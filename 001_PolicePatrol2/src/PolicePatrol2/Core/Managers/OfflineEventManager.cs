using PolicePatrol2.UI;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// A hunt that needs no server: items hidden in the city (shootable triggers marked
    /// offlineEvent) are found by shooting them down. Each find is saved and counted on the HUD, an
    /// item already found stays hidden, and finding them all pays gemReward once.
    /// </summary>
    public class OfflineEventManager : MonoBehaviourSinglton<OfflineEventManager>
    {
        private const string FoundKEY = "OfflineEvent_Found_";
        private const string RewardedKEY = "OfflineEvent_Rewarded";

        [Tooltip("The hidden items; a find reports the item's trigger parent, saved by its name")]
        [SerializeField]
        private Transform[] items;

        [SerializeField]
        private int gemReward;

        /// <summary>
        /// {0} items found of {1}.
        /// </summary>
        [SerializeField]
        private string foundMessage = "{0} / {1}";

        private void Start()
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (PlayerPrefsHelper.GetBool(FoundKEY + items[i].name, false))
                {
                    items[i].gameObject.SetActive(false);
                }
            }
        }

        public void FindedItem(Transform item)
        {
            PlayerPrefsHelper.SetBool(FoundKEY + item.name, true);
            int found = 0;
            for (int i = 0; i < items.Length; i++)
            {
                if (PlayerPrefsHelper.GetBool(FoundKEY + items[i].name, false))
                {
                    found++;
                }
            }
            VehicleControlHUDController.Instance.ShowInfoMessage(string.Format(foundMessage, found, items.Length), 3, true);

            if (found == items.Length && gemReward > 0 && !PlayerPrefsHelper.GetBool(RewardedKEY, false))
            {
                PlayerPrefsHelper.SetBool(RewardedKEY, true);
                DatabaseManager.Instance.CurrencyData.AddGem(gemReward, AnalyticsManager.ResourceItems.LevelReward, AnalyticsManager.ResourceID.Test);
            }
            PlayerPrefs.Save();
        }
    }
}
