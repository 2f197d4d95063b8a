/*
 * Defines the history row model and its views holder. The holder finds GuildUserHistoryViewItem on
 * its root once, then forwards the model and index on each update.
 */
using System;
using Com.TheFallenGames.OSA.Core;
using Mirai;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public class GuildUserHistoryItemModel
{
	public string historyAction;
	public TransactionHistoryModel historyModel;
	public HistoryStatus historyStatus;
	public string guildAvatar;
	public string guildName;
	public int guildLevel;
	public DateTime historyDate;
	/// <summary>
	/// Flipped by the scroll view only once an expand or collapse animation finishes, so during the
	/// animation it still holds the previous state.
	/// </summary>
	public bool isExpanded;
	public long quantity;
}

public class GuildUserHistoryItemHolder : BaseItemViewsHolder
{
	public GuildUserHistoryViewItem viewItem;

	public override void CollectViews()
	{
		base.CollectViews();

		viewItem = root.GetComponent<GuildUserHistoryViewItem>();
	}

	public void UpdateViews(GuildUserHistoryItemModel model, int index)
	{
		viewItem.SetData(model, index);
	}
}
