/*
 * Binds a pooled list row to its leaderboard item component: CollectViews fetches the component
 * from the row root once, and UpdateViews passes each model and index on to it.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using CombatSystem.Content;
using TMPro;
using UnityEngine;

public class WorldBossPersonalItemViewsHolder : BaseItemViewsHolder
{
    public WorldBossPersonalLeaderboardBrowserItem recordItem;

    public override void CollectViews()
    {
        base.CollectViews();
        recordItem = root.GetComponent<WorldBossPersonalLeaderboardBrowserItem>();
    }

    public void UpdateViews(WorldBossPersonalLeadboardDataModel dataModel, int index)
    {
        recordItem.ApplyData(index, dataModel);
    }
}
