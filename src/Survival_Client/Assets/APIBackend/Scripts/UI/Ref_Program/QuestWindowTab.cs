/*
 * A tab button that swaps between a normal and a selected look and can show a notification marker.
 * onCLick exposes the inner button's click event, so callers can subscribe without reaching the
 * Button itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestWindowTab : MonoBehaviour
{
    [SerializeField] private GameObject selectionObject;
    [SerializeField] private GameObject notificationObject;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite normalBackground;
    [SerializeField] private Sprite selectedBackground;
    
    [SerializeField]
    private Button button;
    
    public Button.ButtonClickedEvent onCLick => button.onClick;
    public enum State
    {
        Normal,
        Selected,
    }
    
    public void SetState(State state)
    {
        switch (state)
        {
            case State.Normal:
                selectionObject.SetActive(false);
                backgroundImage.sprite = normalBackground;
                // SetNativeSize resizes the image to match the sprite that was just set.
                backgroundImage.SetNativeSize();
                break;
            case State.Selected:
                selectionObject.SetActive(true);
                backgroundImage.sprite = selectedBackground;
                backgroundImage.SetNativeSize();
                break;
        }
    }
    
    public void SetHaveNotification(bool value)
    {
        notificationObject.SetActive(value);
    }
    
    /// <summary>
    /// Hide deactivates the whole tab object, not only its marker.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
