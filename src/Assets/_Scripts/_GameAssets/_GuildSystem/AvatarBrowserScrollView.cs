/*
 * Fills a grid of avatar cells from a datasource and reports cell clicks to a delegate. The
 * datasource gives the cell count and a model per index. Each cell's click event is wired, when
 * the cell is created, to forward the clicked index to the delegate. Datasource must be assigned
 * before any refresh or cell update, because those calls read it without a null check.
 */
using System;
using CombatSystem.GamePlay;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;


public interface IAvatarBrowserDelegate
{
	void OnItemClicked(int index);
}

public class AvatarModel
{
	public string imageUrl;
	public bool isSelected;
	public bool isTemporarySelected;
}

public class AvatarBrowserScrollView : GridAdapter<GridParams, AvatarCellViewHolder> {
	
	
	/// <summary>
	/// Let Scroll stationary (no shifting) if the last visible grid is the last grid?
	/// </summary>
	public bool freezeContentEndEdgeOnCountChange;

	public IAvatarBrowserDatasource Datasource { get; set; }

	public IAvatarBrowserDelegate Delegate { get; set; }
	protected override void OnCellViewsHolderCreated(AvatarCellViewHolder cellVH, CellGroupViewsHolder<AvatarCellViewHolder> cellGroup)
	{
		base.OnCellViewsHolderCreated(cellVH, cellGroup);
		
		// Wired once per created holder; recycled holders keep this listener and only get new
		// data, so the listener is not added again.
		cellVH.avatarItem.onSelected.AddListener(OnCellSelected);
	}

	private void OnCellSelected(int index)
	{
		// If no delegate is set, a click does nothing.
		Delegate?.OnItemClicked(index);
	}

	protected override void UpdateCellViewsHolder(AvatarCellViewHolder viewsHolder) {
		var model = Datasource.GetDataAt(viewsHolder.ItemIndex);
		
		viewsHolder.SetData(model, viewsHolder.ItemIndex);
	}

	public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
	{
		// Sets the cell count from the datasource before the base refresh, so the grid lays out
		// the current number of items.
		_CellsCount = Datasource.GetDataCount();
		base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
	}

	public void RefreshView()
	{
		// Rebuilds all items at the current count, passing freezeContentEndEdgeOnCountChange as
		// the flag that keeps the content end edge stationary.
		ResetItems(Datasource.GetDataCount(), freezeContentEndEdgeOnCountChange);
	}
}
