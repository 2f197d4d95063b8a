/*
 * Feeds floor data into the AdventureDetailScrollView and relays cell clicks. A click raises
 * onItemClicked and then scrolls that cell to the middle over 0.3 seconds with linear easing.
 * SelectCellIndex does nothing while the view holds no data.
 */
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;

public class AdventureLayout1FloorScroller : MonoBehaviour
{
	[SerializeField] private AdventureDetailScrollView scrollView;

	private AdventureDetailFloorItem1.Data[] itemData;

	public UnityEvent<int>   onItemClicked = new();
	public UnityEvent<float> onValueChanged = new();
	public AdventureDetailScrollView ScrollView => scrollView;

	private void Awake()
	{
		scrollView.OnCellClicked(OnCellClickCallback);
	}

	public void SetReusePrefabCount(int number)
	{
		scrollView.ReuseCellMarginCount = number;
	}

	public void SetData(IEnumerable<AdventureDetailFloorItem1.Data> data)
	{
		// Copied into an array once, so the source is enumerated only once and the view receives
		// an IList.
		itemData = data.ToArray();
		scrollView.UpdateData(itemData);
	}

	public void SelectCellIndex(int cellIndex, float duration = 0.3f, EasingCore.Ease easing = EasingCore.Ease.Linear)
	{
		if (scrollView.DataCount == 0)
		{
			return;
		}

		scrollView.ScrollTo(cellIndex, duration, easing);
	}

	private void OnCellClickCallback(int index)
	{
		onItemClicked?.Invoke(index);
		SelectCellIndex(index);
	}
}
