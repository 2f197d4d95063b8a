/*
 * Virtualized list of personal leaderboard rows built on OSA. The row count and each row's model
 * come from Datasource, which must be set before the first refresh. UpdateViewsHolder fills each
 * new or recycled row.
 */
using CombatSystem.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

public class WorldBossPersonalLeaderboardScrollView : OSA<BaseParamsWithPrefab, WorldBossPersonalItemViewsHolder>
{
    [SerializeField] private bool freezeContentEnd;
    [SerializeField] private bool keepVelocityOnCountChange;

    public IWorldBossPersonalLeaderBoardDatasource Datasource { get; set; }

    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// When inserting is supported, rows are inserted in place, and then the last visible row is
    /// filled with the model at index - 1, labelled with index. In that branch index must be at
    /// least 1. Otherwise the whole list is reset to the datasource count.
    /// </summary>
    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
        {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);

            WorldBossPersonalItemViewsHolder viewsHolder = GetItemViewsHolder(VisibleItemsCount - 1);
            if (viewsHolder != null)
            {
                WorldBossPersonalLeadboardDataModel dataModel = Datasource.GetDataAt(index - 1);
                Debug.Log($"special update view: {index} {dataModel.isEmptyModel}");
                viewsHolder.UpdateViews(dataModel, index);
            }
        }
        else
        {
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    protected override WorldBossPersonalItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new WorldBossPersonalItemViewsHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

        return instance;
    }

    protected override void UpdateViewsHolder(WorldBossPersonalItemViewsHolder newOrRecycled)
    {
        WorldBossPersonalLeadboardDataModel dataModel = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(dataModel, newOrRecycled.ItemIndex);
    }

    /// <summary>
    /// True only while the row at index has a view holder on screen.
    /// </summary>
    public bool CheckItemVisible(int index)
    {
        return GetItemViewsHolderIfVisible(index) != null;
    }
}
