// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): UIBehaviour, the event data, and EventTrigger,
// whose entries the host fires with EventTrigger.Fire as the input module would on a player's touch.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        Scroll = 7,
        UpdateSelected = 8,
        Select = 9,
        Deselect = 10,
        Move = 11,
        InitializePotentialDrag = 12,
        BeginDrag = 13,
        EndDrag = 14,
        Submit = 15,
        Cancel = 16
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        /// <summary>Stand-in only: the host sends a pointer event of this type, as a touch on the object would.
        /// Nothing happens while the object is inactive or the trigger disabled; a listener's exception is logged,
        /// as Unity's event system does. Returns whether the trigger was live to receive it.</summary>
        public bool Fire(EventTriggerType type, PointerEventData data = null)
        {
            if (!isActiveAndEnabled) return false;
            data = data ?? new PointerEventData();
            try
            {
                foreach (var entry in triggers.ToArray())
                    if (entry != null && entry.eventID == type && entry.callback != null) entry.callback.Invoke(data);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }
    }
}
