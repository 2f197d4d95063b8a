/*
 * Orders equipment for the hero inventory grid: equipped items first, then higher rarity, then
 * ascending ingame_id, then higher level. EquipSortComparer sorts item views by their IsEquipped
 * flag and hands ties to SavedEquipSortComparer.CompareRarityLevel. SavedEquipSortComparer sorts
 * saved records by asking the user equip inventory whether the current character wears them. It
 * also offers a level-first order and a check for items equipped by any character.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;

public class EquipSortComparer : IComparer<HeroEquipmentItem>
{
    public int Compare(HeroEquipmentItem x, HeroEquipmentItem y)
    {
        SavedEquipSortComparer comparer = new SavedEquipSortComparer();

        // Comparing y to x puts true before false: if only x is equipped, false.CompareTo(true)
        // gives -1 and x sorts first.
        var equipCurChar = y.IsEquipped.CompareTo(x.IsEquipped);

        int result = equipCurChar == 0 ? comparer.CompareRarityLevel(x.SavedData, y.SavedData) : equipCurChar;
        return result;
    }
}

public class SavedEquipSortComparer : IComparer<EquipmentDataModel>
{
    ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    public bool IsEquipByCurChar;

    public int Compare(EquipmentDataModel x, EquipmentDataModel y)
    {
        int compareResult = CompareEquipCurChar(x, y);
        if (compareResult == 0)
        {
            return CompareRarityLevel(x, y);
        }
        return compareResult;
    }

    public int CompareEquipCurChar(EquipmentDataModel x, EquipmentDataModel y)
    {
        bool xb = equipInventory.IsEquipedCurChar(x);
        return equipInventory.IsEquipedCurChar(y).CompareTo(xb);
    }

    public int CompareEquipAnyChar(EquipmentDataModel x, EquipmentDataModel y)
    {
        // An item counts as worn if any character or the current one has it equipped.
        bool xb = equipInventory.IsEquipByAnyChar(x) || equipInventory.IsEquipedCurChar(x);
        return (equipInventory.IsEquipByAnyChar(y) || equipInventory.IsEquipedCurChar(y)).CompareTo(xb);
    }

    public int CompareRarityLevel(EquipmentDataModel x, EquipmentDataModel y)
    {
        // Rarity is descending, ingame_id ascending and level descending, so two copies of one
        // template with equal rarity are ordered by level.
        int result = y.rarity.CompareTo(x.rarity);
        if (result == 0)
        {
            int compareResult = x.ingame_id.CompareTo(y.ingame_id);

            if (compareResult == 0)
            {
                result = y.level.CompareTo(x.level);
            }
            else
            {
                result = compareResult;
            }
        }

        return result;
    }

    public int CompareLevelRarity(EquipmentDataModel x, EquipmentDataModel y)
    {
        int result = y.level.CompareTo(x.level);
        if (result == 0)
        {
            int compareResult = y.rarity.CompareTo(x.rarity);

            if (compareResult == 0)
            {
                result = x.ingame_id.CompareTo(y.ingame_id);
            }
            else
            {
                result = compareResult;
            }
        }

        return result;
    }
}
