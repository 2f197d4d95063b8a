// Stand-in for Unity's UnityEngine.EventSystems (event system, pointer data, handler interfaces, EventTrigger); the engine is not available here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
            set { if (value == null) return; systems.Remove(value); systems.Add(value); }
        }

        protected override void OnEnable() { base.OnEnable(); current = this; }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        private GameObject pressed;

        // Nothing is drawn here, so no ray finds what lies under the pointer: while it is down, it lies over what its
        // press reached and that object's parents.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            for (var t = pressed != null ? pressed.transform : null; t != null; t = t.parent) raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }

        // A finger (the left mouse button) goes down on the object at its position, and the press goes to the first of it
        // and its parents that takes one, as the input module hands it on; the finger lifts from there (not in Unity).
        public void Press(GameObject target, PointerEventData eventData)
        {
            pressed = target;
            Input.mousePosition = eventData.position;
            Input.SetMouseButton(0, true);
            target.GetComponentInParent<IPointerDownHandler>()?.OnPointerDown(eventData);
        }

        public void Release(PointerEventData eventData)
        {
            Input.SetMouseButton(0, false);
            // Only the up event is sent; Unity's input module also sends a click when the pointer
            // is released over the object it pressed.
            if (pressed != null) pressed.GetComponentInParent<IPointerUpHandler>()?.OnPointerUp(eventData);
            pressed = null;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped here; Unity's keeps it, and reads the current input module
        /// and selected object through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    /// <summary>
    /// Unity's trigger also handles update-selected, move, initialize-potential-drag and cancel
    /// events; here entries of those types are never raised.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler, ISelectHandler,
        IDeselectHandler, ISubmitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        /// <summary>
        /// Entries are not serialized here, so each instance starts with none; Unity's trigger
        /// saves its entry list with the object.
        /// </summary>
        [NonSerialized] private List<Entry> entries;

        public List<Entry> triggers { get { return entries ??= new List<Entry>(); } set { entries = value; } }

        private void Raise(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry != null && entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Raise(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Raise(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Raise(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Raise(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Raise(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Raise(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Raise(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Raise(EventTriggerType.EndDrag, eventData); }
        public virtual void OnDrop(PointerEventData eventData) { Raise(EventTriggerType.Drop, eventData); }
        public virtual void OnScroll(PointerEventData eventData) { Raise(EventTriggerType.Scroll, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Raise(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Raise(EventTriggerType.Deselect, eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { Raise(EventTriggerType.Submit, eventData); }
    }
}
