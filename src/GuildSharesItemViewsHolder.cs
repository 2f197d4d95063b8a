/*
 * Binds a share row to its GuildShareItem component. CollectViews finds the component on the row
 * root once, and each UpdateViews passes the index and data to it.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

public class GuildSharesItemViewsHolder : BaseItemViewsHolder
{
    public GuildShareItem guildBrowserItem;

    public override void CollectViews()
    {
        base.CollectViews();

        guildBrowserItem = root.GetComponent<GuildShareItem>();
    }

    public void UpdateViews(BaseParamsWithPrefab param, GuildSharesDataModel dataModel, int index)
    {
        guildBrowserItem.ApplyData(index, dataModel);
    }
}
