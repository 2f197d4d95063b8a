/*
 * Wraps the base joystick's pointer handlers so that each press, drag and release is also
 * broadcast as a UnityEvent carrying the joystick. A holding flag set on press and cleared on
 * release or Clear is turned by Update into a per-frame hold event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// The game's joystick: the Joystick Pack stick plus press, drag, hold, release and clear events.
public class ModifiedJoystick : Joystick
{
    public UnityEvent<ModifiedJoystick> OnPointerDownEvent = new UnityEvent<ModifiedJoystick>();
    public UnityEvent<ModifiedJoystick> OnDragEvent = new UnityEvent<ModifiedJoystick>();
    public UnityEvent<ModifiedJoystick> OnHoldEvent = new UnityEvent<ModifiedJoystick>();
    public UnityEvent<ModifiedJoystick> OnPointerUpEvent = new UnityEvent<ModifiedJoystick>();
    public UnityEvent<ModifiedJoystick> OnClearEvent = new UnityEvent<ModifiedJoystick>();

    public bool isHolding { get; private set; }

    protected virtual void OnEnable()
    {
    }

    protected virtual void Update()
    {
        // Fires once per frame from a press until release or Clear, so hold listeners run at frame
        // rate.
        if (isHolding) OnHoldEvent.Invoke(this);
    }

    public virtual void Clear()
    {
        isHolding = false;
        // Calls the base handler directly rather than this class's override, so listeners get
        // OnClearEvent but never OnPointerUpEvent.
        base.OnPointerUp(null);
        OnClearEvent.Invoke(this);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        isHolding = true;
        OnPointerDownEvent.Invoke(this);
        base.OnPointerDown(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // Base runs first so drag listeners read the stick value already updated for this event.
        base.OnDrag(eventData);
        OnDragEvent.Invoke(this);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        isHolding = false;
        OnPointerUpEvent.Invoke(this);
        base.OnPointerUp(eventData);
    }
}
