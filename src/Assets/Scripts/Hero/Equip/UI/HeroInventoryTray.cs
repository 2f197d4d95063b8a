/*
 * Lists equipment in a grid on an EnhancedScroller, where each scroller cell is a row of
 * numberOfCellPerRow items. LoadData wraps the incoming equipment in item data, asks DataSource
 * which items are equipped, sorts equipped items first and reloads the scroller. SetEquippedItem
 * and CellViewSelected then change that shared pageData list. Each row view gets the list and its
 * start index, and selection changes are reported through onItemSelected.
 */
using CombatSystem.Core;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public interface IHeroInventoryTrayDataSource
{
    bool IsItemEquipped(int itemID);
}
public class HeroInventoryTray : MonoBehaviour, IEnhancedScrollerDelegate
{

    [SerializeField] private HeroInventoryItem inventoryItemPrefab;
    [SerializeField] private EnhancedScroller inventoryItemScroller;
    [SerializeField] private float cellSize = 150;
    [SerializeField] private int numberOfCellPerRow = 3;
    [SerializeField] private int numberOfItemPerPage;

    /// <summary>
    /// hero equipment item selected
    /// </summary>
    public UnityEvent<HeroInventoryItemCell> onItemSelected;

    /// <summary>
    /// load data for inventory item
    /// </summary>
    [SerializeField] private List<HeroInventoryItem.HeroInventoryItemData> pageData = new List<HeroInventoryItem.HeroInventoryItemData>();

    /// <summary>
    /// Provide Equipped Data for datasource based on id
    /// </summary>
    public IHeroInventoryTrayDataSource DataSource { get; set; }

    /// <summary>
    /// Registers as the scroller's delegate so the scroller asks this tray for row count, row size
    /// and row views; OnDestroy removes both hooks.
    /// </summary>
    private void Awake()
    {
        inventoryItemScroller.Delegate = this;

        inventoryItemScroller.scrollerScrolled = OnScrollerScrolled;
    }

    private void OnDestroy()
    {
        inventoryItemScroller.Delegate = null;

        inventoryItemScroller.scrollerScrolled = null;
    }

    public void Clear()
    {
        pageData.Clear();
    }

    /// <summary>
    /// Appends to pageData without clearing it, so call Clear first to avoid duplicates. Null
    /// entries are skipped, and a missing DataSource marks every item unequipped.
    /// </summary>
    public void LoadData(IEquipmentData[] equipmentDatas)
    {
        foreach (IEquipmentData data in equipmentDatas)
        {
            if (data != null)
            {
                pageData.Add(new HeroInventoryItem.HeroInventoryItemData(data, data.EquipmentType, DataSource?.IsItemEquipped(data.ID) ?? false, false));
            }
        }
       
        SortPageData(pageData);

        inventoryItemScroller.ReloadData(0);
    }

    private void SortPageData(List<HeroInventoryItem.HeroInventoryItemData> pageData)
    {
        // Equipped entries sort first, ordered by ID. Two unequipped entries compare equal, and
        // List.Sort is not stable, so their relative order can change after each sort.
        pageData.Sort((HeroInventoryItem.HeroInventoryItemData a, HeroInventoryItem.HeroInventoryItemData b) =>
        {
            if (a.IsEquipped == true && b.IsEquipped == false)
                return -1;
            else if (a.IsEquipped == false && b.IsEquipped == true)
                return 1;
            else if (a.IsEquipped == true && b.IsEquipped == true)
                return a.data.ID.CompareTo(b.data.ID);
            return 0;

        });
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        HeroInventoryItem cellView = scroller.GetCellView(inventoryItemPrefab) as HeroInventoryItem;

        // dataIndex counts rows, so with 3 cells per row, row 2 starts at item 6.
        int dataStartIndex = dataIndex * numberOfCellPerRow;

        cellView.SetData(ref pageData, dataStartIndex, CellViewSelected);

        return cellView;
    }

    public void ClearSelectedCell()
    {
        for (int i = 0; i < pageData.Count; i++)
        {
            pageData[i].IsSelected = false;
        }
    }

    /// <summary>
    /// Only the first entry with a matching ID changes. The list is then re-sorted so the item
    /// moves into or out of the equipped group before the reload.
    /// </summary>
    public void SetEquippedItem(int itemID, bool action)
    {
        for (int i = 0; i < pageData.Count; i++)
        {
            if (pageData[i].data.ID == itemID)
            {
                pageData[i].IsEquipped = action;
                break;
            }
        }

        SortPageData(pageData);

        inventoryItemScroller.ReloadData();
    }

    /// <summary>
    /// Clicking the selected index clears it, and clicking another index selects only that one;
    /// rowCellView.dataIndex must be an index into pageData.
    /// </summary>
    private void CellViewSelected(HeroInventoryItemCell rowCellView)
    {
        if (rowCellView == null)
            return;

        int index = rowCellView.dataIndex;

        for (int i = 0; i < pageData.Count; i++)
        {
            if (i == index)
                pageData[i].IsSelected = !pageData[i].IsSelected;
            else
                pageData[i].IsSelected = false;
        }

        onItemSelected?.Invoke(rowCellView);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellSize;
    }

    /// <summary>
    /// Number of rows, rounded up: 7 items at 3 per row gives 3 rows.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return Mathf.CeilToInt(pageData.Count / (float)numberOfCellPerRow);
    }

    private void OnScrollerScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition)
    {
    }
}
