using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;

public interface IGuildOfficeJoinRequestBrowserDatasource
{
    JoinRequestModel GetDataAt(int index);
    int GetDataCount();
}

public interface IGuildOfficeJoinRequestBrowserDelegate
{
    void OnApproveRequest(int index);
    
    void OnRejectRequest(int index);
}

public class GuildOfficeJoinRequestBrowserScrollView : OSA<BaseParamsWithPrefab, GuildJoinRequestViewHolder>
{
    [UnityEngine.SerializeField] private bool freezeContentEnd;
    [UnityEngine.SerializeField] private bool keepVelocityOnCountChange;

    public IGuildOfficeJoinRequestBrowserDatasource Datasource { get; set; }
    public IGuildOfficeJoinRequestBrowserDelegate Delegate { get; set; }

    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
            // OSA can reduce the layout re-calculation to only the range of items specified by [itemsIndex, itemsIndex + itemCount - 1], which is "almost free"
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
        else
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
    }

    // This is a good place to create ViewsHolders and initialize them using their Init method,
    // specifying the prefab and the data binding (if there is any)
    protected override GuildJoinRequestViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new GuildJoinRequestViewHolder();

        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        instance.item.onApproveClicked = OnApproveRequest;
        instance.item.onRejectClicked = OnRejectRequest;
        return instance;
    }

    private void OnApproveRequest(int index)
    {
        Delegate?.OnApproveRequest(index);
    }

    private void OnRejectRequest(int index)
    {
        Delegate?.OnRejectRequest(index);
    }

    // This is where we update an ALREADY EXISTING views holder. At this point newOrRecycled.ItemIndex is already set to
    // the new value, and we are guaranteed that the views holder root GameObject is active.
    // From here the views are updated to reflect the data at newOrRecycled.ItemIndex, taken from the datasource
    protected override void UpdateViewsHolder(GuildJoinRequestViewHolder newOrRecycled)
    {
        var model = Datasource.GetDataAt(newOrRecycled.ItemIndex);

        newOrRecycled.UpdateViews(newOrRecycled.ItemIndex, model);
    }
}
