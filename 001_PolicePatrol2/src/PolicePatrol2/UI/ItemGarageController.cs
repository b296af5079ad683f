/*
 * Drives one garage item tile: Init fills in its splash, level and price, wires both buy buttons
 * to one action and picks the selected or unselected animator state; Select and UnSelect can later
 * switch it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    public class ItemGarageController : MonoBehaviour
    {
        private const string HideBuy = "HideBuy";
        [SerializeField]
        Image splashImg;
        [SerializeField]
        Text lvlTxt;
        [SerializeField]
        GameObject pricePanel;
        [SerializeField]
        Text priceTxt;
        [SerializeField]
        Button btn, btnExtraBuy;

        [SerializeField]
        Animator selectedAnimator;
        [SerializeField]
        GameObject lockRoot;

        /// <summary>
        /// splashColor defaults to white and is always made opaque. Listeners are cleared before
        /// adding, so calling Init again on a reused tile keeps one action per button. The price
        /// panel, visible only for unbought items, is set before Select or UnSelect, which read or
        /// hide it.
        /// </summary>
        public void Init(Sprite splash, string lvl, bool bought, int price, UnityEngine.Events.UnityAction action, bool selected, bool _lock, Color? splashColor = null)
        {
            Color colorToProcess = splashColor ?? Color.white;
            colorToProcess.a = 1F;

            splashImg.sprite = splash;
            splashImg.color = colorToProcess;
            lvlTxt.text = lvl;
            pricePanel.SetActive(!bought);
            priceTxt.text = StringHelper.MoneyFormat(price);
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(action);
            btnExtraBuy.onClick.RemoveAllListeners();
            btnExtraBuy.onClick.AddListener(action);
            if (selected)
                Select();
            else UnSelect();

            lockRoot.SetActive(_lock);
        }

        public void ReadyToBuy()
        {
            selectedAnimator.Play("ShowBuy");
        }
        public void Select()
        {
            pricePanel.SetActive(false);
            selectedAnimator.Play("Show");
        }
        /// <summary>
        /// Plays HideBuy while the price panel is visible, else Hide; after Select has hidden the
        /// panel, it plays Hide.
        /// </summary>
        public void UnSelect()
        {
            if (pricePanel.activeSelf)
            {
                selectedAnimator.Play(HideBuy);
            }
            else
            {
                selectedAnimator.Play("Hide");
            }
        }
    }
}
