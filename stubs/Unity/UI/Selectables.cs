// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, ScrollRect, InputField); the engine is not available here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        // Interactable itself and not blocked by a CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing here; Unity's selectable makes itself the current event system's selected
        /// object.
        /// </summary>
        public virtual void Select() { }

        protected override void Awake() { base.Awake(); if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
    }

    /// <summary>
    /// Unity's button also handles submit events; this one only clicks.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool on;
        private ToggleGroup groupValue;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn { get { return on; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return groupValue; }
            set
            {
                if (groupValue == value) return;
                if (groupValue != null) groupValue.UnregisterToggle(this);
                groupValue = value;
                if (value == null) return;
                value.RegisterToggle(this);
                if (on && InActiveGroup()) value.NotifyToggleOn(this);
            }
        }

        private bool InActiveGroup() { return groupValue != null && groupValue.isActiveAndEnabled && IsActive(); }

        private void Set(bool value, bool notify)
        {
            if (on == value) return;
            if (!value && InActiveGroup() && !groupValue.allowSwitchOff && !groupValue.AnyOtherOn(this)) return;
            on = value;
            if (on && InActiveGroup()) groupValue.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(on);
        }

        internal void SetFromGroup(bool value, bool notify)
        {
            if (on == value) return;
            on = value;
            if (notify) onValueChanged.Invoke(on);
        }

        /// <summary>
        /// Any pointer button toggles here; Unity's toggle ignores all but the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !on; }

        protected override void OnEnable() { base.OnEnable(); if (groupValue != null) groupValue.RegisterToggle(this); }
        protected override void OnDisable() { if (groupValue != null) groupValue.UnregisterToggle(this); base.OnDisable(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        private IEnumerable<Toggle> Members()
        {
            foreach (var t in toggles.ToArray()) if (t != null && t.IsActive()) yield return t;
        }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // A toggle not in the group goes unchecked here; Unity throws an ArgumentException for
            // it.
            foreach (var t in Members()) if (t != toggle) t.SetFromGroup(false, sendCallback);
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (var t in Members()) if (t != toggle && t.isOn) return true;
            return false;
        }

        public bool AnyTogglesOn() { return AnyOtherOn(null); }

        public IEnumerable<Toggle> ActiveToggles()
        {
            var result = new List<Toggle>();
            foreach (var t in Members()) if (t.isOn) result.Add(t);
            return result;
        }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            foreach (var t in Members()) t.SetFromGroup(false, sendCallback);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float minV, maxV = 1f, current;
        private bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return minV; } set { minV = value; Set(current, true); } }
        public float maxValue { get { return maxV; } set { maxV = value; Set(current, true); } }
        public bool wholeNumbers { get { return whole; } set { whole = value; Set(current, true); } }
        public virtual float value { get { return current; } set { Set(value, true); } }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool notify)
        {
            var v = Mathf.Clamp(input, minV, maxV);
            if (whole) v = Mathf.Round(v);
            if (v == current) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        private float current;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value { get { return current; } set { Set(value, true); } }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool notify)
        {
            var v = Mathf.Clamp01(input);
            if (v == current) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 position = new Vector2(0f, 1f);
        private Scrollbar hBar, vBar;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Vector2 velocity { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }

        public Scrollbar horizontalScrollbar { get { return hBar; } set { Link(ref hBar, value, 0); } }
        public Scrollbar verticalScrollbar { get { return vBar; } set { Link(ref vBar, value, 1); } }

        /// <summary>
        /// The position is stored, not read from where the content is, so moving the content
        /// directly leaves it stale; Unity's getters compute it from the content and viewport
        /// bounds each time.
        /// </summary>
        public Vector2 normalizedPosition { get { return position; } set { SetAxis(value.x, 0); SetAxis(value.y, 1); } }
        public float horizontalNormalizedPosition { get { return position.x; } set { SetAxis(value, 0); } }
        public float verticalNormalizedPosition { get { return position.y; } set { SetAxis(value, 1); } }

        // A linked scrollbar shows the position and moves it.
        private void Link(ref Scrollbar bar, Scrollbar value, int axis)
        {
            if (bar != null) bar.onValueChanged.RemoveListener(axis == 0 ? (UnityAction<float>)OnHorizontalBar : OnVerticalBar);
            bar = value;
            if (bar == null) return;
            bar.SetValueWithoutNotify(axis == 0 ? position.x : position.y);
            bar.onValueChanged.AddListener(axis == 0 ? (UnityAction<float>)OnHorizontalBar : OnVerticalBar);
        }

        protected override void OnEnable() { base.OnEnable(); Link(ref hBar, hBar, 0); Link(ref vBar, vBar, 1); }

        private void OnHorizontalBar(float v) { SetAxis(v, 0); }
        private void OnVerticalBar(float v) { SetAxis(v, 1); }

        // Stores the position; where the content is larger than the view it is moved so that position shows.
        private void SetAxis(float v, int axis)
        {
            if ((axis == 0 ? position.x : position.y) == v) return;
            if (axis == 0) position.x = v; else position.y = v;
            var view = viewport != null ? viewport : transform as RectTransform;
            if (content != null && view != null)
            {
                float hidden = axis == 0 ? content.rect.width - view.rect.width : content.rect.height - view.rect.height;
                if (hidden > 0f)
                {
                    var p = content.anchoredPosition;
                    if (axis == 0) p.x = -v * hidden; else p.y = (1f - v) * hidden;
                    content.anchoredPosition = p;
                }
            }
            var bar = axis == 0 ? hBar : vBar;
            if (bar != null) bar.SetValueWithoutNotify(v);
            // Raised at once on each change here; Unity's scroll rect raises it in its late
            // update, after the content has moved.
            onValueChanged.Invoke(position);
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private string textValue = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int characterLimit { get; set; }
        public Text textComponent { get; set; }

        public string text
        {
            get { return textValue; }
            set
            {
                // Only the character limit is applied here; Unity's field also validates each
                // character against its content type.
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == textValue) return;
                textValue = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
