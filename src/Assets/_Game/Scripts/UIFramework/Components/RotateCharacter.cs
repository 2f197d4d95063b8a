/*
 * Resets a target to a Y rotation of 180 degrees when enabled and turns it by a fixed step on
 * every drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateCharacter : MonoBehaviour, IDragHandler
{
    [SerializeField] private Transform targetRotate;
    [SerializeField] private Vector3 axis;
    [SerializeField] private float speed;

    private void OnEnable()
    {
        if (targetRotate == null)
        {
            return;
        }

        targetRotate.eulerAngles = new Vector3(0, 180, 0);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (targetRotate == null)
        {
            return;
        }

        // Only the sign of the horizontal drag counts, not its size: with axis (0,1,0) and speed
        // 5, every drag event to the left takes 5 degrees off Y. Unity's Mathf.Sign returns 1 for
        // 0, so a purely vertical drag turns the target the positive way.
        var sign = Mathf.Sign(eventData.delta.x);
        var euler = targetRotate.eulerAngles;
        euler += axis * speed * sign;
        targetRotate.eulerAngles = euler;
    }
}
