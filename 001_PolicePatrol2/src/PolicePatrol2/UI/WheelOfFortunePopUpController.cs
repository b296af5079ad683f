using PolicePatrol2.Core;
using PolicePatrol2.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The prize wheel: one free turn a day, and a turn for each watched video after that. A turn wins
    /// the gems of a random slice.
    /// </summary>
    public class WheelOfFortunePopUpController : MonoBehaviourMinimalUI<WheelOfFortunePopUpController>
    {
        private const string LastFreeTurnKEY = "WheelOfFortune_LastFreeTurn";

        /// <summary>
        /// The gems of each slice.
        /// </summary>
        [SerializeField] int[] prizes;
        [SerializeField] Button spinBtn;
        [SerializeField] AdsManager.ZoneEnum videoZone;
        /// <summary>
        /// {0} receives the gems won.
        /// </summary>
        [SerializeField] string prizeMessage;

        /// <summary>
        /// True until today's free turn is taken (by the anti-cheat clock).
        /// </summary>
        public bool HaveFreeTurn
        {
            get { return PlayerPrefs.GetString(LastFreeTurnKEY, "") != Today; }
        }

        static string Today
        {
            get { return TimeAnticheat.Instance.Now().ToString("yyyy-MM-dd"); }
        }

        protected override void Awake()
        {
            base.Awake();
            spinBtn.onClick.AddListener(Spin);
        }

        void Spin()
        {
            if (HaveFreeTurn)
            {
                PlayerPrefs.SetString(LastFreeTurnKEY, Today);
                Win();
                return;
            }
            spinBtn.interactable = false;
            AdsManager.Instance.RequestPlayVideo(videoZone, false, error => spinBtn.interactable = true, () =>
            {
                spinBtn.interactable = true;
                Win();
            });
        }

        void Win()
        {
            int gems = prizes[Random.Range(0, prizes.Length)];
            DatabaseManager.Instance.CurrencyData.AddGem(gems, AnalyticsManager.ResourceItems.AdReward, AnalyticsManager.ResourceID.UnForceAd);
            DatabaseManager.Instance.CurrencyData.Save();
            BaseController.Instance.UpdateData();
            PopUpController.Show(string.Format(prizeMessage, gems));
        }
    }
}
