/*
 * Builds a strip of toggle tabs, one for each section the shop would show, and reports which tab
 * is turned on. SetData applies the same filters as the shop: the section is listed, its template
 * is among the shown keys, and it has at least one item. Tab indices therefore line up with the
 * section controller's. SetSelect(0, true) is called after the tabs are built to select the first
 * tab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShopTabSelection : MonoBehaviour
{
	[SerializeField] private TabSectionItem selectionItemPrefab;
	[SerializeField] private Transform itemHolder;
	[SerializeField] private ToggleGroup toggleGroup;

	public UnityEvent<int> onValueChanged = new UnityEvent<int>();

	private List<TabSectionItem> sectionItems = new List<TabSectionItem>();

	/// <summary>
	/// Turns on only the tab at index. Passing an out-of-range index turns every tab off.
	/// </summary>
	public void SetSelect(int index, bool silent)
	{
		for (var i = 0; i < sectionItems.Count; i++)
		{
			sectionItems[i].Active(i == index, silent);
		}
	}

	public void SetData(IEnumerable<ISectionData> sectionDatas,
		Dictionary<string, AShopSection> showedDatas,
		IEnumerable<IShopItemData> shopItems)
	{
		Clear();

		foreach (var section in sectionDatas)
		{
			if (section.ListInShop == false)
			{
				continue;
			}

			// A null showedDatas skips the template check, so only listing and items filter the
			// tabs.
			if (showedDatas != null && showedDatas.ContainsKey(section.TemplateCode) == false)
			{
				continue;
			}

			if (shopItems.FirstOrDefault(x => x.SectionId == section.Id) == null)
			{
				continue;
			}

			var item = Instantiate(selectionItemPrefab, itemHolder);
			item.SetData(section.Name, toggleGroup);
			item.Toggle.onValueChanged.AddListener(OnToggleChanged);
			sectionItems.Add(item);
		}

		SetSelect(0, true);
	}

	/// <summary>
	/// Listeners are removed before each tab is destroyed, so a dying toggle cannot raise
	/// onValueChanged.
	/// </summary>
	private void Clear()
	{
		var originSectionList = new List<TabSectionItem>(sectionItems);
		sectionItems.Clear();
		foreach (var item in originSectionList)
		{
			item.Toggle.onValueChanged.RemoveListener(OnToggleChanged);
			Destroy(item.gameObject);
		}
		originSectionList.Clear();
	}

	/// <summary>
	/// Toggle groups also send false to the tab being turned off, so those events are skipped and
	/// only the newly on tab's index is reported.
	/// </summary>
	private void OnToggleChanged(bool value)
	{
		if (!value) return;

		for (var i = 0; i < sectionItems.Count; i++)
		{
			if (sectionItems[i].Toggle.isOn)
			{
				onValueChanged?.Invoke(i);
			}
		}

	}
}
