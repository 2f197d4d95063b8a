/*
 * When closed, it sets the saved flag that the lunar event intro was shown and saves only if the
 * flag was unset, then opens the lunar event shop.
 */
using UnityEngine;
using deVoid.UIFramework;
using deVoid.Utils;
using TMPro;
using Cysharp.Threading.Tasks;
using MiniGame.EventHalloween.Scripts;

public class LunarEventTriggerPopup : AWindowController
{
    [SerializeField] private TMP_Text txtEventName;

    public override void UI_Close()
    {
        LunarEventSavedData lunarEvent = LunarEventSaveDataHelper.GetSavedData();
        if (!lunarEvent.isAlreadyShow)
        {
            lunarEvent.isAlreadyShow = true;
            LunarEventSaveDataHelper.SavedData(lunarEvent);
        }
        base.UI_Close();
        this.ShowPopup(UINameType.LunarEventShopPopup);
    }
}
