/*
 * Extends the equipment tile with what an inventory grid cell needs: a click callback, its index
 * into the tray's pageData, and its item data.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

public class HeroInventoryItemCell : HeroEquipmentItem
{
    public delegate void SelectedDelegate(HeroInventoryItemCell rowCellView);

    public SelectedDelegate onClicked;
    public int dataIndex;

    private HeroInventoryItem.HeroInventoryItemData cellData;


}
