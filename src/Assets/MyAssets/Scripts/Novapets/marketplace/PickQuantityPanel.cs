/*
 * Lets the user pick a quantity from one up to a capped maximum and passes it to a callback. Setup
 * stores the callback and the cap and starts at the cap; the plus and minus buttons wrap around
 * the range, typed text updates the amount, and selecting reports it and turns the panel off.
 */
using System;
using Lean.Gui;
using TMPro;
using UnityEngine;

public class PickQuantityPanel : BasePanel
{
    [SerializeField] private LeanButton btnAdd;
    [SerializeField] private LeanButton btnSub;
    [SerializeField] private LeanButton btnSelect;
    [SerializeField] private TMP_InputField ipfQuantity;
    private int Max { get; set; }
    private int CurAmount { get; set; }


    private Action<int> _onChooseValue;

    protected override void AddListener()
    {
        base.AddListener();
        btnAdd.OnClick.RemoveAllListeners();
        btnSub.OnClick.RemoveAllListeners();
        btnSelect.OnClick.RemoveAllListeners();

        btnAdd.OnClick.AddListener(AddClick);
        btnSub.OnClick.AddListener(SubClick);
        btnSelect.OnClick.AddListener(OnClickUse);
        ipfQuantity.onValueChanged.RemoveAllListeners();
        // Text that does not parse keeps the previous amount; a parsed value is clamped to 1..Max,
        // but the field still shows what was typed.
        ipfQuantity.onValueChanged.AddListener(x => { CurAmount = int.TryParse(x, out var v) ? Mathf.Clamp(v, 1, Max) : CurAmount; });
    }

    public void Setup(uint maxValue, Action<int> pickResultCallback)
    {
        _onChooseValue = pickResultCallback;
        // A maxValue of 35 gives a Max of 20.
        Max = Mathf.Min(20, (int) maxValue);
        CurAmount = Max;
        ipfQuantity.text = CurAmount.ToString();
    }

    private void AddClick()
    {
        CurAmount++;
        if (CurAmount > Max)
            CurAmount =  1;
        ipfQuantity.text = CurAmount.ToString();
    }

    private void SubClick()
    {
        CurAmount--;
        if (CurAmount <= 0)
            CurAmount = Max;
        ipfQuantity.text = CurAmount.ToString();
    }


    private void OnClickUse()
    {
        _onChooseValue?.Invoke(CurAmount);
        TurnOff();
    }
}
