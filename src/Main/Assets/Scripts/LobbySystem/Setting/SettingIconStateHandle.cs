/*
 * Swaps one Image's sprite between two serialized sprites to show on or off; a State outside On
 * and Off leaves the sprite unchanged.
 */
using UnityEngine;

public class SettingIconStateHandle : MonoBehaviour
{
    public enum State
    {
        On, Off
    }


    [SerializeField]
    private UnityEngine.UI.Image icon;
    
    [SerializeField]
    private Sprite onSprite;
    
    [SerializeField]
    private Sprite offSprite;


    public void SetState(State state)
    {
        switch (state)
        {
            case State.On:
                icon.sprite = onSprite;
                break;
            case State.Off:
                icon.sprite = offSprite;
                break;
        }
    }
}
