/*
 * Shows a direction image while the joystick is pressed and hides it on release and at Start.
 * While the stick is dragged, a transform turns to follow its direction.
 */
using UnityEngine;
using UnityEngine.UI;
using ScriptableObjectArchitecture;

//extend JoystickHelper for handling feedback
public class JoyStickDirectFeedback : JoystickHelper
{
    
    [SerializeField] private RectTransform directionTransform;
    [SerializeField] private Image imageDirectTransform;

    private float angle = 0;

    void Start()
    {
        OnJoyStickPointerUp();
    }

    public override void OnJoyStickDrag()
    {
        // Atan2(x, y) measures the angle from up toward right, so direction (1, 0) gives 90
        // degrees, used here as a Y-axis rotation.
        angle = Mathf.Atan2(Joystick.Direction.x, Joystick.Direction.y) * Mathf.Rad2Deg;
        directionTransform.rotation = Quaternion.Euler(0, angle, 0);
    }
    

    public override void OnJoyStickPointerDown()
    {
        imageDirectTransform.gameObject.SetActive(true);
    }

    public override void OnJoyStickPointerUp()
    {
        imageDirectTransform.gameObject.SetActive(false);
    }
}
