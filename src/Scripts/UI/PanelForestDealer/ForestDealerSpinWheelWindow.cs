/*
 * Shows a prize wheel for a forest dealer and lets the player spin it a set number of times. When
 * properties arrive, each dealer item becomes a wheel piece with its item name, amount and icon,
 * and the turn counter resets. A spin click asks the dealer for the winning item, claims it, and
 * spins the wheel to that item's index. The wheel's start event counts the turn; its end event
 * either re-enables the button or, after the last turn, waits, closes the window and posts
 * OnSpinFinished.
 */
using System;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using EasyUI.PickerWheelUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class ForestDealerSpinWheelWindowProperties : WindowProperties
{
    /// <summary>
    /// Number of spins allowed. With 0 or less, the first spin still runs, and the window then
    /// closes.
    /// </summary>
    public int spinTurn;
    public IForestDealer forestDealer;
}

public class ForestDealerSpinWheelWindow : AWindowController<ForestDealerSpinWheelWindowProperties>
{
    [SerializeField] private PickerWheel pickerWheel = default;
    [SerializeField] private float spinDuration = 1.8f;
    [SerializeField] private Button buttonSpin = default;
    [SerializeField] private float delayCloseTime = 1.5f;
    
    private int currentSpinTurn = 0;
    
    /// <summary>
    /// The button is enabled only after every icon has loaded. OnSpinClicked looks up DealerItems
    /// by index, so the wheel pieces must keep the list's order.
    /// </summary>
    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        pickerWheel.wheelPieces = await ConvertItems(Properties.forestDealer.Data.DealerItems);
        pickerWheel.Initialize();
        currentSpinTurn = 0;
        buttonSpin.interactable = true;
        buttonSpin.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Icons load one after another. A failed load leaves that piece's icon null but keeps its name
    /// and amount, so the wheel still builds.
    /// </summary>
    private async Task<WheelPiece[]> ConvertItems(System.Collections.Generic.List<DealerItem> items)
    {
        WheelPiece[] wheelPieces = new WheelPiece[items.Count];

        for (int i = 0; i < items.Count; i++)
        {
            IGameItem gameItemData = ContentManager.Instance.GetGameItem(items[i].ItemId);

            Texture icon = null;
            try
            {
                icon = await GraphicLoader.Instance.LoadTextureAsync(gameItemData.IconPath);
            }
            catch (Exception e)
            {
                //ignore
            }
            wheelPieces[i] = new WheelPiece
            {
                Icon = icon,
                Label = gameItemData.Name,
                Amount = items[i].Amount,
            };
            icon = null;
        }

        return wheelPieces;
    }
    
    protected override void AddListeners()
    {
        base.AddListeners();
        pickerWheel.onSpinStart.AddListener(OnWheelSpinStart);
        pickerWheel.onSpinEnd.AddListener(OnWheelSpinEnded);
        buttonSpin.onClick.AddListener(OnSpinClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        pickerWheel.onSpinStart.RemoveListener(OnWheelSpinStart);
        pickerWheel.onSpinEnd.RemoveListener(OnWheelSpinEnded);
        buttonSpin.onClick.RemoveListener(OnSpinClicked);
    }

    private void OnSpinClicked()
    {
        buttonSpin.interactable = false;
        buttonSpin.gameObject.SetActive(false);
        
        // The dealer chooses the outcome, not the wheel. IndexOf finds its position in
        // DealerItems, which matches the piece order built in ConvertItems; an item not in the
        // list gives -1.
        DealerItem dealerItem = Properties.forestDealer.GetDealer();
        Debug.Log($"random item: {dealerItem.Amount}");
        dealerItem.Claim();
        
        int nextIndex = Properties.forestDealer.Data.DealerItems.IndexOf(dealerItem);
        pickerWheel.Spin(nextIndex, spinDuration);
    }
    
    private void OnWheelSpinStart()
    {
        if (currentSpinTurn >= Properties.spinTurn)
        {
            return;
        }
        currentSpinTurn++;
    }

    /// <summary>
    /// Example with spinTurn 2: the first end sees a count of 1 and re-enables the button. The
    /// second sees 2, waits delayCloseTime (1.5 s, i.e. 1500 ms), closes the window and then posts
    /// the event.
    /// </summary>
    private async void OnWheelSpinEnded(WheelPiece result)
    {
        if (currentSpinTurn >= Properties.spinTurn)
        {
            await UniTask.Delay(Mathf.RoundToInt(delayCloseTime * 1000));
            UI_Close();
            APIEventManager.Dispatcher.PostEvent(EventID.OnSpinFinished);
        }
        else
        {
            buttonSpin.interactable = true;
            buttonSpin.gameObject.SetActive(true);
        }
    }
}
