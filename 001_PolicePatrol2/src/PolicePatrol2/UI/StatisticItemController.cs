using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// A row of the profile's statistics list: a label, its value and the row's background colour.
    /// </summary>
    public class StatisticItemController : MonoBehaviour
    {
        [SerializeField]
        private Text titleTxt;

        [SerializeField]
        private Text valueTxt;

        [SerializeField]
        private Image backgroundImg;

        public void Show(string title, string value, Color backgroundColor)
        {
            gameObject.SetActive(true);
            titleTxt.text = title;
            valueTxt.text = value;
            backgroundImg.color = backgroundColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
