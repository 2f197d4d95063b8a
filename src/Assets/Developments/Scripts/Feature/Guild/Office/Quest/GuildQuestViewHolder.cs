/*
 * OSA views holder that finds the GuildQuestViewItem on its root and forwards each bind to that
 * item's SetData.
 */
using Com.TheFallenGames.OSA.Core;

public class GuildQuestViewHolder : BaseItemViewsHolder
{
    public GuildQuestViewItem questViewItem;
    
    public override void CollectViews()
    {
        base.CollectViews();
        questViewItem = root.GetComponent<GuildQuestViewItem>();
    }

    public void UpdateViews(GuildQuestItemModel model, int index)
    {
        questViewItem.SetData(model, index);
    }
}
