/*
 * Wraps one recycled list entry: CollectViews finds its GuildBrowserItem on the root, and
 * UpdateViews hands it index and data.
 */
using Com.TheFallenGames.OSA.Core;

public class GuildItemViewsHolder : BaseItemViewsHolder {
    public GuildBrowserItem guildBrowserItem;

    public override void CollectViews() {
        base.CollectViews();

        guildBrowserItem = root.GetComponent<GuildBrowserItem>();
    }

    public void UpdateViews(GuildDataModel dataModel, int index) {
        guildBrowserItem.ApplyData(index, dataModel);
    }
}
