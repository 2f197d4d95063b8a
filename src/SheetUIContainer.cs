using UnityEngine;

/// Tab host of a window: shows one sheet (a BasePanel placed under it) at a time.
public class SheetUIContainer : MonoBehaviour
{
    public BasePanel currentBasePanel;

    public T Open<T>() where T : BasePanel
    {
        // Only a sheet of a different type is turned off; reopening the same type leaves it on,
        // and PanelM.Open is still called.
        if (currentBasePanel != null && !(currentBasePanel is T))
        {
            currentBasePanel.TurnOff();
        }

        var sheet = PanelM.Open<T>(this);
        currentBasePanel = sheet;
        return sheet;
    }
}
