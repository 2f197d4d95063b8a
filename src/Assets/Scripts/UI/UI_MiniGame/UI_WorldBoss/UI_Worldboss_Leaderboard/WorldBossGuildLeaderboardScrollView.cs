/*
 * Binds world-boss guild leaderboard data to an OSA recycling scroll view. OSA calls
 * CreateViewsHolder to build rows from the prefab, and UpdateViewsHolder whenever a row receives
 * an item index. UpdateViewsHolder pulls that item from Datasource and hands it to the row's
 * WorldBossLeaderboardBrowserItem. Datasource must be set before RefreshView or any binding runs.
 */
using UnityEngine;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;

public interface IWorldBossGuildLeaderBoardDatasource
{
    WorldBossGuildLeadboardDataModel GetDataAt(int index);
    int GetDataCount();
}

public class WorldBossGuildItemViewsHolder : BaseItemViewsHolder
{
    public WorldBossLeaderboardBrowserItem recordItem;
    public override void CollectViews()
    {
        base.CollectViews();
        // The prefab root must carry a WorldBossLeaderboardBrowserItem, or recordItem stays null.
        recordItem = root.GetComponent<WorldBossLeaderboardBrowserItem>();
    }
    
    public void UpdateViews(WorldBossGuildLeadboardDataModel dataModel, int index)
    {
        recordItem.ApplyData(index, dataModel);
    }
}

public class WorldBossGuildLeaderboardScrollView : OSA<BaseParamsWithPrefab, WorldBossGuildItemViewsHolder>
{
    public IWorldBossGuildLeaderBoardDatasource Datasource{ get; set; }
    [SerializeField] private bool freezeContentEnd;
    [SerializeField] private bool keepVelocityOnCountChange;

    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// When insertion is supported, itemCount items are added at index. The holder in the last
    /// visible slot is then rebound to the item at index - 1 and labelled with index; for index 20
    /// that is GetDataAt(19). Otherwise the whole list is reset to the datasource count.
    /// </summary>
    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
        {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
            var lastViewHolder = GetItemViewsHolder(VisibleItemsCount - 1);
            if (lastViewHolder != null)
            {
                var data = Datasource.GetDataAt(index - 1);
                Debug.Log($"special update view: {index} {data.isEmptyModel}");
                lastViewHolder.UpdateViews(data, index);
                return;
            }
        }
        else
        {
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    protected override WorldBossGuildItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new WorldBossGuildItemViewsHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        return instance;
    }

    protected override void UpdateViewsHolder(WorldBossGuildItemViewsHolder newOrRecycled)
    {
        var data = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(data, newOrRecycled.ItemIndex);
    }

    /// <summary>
    /// Returns true only while the item has a views holder on screen.
    /// </summary>
    public bool CheckItemVisible(int index)
    {
        return GetItemViewsHolderIfVisible(index) != null;
    }
}
