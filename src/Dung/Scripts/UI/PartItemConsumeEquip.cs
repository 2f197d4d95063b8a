/*
 * Shows what it costs to take a saved equipment item to its next level. Once SetSavedData has
 * supplied the item, Init looks up the level-up entry for level + 1 through the equipment service
 * and passes it to SetUpgradebleItem; at max level the part is hidden instead.
 */
using Haint.Core;
using UnityEngine;

public class PartItemConsumeEquip : BasePartItemConsume
{
    private CombatSystem.Core.IEquipService equipService => CombatSystem.Core.ServiceManager.Instance.GetService<CombatSystem.Core.IEquipService>();
    private bool IsMaxLevel => equipService.IsMaxLevel(SavedData);
    private EquipmentDataModel SavedData;

    public void SetSavedData(EquipmentDataModel savedData)
    {
        SavedData = savedData;
    }

    public override void Init()
    {
        // Without saved data Init does nothing, and the part keeps its current visibility.
        if (SavedData == null) return;

        txtHighestLevel.gameObject.SetActive(false);
        gameObject.SetActive(true);

        if (!IsMaxLevel)
        {
            CombatSystem.Core.IEquipLevelUp levelUp = equipService.GetELevelUp(SavedData.ingame_id, SavedData.level + 1);
            SetUpgradebleItem(levelUp);
        }
        else gameObject.SetActive(false);
    }
}
