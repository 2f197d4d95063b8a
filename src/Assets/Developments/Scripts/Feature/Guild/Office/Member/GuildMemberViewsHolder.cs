/*
 * OSA views holder that finds the GuildMemberItem on its root in CollectViews and forwards each
 * bind to that item's SetData.
 */
using Com.TheFallenGames.OSA.Core;

public class GuildMemberViewsHolder : BaseItemViewsHolder
{
    public GuildMemberItem guildMemberItem;
    
    public override void CollectViews()
    {
        base.CollectViews();
        guildMemberItem = root.GetComponent<GuildMemberItem>();
    }

    public void UpdateViews(int index, GuildMemberModel dataModel)
    {
        guildMemberItem.SetData(dataModel, index);
    }
}
