/*
 * Adapts the OSA recycling scroll view to the guild quest list in the same way as the member list.
 * Datasource gives the count and the models, and Delegate receives a row's action by index. Each
 * created row's action callback is routed through this view, and each bind reads the model at the
 * holder's ItemIndex.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

public class GuildQuestScrollView : OSA<BaseParamsWithPrefab, GuildQuestViewHolder>
{
    [SerializeField] private bool freezeContentEnd = false;
    [SerializeField] private bool keepVelocityOnCountChange = false;
    
    public IGuildQuestBrowserDatasource Datasource { get; set; }
    public IGuildQuestBrowserDelegate Delegate { get; set; }
    
    public void RefreshView()
    {
        // Datasource must be set before this runs, because the count comes from it.
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
        else
            // If inserting is currently unsupported, fallback to resetting all items
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
    }
    
    protected override GuildQuestViewHolder CreateViewsHolder(int itemIndex)
    {
        // Instantiate a new model
        var instance = new GuildQuestViewHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        // Recycled holders keep this callback, and the index they report comes from the row's
        // Index set on each bind.
        instance.questViewItem.onAction = OnItemAction;
        return instance;
    }

    private void OnItemAction(int index)
    {
        Delegate?.OnQuestItemAction(index);
    }

    protected override void UpdateViewsHolder(GuildQuestViewHolder newOrRecycled)
    {
        GuildQuestItemModel dataModel = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(dataModel, newOrRecycled.ItemIndex);
    }
}

/// <summary>
/// Holds one quest's data and implements the shared quest item interface; the scroll view hands it
/// to rows to display.
/// </summary>
public class GuildQuestItemModel : IQuestItemData
{
    public int Index { get; set; }
    public QuestStatus Status { get; set; }
    public string Name { get; set; }
    public int RewardItem { get; set; }
    public int RewardItemCount { get; set; }
    public int HardPoint { get; set; }
    public int Process { get; set; }
    public bool IsClaim { get; set; }
    public string QuestID { get; set; }
    public string Type { get; set; }
}
