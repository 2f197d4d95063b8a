/*
 * Decides whether an equipment slot's notification marker should be shown. The constructor stores
 * the saved item, looks up its content data and picks one of two checks from isEmpty. OnEnable
 * runs the chosen check and toggles the marker. The empty-slot check looks at unworn items of the
 * slot's type and at level-up materials, gated by a feature unlock. The filled-slot check asks the
 * inventory whether the item has the highest rarity.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

public class HandleEquipNotify
{
    private GameObject goNotify;
    private IEquipmentData Data;
    private EquipmentDataModel CurSavedData;
    private delegate bool DelIsNotify();
    /// <summary>
    /// Set once in the constructor; isNotify returns false while it is unset.
    /// </summary>
    private DelIsNotify delNotify;
    private EquipmentType equipType;
    
    private IEquipService EquipService => ServiceManager.Instance.GetService<IEquipService>();
    private ContentManager content => ContentManager.Instance;
    private ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;

    public HandleEquipNotify(EquipmentDataModel saveData, GameObject goNotify, bool isEmpty, EquipmentType equipType = EquipmentType.Undefined)
    {
        this.goNotify = goNotify;
        CurSavedData = saveData;
        this.equipType = equipType;
        if (saveData != null)
        {
            // Data stays null when no saved item is given, and IsEmpty treats that as an empty
            // slot.
            Data = content.GetEquipmentData(saveData.ingame_id);
        }
        delNotify = isEmpty ? IsEmpty : IsHaveHighRarity;
    }

    public void OnEnable()
    {
        if (goNotify == null) return;
        // The check runs again on every enable, so the marker follows the current inventory rather
        // than its state at construction.
        goNotify.SetActive(isNotify());
    }

    public void OnDisable()
    {

    }

    public bool isNotify()
    {
        return delNotify != null && delNotify();
    }

    /// <summary>
    /// Đồ trống, chưa ai mặc
    /// </summary>
    private bool IsEmpty()
    {
        // && binds tighter than ||, so this reads ((Data == null && unworn item exists) || enough
        // material) && unlocked. For example, an empty slot with one unworn item of the type and
        // the feature unlocked gives true; enough material with the feature locked gives false.
        return (Data == null && IsHaveEquipByType() || IsEnoughMaterial()) && IsUnlockFeature();
    }

    private bool IsHaveEquipByType()
    {
        var equipForType = equipInventory.GetAllEquipByType(equipType);
        // Starts from all items of the type and subtracts each one worn by any character. For
        // example, 3 items with 2 worn leaves 1, which gives true.
        int count = equipForType.Count;
        foreach (EquipmentDataModel savedData in equipForType)
            if (equipInventory.IsEquipByAnyChar(savedData))
                count--;
        return count > 0;
    }
    
    /// <summary>
    /// Đồ đang được mặc, có rarity cao hơn hero đang mặc
    /// </summary>
    private bool IsHaveHighRarity()
    {
        if (CurSavedData == null)
        {
            return false;
        }
        return equipInventory.IsHighestRarity(CurSavedData);
    }

    /// <summary>
    /// Đồ đang được mặc, không phải max level, có đủ vật phẩm để level up
    /// </summary>
    private bool IsEnoughMaterial()
    {
        if (CurSavedData == null)
        {
            return false;
        }
        // The max-level test comes first, so the next-level lookup runs only when a next level can
        // exist.
        return !EquipService.IsMaxLevel(CurSavedData) && IsEnoughLevelMaterial();
    }

    private bool IsEnoughLevelMaterial()
    {
        int nextLevel = CurSavedData.level + 1;
        var levelUp = EquipService.GetELevelUp(CurSavedData.ingame_id, nextLevel);
        // A missing level-up record for the next level counts as not enough material.
        return levelUp != null && EquipService.IsEnoughItem(levelUp);
    }
    
    private bool IsEnoughUpgradeMaterial()
    {
        int nextRarity = CurSavedData.rarity + 1;
        var rarityUp = EquipService.GetERarityUp(CurSavedData.ingame_id, nextRarity);
        // A missing rarity-up record for the next rarity gives false.
        return rarityUp != null && EquipService.IsEnoughItem(rarityUp);
    }

    private bool IsMaxLevelUpgrade()
    {
        bool isMaxRarity = EquipService.IsMaxRarity(CurSavedData.rarity);
        return EquipService.IsMaxLevel(CurSavedData) && isMaxRarity;
    }

    private bool IsUnlockFeature()
    {
        return UserInventoryManager.Instance.UserData.IsUnlockFeature(3);
    }
}
