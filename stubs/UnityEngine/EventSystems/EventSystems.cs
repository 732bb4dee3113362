// Stand-in for the Unity engine's UnityEngine.EventSystems: event data, the pointer and drag
// handler interfaces, UIBehaviour and EventTrigger. No input module: the host calls the handlers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public GameObject selectedObject { get; set; }
    }

    /// <summary>
    /// Unity's constructor takes the EventSystem, but this one takes no arguments, so the host sets
    /// the fields it needs.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public InputButton button { get; set; } = InputButton.Left;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public int clickCount { get; set; } = 1;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }

        /// <summary>A part a component of a blank placeholder prefab refers to (an InputField's
        /// placeholder text, a ScrollRect's content): the child at path, as Unity's default UI
        /// objects lay them out.</summary>
        internal T PlaceholderPart<T>(T current, string path) where T : Component
        {
            if (current != null || !gameObject.m_placeholder) return current;
            return transform.Find(path).GetComponent<T>();
        }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16 }

    /// <summary>Calls the entries of the event type that the pointer raised.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;

        /// <summary>A trigger on a blank placeholder prefab holds an entry for each event, as the
        /// real prefab's trigger held the ones the code binds.</summary>
        public List<Entry> triggers
        {
            get
            {
                if (m_Delegates == null)
                {
                    m_Delegates = new List<Entry>();
                    if (gameObject.m_placeholder)
                        foreach (EventTriggerType t in Enum.GetValues(typeof(EventTriggerType))) m_Delegates.Add(new Entry { eventID = t });
                }
                return m_Delegates;
            }
            set { m_Delegates = value; }
        }

        public List<Entry> delegates { get { return triggers; } set { triggers = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }

        /// <summary>
        /// Unity's EventTrigger also handles the other event types, such as enter, exit, scroll,
        /// select, submit and cancel. Only these seven handlers exist here, so entries of any other
        /// type are never called.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
        public virtual void OnDrop(PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The old name is dropped here, whereas Unity uses it to load a value saved under the field's
    /// former name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
