// Stand-in of UnityEngine.EventSystems (EventSystem, event data, handler interfaces, ExecuteEvents) for running the game without the engine: no input modules; the host sends events with ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    // In Unity no input reaches the UI while the EventSystem is disabled; the host checks `current` before sending.
    public class EventSystem : UIBehaviour
    {
        private GameObject m_CurrentSelected;

        // The first active, enabled EventSystem in the scene (null when none), as Unity's list of enabled ones.
        public static EventSystem current
        {
            get { List<EventSystem> all = Engine.AllComponents<EventSystem>(); return all.Count > 0 ? all[0] : null; }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick((PointerEventData)e); } }

        // Calls functor on every component of target that implements T (Behaviours only when active and
        // enabled), in component order; true when one handled it.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool handled = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                functor((T)(object)c, eventData);
                handled = true;
            }
            return handled;
        }
    }
}
