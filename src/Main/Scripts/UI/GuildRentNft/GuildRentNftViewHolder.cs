/*
 * Plain model for one rentable hero card, plus the grid cell holder that finds the card component
 * on its root and passes models to it.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;

public class GuildRentNftModel
{
    public int nftId;
    public string heroIconPath;
    public int stars;
    public string heroName;
    public long priceRentPerDay;
}

public class GuildRentNftViewHolder : CellViewsHolder
{
    public GuildRentNftViewItem viewItem;
    
    public override void CollectViews()
    {
        base.CollectViews();
        viewItem = root.GetComponent<GuildRentNftViewItem>();
    }

    public void UpdateView(GuildRentNftModel model, int index)
    {
        viewItem.SetData(model, index);
    }
}
