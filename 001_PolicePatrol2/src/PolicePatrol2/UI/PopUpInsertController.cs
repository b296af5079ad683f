using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The popup that asks for one line of text (profile name, e-mail). OK hands the text to the
    /// caller and closes; an e-mail is taken only in a valid form. Cancel just closes.
    /// </summary>
    public class PopUpInsertController : MonoBehaviourMinimalUI<PopUpInsertController>
    {
        public enum TypeEnum
        {
            PersianText,
            Email
        }

        [System.Serializable]
        public class DesignClass
        {
            public string title;
        }

        [SerializeField]
        Text titleTxt;
        [SerializeField]
        InputField input;
        [SerializeField]
        Button okBtn;
        [SerializeField]
        Button cancelBtn;

        TypeEnum type;
        UnityAction<string> onDone;

        protected override void Awake()
        {
            base.Awake();
            okBtn.onClick.AddListener(Ok);
            cancelBtn.onClick.AddListener(Hide);
        }

        /// <summary>
        /// Opens with the design's title and the current value in the field.
        /// </summary>
        public void Show(TypeEnum type, UnityAction<string> onDone, DesignClass design, string value)
        {
            this.type = type;
            this.onDone = onDone;
            titleTxt.text = design.title;
            input.text = value;
            Show();
        }

        public void Ok()
        {
            string value = input.text.Trim();
            if (value.Length == 0 || type == TypeEnum.Email && !Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                return;
            }
            Hide();
            onDone(value);
        }
    }
}
