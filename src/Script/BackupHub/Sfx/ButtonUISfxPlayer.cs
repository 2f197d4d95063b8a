/*
 * Plays the inherited sound effect on each click of a Unity Button on the same object, or of a
 * LeanButton when there is no Button, and removes the listener on destroy.
 */
using UnityEngine.UI;

public class ButtonUISfxPlayer : UISfxPlayer
{
    private Button button;
    private Lean.Gui.LeanButton leanBtn;

    private void Awake()
    {
        if (!button)
        {
            button = GetComponent<Button>();
            if (button == null)
            {
                leanBtn = GetComponent<Lean.Gui.LeanButton>();
                leanBtn.OnClick.AddListener(OnButtonClicked);
            }
            else
            {
                button.onClick.AddListener(OnButtonClicked);
            }
        }
    }

    private void OnDestroy()
    {
        // This detaches from whichever of the two components got the listener in Awake.
        if (button)
        {
            button.onClick.RemoveListener(OnButtonClicked);
        }
       else  if (leanBtn != null)
        {
            leanBtn.OnClick.RemoveListener(OnButtonClicked);
        }
    }

    private void OnButtonClicked()
    {
        PlaySfx();
    }
}
