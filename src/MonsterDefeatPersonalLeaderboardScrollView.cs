/*
 * Drives an OSA recycling scroll list of personal monster defeat rows. It reads counts and row
 * data from DataSource whenever views are created, recycled, reset or inserted. DataSource must be
 * set before any refresh, because every one of these paths reads it.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using UnityEngine;

public class MonsterDefeatPersonalLeaderboardScrollView : Com.TheFallenGames.OSA.Core.OSA<BaseParamsWithPrefab, MonsterDefeatPersonalItemViewsHolder>
{
	[SerializeField] private bool freezeContentEnd;
	[SerializeField] private bool keppVelocityOnCountChange;

	public IMonsterDefeatPersonalLeaderboardDataSource DataSource { get; set; }

	public void RefreshView()
	{
		ResetItems(this.DataSource.GetDataCount(), this.freezeContentEnd);
	}

	public void InsertItemsView(int index, int itemCount)
	{
		// Without insert support, the whole list is reset to the source's current count instead.
		if (this.InsertAtIndexSupported)
		{
			this.InsertItems(index, itemCount, this.freezeContentEnd, this.keppVelocityOnCountChange);
			// After inserting, the holder at the last visible position is refreshed with the entry
			// just before the insert point, e.g. inserting at 10 updates it with item 9.
			var holider = GetItemViewsHolder(VisibleItemsCount - 1);
			if (holider != null)
			{
				var data = this.DataSource.GetDataAt(index - 1);
				Debug.Log($"special update view: {index}");

				holider.UpdateViews(data, index);
			}
		}
		else
		{
			this.ResetItems(this.DataSource.GetDataCount(), this.freezeContentEnd, this.keppVelocityOnCountChange);
		}
	}

	protected override MonsterDefeatPersonalItemViewsHolder CreateViewsHolder(int itemIndex)
	{
		var instance = new MonsterDefeatPersonalItemViewsHolder();
		instance.Init(this._Params.ItemPrefab, this._Params.Content, itemIndex);

		return instance;
	}

	protected override void UpdateViewsHolder(MonsterDefeatPersonalItemViewsHolder newOrRecycled)
	{
		// Both new and recycled holders are refilled from the source by their current ItemIndex.
		var data = this.DataSource.GetDataAt(newOrRecycled.ItemIndex);
		newOrRecycled.UpdateViews(data, newOrRecycled.ItemIndex);
	}

	public bool CheckItemVisible(int index)
	{
		return GetItemViewsHolderIfVisible(index) != null;
	}
}
