using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The information popup (hints, unlocked items, mission offers): a title, a message and an
    /// optional picture in a window, closed by its button or after hidePopUp seconds.
    /// </summary>
    public class PopUpInfoController : MonoBehaviourMinimalUI<PopUpInfoController>
    {
        [System.Serializable]
        public class OptionClass
        {
            public string title;
            [TextArea]
            public string message;
            /// <summary>
            /// The picture; none hides the image.
            /// </summary>
            public Sprite messageSpr;
            public Color messageSprColor = Color.white;
            public float imgLocalScale = 1;
            /// <summary>
            /// Scale of the window.
            /// </summary>
            public float Scale = 1;
            /// <summary>
            /// Position of the window on the canvas.
            /// </summary>
            public Vector2 offset;
            public bool showBackGround = true;
            /// <summary>
            /// Seconds (real time) after which the popup closes by itself; 0 keeps it open.
            /// </summary>
            public float hidePopUp;
        }

        [SerializeField]
        RectTransform window;
        [SerializeField]
        GameObject backGround;
        [SerializeField]
        Text titleTxt;
        [SerializeField]
        Text messageTxt;
        [SerializeField]
        Image img;
        [SerializeField]
        Button closeBtn;

        protected override void Awake()
        {
            base.Awake();
            closeBtn.onClick.AddListener(Hide);
        }

        public void Show(OptionClass option)
        {
            titleTxt.text = option.title;
            messageTxt.text = option.message;
            img.gameObject.SetActive(option.messageSpr != null);
            img.sprite = option.messageSpr;
            img.color = option.messageSprColor;
            img.transform.localScale = Vector3.one * option.imgLocalScale;
            window.localScale = Vector3.one * option.Scale;
            window.anchoredPosition = option.offset;
            backGround.SetActive(option.showBackGround);
            StopAllCoroutines();
            Show();
            if (option.hidePopUp > 0)
            {
                StartCoroutine(HideAfter(option.hidePopUp));
            }
        }

        /// <summary>
        /// A shot fired in a free-ride mission offer accepts it, which closes the offer shown here.
        /// </summary>
        public void StartMissionWithGun()
        {
            if (show)
            {
                Hide();
            }
        }

        IEnumerator HideAfter(float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            Hide();
        }
    }
}
