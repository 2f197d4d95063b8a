/*
 * Scrolling mail list built on the OSA adapter. The base class creates and recycles rows, and
 * whenever one is built, recycled or shifted, its content is pulled from Datasource by item index.
 * Row taps are forwarded to Delegate. Datasource must be set before any refresh or insert, since
 * both read from it.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.Util;
using UnityEngine;

public class MailBrowserScrollView: OSA<BaseParamsWithPrefab, MailItemViewsHolder>
{
    [SerializeField] private bool freezeContentEnd = false;
    [SerializeField] private bool keepVelocityOnCountChange = false;

    public IMailBrowserDatasource Datasource { get; set; }
    public IMailBrowserDelegate Delegate { get; set; }

    /// <summary>
    /// Rebuilds all rows to match the data source's current count.
    /// </summary>
    public void RefreshView()
    {
        ResetItems(Datasource.GetDataCount(), freezeContentEnd);
    }

    /// <summary>
    /// Inserts rows when the adapter supports it, then rebinds the last visible row. Otherwise it
    /// falls back to a full reset to the data source's count.
    /// </summary>
    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
        {
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);

            var holder = GetItemViewsHolder(VisibleItemsCount - 1);
            if (holder != null)
            {
                var model = Datasource.GetDataAt(holder.ItemIndex);
                holder.UpdateViews(model, holder.ItemIndex);
            }
        }
        else
        {
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
        }
    }

    protected override MailItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        var inst = new MailItemViewsHolder();
        inst.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        // Taps on the row report its index through OnItemClicked.
        inst.item.onSelect = OnItemClicked;

        return inst;
    }

    private void OnItemClicked(int index)
    {
        Delegate?.OnMailClicked(index);
    }

    protected override void UpdateViewsHolder(MailItemViewsHolder newOrRecycled)
    {
        var model = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateViews(model, newOrRecycled.ItemIndex);
    }

    /// <summary>
    /// Rows moved by an insert or removal now stand for a different item, so they are rebound to
    /// the item at their new index.
    /// </summary>
    protected override void OnItemIndexChangedDueInsertOrRemove(MailItemViewsHolder shiftedViewsHolder, int oldIndex, bool wasInsert, int removeOrInsertIndex)
    {
        base.OnItemIndexChangedDueInsertOrRemove(shiftedViewsHolder, oldIndex, wasInsert, removeOrInsertIndex);

        var model = Datasource.GetDataAt(shiftedViewsHolder.ItemIndex);
        shiftedViewsHolder.UpdateViews(model, shiftedViewsHolder.ItemIndex);
    }
}

public class MailItemViewsHolder : BaseItemViewsHolder
{
    public MailDrawerItem item;
    public override void CollectViews()
    {
        base.CollectViews();
        // The row prefab's root must carry a MailDrawerItem.
        item = root.GetComponent<MailDrawerItem>();

    }

    public void UpdateViews(MailBoxItemData model, int index)
    {
        item.ApplyData(model, index);
    }
}
