/*
 * Row model pairing saved equipment with a selection flag that starts false.
 */
using CombatSystem.Core;
public class BlacksmithItemData
{
    public EquipmentDataModel SavedData { set; get; }
    public bool IsChoose { set; get; }

    public BlacksmithItemData(EquipmentDataModel savedData)
    {
        SavedData = savedData;
        IsChoose = false;
    }
}
