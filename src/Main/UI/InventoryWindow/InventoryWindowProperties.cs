/*
 * Header settings for the inventory window: the window name is shown and the currency, option and
 * back buttons are enabled. Back posts an event that opens the main menu window.
 */
using System;
using UnityEngine;
[Serializable]
public class InventoryWindowProperties : BaseMenuWindowProperties
{
    public InventoryWindowProperties() : base()
    {
        HeaderBarWindowName = "Inventory";
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }

    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
    }
}
