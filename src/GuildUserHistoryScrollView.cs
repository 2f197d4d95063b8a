/*
 * Shows guild user history rows in an OSA list with animated expand and collapse.
 * OnExpandCollapseItem stores one ExpandCollapseAnimationState for one item. Each Update then
 * re-requests that item's size until the state reports done, and then flips the model's
 * isExpanded. Only one animation runs at a time: starting another resizes the pending item once
 * more and drops it.
 */
using System;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Util.Animations;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class GuildUserHistoryScrollView : OSA<CustomParams, GuildUserHistoryItemHolder>
{
	private const float EXPAND_COLLAPSE_ANIM_DURATION = 0.2f;

	#region Data Handling Helpers

	private IGuildUserHistoryBrowserDatasource _Datasource;
	public IGuildUserHistoryBrowserDatasource Datasource
	{
		get { return _Datasource; }
		set { _Datasource = value; }
	}
	
	private IGuildUserHistoryBrowserDelegate _Delegate;
	public IGuildUserHistoryBrowserDelegate Delegate
	{
		get { return _Delegate; }
		set { _Delegate = value; }
	}

	[SerializeField] private bool freezeContentEnd;
    
	[SerializeField] private bool keepVelocityOnCountChange;
	#endregion

	ExpandCollapseAnimationState expandCollapseAnimation;

	protected override void Start()
	{
		// Set before base.Start so that it is in place when OSA initialises. The per-frame size
		// requests then do not cancel user animations.
		_Params.Animation.Cancel.UserAnimations.OnSizeChanges = false;
		
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
		// Update can run before OSA has initialised, and resizing items then would fail.
		if (!IsInitialized)
			return;
		
		if (expandCollapseAnimation != null)
		{
			AdvanceExpandCollapseAnimation();
		}
	}
	
	void AdvanceExpandCollapseAnimation()
	{
		int itemIndex = expandCollapseAnimation.itemIndex;

		// Runs every frame of the animation, including the last, before the flag is flipped.
		ResizeViewsHolderIfVisible(itemIndex);

		// If the animation has completed, flip the "expand" selector
		if (expandCollapseAnimation != null && expandCollapseAnimation.IsDone)
		{
			expandCollapseAnimation = null;
			var model = Datasource.GetDataAt(itemIndex);
			model.isExpanded = !model.isExpanded;
		}
	}

	void ResizeViewsHolderIfVisible(int itemIndex)
	{
		// The size depends only on isExpanded, which does not change until the animation ends, so
		// every frame requests the same target size.
		var model = Datasource.GetDataAt(itemIndex);
		float newSize = GetModelCurrentSize(model);
		bool forceRebuild = false;
		RequestChangeItemSizeAndUpdateLayout(itemIndex, newSize, false, true, forceRebuild, false);
		
		var holder = GetItemViewsHolderIfVisible(itemIndex);
		if (holder != null)
		{
			// Writes a scaled value and then the original back. The net scale is unchanged; the
			// writes only mark the transform as changed.
			var tmpScale = holder.root.localScale;
            holder.root.localScale = tmpScale * 0.99f;
            holder.root.localScale = tmpScale;
        }
	}

	/// <summary>
	/// Returns the size being animated towards, read from the not-yet-flipped flag. A collapsed row
	/// (false) gets expandSize. After it flips to true, the next toggle gets normalSize.
	/// </summary>
	float GetModelCurrentSize(GuildUserHistoryItemModel model)
	{
		if (!model.isExpanded)
			return _Params.expandSize;
		return _Params.normalSize;
	}
	
	public void RefreshView()
	{
		ResetItems(Datasource.GetDataCount(), freezeContentEnd, false);
	}
	
	public void InsertItemsView(int index, int itemCount)
	{
		if (InsertAtIndexSupported)
			InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
		else
			ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
	}

	#region OSA implementation

	protected override GuildUserHistoryItemHolder CreateViewsHolder(int itemIndex)
	{
		var instance = new GuildUserHistoryItemHolder();
		instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
		// Assigned rather than added, so a recycled holder keeps exactly one select handler.
		instance.viewItem.onSelectAction = OnItemSelect;
        
		return instance;
	}

	private void OnItemSelect(int index)
	{
		_Delegate?.OnItemSelect(index);
	}

	void OnExpandCollapseItem(GuildUserHistoryItemHolder viewHolder)
	{
		// Abandons the running animation after one last resize. The model of that item is not
		// flipped here.
		if (expandCollapseAnimation != null)
		{
			int itemIndex = expandCollapseAnimation.itemIndex;
			ResizeViewsHolderIfVisible(itemIndex);
			expandCollapseAnimation = null;
		}

		var model = Datasource.GetDataAt(viewHolder.ItemIndex);
		// For a collapsed row this animates 0 to 1 over 0.2 s with a cubic curve; an expanded row
		// goes 1 to 0.
		var animData =
			new ExpandCollapseAnimationState(_Params.UseUnscaledTime, Com.TheFallenGames.OSA.Core.Data.Animations.AnimationFunctionType.Cubic)
			{
				initialExpandedAmount = model.isExpanded ? 1 : 0,
				targetExpandedAmount = model.isExpanded ? 0 : 1,
				duration = EXPAND_COLLAPSE_ANIM_DURATION,
				itemIndex = viewHolder.ItemIndex,
			};
		this.expandCollapseAnimation = animData;
		
		// Passes the target state, so expanding rotates the dropdown icon to 180 degrees.
		viewHolder.viewItem.AnimateCollapseExpand(!model.isExpanded);
	}

	protected override void UpdateViewsHolder(GuildUserHistoryItemHolder newOrRecycled)
	{
		var itemData = Datasource.GetDataAt(newOrRecycled.ItemIndex);

		newOrRecycled.UpdateViews(itemData, newOrRecycled.ItemIndex);
	}

	#endregion
}
