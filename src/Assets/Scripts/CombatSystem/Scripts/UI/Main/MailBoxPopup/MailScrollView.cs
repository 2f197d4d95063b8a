/*
 * Builds a FancyScrollView list of mail cells. MailDrawerContext is the state the base class
 * shares with every cell: the selected index, with -1 meaning none, and the click event that
 * outside code joins through the register methods. The layout properties write the base class
 * fields, and data arrives through UpdateData.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class MailDrawerContext : FancyScrollRectContext
{
    public int SelectedIndex = -1;
    public UnityEvent<int> OnCellClicked = new UnityEvent<int>();
}

public class MailScrollView :  FancyScrollRect<MailBoxItemData, MailDrawerContext>
{
    [SerializeField] private float cellSize;
    [SerializeField] private GameObject cellPrefab;

    protected override float CellSize => cellSize;
    protected override GameObject CellPrefab => cellPrefab;
    public Scroller scroller => Scroller;
    public int DataCount => ItemsSource.Count;
    public float PaddingTop
    {
        get { return paddingHead; }
        set
        {
            // Each setter calls Relayout right away, so setting three layout values in a row lays
            // the list out three times.
            paddingHead = value;
            Relayout();
        }
    }
    public float PaddingBottom
    {
        get { return paddingTail; }
        set
        {
            paddingTail = value;
            Relayout();
        }
    }

    public float Spacing
    {
        get { return spacing; }
        set
        {
            spacing = value;
            Relayout();
        }
    }
    public float ReuseCellMarginCount
    {
        get { return reuseCellMarginCount; }
        set
        {
            reuseCellMarginCount = value;
            Relayout();
        }
    }


    public void AddRegisterOnCellClicked(UnityAction<int> callback)
    {
        Context.OnCellClicked.AddListener(callback);
    }

    public void RemoveRegisterOnCellClicked(UnityAction<int> callback)
    {
        Context.OnCellClicked.RemoveListener(callback);
    }

    public void UpdateData(IList<MailBoxItemData> items)
    {
        UpdateContents(items);
    }

    public void SelectCell(int index)
    {
        // Selecting the current index again returns early, so no refresh runs: selecting 2 twice
        // refreshes once.
        if (Context.SelectedIndex == index)
        {
            return;
        }

        Context.SelectedIndex = index;
        Refresh();
    }

    public void RefreshCells() => Refresh();
}
