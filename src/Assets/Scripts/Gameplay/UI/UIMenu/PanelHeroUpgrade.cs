/*
 * Shows a hero's current and next-step stats and level, shows the matching upgrade button, and
 * handles the level-up and rarity-up clicks. Open resolves the selected hero's character and stat
 * data, then Init rebuilds everything from the saved level and rarity. Stats are the character's
 * base stats with the level-up and rarity-up modifiers for a given level and rarity applied on
 * top. Below the level cap of the current rarity, the next step is one more level. At the cap it
 * is the next rarity at the same level, and once the rarity is also maxed the next column is
 * hidden. After a click passes its checks, the panel refreshes and posts LevelUpHero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using TorvaRia;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class PanelHeroUpgrade : APanel
{
    [Header("Stat info")]
    [SerializeField] private HeroUpgradeStatItem levelItem;
    [SerializeField] private List<HeroUpgradeStatItem> heroUpgradeStatItems;
    [Header("Component")]
    [SerializeField] private Button btnUpgrade;
    [SerializeField] private Button btnLevelUp;
    [SerializeField] private PartItemConsumeHero partItemUpgrade;

    private ContentManager content => ContentManager.Instance;
    private ServiceManager service => ServiceManager.Instance;
    private ILevelupService levelUpService => service.GetService<ILevelupService>();
    private IRarityService rarityService => service.GetService<IRarityService>();
    private ICharacterSaveData saveData => characterData.SavedData;
    /// <summary>
    /// Filled by SetCurrentStat and read by SetNextStat to decide which next values to highlight.
    /// </summary>
    private IStat[] curStats;
    private IStat[] nextStats;
    private ICharacterData characterData;
    private ICharacterStatsData characterStatData;

    public Button BtnLevelUp => btnLevelUp;
    private void Awake()
    {
        btnUpgrade.onClick.AddListener(UpgradeClick);
        btnLevelUp.onClick.AddListener(LevelUpClick);
    }
    private void OnDestroy()
    {
        btnUpgrade.onClick.RemoveAllListeners();
        btnLevelUp.onClick.RemoveAllListeners();
    }
    public override void Open()
    {
        base.Open();
        var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
        characterData = content.GetCharacterData(heroData.ingame_id);
        // With no content entry for the hero, the panel opens without rebuilding its rows or
        // buttons.
        if (characterData == null)
        {
            return;
        }
        characterStatData = content.GetCharacterStatData(characterData.CharID);

        Init();
    }
    private void Init()
    {
        // Must run before SetNextStat, which compares its values against curStats.
        SetCurrentStat();
        SetNextStat();
        SetLevel();
        SetButton();
        partItemUpgrade.Init();
    }
    private async void LevelUpClick()
    {
        var charID = characterData.CharID;
        var curLevel = characterData.SavedData.Level;
        // Materials are checked against the entry for the next level; for example, level 12 checks
        // the level 13 entry.
        var levelUpData = levelUpService.GetLevelUp(curLevel + 1, charID);
        var isEnoughItems = levelUpService.IsEnoughItemsUpgrade(levelUpData);
        if (!isEnoughItems)
        {
            ToastNew.Show("Insufficient Item");
            return;
        }
        if (levelUpData == null)
        {
            Debug.LogError($"UpLevel error, levelUpData not found {charID} {curLevel}");
            return;
        }

        try
        {
            this.ShowApiLoadingScreen();

            var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
            // The refresh is awaited before Init, so the rebuild reads the saved level and rarity
            // only after it completes.
            await APIManager.Data.VmMyInfo.FetchMyInfo();

            this.HideApiLoadingScreen();

            Init();
            // HandleNotifyHero listens for this event and re-evaluates the upgrade badge when it
            // fires.
            APIEventManager.Dispatcher.PostEvent(EventID.LevelUpHero);
        }
        catch (Exception ex)
        {
            // The loading screen is hidden on failure as well, so a failed fetch does not leave it
            // showing.
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }
    private async void UpgradeClick()
    {
        var charID = characterData.CharID;
        var curRarity = characterData.SavedData.RarityID;
        // A rarity upgrade needs the entry for the rarity one above the saved one.
        var rarityUpData = rarityService.GetRarityUp(charID, curRarity + 1);
        var isEnoughItems = rarityService.IsEnoughItemUpgrde(rarityUpData);
        if (!isEnoughItems)
        {
            ToastNew.Show("Insufficient Item");
            return;
        }
        if (rarityUpData == null)
        {
            Debug.LogError($"UpLevel error, levelUpData not found {charID} {curRarity}");
            return;
        }
        try
        {
            this.ShowApiLoadingScreen();

            var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
            await APIManager.Data.VmMyInfo.FetchMyInfo();

            this.HideApiLoadingScreen();

            Init();
            APIEventManager.Dispatcher.PostEvent(EventID.LevelUpHero);
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }
    private void SetCurrentStat()
    {
        curStats = characterStatData.GetBaseStats();

        // Uses the entry for the saved level itself. When no entry exists, the level part
        // contributes nothing and the base value stays.
        var levelUp = levelUpService.GetLevelUp(saveData.Level, characterData.CharID);
        if (levelUp != null)
        {
            var levelStat = levelUpService.GetLevelUpStat(levelUp);
            ApplyStatModifiers(curStats, levelStat.Modifiers);
        }

        var rarityUp = rarityService.GetRarityUp(characterData.CharID, saveData.RarityID);
        if (rarityUp != null)
        {
            var rarityStat = rarityService.GetRarityUpStat(rarityUp);
            ApplyStatModifiers(curStats, rarityStat.Modifiers);
        }

        foreach (var item in heroUpgradeStatItems)
        {
            // Each row shows the stat whose id matches its IdStat.
            var stat = curStats.First(x => x.StatData.ID == item.IdStat);
            if (stat != null)
            {
                item.SetCurStat(stat);
            }
        }
    }
    private void SetNextStat()
    {
        nextStats = characterStatData.GetBaseStats();

        var rarity = rarityService.GetRarity(saveData.RarityID);
        var isMaxLevel = IsMaxLevel(rarity);

        // Example: the current rarity caps at 30. At level 12 the preview is level 13 at the same
        // rarity; at level 30 it is level 30 at the next rarity.
        var nextLevel = isMaxLevel ? saveData.Level : saveData.Level + 1;
        var levelUp = levelUpService.GetLevelUp(nextLevel, characterData.CharID);
        if (levelUp != null)
        {
            var levelStat = levelUpService.GetLevelUpStat(levelUp);
            ApplyStatModifiers(nextStats, levelStat.Modifiers);
        }

        var nextRarity = isMaxLevel ? saveData.RarityID + 1 : saveData.RarityID;
        var rarityUp = rarityService.GetRarityUp(characterData.CharID, nextRarity);
        if (rarityUp != null)
        {
            var rarityStat = rarityService.GetRarityUpStat(rarityUp);
            ApplyStatModifiers(nextStats, rarityStat.Modifiers);
        }

        foreach (var item in heroUpgradeStatItems)
        {
            var stat = nextStats.First(x => x.StatData.ID == item.IdStat);
            if (stat != null)
            {
                var isHightLight = false;
                var curStat = curStats.First(x => x.StatData.ID == item.IdStat);
                if (curStat != null)
                {
                    // A row is highlighted only when its value changes by at least 0.001, so float
                    // rounding does not mark an unchanged stat.
                    isHightLight = Mathf.Abs(curStat.Total - stat.Total) >= .001f;
                }
                item.SetNextStat(stat, isHightLight);
            }

            // The next column is hidden only when both the level cap and the highest rarity are
            // reached.
            bool isMaxRarity = isMaxLevel && IsMaxRarity();
            item.ActiveNextStat(!isMaxRarity);
        }
    }
    private void SetLevel()
    {
        var rarity = rarityService.GetRarity(saveData.RarityID);
        bool isMaxLevel = IsMaxLevel(rarity);
        bool isMaxRarity = isMaxLevel && IsMaxRarity();

        levelItem.ActiveNextStat(!isMaxRarity);

        // Three display cases. Below the cap it shows the current and next level, such as 12 and
        // 13. At the cap with a higher rarity available, it shows the MaxLevelUnlock of the
        // current and next rarity as "Max Level" text. When fully maxed, it shows only "Max
        // Level".
        if (!isMaxLevel)
        {
            levelItem.SetCurLevel(saveData.Level);
            levelItem.SetNextLevel(saveData.Level + 1);
        }
        else if (!IsMaxRarity())
        {
            var curLevel = rarity.Data.MaxLevelUnlock;
            levelItem.SetCurLevel($"Max Level {curLevel}");

            var nextLevel = rarityService.GetRarity(saveData.RarityID + 1).Data.MaxLevelUnlock;
            levelItem.SetNextLevel($"Max Level {nextLevel}");
        }
        else
        {
            levelItem.SetCurLevel("Max Level");
        }
    }
    private void SetButton()
    {
        var rarity = rarityService.GetRarity(saveData.RarityID);
        var isMaxLevel = IsMaxLevel(rarity);

        // Below the cap only the level-up button shows, at the cap only the rarity upgrade button
        // shows, and when fully maxed neither does.
        btnLevelUp.gameObject.SetActive(!isMaxLevel);
        btnUpgrade.gameObject.SetActive(isMaxLevel && !IsMaxRarity());
    }
    private bool IsMaxLevel(IRarity rarity) => rarity.IsMaxlevel(saveData.Level);
    private bool IsMaxRarity() => rarityService.IsMaxRarity(saveData.RarityID);
    /// <summary>
    /// For each stat, scans the modifiers from the end, applies the first one whose StatID matches,
    /// removes it from the list and stops. A stat therefore gets at most one modifier per call, and
    /// the caller's list loses the applied entries. Example: [Atk+5, Hp+10, Atk+3] gives Atk the +3
    /// and Hp the +10, leaving [Atk+5].
    /// </summary>
    private void ApplyStatModifiers(IStat[] stats, List<IStatModifier> statModifiers)
    {
        foreach (var stat in stats)
        {
            for (int i = statModifiers.Count - 1; i >= 0; i--)
            {
                if (statModifiers[i].StatID == stat.StatData.ID)
                {
                    stat.ApplyStatModifier(statModifiers[i]);
                    statModifiers.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
