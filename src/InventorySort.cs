/*
 * Orders inventory items by their equipment save data. Each comparison asks
 * SavedEquipSortComparer.CompareEquipAnyChar first, and only on a tie falls back to
 * CompareRarityLevel or CompareLevelRarity. InventoryRarityLevelComparer inherits the first
 * ordering unchanged.
 */
using System.Collections.Generic;

public class InventorySortComparer : IComparer<InventoryItemData>
{
    public int Compare(InventoryItemData x, InventoryItemData y)
    {
        // A new SavedEquipSortComparer is built on every Compare call, so no state carries over
        // between comparisons.
        var sortData = new SavedEquipSortComparer();
        var xEquipData = x.EquipmentSaveData;
        var yEquipData = y.EquipmentSaveData;
        var compareHero = sortData.CompareEquipAnyChar(xEquipData, yEquipData);
        // A non-zero result from the first comparison decides the order outright, and the second
        // comparison is never reached.
        if (compareHero == 0)
        {
            return sortData.CompareRarityLevel(xEquipData, yEquipData);
        }
        return compareHero;
    }
}

public class InventoryRarityLevelComparer : InventorySortComparer
{

}

public class InventoryLevelRarityComparer : IComparer<InventoryItemData>
{
    public int Compare(InventoryItemData x, InventoryItemData y)
    {
        var sortData = new SavedEquipSortComparer();
        var xEquipData = x.EquipmentSaveData;
        var yEquipData = y.EquipmentSaveData;
        var compareHero = sortData.CompareEquipAnyChar(xEquipData, yEquipData);
        if (compareHero == 0)
        {
           return sortData.CompareLevelRarity(xEquipData, yEquipData);
        }
        return compareHero;
    }
}
