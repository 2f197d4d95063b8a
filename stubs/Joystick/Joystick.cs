// Stand-in for the Joystick Pack's Joystick base (global namespace): pointer input turned into a direction.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField] private float handleRange = 1f;
    [SerializeField] private float deadZone;
    [SerializeField] protected RectTransform background;
    [SerializeField] private RectTransform handle;

    protected Vector2 input = Vector2.zero;
    private float rawMagnitude;

    /// <summary>
    /// Direction is the raw input here, while the Joystick Pack also applies its axis options and
    /// snapping.
    /// </summary>
    public Vector2 Direction => input;
    public virtual bool HandleInDeadZone => rawMagnitude <= deadZone;

    protected virtual void Start()
    {
        handleRange = Mathf.Abs(handleRange);
        deadZone = Mathf.Abs(deadZone);
        if (handle != null) handle.anchoredPosition = Vector2.zero;
    }

    public virtual void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

    // The canvas is screen-space overlay: the background's world position is its screen position.
    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 center = background != null ? (Vector2)background.position : (Vector2)transform.position;
        Vector2 radius = background != null ? background.sizeDelta / 2f : Vector2.zero;
        if (radius.x <= 0f) radius.x = 50f;
        if (radius.y <= 0f) radius.y = 50f;
        Vector2 offset = eventData.position - center;
        input = new Vector2(offset.x / radius.x, offset.y / radius.y);
        rawMagnitude = input.magnitude;
        if (rawMagnitude > deadZone)
        {
            if (rawMagnitude > 1f) input = input.normalized;
        }
        else input = Vector2.zero;
        if (handle != null) handle.anchoredPosition = new Vector2(input.x * radius.x, input.y * radius.y) * handleRange;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
        rawMagnitude = 0f;
        if (handle != null) handle.anchoredPosition = Vector2.zero;
    }
}
