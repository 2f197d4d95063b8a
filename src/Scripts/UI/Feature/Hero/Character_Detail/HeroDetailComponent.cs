/*
 * Shows a hero's name, level, rarity and computed stats, with level-up and rarity-upgrade buttons.
 * SetHeroData stores the character, stats data and equipment, fills the labels through
 * SetBasicInfo and rebuilds the stat array through SetStat. It then waits until late in the frame
 * before reloading the scroller, which reads the number of stats through the delegate methods.
 * Level-up and upgrade clicks go through services fetched from ServiceManager. Their success
 * callbacks write the new level or rarity into the save data, save it, and rerun the same refresh
 * through UpgradeReload.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CombatSystem.GamePlay;
using CombatSystem.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using Sf = SfVal.Calculate.Net;
using CombatSystem.Content;
using Helper;
using PolyAndCode.UI;
using EnhancedUI.EnhancedScroller;

public class HeroDetailComponent : MonoBehaviour, IRecyclableScrollRectDataSource, IEnhancedScrollerDelegate
{
    [SerializeField] private TMP_Text textHeroName;
    [SerializeField] private TMP_Text textHeroLevel;
    [SerializeField] private TMP_Text textRarity;
    [SerializeField] private Button buttonHeroDetail;
    [SerializeField] private Button buttonLevelup;
    [SerializeField] private Button buttonUpgrade;
    [SerializeField] private EnhancedScroller heroStatListView;
    [SerializeField] private EnhancedScrollerCellView cellViewPrefab;
    /// <summary>
    /// GetCellViewSize returns this height for every cell, whatever the data index.
    /// </summary>
    [SerializeField] private float cellViewSize = 74;

    /// <summary>
    /// Composite format that receives the current level as {0} and the rarity's level cap as {1};
    /// with "{0}/{1}", level 10 and cap 20 give "10/20".
    /// </summary>
    [SerializeField] private string heroLevelFormat;

    /// <summary>
    /// Rebuilt from base stats by each SetStat; while it is null, GetItemCount reports 0 cells.
    /// </summary>
    IStat[] heroStats;

    /// <summary>
    /// Ensures the scroller delegate is assigned only on the first SetHeroData call.
    /// </summary>
    bool isScrollRectInitialized;

    ICharacterData currentCharacterData;
    ICharacterStatsData curChaStatData;
    IEquipmentData[] equips;

    /// <summary>
    /// Reads through currentCharacterData on every access, so callers check that field for null
    /// first.
    /// </summary>
    ICharacterSaveData saveData => currentCharacterData.SavedData;

    public UnityEngine.UI.Button.ButtonClickedEvent onHeroDetailClick => buttonHeroDetail.onClick;
    /// <summary>
    /// Resolved from ServiceManager on every access rather than cached.
    /// </summary>
    IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    ILevelupService levelUpService => ServiceManager.Instance.GetService<ILevelupService>();

    /// <summary>
    /// Awake and OnDestroy add and remove the same method delegates, so removal matches the added
    /// listeners.
    /// </summary>
    void Awake()
    {
        AddListener();
    }

    void OnDestroy()
    {
        RemoveListener();
    }

    #region Add remove listener

    void AddListener()
    {
        buttonLevelup.onClick.AddListener(LevelUpClick);
        buttonUpgrade.onClick.AddListener(UpgradeClick);
    }

    void RemoveListener()
    {
        buttonLevelup.onClick.RemoveListener(LevelUpClick);
        buttonUpgrade.onClick.RemoveListener(UpgradeClick);
    }

    #endregion

    void UpgradeClick()
    {
        if (currentCharacterData == null)
        {
            Debug.LogError("UpLevel error, currentCharacterData null");
            return;
        }

        int characterId = currentCharacterData.CharID;
        int curRarityID = currentCharacterData.SavedData.RarityID;

        // The target rarity is the current ID plus one; if no upgrade row exists for that step,
        // only an error is logged.
        var rarityUpData = rarityService.GetRarityUp(characterId, curRarityID + 1);
        if (rarityUpData == null)
        {
            Debug.LogError($"UpLevel error, levelUpData not found {characterId} {curRarityID + 1}");
            return;
        }
        // Save data changes only when the service invokes this callback with the new rarity ID.
        rarityService.RarityUp(rarityUpData, (int id) =>
        {
            currentCharacterData.SavedData.RarityID = id;
            currentCharacterData.SaveData();
            UpgradeReload();
        });
    }
    void LevelUpClick()
    {
        if (currentCharacterData == null)
        {
            Debug.LogError("UpLevel error, currentCharacterData null");
            return;
        }

        int characterId = currentCharacterData.CharID;
        int curLevel = currentCharacterData.SavedData.Level;

        // Arguments here are level first, then character ID, the reverse of GetRarityUp.
        var levelUpData = levelUpService.GetLevelUp(curLevel + 1, characterId);
        if (levelUpData == null)
        {
            Debug.LogError($"UpLevel error, levelUpData not found {characterId} {curLevel}");
            return;
        }

        // A new handler is added to the returned object on every click; level and save change only
        // when OnUpgradeSuccess fires.
        levelUpData.OnUpgradeSuccess += (level) =>
            {
                currentCharacterData.SavedData.Level = level;
                currentCharacterData.SaveData();
                UpgradeReload();
            };

        levelUpService.Levelup(levelUpData);
    }
    /// <summary>
    /// Set hero data to show, call this method when you want to show the detail panel.
    /// </summary>
    /// <param name="characterData"></param>
    /// <param name="characterStatsData"></param>
    /// <param name="equipments"></param>
    public async void SetHeroData(ICharacterData characterData, ICharacterStatsData characterStatsData, IEquipmentData[] equipments)
    {
        // If either argument is null the previous hero stays displayed. A null equipment array
        // passes this check, but SetStat then returns early, so the stat list is not rebuilt.
        if (characterData == null || characterStatsData == null) return;

        currentCharacterData = characterData;
        curChaStatData = characterStatsData;
        this.equips = equipments;
        
        textHeroName.text = characterData.CharacterName;
        SetBasicInfo();
        SetStat();
        if (!isScrollRectInitialized)
        {
            heroStatListView.Delegate = this;
            isScrollRectInitialized = true;
        }        
        // Defers ReloadData to the last post-late-update stage of the player loop, so the labels
        // and stats set above are in place when the scroller reloads.
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        heroStatListView.ReloadData();
    }

    public async void UpgradeReload()
    {
        if (currentCharacterData == null)
        {
            return;
        }
        SetBasicInfo();
        SetStat();
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        heroStatListView.ReloadData();
    }

    /// <summary>
    /// Walks modifiers backward so RemoveAt does not shift unvisited indices. Each matching
    /// modifier is applied and removed from the caller's list, so several modifiers on one stat all
    /// apply, while unmatched ones stay in the list.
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
                }
            }
        }
    }
    /// <summary>
    /// Null slots are skipped. BonusStatIDs and BonusStatValues are paired by index, so the values
    /// array must be at least as long as the IDs.
    /// </summary>
    private List<IStatModifier> GetEquipmentStatModifiers(IEquipmentData[] equipments)
    {
        var statModifiers = new List<IStatModifier>();
        foreach (var item in equipments)
        {
            if (item == null) continue;

            for (int i = 0; i < item.BonusStatIDs.Length; i++)
            {
                var statAddedConfig = ContentManager.Instance.GetStatAddedConfig(item.BonusStatIDs[i]);
                statModifiers.Add(CharacterDataHelper.CreateStatModifier(statAddedConfig, item.BonusStatValues[i]));
            }
        }
        return statModifiers;
    }

    #region Scroller List view

    public int GetItemCount() => heroStats?.Length ?? 0;

    public void SetCell(ICell cell, int index)
    {

    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return GetItemCount();
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        return null;
    }

    #endregion

    private void SetBasicInfo()
    {
        if (currentCharacterData == null)
        {
            return;
        }
        // A rarity must exist for the saved ID, because its Data is read directly.
        var rarity = rarityService.GetRarity(saveData.RarityID);
        int level = saveData.Level;
        int maxLevel = rarity.Data.MaxLevelUnlock;

        // With a cap of 20, level 15 shows only level-up, while level 20 hides level-up and shows
        // upgrade unless the rarity is already the highest.
        bool isMaxLevel = level >= rarity.Data.MaxLevelUnlock;
        string levelMaxStr = isMaxLevel ? " Max" : string.Empty;

        bool isMaxRarity = rarityService.IsMaxRarity(saveData.RarityID);

        textHeroLevel.text = string.Format(heroLevelFormat, level, maxLevel) + levelMaxStr;
        textRarity.text = rarity.Data.Name;

        buttonLevelup.gameObject.SetActive(!isMaxLevel);
        buttonUpgrade.gameObject.SetActive(isMaxLevel && !isMaxRarity);
    }

    private void SetStat()
    {
        if (currentCharacterData == null || curChaStatData == null || equips == null)
        {
            return;
        }
        var equipmentStatModifiers = GetEquipmentStatModifiers(equips);
        // Base stats are fetched fresh, then modifiers are applied in order: equipment, current
        // level row, current rarity row.
        heroStats = curChaStatData.GetBaseStats();

        ApplyStatModifiers(heroStats, equipmentStatModifiers);

        // Uses the current level, not the next one, so the bonus is the one for the level already
        // reached.
        var lvup = levelUpService.GetLevelUp(saveData.Level, currentCharacterData.CharID);
        if (lvup != null)
        {
            var stat = levelUpService.GetLevelUpStat(lvup);
            ApplyStatModifiers(heroStats, stat.Modifiers);
        }

        var rarityUp = rarityService.GetRarityUp(currentCharacterData.CharID, saveData.RarityID);
        if (rarityUp != null)
        {
            var stat = rarityService.GetRarityUpStat(rarityUp);
            ApplyStatModifiers(heroStats, stat.Modifiers);
        }
    }
}
