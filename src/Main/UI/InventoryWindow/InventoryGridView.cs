/*
 * A FancyScrollView grid of InventoryItemData cells built from the cell template. The selection
 * index and the selected data live in the shared InventoryContext.
 */
using FancyScrollView;
using UnityEngine;
using System;

public class InventoryGridView : FancyGridView<InventoryItemData, InventoryContext>
{

    [SerializeField] private InventoryCell cell;
    class CellGroup : DefaultCellGroup { }

    protected override void SetupCellTemplate()
    {
        Setup<CellGroup>(cell);
    }

    public void SetContextClick(Action<InventoryCell> contextClick)
    {
        Context.OnCellClicked = contextClick;
    }

    /// <summary>
    /// Refreshes only when the index changes, so a repeat selection of the same cell skips the
    /// redraw.
    /// </summary>
    public void UpdateSelection(int index)
    {
        if (Context.SelectedIndex == index)
        {
            return;
        }

        Context.SelectedIndex = index;
        Refresh();
    }

    /// <summary>
    /// Clears only SelectedData; SelectedIndex keeps its value.
    /// </summary>
    public void ResetDataSelected()
    {
        Context.SelectedData = null;
    }
}
