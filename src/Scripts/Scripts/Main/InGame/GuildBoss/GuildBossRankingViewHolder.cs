/*
 * Binds one leaderboard row: it finds the GuildBossRankingItem component on the row's root when
 * views are collected, then passes each model to it.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Util;
using UnityEngine;

public class GuildBossRankingItemViewHolder : BaseItemViewsHolder
{
    GuildBossRankingItem viewItem;
    public override void CollectViews()
    {
        base.CollectViews();

        viewItem = root.GetComponent<GuildBossRankingItem>();

    }
    
    public void UpdateView(GuildBossRankingItemModel model)
    {
        viewItem.SetData(model);
    }
}
