/*
 * Adapts the OSA recycling scroll view to the guild member list. Datasource supplies the item
 * count and the model for each index, and Delegate receives kick requests. Each created row has
 * its kick callback routed through this view, which forwards the row index and model to Delegate.
 * Each bind or recycle asks Datasource for the model at the holder's ItemIndex, so Datasource must
 * be assigned before any refresh, insert or bind runs.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

public class GuildMemberBrowserScrollView : OSA<BaseParamsWithPrefab, GuildMemberViewsHolder>
{
    [SerializeField] private GameObject loadingObject;
    [SerializeField] private bool freezeContentEnd = false;
    [SerializeField] private bool keepVelocityOnCountChange = false;
    
    public IGuildMemberBrowserDatasource Datasource { get; set; }
    public IGuildMemberBrowserDelegate Delegate { get; set; }
    
    public void ShowLoadingObject( bool action)
    {
        loadingObject.SetActive(action);
    }
    
    public void RefreshView()
    {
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
    
    protected override GuildMemberViewsHolder CreateViewsHolder(int itemIndex)
    {
        // Instantiate a new model
        var instance = new GuildMemberViewsHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        // This is assigned once per created holder, and recycled holders keep it. The index a row
        // reports comes from the row's own Index, which is set again on each bind.
        instance.guildMemberItem.OnKickUser = OnKickUser;
        return instance;
    }

    private void OnKickUser(int index, GuildMemberModel data)
    {
        Delegate?.OnKickUser(index, data);
    }

    protected override void UpdateViewsHolder(GuildMemberViewsHolder newOrRecycled)
    {
        GuildMemberModel dataModel = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(newOrRecycled.ItemIndex, dataModel);
    }

    public GuildMemberViewsHolder GetViewAtIndex(int index)
    {
        return GetItemViewsHolderIfVisible(index);
    }
}
