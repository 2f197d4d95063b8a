/*
 * Binds a pooled world boss row to its view item component, fetched from the row root in
 * CollectViews, and passes the model and index to it in UpdateViews.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;

public class WorldBossViewHolder : BaseItemViewsHolder
{
    public WorldBossViewItem viewItem;

    public override void CollectViews()
    {
        base.CollectViews();
        viewItem = root.GetComponent<WorldBossViewItem>();
    }

    public void UpdateViews(WorldBossItemModel model, int index)
    {
        viewItem.SetData(model, index);
    }
}
