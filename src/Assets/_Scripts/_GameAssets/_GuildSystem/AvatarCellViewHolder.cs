/*
 * Finds the AvatarItem on the cell root after the base views are collected, and passes each bound
 * model and its index on to it.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;

public class AvatarCellViewHolder : CellViewsHolder
{
	public AvatarItem avatarItem;
	
	public override void CollectViews()
	{
		base.CollectViews();
		avatarItem = root.GetComponent<AvatarItem>();
	}

	public void SetData(AvatarModel avatarModel, int index)
	{
		avatarItem.LoadData(avatarModel, index);
	}
}
