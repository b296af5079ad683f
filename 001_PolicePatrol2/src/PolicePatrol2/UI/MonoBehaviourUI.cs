using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// A page. Its visuals sit under the animator's object (the page root, which may be the page's
    /// own object): Show activates the page and that root and plays "Show"; Hide plays the hide
    /// state and deactivates the root. A page starts hidden.
    /// </summary>
    public abstract class MonoBehaviourUI : MonoBehaviour
    {
        /// <summary>
        /// The value of UIManager.ChangePage that opens this page (None: only its own Show opens it).
        /// </summary>
        public PagesEnum page;

        [HideInInspector]
        public bool show;

        /// <summary>
        /// A popup page stays open when UIManager changes the page.
        /// </summary>
        [HideInInspector]
        public bool popup;

        [SerializeField]
        protected Animator animator;

        /// <summary>
        /// This page's own footer bar.
        /// </summary>
        [SerializeField]
        GameObject footer;
        [SerializeField]
        Button nextFooterBtn;

        GameObject Root
        {
            get { return animator ? animator.gameObject : gameObject; }
        }

        protected virtual void Awake()
        {
            if (!show)
            {
                Root.SetActive(false);
            }
        }

        public virtual void Show()
        {
            // The page is activated before show is set, so an Awake that runs now still sees the
            // page as hidden.
            gameObject.SetActive(true);
            show = true;
            Root.SetActive(true);
            if (animator)
            {
                animator.Play("Show");
            }
        }

        public virtual void Hide()
        {
            Hide("Hide");
        }

        /// <summary>
        /// Hides the page, playing the given animator state (e.g. "HideR").
        /// </summary>
        public void Hide(string state)
        {
            show = false;
            if (animator)
            {
                animator.Play(state);
            }
            Root.SetActive(false);
        }

        /// <summary>
        /// Pushes an action on the back stack; Back (Escape or a back button) runs the last one.
        /// </summary>
        public void AddBack(UnityAction action)
        {
            BackEventManager.Instance.AddAction(action);
        }

        /// <summary>
        /// Drops the last back action without running it, for a page left another way.
        /// </summary>
        public void RemoveLastBack()
        {
            BackEventManager.Instance.RemoveLastAction();
        }

        public void ApplyBack()
        {
            BackEventManager.Instance.ApplyBack();
        }

        /// <summary>
        /// Shows or hides this page's footer, e.g. while another page is opened over it.
        /// </summary>
        public void SetSelfStateFooter(bool value)
        {
            footer.SetActive(value);
        }

        /// <summary>
        /// The footer's next button runs the action; with none the button is hidden.
        /// </summary>
        public void SetNextActionFooter(UnityAction action)
        {
            nextFooterBtn.onClick.RemoveAllListeners();
            if (action != null)
            {
                nextFooterBtn.onClick.AddListener(action);
            }
            nextFooterBtn.gameObject.SetActive(action != null);
        }
    }

    /// <summary>
    /// A page of type T. Instance is found on first use, hidden pages included, and again once the
    /// page has been destroyed; T.Instance is the same value.
    /// </summary>
    public abstract class MonoBehaviourUI<T> : MonoBehaviourUI where T : MonoBehaviourUI<T>
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                }
                return instance;
            }
        }
    }
}
