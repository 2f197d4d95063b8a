/*
 * One grid slot: an equipment entry, a game item, or an empty padding slot, each with a chosen
 * flag.
 */
using CombatSystem.Core;

public class InventoryItemData
{
    public EquipmentDataModel EquipmentSaveData { get; set; }
    public SavedInventoryItem GameItemSaveData { get; set; }
    public bool IsChoose { get; set; }

    public InventoryItemData(EquipmentDataModel equipSaveData)
    {
        this.EquipmentSaveData = equipSaveData;
        // Equipment slots get a placeholder game item with id -1 and count 0 rather than null.
        this.GameItemSaveData = new SavedInventoryItem(-1, (uint)0);
        IsChoose = false;
    }
    public InventoryItemData(SavedInventoryItem gameItemSaveData)
    {
        this.GameItemSaveData = gameItemSaveData;
        this.EquipmentSaveData = null;
        IsChoose = false;
    }

    /// <summary>
    /// A padding slot has no equipment and the same -1 placeholder game item.
    /// </summary>
    public InventoryItemData()
    {
        this.GameItemSaveData = new SavedInventoryItem(-1, (uint)0);
        this.EquipmentSaveData = null;
        IsChoose = false;
    }
}
