/*
 * Binds one guild boss row by finding the GuildBossViewItem on the row's root; the scroll view
 * reads viewItem to attach click callbacks.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Util;
using UnityEngine;

public class GuildBossViewHolder : BaseItemViewsHolder
{
    public GuildBossViewItem viewItem;
    public override void CollectViews()
    {
        base.CollectViews();

        viewItem = root.GetComponent<GuildBossViewItem>();

    }

    public void UpdateViews(GuildBossItemModel model, int index)
    {
        viewItem.SetData(model, index);
    }
}
