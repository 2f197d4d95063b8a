/*
 * Drives a recycling scroll list of guild entries on top of OSA. Item count and per-index data
 * come from Datasource, and clicks on an entry are forwarded by index to Delegate. OSA calls
 * CreateViewsHolder to build an entry from the prefab and UpdateViewsHolder whenever an entry is
 * bound to an index. Entries shifted by an insert or removal are rebound too, so Datasource must
 * be set before any refresh.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

public class GuildBrowserScrollView : OSA<BaseParamsWithPrefab, GuildItemViewsHolder> {
    [SerializeField] private bool freezeContentEnd;
    [SerializeField] private bool keepVelocityOnCountChange;

    public IGuildBrowserDatasource Datasource { get; set; }
    public IGuildBrowserDelegate Delegate { get; set; }

    public void RefreshView() {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// If in-place insertion is supported, inserts and then rebinds the last visible entry with the
    /// data at index - 1. Otherwise it rebuilds the whole list from the datasource count.
    /// </summary>
    public void InsertItemsView(int index, int itemCount) {
        if (InsertAtIndexSupported) {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
            var guildItemHolder = GetItemViewsHolder(VisibleItemsCount - 1);
            if (guildItemHolder != null) {
                var dataModel = Datasource.GetDataAt(index - 1);
                Debug.Log($"special update view: {index} {dataModel.isEmptyModel}");
                guildItemHolder.UpdateViews(dataModel, index);
            }
                
        }
        else
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
    }


    protected override GuildItemViewsHolder CreateViewsHolder(int itemIndex) {
        var instance = new GuildItemViewsHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

        // Routes each new entry's selection to OnItemClicked, so Delegate receives that entry's
        // index.
        instance.guildBrowserItem.onSelect = OnItemClicked;

        return instance;
    }

    protected override void UpdateViewsHolder(GuildItemViewsHolder newOrRecycled) {
        var dataModel = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(dataModel, newOrRecycled.ItemIndex);
    }

    protected override void OnItemIndexChangedDueInsertOrRemove(
        GuildItemViewsHolder shiftedViewsHolder,
        int oldIndex, bool wasInsert, 
        int removeOrInsertIndex
    ) {
        base.OnItemIndexChangedDueInsertOrRemove(shiftedViewsHolder, oldIndex, wasInsert, removeOrInsertIndex);
        var dataModel = Datasource.GetDataAt(shiftedViewsHolder.ItemIndex);
        shiftedViewsHolder.UpdateViews(dataModel, shiftedViewsHolder.ItemIndex);
    }

    private void OnItemClicked(int index) {
        Delegate.OnItemClicked(index);
    }

    public bool CheckItemVisible(int index) {
        var item = GetItemViewsHolderIfVisible(index);
        return item != null;
    }
}
