/*
 * Shows guild boss leaderboard rows in an OSA recycling scroll list, reading each row's model by
 * index from an IGuildBossRankingBrowserDatasource. Rows have no click callbacks. A holder is
 * created once and rebound whenever it is shown for an index. Datasource has to be set before
 * RefreshView, InsertItemsView or binding runs, because they read it directly.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.Util;
using UnityEngine;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Helper.UI;

public interface IGuildBossRankingBrowserDatasource
{
    GuildBossRankingItemModel GetDataAt(int index);
    int GetDataCount();
}

public class GuildBossRankingScrollView : OSA<BaseParamsWithPrefab, GuildBossRankingItemViewHolder>
{
    public IGuildBossRankingBrowserDatasource Datasource { get; set; }

    [SerializeField] private bool freezeContentEnd = false;
    [SerializeField] private bool keepVelocityOnCountChange;

    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// Without in-place insertion support, the whole list is reset to the datasource count, so the
    /// datasource must already contain the inserted rows.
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
    protected override GuildBossRankingItemViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new GuildBossRankingItemViewHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

        return instance;
    }

    protected override void UpdateViewsHolder(GuildBossRankingItemViewHolder newOrRecycled)
    {
        var model = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateView(model);
    }

    #endregion
}
