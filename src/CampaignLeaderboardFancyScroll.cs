/*
 * Adapts the OSA recycling list for the campaign leaderboard without holding any data itself. The
 * item count and each item's data come from Datasource, and row clicks are passed out to Delegate;
 * the owning leaderboard view sets both. RefreshView rebuilds the whole list. InsertItemsView and
 * the index-shift override rebind holders whose position or content changed.
 */
using System;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;
using Com.TheFallenGames.OSA.Core;

public interface ILeaderboardCampaignBrowserScrollViewDatasource
{
    int GetDataCount();
    LeaderboardCampaignItemData GetDataAt(int index);
}
public interface LeaderboardCampaignBrowserScrollViewDelegate {
    void OnItemSelect(int index, PersonalLeaderBoardItem item);
}

public class LeaderboardCampaignBrowserScrollView : OSA<BaseParamsWithPrefab, CampaignLeaderboardItemViewHolder>
{

    [SerializeField]
    bool freezeContentEnd;

    [SerializeField]
    bool keepVelocityOnCountChange; // whether to keep this scrollView's inertia velocity 
                                    // when the count is changed (false by default)

    public ILeaderboardCampaignBrowserScrollViewDatasource Datasource { get; set; }
    public LeaderboardCampaignBrowserScrollViewDelegate Delegate { get; set; }

    /// <summary>
    /// Resets the list to the datasource's count; OSA then binds each visible position through
    /// UpdateViewsHolder.
    /// </summary>
    public void RefreshView() 
    {
        this.ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported) {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
            // set data last item, before it was empty model
            var lastItem = this.GetItemViewsHolder(VisibleItemsCount - 1);
            // Null when no holder is visible at that position, in which case nothing is rebound.
            if (lastItem != null)
            {
                var data = Datasource.GetDataAt(lastItem.ItemIndex);
                lastItem.UpdateViews(data, lastItem.ItemIndex);
            }
        } else {
            // Without insert support, the whole list is reset to the new count instead.
            this.ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    /// <summary>
    /// Every holder's item forwards its clicks through OnItemSelected to Delegate, passing the
    /// item's index.
    /// </summary>
    protected override CampaignLeaderboardItemViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new CampaignLeaderboardItemViewHolder();

        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        instance.item.onSelected = OnItemSelected;

        return instance;
    }
    private void OnItemSelected(int index, PersonalLeaderBoardItem item)
    {
        Delegate.OnItemSelect(index, item);
    }
    /// <summary>
    /// Runs for new and recycled holders alike; data is pulled by index, so GetDataAt decides the
    /// content, including the empty padding model.
    /// </summary>
    protected override void UpdateViewsHolder(CampaignLeaderboardItemViewHolder newOrRecycled)
    {
        var data = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(data, newOrRecycled.ItemIndex);
    }
    
    /// <summary>
    /// After an insert or removal moves a holder to a new index, its data is fetched again for that
    /// index.
    /// </summary>
    protected override void OnItemIndexChangedDueInsertOrRemove(CampaignLeaderboardItemViewHolder shiftedViewsHolder, int oldIndex, bool wasInsert, int removeOrInsertIndex)
    {
        base.OnItemIndexChangedDueInsertOrRemove(shiftedViewsHolder, oldIndex, wasInsert, removeOrInsertIndex);
        var data = Datasource.GetDataAt(shiftedViewsHolder.ItemIndex);
        shiftedViewsHolder.UpdateViews(data, shiftedViewsHolder.ItemIndex);
    }

    /// <summary>
    /// True only while a holder for that item index is currently visible; the leaderboard view uses
    /// this to decide the pinned row.
    /// </summary>
    public bool CheckItemVisible(int index)
    {
        var itemView = GetItemViewsHolderIfVisible(index);
        return itemView != null;
    }
}
