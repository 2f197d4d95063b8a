/*
 * Connects the hero leaderboard to the OSA recycling list. The datasource supplies the item count
 * and per-index data, and the delegate receives row clicks; the owning view assigns both.
 * RefreshView resets everything, while insert handling and the index-shift override fetch data
 * again only for holders that moved or were drawn empty.
 */
using System;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;
using Com.TheFallenGames.OSA.Core;

public interface ILeaderboardHeroBrowserScrollViewDatasource
{
    int GetDataCount();
    LeaderboardHeroItemData GetDataAt(int index);
}
public interface ILeaderboardHeroBrowserScrollViewDelegate
{
    void OnItemSelect(int index, PersonalLeaderBoardItem item);
}

public class LeaderboardHeroBrowserScrollView : OSA<BaseParamsWithPrefab, HeroLeaderboardItemViewHolder>
{

	[SerializeField] bool freezeContentEnd;

	[SerializeField] bool keepVelocityOnCountChange; // whether to keep this scrollView's inertia velocity 
																										// when the count is changed (false by default)

    public ILeaderboardHeroBrowserScrollViewDatasource Datasource { get; set; }
    public ILeaderboardHeroBrowserScrollViewDelegate Delegate { get; set; }

    public void RefreshView()
    {
        // Full rebuild with the datasource's current count.
        this.ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

		public void InsertItemsView(int index, int itemCount)
		{
			if (InsertAtIndexSupported) {
				InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
				// set data last item, before it was empty model
				var lastItem = this.GetItemViewsHolder(VisibleItemsCount - 1);
				// Null when nothing is visible at that position, so no rebind happens.
				if (lastItem != null)
				{
					var data = Datasource.GetDataAt(lastItem.ItemIndex);
					lastItem.UpdateViews(data, lastItem.ItemIndex);
				}
			} else {
				// Lists without insert support fall back to a full reset.
				this.ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
		}
	}

    protected override HeroLeaderboardItemViewHolder CreateViewsHolder(int itemIndex)
	{
		var instance = new HeroLeaderboardItemViewHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        // Each row's click is forwarded, with the item's index, to Delegate.
        instance.item.onSelected = OnItemSelected;
        return instance;
    }
    private void OnItemSelected(int index, PersonalLeaderBoardItem item)
    {
        Delegate.OnItemSelect(index, item);
    }
    protected override void UpdateViewsHolder(HeroLeaderboardItemViewHolder newOrRecycled)
	{
        // Called for new and recycled holders; content comes from GetDataAt by item index.
        var data = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(data, newOrRecycled.ItemIndex);
	}
	
	protected override void OnItemIndexChangedDueInsertOrRemove(HeroLeaderboardItemViewHolder shiftedViewsHolder, int oldIndex, bool wasInsert, int removeOrInsertIndex)
	{
		// Rebinds a holder whose index shifted after an insert or removal.
		base.OnItemIndexChangedDueInsertOrRemove(shiftedViewsHolder, oldIndex, wasInsert, removeOrInsertIndex);
        var data = Datasource.GetDataAt(shiftedViewsHolder.ItemIndex);
        shiftedViewsHolder.UpdateViews(data, shiftedViewsHolder.ItemIndex);
    }

	/// <summary>
	/// True only while a holder for that index is currently visible.
	/// </summary>
	public bool CheckItemVisible(int index)
    {
        var itemView = GetItemViewsHolderIfVisible(index);
        return itemView != null;
    }
}
