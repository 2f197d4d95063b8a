/*
 * Drives a recycled OSA scroll list of guild share rows. Row count and row data come from
 * Datasource, and buy and sell clicks from each row go to Delegate with the row's index.
 * RefreshView rebuilds the whole list. InsertItemsView adds rows in place where OSA allows it.
 * Datasource must be assigned before either call, and before any row becomes visible.
 */
using System;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

public class GuildShareBrowserScrollView :
    OSA<BaseParamsWithPrefab, GuildSharesItemViewsHolder>
{
    private IGuildSharesBrowserDatasource _Datasource;
    public IGuildSharesBrowserDatasource Datasource
    {
        get { return _Datasource; }
        set { _Datasource = value; }
    }

    private IGuildSharesBrowserDelegate _Delegate;
    public IGuildSharesBrowserDelegate Delegate
    {
        get { return _Delegate; }
        set { _Delegate = value; }
    }

    [SerializeField] private GameObject loadingObject;
    [SerializeField] private bool freezeContentEnd;
    [SerializeField] private bool keepVelocityOnCountChange;

    public void RefreshView()
    {
        // Velocity is never kept on a full refresh, unlike InsertItemsView, which follows
        // keepVelocityOnCountChange.
        ResetItems(Datasource.GetDataCount(), freezeContentEnd, false);
    }

    public void ShowLoadingObject(bool action)
    	 {
    	     loadingObject.SetActive(action);
    	 }

    public void InsertItemsView(int index, int itemCount)
    {
        // When in-place insertion is unsupported, the list is rebuilt from the datasource's
        // current count. The index and itemCount arguments are then ignored.
        if (InsertAtIndexSupported)
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
        else
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
    }

    #region OSA implementation

    protected override GuildSharesItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new GuildSharesItemViewsHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        // Listeners are added only when a holder is created. Recycled holders keep them, so
        // UpdateViewsHolder must not add them again.
        instance.guildBrowserItem.onBuyClicked.AddListener(OnBuyClicked);
        instance.guildBrowserItem.onSellClicked.AddListener(OnSellClicked);
        return instance;
    }

    private void OnBuyClicked(int index)
    {
        _Delegate?.OnItemBuySharesClicked(index);
    }
    private void OnSellClicked(int index)
    {
        _Delegate?.OnItemSellSharesClicked(index);
    }

    protected override void UpdateViewsHolder(GuildSharesItemViewsHolder newOrRecycled)
    {
        var data = Datasource.GetDataAt(newOrRecycled.ItemIndex);

        newOrRecycled.UpdateViews(_Params, data, newOrRecycled.ItemIndex);
    }

    #endregion
}
