/*
 * Binds one recycled row of the personal monster defeat list to the ItemUIMonsterLeaderboard on
 * its root, found when views are collected. UpdateViews makes no change to the row.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.Json;
using CombatSystem.Server;
using Com.TheFallenGames.OSA.DataHelpers;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class MonsterDefeatPersonalItemViewsHolder : Com.TheFallenGames.OSA.Core.BaseItemViewsHolder
{
	public ItemUIMonsterLeaderboard recordItem;

	public override void CollectViews()
	{
		base.CollectViews();

		recordItem = root.GetComponent<ItemUIMonsterLeaderboard>();
	}

	public void UpdateViews(MonsterDefeatPersonalLeaderboardDataModel dataModel, int index)
	{
	}
}
