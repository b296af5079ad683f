using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The message popup: a text, a yes (OK) button and a no button. The no button shows only when a
    /// no action is given. A button closes the popup, then runs its action, so the action may open
    /// another popup. A new message replaces the one shown.
    /// </summary>
    public class PopUpController : MonoBehaviourMinimalUI<PopUpController>
    {
        [SerializeField]
        Text titleTxt;
        [SerializeField]
        Text messageTxt;
        [SerializeField]
        Button yesBtn;
        [SerializeField]
        Button noBtn;

        UnityAction yesAction;
        UnityAction noAction;

        public static bool isOpen
        {
            get { return Instance != null && Instance.show; }
        }

        public static void Show(MessageClass message, UnityAction yes = null, UnityAction no = null)
        {
            Instance.Open("", message.message, yes, no);
        }

        public static void Show(string message, UnityAction yes, UnityAction no, string title)
        {
            Instance.Open(title, message, yes, no);
        }

        protected override void Awake()
        {
            base.Awake();
            yesBtn.onClick.AddListener(Yes);
            noBtn.onClick.AddListener(No);
        }

        void Open(string title, string message, UnityAction yes, UnityAction no)
        {
            titleTxt.text = title ?? "";
            messageTxt.text = message;
            yesAction = yes;
            noAction = no;
            noBtn.gameObject.SetActive(no != null);
            Show();
        }

        public void Yes()
        {
            Close(yesAction);
        }

        public void No()
        {
            Close(noAction);
        }

        void Close(UnityAction action)
        {
            yesAction = noAction = null;
            Hide();
            if (action != null)
            {
                action();
            }
        }
    }
}
