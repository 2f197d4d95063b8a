/*
 * Shows or hides a notification badge on a hero icon, depending on whether the player can act on
 * something: an empty equipment slot, a best-equipment condition, a hero that can level or rarity
 * up, or an equipped item of the selected hero that can level up. The badge is recomputed on
 * enable and whenever an inventory-update or hero-level-up event arrives. The listeners exist only
 * between OnEnable and OnDisable, so a disabled icon ignores those events. All data is read from
 * singletons and services at the moment of evaluation.
 */
using System.Collections.Generic;
using CombatSystem;
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using UnityEngine;

public class NotifyHeroIcon : MonoBehaviour
{
    [SerializeField] private GameObject goNotify;
    private ContentManager content => ContentManager.Instance;
    private ServiceManager service => ServiceManager.Instance;
    private ILevelupService levelUpService => service.GetService<ILevelupService>();
    private IRarityService rarityService => service.GetService<IRarityService>();
    private Dictionary<int, ICharacterData> characterDatas => content.Storage.CharacterDatas;

    /// <summary>
    /// Not cached: every read runs IsNotify again, and subclasses may override it.
    /// </summary>
    protected virtual bool isNotify => IsNotify();
    private ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private IEquipService EquipService => ServiceManager.Instance.GetService<IEquipService>();

    
    private void OnEnable()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.UserInventoryItemUpdate, OnUserInventoryUpdate);
        APIEventManager.Dispatcher.RegisterListener(EventID.LevelUpHero, OnLevelUpHero);
        // Events raised while the icon was disabled were missed, so the badge state is rebuilt
        // here.
        goNotify.SetActive(isNotify);
    }
    private void OnDisable()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.UserInventoryItemUpdate, OnUserInventoryUpdate);
        APIEventManager.Dispatcher.RemoveListener(EventID.LevelUpHero, OnLevelUpHero);
    }
    private void OnLevelUpHero(object obj)
    {
        goNotify.SetActive(isNotify);
    }
    private void OnUserInventoryUpdate(object obj)
    {
        goNotify.SetActive(isNotify);
    }
    private bool IsNotify()
    {
        var inventory = UserInventoryManager.Instance.UserData;
        if (IsHasItemEmpty())
        {
            return true;
        }
        if (IsHighestEquip())
        {
            return true;
        }
        // The checks short-circuit, so the hero scan runs only when both equipment checks are
        // false.
        return CanUpgradeHero() || CanUpgradeItem();
    }
    /// <summary>
    /// Returns true on the first unlocked hero with an affordable upgrade. Locked heroes and heroes
    /// at both max rarity and level cap are skipped.
    /// </summary>
    protected bool CanUpgradeHero()
    {
        var cachedHeros = APIManager.Data.VmListHero.DictCachedHero.Values;
        foreach (var heroInfoViewModel in cachedHeros)
        {
            var characterData = content.GetCharacterData(heroInfoViewModel.HeroData.ingame_id);
            var saveData = characterData.SavedData;
            if (!saveData.IsUnlock)
            {
                continue;
            }
            var rarity = rarityService.GetRarity(saveData.RarityID);
            if (!IsMaxLevelUpgrade(characterData))
            {
                if (!levelUpService.IsMaxLevel(rarity, saveData.Level))
                {
                    // A hero below its level cap is judged only on level-up materials and is never
                    // tested for rarity-up here.
                    if (!IsEnoughLevelMaterial(characterData)) continue;
                    return true;
                }
                // Reached only at the level cap. For example, a hero at level 20 with a cap of 20
                // at rarity 2, which is not max, is checked for rarity-up materials to rarity 3.
                if (!rarityService.IsMaxRarity(saveData.RarityID) && IsEnoughUpgradeMaterial(characterData))
                {
                    return true;
                }
            }
        }
        return false;
    }
    protected bool CanUpgradeItem()
    {
        // Only the selected hero's equipped items count. Each one is looked up in the inventory
        // dictionary by equipment id.
        var cachedEquipType = APIManager.Data.VmListHero.SelectedHero.HeroData.equipped;
        foreach (var equipment in cachedEquipType)
        {
            var saveData = equipInventory.dicEquipDataById[equipment.equipment.id];
            if (IsEnoughMaterial(saveData)) return true;
        }
        return false;
    }
    /// <summary>
    /// True only when the rarity is the highest and the level is at the cap for that rarity.
    /// </summary>
    private bool IsMaxLevelUpgrade(ICharacterData data)
    {
        var saveData = data.SavedData;
        var isMaxRarity = rarityService.IsMaxRarity(saveData.RarityID);
        var rarity = rarityService.GetRarity(saveData.RarityID);
        var isMaxLevel = levelUpService.IsMaxLevel(rarity, saveData.Level);
        return isMaxRarity && isMaxLevel;
    }
    private bool IsEnoughLevelMaterial(ICharacterData data)
    {
        // A null level-up entry for the next level means there is no data to upgrade to, so it
        // counts as not enough.
        var nextLevel = data.SavedData.Level + 1;
        var levelUpData = levelUpService.GetLevelUp(nextLevel, data.CharID);
        if (levelUpData == null) return false;
        return levelUpService.IsEnoughItemsUpgrade(levelUpData);
    }
    private bool IsEnoughUpgradeMaterial(ICharacterData data)
    {
        // The next rarity is taken as the current ID plus one.
        var nextRarity = data.SavedData.RarityID + 1;
        var rarityUpData = rarityService.GetRarityUp(data.CharID, nextRarity);
        if (rarityUpData == null) return false;
        return rarityService.IsEnoughItemUpgrde(rarityUpData);
    }

    private bool IsEnoughMaterial(EquipmentDataModel saveData)
    {
        // An item already at max level never raises the badge.
        if (EquipService.IsMaxLevel(saveData))
        {
            return false;
        }
        return IsEnoughLevelMaterial(saveData);
    }
    private bool IsEnoughLevelMaterial(EquipmentDataModel saveData)
    {
        // Same as the hero version: a missing entry for the next level yields false.
        var nextLevel = saveData.level + 1;
        var levelUpData = EquipService.GetELevelUp(saveData.ingame_id, nextLevel);
        if (levelUpData == null) return false;
        return EquipService.IsEnoughItem(levelUpData);
    }
    private bool IsEnoughUpgradeMaterial(EquipmentDataModel saveData)
    {
        var nextRarity = saveData.rarity + 1;
        var rarityUpData = EquipService.GetERarityUp(saveData.ingame_id, nextRarity);
        if (rarityUpData == null) return false;
        return EquipService.IsEnoughItem(rarityUpData);
    }
    private bool IsMaxLevelUpgrade(EquipmentDataModel saveData)
    {
        var isMaxRarity = EquipService.IsMaxRarity(saveData.rarity);
        var isMaxLevel = EquipService.IsMaxLevel(saveData);
        return isMaxRarity && isMaxLevel;
    }
    private bool IsHasItemEmpty()
    {
        return equipInventory.IsEmtpyEquipedItem();
    }
    private bool IsHighestEquip()
    {
        return EquipmentDataHelper.IsHighestEquip();
    }
}
