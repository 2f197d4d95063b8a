using Com.TheFallenGames.OSA.Core;
using UnityEngine;

public class GuildJoinRequestViewHolder : BaseItemViewsHolder
{
	public JoinRequestMemberItem item;

	// Retrieving the views from the item's root GameObject
	public override void CollectViews()
	{
		base.CollectViews();
		
		item = root.GetComponent<JoinRequestMemberItem>();
	}

	public void UpdateViews(int index, JoinRequestModel model)
	{
		item.ApplyData(index, model);
	}
}
