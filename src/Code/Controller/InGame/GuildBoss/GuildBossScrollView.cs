/*
 * Shows guild boss entries in an OSA recycling scroll list. Each row's model is pulled by index
 * from an IGuildBossBrowserDatasource, and row clicks are passed up to an
 * IGuildBossBrowserDelegate. Datasource must be set before RefreshView, InsertItemsView or any row
 * binding runs, because those read it without a null check. Delegate may stay null, in which case
 * clicks are dropped.
 */
using System;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.Util;
using UnityEngine;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Helper.UI;

public interface IGuildBossBrowserDatasource
{
    GuildBossItemModel GetDataAt(int index);
    int GetDataCount();
}

public class GuildBossScrollView : OSA<BaseParamsWithPrefab, GuildBossViewHolder>
{
    public IGuildBossBrowserDatasource Datasource { get; set; }
    public IGuildBossBrowserDelegate Delegate { get; set; }

    [SerializeField] private bool freezeContentEnd = false;
    [SerializeField] private bool keepVelocityOnCountChange;

    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// When the adapter can't insert in place, this falls back to a full reset to the datasource's
    /// current count, so the datasource must already hold the new items.
    /// </summary>
    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
        { 
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange); 
        }
        else {
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    #region OSA implementation
    /// <summary>
    /// Holders created here are reused for other indices, so the click hooks are set once per
    /// holder and only the data changes in UpdateViewsHolder.
    /// </summary>
    protected override GuildBossViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new GuildBossViewHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

        instance.viewItem.onPlayClicked = OnItemPlayClicked;
        instance.viewItem.onLeaderBoardClicked = OnItemViewLeaderboardClicked;
        instance.viewItem.onSelect = OnItemSelected;
        instance.viewItem.onItemRefresh = OnItemRefresh;
        return instance;
    }
    
    private void OnItemRefresh(int index)
    {
        Delegate?.OnItemRefresh(index);
    }

    private void OnItemSelected(int index)
    {
        Delegate?.OnSelect(index);
    }

    private void OnItemPlayClicked(int index)
    {
        Delegate?.OnPlayAsync(index);
    }

    private void OnItemViewLeaderboardClicked(int index)
    {
        Delegate?.OnViewLeaderboard(index);
    }
    
    /// <summary>
    /// This is called for new and recycled holders alike, so the model is read fresh from the
    /// datasource at the holder's current index.
    /// </summary>
    protected override void UpdateViewsHolder(GuildBossViewHolder newOrRecycled)
    {
        var model = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(model, newOrRecycled.ItemIndex);
    }
    
    // This is a handy way to refresh a single item's content, fix interactable behavior, or any other stuff you might need in order to update the GUI.
    public void RefreshItemDataAt(int index)
    {
        // Rows that are off screen are skipped; they read fresh data through UpdateViewsHolder
        // when they scroll into view.
        GuildBossViewHolder vh = GetItemViewsHolderIfVisible(index);
        if (vh == null)
            return;

        var model = Datasource.GetDataAt(index);
        vh.UpdateViews(model, index);
    }
    #endregion
}
