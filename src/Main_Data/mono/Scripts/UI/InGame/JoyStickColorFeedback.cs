/*
 * Sets the joystick's background and handle colors from ColorVariable assets. Pressing the stick
 * applies the active pair and releasing it applies the disabled pair.
 */
using UnityEngine;
using UnityEngine.UI;
using ScriptableObjectArchitecture;

//extend JoystickHelper for handling feedback
public class JoyStickColorFeedback : JoystickHelper
{
    //for doing cosmetic things like animation
    [SerializeField] protected Image background;
    [SerializeField] protected Image handle;
    [SerializeField] private ColorVariable disableBackgroundColor;
    [SerializeField] private ColorVariable disableHandleColor;
    [SerializeField] private ColorVariable activeBackgroundColor;
    [SerializeField] private ColorVariable activeHandleColor;

    void Start()
    {
        // Applies the disabled colors at start so the joystick looks idle before any touch.
        OnJoyStickPointerUp();
    }

    public override void OnJoyStickPointerDown()
    {
        background.color = activeBackgroundColor;
        handle.color = activeHandleColor;
    }

    public override void OnJoyStickPointerUp()
    {
        background.color = disableBackgroundColor;
        handle.color = disableHandleColor;
    }
}
