using UnityEngine;
using Com.TheFallenGames.OSA.Core;

/// <summary>
/// This class is used to store the references to the views created from the prefab; Basically, an optimized way to store references to the controls attached,
/// thus avoiding constant calls to gameObject.find() or getcomponents() which are expensive;
/// </summary>
public class CampaignLeaderboardItemViewHolder : BaseItemViewsHolder
{
    public PersonalLeaderBoardCampaignItem item;

    public override void CollectViews()
    {
        base.CollectViews();
        // The item is looked up once here and reused on every rebind in UpdateViews.
        item = root.GetComponent<PersonalLeaderBoardCampaignItem>();
    }

    public void UpdateViews(LeaderboardCampaignItemData model, int index)
    {
        item.ApplyData(index, model);
    }
}
