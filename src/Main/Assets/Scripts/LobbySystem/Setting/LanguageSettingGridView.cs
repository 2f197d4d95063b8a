/*
 * Wraps a FancyScrollView grid of language entries. The property setters write the base class's
 * layout fields and call Relayout so changes show at once. The selected index and click listeners
 * live on the shared context, which cells are built against.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class LanguageSettingGridView : FancyGridView<LanguageItem, LanguageSettingContext>
{
    [SerializeField]
    private LanguageCell cellPrefab;
    
    public float PaddingTop
    {
        get => paddingHead;
        set
        {
            paddingHead = value;
            // Relayout is called so the new value is applied to the cells immediately.
            Relayout();
        }
    }
    
    public float PaddingBottom
    {
        get => paddingTail;
        set
        {
            paddingTail = value;
            Relayout();
        }
    }

    public float SpacingY
    {
        get => spacing;
        set
        {
            spacing = value;
            Relayout();
        }
    }

    public float SpacingX
    {
        get => startAxisSpacing;
        set
        {
            startAxisSpacing = value;
            Relayout();
        }
    }
    
    public void UpdateData(IList<LanguageItem> items, int selectedIndex = -1)
    {
        // Selection is written before UpdateContents so cells built from the new items already see
        // it; the default -1 matches no item index.
        Context.SelectedIndex = selectedIndex;
        UpdateContents(items);
    }

    public void SelectCell(int index)
    {
        // Selecting the current index again returns early and skips a redundant Refresh.
        if (Context.SelectedIndex == index)
        {
            return;
        }

        Context.SelectedIndex = index;
        Refresh();
    }
    
    public void RefreshCells()
    {
        Refresh();
    }

    protected override void SetupCellTemplate()
    {
        Setup<CellGroup>(cellPrefab);
    }

    private class CellGroup : DefaultCellGroup
    {
    }

    public void RegisterCellClickListener(UnityAction<int> callback)
    {
        Context.OnCellClicked.AddListener(callback);
    }

    public void RemoveCellClickListener(UnityAction<int> callback)
    {
        Context.OnCellClicked.RemoveListener(callback);
    }
}
