// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: holds the entries the scene wired to
// it, each an event type with a callback; receiving an event raises the callbacks of the entries
// with that type. BaseEventData is the event's data, with nothing in it here.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    public class EventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers)
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}
