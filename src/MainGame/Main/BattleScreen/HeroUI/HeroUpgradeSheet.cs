/*
 * Compares a hero's current stats with its stats after the next upgrade, and performs that
 * upgrade. Init recomputes everything from the hero view model: current stats are the base stats
 * plus the modifiers of the current level and current rarity. Next stats use the next level or,
 * once the level cap for the rarity is reached, the same level with the next rarity. The level-up
 * button shows below the cap, and the rarity button shows at the cap unless rarity is already
 * maxed. Both clicks check items, post to the server, refetch player info, rebind to the cached
 * view model and post LevelUpHero.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Lean.Gui;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroUpgradeSheet : BasePanel
{
    [Header("Stat info")]

    [SerializeField] private HeroUpgradeStatItem levelItem;
    [SerializeField] private List<HeroUpgradeStatItem> heroUpgradeStatItems;

    [SerializeField] private PartItemConsumeHero partItemUpgrade;

    [SerializeField] private LeanButton btnUpgrade;
    [SerializeField] private LeanButton btnLevelUp;

    IStat[] curStats;
    IStat[] nextStats;

    HeroInfoViewModel _vmHeroInfo;

    /// <summary>
    /// Services are fetched from ServiceManager on every access.
    /// </summary>
    private ILevelupService levelUpService => ServiceManager.Instance.GetService<ILevelupService>();
    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();

    protected override void AddListener()
    {
        // Clearing before adding keeps one handler per button if AddListener runs again.
        btnUpgrade.OnClick.RemoveAllListeners();
        btnLevelUp.OnClick.RemoveAllListeners();

        btnLevelUp.OnClick.AddListener(OnClickLevelUp);
        btnUpgrade.OnClick.AddListener(OnClickUpgrade);
        base.AddListener();
    }

    public LeanButton BtnLevelUp
    {
        get
        {
            return btnLevelUp;
        }
    }

    public void Setup(HeroInfoViewModel vmHeroInfo)
    {
        if (vmHeroInfo.CharacterData == null)
        {
            return;
        }

        _vmHeroInfo = vmHeroInfo;

        Init();
    }

    private void Init()
    {
        SetCurrentStat();

        SetNextStat();

        SetLevel();

        SetButton();

        partItemUpgrade.Init(_vmHeroInfo);
    }

    /// <summary>
    /// The level cap depends on rarity, so the same level can be maxed at one rarity and not at the
    /// next.
    /// </summary>
    bool IsMaxLevel(IRarity rarity)
    {
        return rarity.IsMaxlevel(_vmHeroInfo.HeroData.level);
    }

    bool IsMaxRarity()
    {
        return rarityService.IsMaxRarity(_vmHeroInfo.HeroData.rarity);
    }

    void SetButton()
    {
        IRarity rarity = rarityService.GetRarity(_vmHeroInfo.HeroData.rarity);
        bool isMaxLevel = IsMaxLevel(rarity);
        btnLevelUp.gameObject.SetActive(!isMaxLevel);
        btnUpgrade.gameObject.SetActive(isMaxLevel && !IsMaxRarity());
    }

    void SetLevel()
    {
        IRarity rarity = rarityService.GetRarity(_vmHeroInfo.HeroData.rarity);
        bool isMaxLevel = IsMaxLevel(rarity);
        // Fully maxed means both level and rarity are capped; only then is the next column hidden.
        bool isMaxLevelMaxRarity = isMaxLevel && IsMaxRarity();
        levelItem.ActiveNextStat(!isMaxLevelMaxRarity);
        if (!isMaxLevel)
        {
            levelItem.SetCurLevel(_vmHeroInfo.HeroData.level);
            levelItem.SetNextLevel(_vmHeroInfo.HeroData.level + 1);
        }
        else
        {
            //maxlevel
            if (!IsMaxRarity())
            {
                // At the level cap with rarity still upgradable, the row compares this rarity's
                // level cap with the next rarity's.
                int curMaxLevel = rarity.Data.MaxLevelUnlock;
                levelItem.SetCurLevel($"Max Level {curMaxLevel}");
                int nextMaxLevel = rarityService.GetRarity(_vmHeroInfo.HeroData.rarity + 1).Data.MaxLevelUnlock;
                levelItem.SetNextLevel($"Max Level {nextMaxLevel}");
            }
            else
            {
                // When fully maxed, only the current label is set, because the next one was hidden
                // above.
                levelItem.SetCurLevel("Max Level");
            }
        }
    }

    /// <summary>
    /// For each stat, scans the modifiers from the end, applies the first one with a matching
    /// StatID and removes it. Each stat therefore gets at most one modifier per call, and a
    /// modifier is used once. Scanning backward keeps RemoveAt from shifting indices not yet
    /// scanned. With [atk+5, hp+10, atk+3], atk receives only atk+3. The applied entries are
    /// removed from the passed list.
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

    void SetCurrentStat()
    {
        curStats = _vmHeroInfo.CharacterStatData.GetBaseStats();

        // apply level up 
        var levelUpData = levelUpService.GetLevelUp(_vmHeroInfo.HeroData.level, _vmHeroInfo.HeroData.ingame_id);
        if (levelUpData != null)
        {
            var itemStats = levelUpService.GetLevelUpStat(levelUpData);
            ApplyStatModifiers(curStats, itemStats.Modifiers);
        }

        // apply rarity up
        var rarityUpData = rarityService.GetRarityUp(_vmHeroInfo.HeroData.ingame_id, _vmHeroInfo.HeroData.rarity);
        if (rarityUpData != null)
        {
            var itemStats = rarityService.GetRarityUpStat(rarityUpData);
            ApplyStatModifiers(curStats, itemStats.Modifiers);
        }

        // set stat to ui
        foreach (var item in heroUpgradeStatItems)
        {
            // First throws InvalidOperationException when no stat has the row's id; the null check
            // only catches a null element.
            IStat stat = curStats.First(x => x.StatData.ID == item.IdStat);
            if (stat != null) item.SetCurStat(stat);
        }
    }

    void SetNextStat()
    {
        nextStats = _vmHeroInfo.CharacterStatData.GetBaseStats();

        IRarity rarity = rarityService.GetRarity(_vmHeroInfo.HeroData.rarity);
        bool isMaxLevel = IsMaxLevel(rarity);

        // apply level up 
        int levelNext = isMaxLevel ? _vmHeroInfo.HeroData.level : _vmHeroInfo.HeroData.level + 1;
        var levelUpData = levelUpService.GetLevelUp(levelNext, _vmHeroInfo.HeroData.ingame_id);
        if (levelUpData != null)
        {
            var itemStats = levelUpService.GetLevelUpStat(levelUpData);
            ApplyStatModifiers(nextStats, itemStats.Modifiers);
        }

        // apply rarity up
        int rarityNext = isMaxLevel ? _vmHeroInfo.HeroData.rarity + 1 : _vmHeroInfo.HeroData.rarity;
        var rarityUpData = rarityService.GetRarityUp(_vmHeroInfo.HeroData.ingame_id, rarityNext);

        if (rarityUpData != null)
        {
            var itemStats = rarityService.GetRarityUpStat(rarityUpData);
            ApplyStatModifiers(nextStats, itemStats.Modifiers);
        }

        // set stat to ui
        foreach (var item in heroUpgradeStatItems)
        {
            IStat stat = nextStats.First(x => x.StatData.ID == item.IdStat);
            if (stat != null)
            {
                bool hasChange = false;
                IStat sCur = curStats.First(x => x.StatData.ID == item.IdStat);
                if (sCur != null)
                {
                    // A stat counts as changed only when the totals differ by at least 0.001.
                    hasChange = Mathf.Abs(sCur.Total - stat.Total) >= 0.001f;
                }

                item.SetNextStat(stat, hasChange);
            }
            bool isHeroMaxLevel = isMaxLevel && IsMaxRarity();
            item.ActiveNextStat(!isHeroMaxLevel);
        }
    }

    void ReloadData()
    {
        // Replaces the view model with the cached entry for the same hero id and recomputes the
        // whole sheet.
        _vmHeroInfo = (APIManager.Data.VmListHero.DictCachedHero[_vmHeroInfo.HeroData.id]);
        Init();
    }

    async void OnClickUpgrade()
    {
        IRarityUp rarityUpData = rarityService.GetRarityUp(_vmHeroInfo.HeroData.ingame_id, _vmHeroInfo.HeroData.rarity + 1);

        // Insufficient items show a toast and stop before any request is made.
        if (!rarityService.IsEnoughItemUpgrde(rarityUpData))
        {
            ToastNew.Show("Insufficient Item", 1.5f);
            return;
        }

        if (rarityUpData == null)
        {
            Debug.LogError($"UpLevel error, levelUpData not found {_vmHeroInfo.HeroData.ingame_id}");
            return;
        }

        // The loading screen covers the request and the info refresh and is hidden on both success
        // and failure; failures are shown through ShowException.
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await _vmHeroInfo.PostRarityUpHero();
            await APIManager.Data.VmMyInfo.FetchMyInfo();

            ReloadData();
            APIEventManager.Dispatcher.PostEvent(EventID.LevelUpHero, null);

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (System.Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    async void OnClickLevelUp()
    {
        // Checks items for the current level plus one; the request itself is made by
        // PostLevelUpHero.
        ILevelUp nextLvUp = levelUpService.GetLevelUp(_vmHeroInfo.HeroData.level + 1, _vmHeroInfo.HeroData.ingame_id);

        if (!levelUpService.IsEnoughItemsUpgrade(nextLvUp))
        {
            ToastNew.Show("Insufficient Item", 1.5f);
            return;
        }

        if (nextLvUp == null)
        {
            Debug.LogError($"UpLevel error, levelUpData not found {_vmHeroInfo.HeroData.ingame_id} {_vmHeroInfo.HeroData.level}");
            return;
        }

        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await _vmHeroInfo.PostLevelUpHero();
            await APIManager.Data.VmMyInfo.FetchMyInfo();


            ReloadData();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            APIEventManager.Dispatcher.PostEvent(EventID.LevelUpHero, null);
        }
        catch (System.Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
}
