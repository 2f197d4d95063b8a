/*
 * A grid of BlacksmithItemData that builds cells from the serialized template. It lets its owner
 * set the click callback that every cell reads from the shared context.
 */
using FancyScrollView;
using System;
using UnityEngine;

public class BlacksmithGridView : FancyGridView<BlacksmithItemData, BlacksmithContext>
{
    private class CellGroup : DefaultCellGroup { }
    [SerializeField] BlacksmithCell cell = default;

    protected override void SetupCellTemplate()
    {
        Setup<CellGroup>(cell);
    }

    public void SetContextClick(Action<BlacksmithCell> contextClick)
    {
        // Replaces any earlier callback, and all cells see the change.
        Context.OnCellClicked = contextClick;
    }
}
