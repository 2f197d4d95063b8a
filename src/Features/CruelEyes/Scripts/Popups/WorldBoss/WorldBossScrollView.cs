/*
 * Virtualized list of world bosses built on OSA. Rows read their models from Datasource, and each
 * row's play, leaderboard, select and refresh events go to Delegate with the row index. The
 * handlers are wired once, when a views holder is created, so recycled rows keep them and only
 * their data changes.
 */
using System;
using CombatSystem.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

public class WorldBossScrollView : OSA<BaseParamsWithPrefab, WorldBossViewHolder>
{
    [SerializeField] private bool freezeContentEnd;
    [SerializeField] private bool keepVelocityOnCountChange;

    public IWorldBossBrowserDatasource Datasource { get; set; }
    public IWorldBossBrowserDelegate Delegate { get; set; }

    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// Falls back to a full reset to the datasource count when the adapter cannot insert at an
    /// index.
    /// </summary>
    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
        {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
        }
        else
        {
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    protected override WorldBossViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new WorldBossViewHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

        instance.viewItem.onPlay = OnItemPlayClicked;
        instance.viewItem.onViewLeaderboard = OnItemViewLeaderboardClicked;
        instance.viewItem.onSelect = OnItemSelected;
        instance.viewItem.onItemRefresh = OnItemRefresh;

        return instance;
    }

    private void OnItemRefresh(int index)
    {
        // When Delegate is unset, these row events are dropped.
        Delegate?.OnItemRefresh(index);
    }

    private void OnItemSelected(int index)
    {
        Delegate?.OnSelect(index);
    }

    void OnItemPlayClicked(int index)
    {
        Delegate?.OnPlayAsync(index);
    }

    void OnItemViewLeaderboardClicked(int index)
    {
        Delegate?.OnOpenLeaderboard(index);
    }

    protected override void UpdateViewsHolder(WorldBossViewHolder newOrRecycled)
    {
        WorldBossItemModel dataModel = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(dataModel, newOrRecycled.ItemIndex);
    }

    /// <summary>
    /// Refills a single row only while it is visible; rows off screen pick up new data the next
    /// time UpdateViewsHolder binds them.
    /// </summary>
    public void RefreshItemDataAt(int index)
    {
        WorldBossViewHolder viewsHolder = GetItemViewsHolderIfVisible(index);
        if (viewsHolder == null)
        {
            return;
        }

        WorldBossItemModel dataModel = Datasource.GetDataAt(index);
        viewsHolder.UpdateViews(dataModel, index);
    }
}
