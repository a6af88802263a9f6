// Stand-in for UnityEngine.EventSystems: the handler interfaces, event data, EventTrigger, and the
// pointer click that the host delivers to an object (Click), as Unity's event system would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; } = 1;
        public float clickTime { get; set; }
    }

    public enum EventTriggerType { PointerClick }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>An exception that a handler throws is logged and the event goes on, as in Unity.</summary>
        static void Execute(System.Action handler)
        {
            try
            {
                handler();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// A pointer click on the object: the first object from it up the hierarchy that has
        /// IPointerClickHandlers gets OnPointerClick on each of them (a Button invokes onClick).
        /// </summary>
        public static bool Click(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                var data = new PointerEventData(current) { clickTime = Time.unscaledTime };
                foreach (IPointerClickHandler h in handlers) Execute(() => h.OnPointerClick(data));
                return true;
            }
            return false;
        }

        /// <summary>
        /// A drag from one screen point to another in steps: the first object from the target up
        /// the hierarchy that has IDragHandlers gets OnDrag at each step's point (the press point
        /// itself sends none), then OnEndDrag on its IEndDragHandlers, as Unity sends them to the
        /// drag object.
        /// </summary>
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<IDragHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                var data = new PointerEventData(current) { position = from };
                for (int i = 1; i <= steps; i++)
                {
                    Vector2 p = from + (to - from) * ((float)i / steps);
                    data.delta = p - data.position;
                    data.position = p;
                    foreach (IDragHandler h in handlers) Execute(() => h.OnDrag(data));
                }
                foreach (IEndDragHandler h in t.gameObject.GetComponents<IEndDragHandler>()) Execute(() => h.OnEndDrag(data));
                return true;
            }
            return false;
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> entries;

        public List<Entry> triggers
        {
            get { return entries ?? (entries = new List<Entry>()); }
            set { entries = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (Entry e in triggers.Where(e => e.eventID == EventTriggerType.PointerClick).ToList()) e.callback.Invoke(eventData);
        }
    }
}
