// Stand-in for UnityEngine.UI's controls (Unity is not on this machine): Selectable, Button, Slider and InputField with
// real values and listeners. Button.Press and InputField.Type are the host's stand-ins for a player's tap and typing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>Stand-in only: a player's tap. Does nothing unless the button is active, enabled and
        /// interactable; a listener's exception is logged, as Unity's event system does. Returns whether it clicked.</summary>
        public bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            try
            {
                m_OnClick.Invoke();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        // The listeners hear only a real change of the clamped value.
        protected virtual void Set(float input, bool sendCallback)
        {
            float next = ClampValue(input);
            if (m_Value == next) return;
            m_Value = next;
            if (sendCallback) m_OnValueChanged.Invoke(next);
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // A single-line field: nulls, line breaks and tabs are dropped and the character limit cuts what is set.
        void SetText(string input, bool sendCallback)
        {
            string next = (input ?? "").Replace("\0", "").Replace("\n", "").Replace("\t", "");
            if (m_CharacterLimit > 0 && next.Length > m_CharacterLimit) next = next.Substring(0, m_CharacterLimit);
            if (next == m_Text) return;
            m_Text = next;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>Stand-in only: a player types this text into the field and leaves it. Does nothing unless the
        /// field is active, enabled and interactable; the text fires onValueChanged, then onEndEdit fires.
        /// A listener's exception is logged, as Unity's event system does. Returns whether the field took it.</summary>
        public bool Type(string input)
        {
            if (!IsActive() || !IsInteractable()) return false;
            try
            {
                SetText(input, true);
                m_OnEndEdit.Invoke(m_Text);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }
    }
}
