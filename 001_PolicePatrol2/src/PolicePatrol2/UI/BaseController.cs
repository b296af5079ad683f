using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The menu frame around the pages: the header with the player's coins, gems and level, the
    /// footer back button, and the menu root that the HUD hides. The menu opens on the main page.
    /// </summary>
    public class BaseController : MonoBehaviourSingletonEnable<BaseController>
    {
        /// <summary>
        /// The root of the menu pages and frame; hidden while the HUD or the pause menu shows.
        /// </summary>
        public GameObject MenuRoot;
        public RectTransform canvasRectTransform;

        [SerializeField]
        Text coinTxt;
        [SerializeField]
        Text gemTxt;
        [SerializeField]
        Text levelTxt;
        [SerializeField]
        Button backBtn;

        void Awake()
        {
            backBtn.onClick.AddListener(() => BackEventManager.Instance.ApplyBack());
        }

        void Start()
        {
            UpdateData();
            UIManager.ChangePage = PagesEnum.MainMenu;
        }

        /// <summary>
        /// Opens the profile page; Back returns to the page it was opened from.
        /// </summary>
        public void GoToProfile()
        {
            if (UIManager.CurrentPage == PagesEnum.Profile)
            {
                return;
            }
            PagesEnum from = UIManager.CurrentPage;
            UIManager.ChangePage = PagesEnum.Profile;
            BackEventManager.Instance.AddAction(() => { UIManager.ChangePage = from; });
            AudioManager.Instance.SFX.PlayClick();
        }

        /// <summary>
        /// Opens the shop page. The caller adds the way back.
        /// </summary>
        public void GoToShop()
        {
            UIManager.ChangePage = PagesEnum.Shop;
        }

        /// <summary>
        /// Shows the saved coins, gems and level.
        /// </summary>
        public void UpdateData()
        {
            coinTxt.text = DatabaseManager.Instance.CurrencyData.Coin.ToString();
            UpdateGem(DatabaseManager.Instance.CurrencyData.Gem);
            levelTxt.text = DatabaseManager.Instance.CurrencyData.LevelNowVisual.ToString();
        }

        public void UpdateGem(int value)
        {
            gemTxt.text = value.ToString();
        }

        /// <summary>
        /// Shows or hides the footer back button.
        /// </summary>
        public void BackBtnFooterState(bool value)
        {
            backBtn.gameObject.SetActive(value);
        }
    }
}
