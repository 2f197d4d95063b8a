/*
 * Grid scroll view for rent NFT cards that pulls its cell count and per-cell models from a
 * datasource and forwards card taps to a delegate. The count is read from the datasource on every
 * reset and refresh, so the datasource must be assigned before either runs.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using UnityEngine;
using UnityEngine.UI;

public interface IGuildRentNftBrowserDatasource
{
    int GetDataCount();
    GuildRentNftModel GetDataAt(int index);
}

public interface IGuildRentNftBrowserDelegate
{
    void OnItemSelect(int index);
}

public class GuildRentNftScrollView : GridAdapter<GridParams, GuildRentNftViewHolder>
{
    [SerializeField] private bool freezeContentEnd;
    [SerializeField] private bool keepVelocityOnCountChange;

    public IGuildRentNftBrowserDatasource Datasource { get; set; }
    
    public IGuildRentNftBrowserDelegate Delegate { get; set; }
    
    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }
    
    public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
    {
        // The cell count is re-read before the base refresh so cells added or removed since the
        // last reset are laid out.
        _CellsCount = Datasource.GetDataCount();
        base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
    }
    
    public void InsertItemsView(int index, int itemCount)
    {
        // Adapters that cannot insert at an index fall back to a full reset with the new total
        // count.
        if (InsertAtIndexSupported)
        {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
        }
        else
        {
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    protected override void OnCellViewsHolderCreated(GuildRentNftViewHolder cellVH, CellGroupViewsHolder<GuildRentNftViewHolder> cellGroup)
    {
        base.OnCellViewsHolderCreated(cellVH, cellGroup);
        // Hooked once when a cell holder is created; the index it reports comes from the item's
        // own Index, which each update overwrites.
        cellVH.viewItem.onSelect = OnItemSelect;
    }

    private void OnItemSelect(int index)
    {
        Delegate?.OnItemSelect(index);
    } 
    
    #region CellGroupViewsHolder implementation
    protected override void UpdateCellViewsHolder(GuildRentNftViewHolder viewsHolder)
    {
        // Called when a cell is bound or rebound, so a recycled cell shows the model at its
        // current ItemIndex.
        var data = Datasource.GetDataAt(viewsHolder.ItemIndex);
        viewsHolder.UpdateView(data, viewsHolder.ItemIndex);
    }
    #endregion
}
