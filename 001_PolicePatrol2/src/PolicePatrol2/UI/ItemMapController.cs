/*
 * Sets up one level tile on the map from its number, title, stars and lock state, choosing the
 * background color, frame sprite, star icon and what the button does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    public class ItemMapController : MonoBehaviour
    {
        private const int AlphaFull = 255;
        [SerializeField]
        Image BGImg;
        [SerializeField]
        Color BGActiveC;
        [SerializeField]
        Color BGDeactiveC;
        [SerializeField]
        Text numTxt;
        [SerializeField]
        Image frameImg;
        [SerializeField]
        Sprite frameActiveSpr;
        [SerializeField]
        Sprite frameDeactiveSpr;
        [SerializeField]
        Text titleTxt;
        [SerializeField]
        Image starImg;
        [SerializeField]
        GameObject lockIcon;
        [SerializeField]
        Button btn;

        public void Init(int num, string title, int stars, int playedCount, bool _lock, bool notAvailable, Color HeaderColor, UnityEngine.Events.UnityAction action)
        {
            numTxt.text = num.ToString();
            titleTxt.text = title;
            // _lock takes precedence over notAvailable when choosing which popup the button opens.
            if (_lock || notAvailable)
            {
                frameImg.sprite = frameDeactiveSpr;
                BGImg.color = BGDeactiveC;
                starImg.enabled = false;
                lockIcon.SetActive(true);
                if (_lock)
                {
                    btn.onClick.AddListener(MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpLockLevel);
                }
                else if (notAvailable)
                {
                    btn.onClick.AddListener(MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate);
                }
            }
            else
            {
                // Exactly 3 stars paints the background yellow; any other count uses HeaderColor.
                BGImg.color = stars == 3 ? Color.yellow : HeaderColor;
                frameImg.sprite = frameActiveSpr;
                lockIcon.SetActive(false);
                // The star icon is hidden only for a never-played level with no stars; e.g. a
                // level played once with 0 stars still shows GetSpr(0).
                if (stars < 1 && playedCount < 1)
                {
                    starImg.enabled = false;
                }
                else
                {
                    starImg.enabled = true;
                    starImg.sprite = MonoBehaviourSingletonEnable<UIHelper>.Instance.StarData.GetSpr(stars);
                }
                // Existing listeners are replaced; a null action leaves the button with none.
                btn.onClick.RemoveAllListeners();
                if (action != null)
                    btn.onClick.AddListener(action);
            }
        }
    }
}
