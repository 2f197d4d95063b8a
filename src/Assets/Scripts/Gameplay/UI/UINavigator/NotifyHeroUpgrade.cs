/*
 * Drives the upgrade badge for the currently selected hero. NotifyHeroUpgrade builds a new
 * HandleNotifyHero each time it is enabled, so the badge follows whichever hero is selected at
 * that moment. It forwards enable and disable calls to that handler. HandleNotifyHero subscribes
 * to inventory updates and LevelUpHero and recomputes the badge on each. The badge shows when the
 * hero is not at both the level cap and the highest rarity and holds the materials for the next
 * step.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using TorvaRia;
using UnityEngine;

public class NotifyHeroUpgrade : MonoBehaviour
{
    [SerializeField] private GameObject goNotify;
    private HandleNotifyHero handleNotifyHero;
    private ContentManager content => ContentManager.Instance;

    public HandleNotifyHero HandleNotifyHero => handleNotifyHero;
    private void OnEnable()
    {
        var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
        handleNotifyHero = new(content.GetCharacterData(heroData.ingame_id), goNotify);
        HandleNotifyHero.OnEnable();
    }
    private void OnDisable()
    {
        // Unsubscribes the current handler before the next enable replaces it with a new one.
        handleNotifyHero.OnDisable();
    }
}
public class HandleNotifyHero
{
    private GameObject goNotify;
    private ICharacterData characterData;
    private ServiceManager service => ServiceManager.Instance;
    public ICharacterData CharacterData => characterData;
    private ICharacterSaveData SaveData => CharacterData.SavedData;
    private ILevelupService levelUpService => service.GetService<ILevelupService>();
    private IRarityService rarityService => service.GetService<IRarityService>();
    /// <summary>
    /// A fully maxed hero never shows the badge, whatever its materials.
    /// </summary>
    private bool isNotify => !IsMaxLevelUpgrade() && IsEnoughMaterial();

    public HandleNotifyHero(ICharacterData characterData, GameObject goNotify)
    {
        this.characterData = characterData;
        this.goNotify = goNotify;
    }
    public void OnEnable()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.UserInventoryItemUpdate, OnUserInventoryUpdate);
        APIEventManager.Dispatcher.RegisterListener(EventID.LevelUpHero, OnLevelUpHero);
        // Set after subscribing, so the badge reflects the state at enable time.
        goNotify.SetActive(isNotify);
    }
    public void OnDisable()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.UserInventoryItemUpdate, OnUserInventoryUpdate);
        APIEventManager.Dispatcher.RemoveListener(EventID.LevelUpHero, OnLevelUpHero);
    }
    private void OnUserInventoryUpdate(object obj)
    {
        goNotify.SetActive(isNotify);
    }
    private void OnLevelUpHero(object obj)
    {
        goNotify.SetActive(isNotify);
    }
    private bool IsEnoughMaterial()
    {
        // Example: the current rarity caps at 30. At level 12 the level 13 entry is checked, and
        // at level 30 the next rarity's entry is checked. At level 30 of the highest rarity the
        // result is false.
        var rarity = rarityService.GetRarity(SaveData.RarityID);
        if (!levelUpService.IsMaxLevel(rarity, SaveData.Level))
        {
            return IsEnoughLevelMaterial();
        }
        return !rarityService.IsMaxRarity(SaveData.RarityID) && IsEnoughUpgradeMaterial();
    }
    private bool IsEnoughLevelMaterial()
    {
        var nextLevel = SaveData.Level + 1;
        var levelUpData = levelUpService.GetLevelUp(nextLevel, characterData.CharID);
        // A missing entry for the next step counts as not enough material.
        if (levelUpData == null) return false;
        return levelUpService.IsEnoughItemsUpgrade(levelUpData);
    }
    private bool IsEnoughUpgradeMaterial()
    {
        var nextRarity = SaveData.RarityID + 1;
        var rarityUpData = rarityService.GetRarityUp(characterData.CharID, nextRarity);
        if (rarityUpData == null) return false;
        return rarityService.IsEnoughItemUpgrde(rarityUpData);
    }
    private bool IsMaxLevelUpgrade()
    {
        var isMaxRarity = rarityService.IsMaxRarity(SaveData.RarityID);
        var rarity = rarityService.GetRarity(SaveData.RarityID);
        var isMaxLevel = levelUpService.IsMaxLevel(rarity, SaveData.Level);
        return isMaxRarity && isMaxLevel;
    }
}
