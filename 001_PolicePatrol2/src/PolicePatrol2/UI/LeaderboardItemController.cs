/*
 * Show activates the row and fills in its rank, name, already formatted score text and background
 * colour; Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// A row of the leaderboard: rank, player name, score and the row's background colour.
    /// </summary>
    public class LeaderboardItemController : MonoBehaviour
    {
        [SerializeField]
        private Text rankTxt;

        [SerializeField]
        private Text userNameTxt;

        [SerializeField]
        private Text scoreTxt;

        [SerializeField]
        private Image backgroundImg;

        /// <summary>
        /// Score arrives as text and is shown as given; only rank is converted, so rank 3 shows
        /// "3".
        /// </summary>
        public void Show(int rank, string userName, string score, Color backgroundColor)
        {
            gameObject.SetActive(true);
            rankTxt.text = rank.ToString();
            userNameTxt.text = userName;
            scoreTxt.text = score;
            backgroundImg.color = backgroundColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
