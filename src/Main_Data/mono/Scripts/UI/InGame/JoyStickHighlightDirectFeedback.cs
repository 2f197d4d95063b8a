/*
 * Shows an arrow image only while a drag holds the handle outside the dead zone, rotated to point
 * along the stick. Pointer down, pointer up, clear and Start all hide it.
 */
using UnityEngine;
using UnityEngine.UI;

//extend JoystickHelper for handling feedback
public class JoyStickHighlightDirectFeedback : JoystickHelper
{
    [SerializeField] private Image directImage;
    
    private float currentAngle;
    
    void Start()
    {
        OnJoyStickPointerUp();
    }
    
    public override void OnJoyStickPointerDown()
    {
        directImage.gameObject.SetActive(false);
    }

    public override void OnJoyStickPointerUp()
    {
        directImage.gameObject.SetActive(false);
    }

    public override void OnJoyStickClear()
    {
        directImage.gameObject.SetActive(false);
    }

    public override void OnJoyStickDrag()
    {
        directImage.gameObject.SetActive(!Joystick.HandleInDeadZone);
        // The angle is negated so the Z rotation turns clockwise, so direction (1, 0) gives -90
        // degrees and the arrow points right.
        currentAngle = -Mathf.Atan2(Joystick.Direction.x, Joystick.Direction.y) * Mathf.Rad2Deg;
        directImage.rectTransform.rotation = Quaternion.Euler(0, 0, currentAngle);
    }
}
