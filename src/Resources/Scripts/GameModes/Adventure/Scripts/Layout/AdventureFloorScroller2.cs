/*
 * Drives a snapping scroll list of adventure floors. UpdateData hands the list to the scroll view,
 * and clicks, jumps and scrolls turn a floor Id into a list index counted from the end of the
 * list. When the scroller settles on a new unlocked entry, the selection handler moves the
 * highlight from the previous entry's cell to the new one and raises OnChange. UpdateData must run
 * first; until then every public call returns without effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class AdventureFloorContext: FancyScrollRectContext
{
    public UnityEvent<AdventureFloorItem2> OnClick= new UnityEvent<AdventureFloorItem2>();
}

public class AdventureFloorScroller2: FancyScrollRect<AdventureFloorItemData2, AdventureFloorContext>          
{
    [SerializeField] private float cellSize;
    [SerializeField] private GameObject cellPrefab;
    
    protected override float CellSize => cellSize;
    protected override GameObject CellPrefab => cellPrefab;

    List<AdventureFloorItemData2> items;
    AdventureFloorItemData2 CurItemSelect = null;
    public Action<AdventureFloorItemData2> OnChange;

    private void Awake() {
        Scroller.OnSelectionChanged(OnSelectionChange);
        Context.OnClick.AddListener(OnItemClick);
    }

    private void OnDestroy()
    {
        Context.OnClick.RemoveAllListeners();
    }

    void OnItemClick(AdventureFloorItem2 item)
    {
        var data = item.ItemData;
        if (data != null)
        {
            // Clicking a cell only scrolls to it; selection follows when the scroller reports the
            // new index.
            ScrollTo(data.Id);
        }
    }
    private void OnSelectionChange(int id)
    {
        if (!ValidateData())
        {
            return;
        }
        
        // The argument is a list index, not a floor Id.
        var item = items[id];
        if (!item.IsUnlock)
        {
            return;
        }
        if (item != CurItemSelect) {
            if (CurItemSelect != null)
            {
                CurItemSelect.IsSelect = false;
                // Cells are reused, so the old cell is unselected only while it still displays the
                // old data.
                if (CurItemSelect.Owner.ItemData == CurItemSelect)
                {
                    CurItemSelect.Owner.SetSelect(false);
                }
            }
            item.Owner.SetSelect(true);
            OnChange?.Invoke(item);
        }
        
        CurItemSelect = item;
    }

    public void UpdateData(List<AdventureFloorItemData2> _items) {
        UpdateContents(_items);
        items = _items;
        Scroller.SnapEnabled = true;
    }

    public void Jumpto(int id)
    {
        if (!ValidateData())
        {
            return;
        }
        id = Mathf.Clamp(id, 1, items.Count);
        // Ids count from the end: with 10 items, Id 1 maps to index 9 and Id 10 maps to index 0.
        var index = items.Count - id;
        JumpTo(index, 0.5f);
        // Marks the target as current without highlighting it or raising OnChange.
        CurItemSelect = items[index];
    }

    public void ScrollTo(int id)
    {
        if (!ValidateData())
        {
            return;
        }
        // Unlike Jumpto, this does not clamp the Id.
        var index = items.Count - id;
        ScrollTo(index, 0.3f, 0.5f);
    }

    private bool ValidateData()
    {
        if (items == null)
        {
            return false;
        }

        return true;
    }
}
