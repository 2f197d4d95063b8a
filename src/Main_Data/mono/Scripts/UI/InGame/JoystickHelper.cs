using UnityEngine;
using ScriptableObjectArchitecture;

//extend MonoBehaviour and hook this up to Joystick
public class JoystickHelper : MonoBehaviour, IJoystickHelper
{
    [field: SerializeField] public Joystick Joystick  { get; set; }
    

    public virtual void OnJoyStickClear()
    {
        //Do stuff when joystick is cleared (typically used when touch up event)
    }

    public virtual void OnJoyStickDrag()
    {
        //Do stuff when joystick is dragged (typically used when on drag event)
    }

    public virtual void OnJoyStickHold()
    {
        //Do stuff when joystick is held (typically used when touch down event)
    }

    public virtual void OnJoyStickPointerDown()
    {
        //Do stuff when user's pointer clicked down.
    }
    
    public virtual void OnJoyStickPointerUp()
    {
        //Do stuff when user release pointer.
    }
}
