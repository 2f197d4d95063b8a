/*
 * Drives the common end-of-run screen. The properties hold the run's outcome, stats, rewards and
 * navigation callbacks. OnPropertiesSet themes the window for victory or defeat, formats the stats
 * and reloads the reward list. The window is its own scroller delegate: it lists item rewards
 * first and equipment rewards after them, with borders taken from the rarity service fetched in
 * Awake. The subclasses here extend OnPropertiesSet and the listener setup to add or replace
 * content.
 */
using System;
using Galvetor;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using DarkTonic.MasterAudio;
using deVoid.UIFramework;
using Doozy.Runtime.UIManager.Containers;
using EnhancedUI.EnhancedScroller;
using Firebase.Analytics;
using Helper.Singleton;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CombatSystem.Databases.MusicDatabase;
using static CombatSystem.Databases.SceneManagerDatabase;
using static CombatSystem.Databases.SoundDatabase;

[Serializable]
public class GameResultWindowProperties : WindowProperties
{
    public int playedCharacterId;
    public bool didGameWin;
    public int floorPassed;
    public float damageGain;
    public float time;
    public RewardGameItemData[] rewardedItems;
    public RewardEquipmentData[] rewardedEquipments;
    public Action goToHomeCallback;
    public Action retryCallback;
    public Action goToUpgradeHeroCallback;
    /// <summary>
    /// Not set by the constructor, so it stays false unless assigned later.
    /// </summary>
    public bool isEnoughEnergy;

    public GameResultWindowProperties(
        int playedCharacterId,
        bool isGameWon,
        int floorPassed,
        float damageGain,
        float time,
        RewardGameItemData[] rewardItems,
        RewardEquipmentData[] rewardEquipments,
        Action goToHomeCallback = null,
        Action retryCallback = null,
        Action goToUpgradeHero = null)
    {
        this.playedCharacterId = playedCharacterId;
        this.didGameWin = isGameWon;
        this.floorPassed = floorPassed;
        this.damageGain = damageGain;
        this.time = time;
        this.rewardedItems = rewardItems;
        this.rewardedEquipments = rewardEquipments;
        this.goToHomeCallback = goToHomeCallback;
        this.retryCallback = retryCallback;
        this.goToUpgradeHeroCallback = goToUpgradeHero;
    }
}

public class GameResultWindow : AWindowController<GameResultWindowProperties>, IEnhancedScrollerDelegate
{
    [Header("Components")]
    [SerializeField]
    protected TMP_Text textGameResult;
    [SerializeField]
    protected HeroDetailInfoItem floorItem;
    [SerializeField]
    protected HeroDetailInfoItem damageGainItem;
    [SerializeField]
    protected HeroDetailInfoItem timeItem;
    [SerializeField]
    protected RawImage imageBackground;
    [SerializeField]
    protected Color resultVictoryTextColorTheme;
    [SerializeField]
    protected Color resultDefeatTextColorTheme;
    [SerializeField]
    protected Color victoryHeaderColorTheme;
    [SerializeField]
    protected Color defeatHeaderColorTheme;    
    [SerializeField]
    protected Color victoryColorTheme;
    [SerializeField]
    protected Color defeatColorTheme;
    [SerializeField]
    protected Texture victoryThemeBackground;
    [SerializeField]
    protected Texture defeatThemeBackground;
    [SerializeField]
    protected Image[] headerElements;
    [SerializeField]
    protected Image[] themeElements;
    [SerializeField]
    protected EnhancedScroller rewardsScrollRect;
    [SerializeField]
    protected RewardItem rewardItemPrefab;
    [SerializeField]
    protected Button buttonHome;
    [SerializeField]
    protected Button buttonUpgradeHero;
    [SerializeField]
    protected Button buttonRetry;  
    /// <summary>
    /// Every reward cell uses this fixed size, whatever its index.
    /// </summary>
    [SerializeField]
    protected float rewardItemCellSize = 100f;
    [SerializeField]
    protected string winText = "Victory";
    [SerializeField]
    protected string loseText = "Defeat";

    protected IRarityService RarityService;

    private const string IMG_CHARACTER_SETTINGS_PATH = "GameResult/CharacterImageSettings/{0}";

    protected override void Awake()
    {
        // Registering as the delegate means reward cells are requested from this window whenever
        // the scroller reloads.
        this.rewardsScrollRect.Delegate = this;
        this.RarityService = ServiceManager.Instance.GetService<IRarityService>();
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.rewardsScrollRect.Delegate = null!;
    }

    public GameResultWindowProperties GetProperties() => Properties;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        if (Properties == null)
        {
            Debug.LogError("window received null property");
            return;
        }

        // Only a defeat offers the upgrade hero button; each visual choice below also switches on
        // didGameWin.
        buttonUpgradeHero.gameObject.SetActive(!Properties.didGameWin);
        textGameResult.text = Properties.didGameWin ? winText : loseText;
        imageBackground.texture = (Properties.didGameWin) ? victoryThemeBackground : defeatThemeBackground;
        textGameResult.color = Properties.didGameWin ? resultVictoryTextColorTheme : resultDefeatTextColorTheme;

        foreach (var headerElement in headerElements)
        {
            headerElement.color = Properties.didGameWin ? victoryHeaderColorTheme : defeatHeaderColorTheme;
        }

        foreach (var themeElement in themeElements)
        {
            themeElement.color = Properties.didGameWin ? victoryColorTheme : defeatColorTheme;
        }

        // time is in seconds; 3725.4 s becomes 3725400 ms and displays as 01:02:05, with the
        // fraction dropped.
        var ts = TimeSpan.FromMilliseconds(Properties.time * 1000);
        this.floorItem.SetValue(Properties.floorPassed.ToString());
        this.damageGainItem.SetValue(((int)Properties.damageGain).ToString());
        this.timeItem.SetValue($"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}");


        // Reloading calls back into GetNumberOfCells and GetCellView to rebuild the reward list
        // from these properties.
        rewardsScrollRect.ReloadData();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        this.buttonHome.onClick.AddListener(OnHomeClicked);
        this.buttonRetry.onClick.AddListener(OnRetryClicked);
        this.buttonUpgradeHero.onClick.AddListener(OnUpgradeHeroClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        this.buttonHome.onClick.RemoveListener(OnHomeClicked);
        this.buttonRetry.onClick.RemoveListener(OnRetryClicked);
        this.buttonUpgradeHero.onClick.RemoveListener(OnUpgradeHeroClicked);
    }
    /// <summary>
    /// Unlike retry, the upgrade and home handlers leave the window open and only invoke their
    /// callbacks; a null callback makes the button do nothing.
    /// </summary>
    private void OnUpgradeHeroClicked()
    {
        Properties.goToUpgradeHeroCallback?.Invoke();
    }

    protected virtual void OnHomeClicked()
    {
        Properties.goToHomeCallback?.Invoke();
    }

    protected virtual void OnRetryClicked()
    {
        // The window closes before the retry callback runs.
        this.UI_Close();
        Properties.retryCallback?.Invoke();
    }

    /// <summary>
    /// The total is items plus equipment, with a null array counting as zero; 3 items and no
    /// equipment array give 3 cells.
    /// </summary>
    public virtual int GetNumberOfCells(EnhancedScroller scroller)
    {
        var itemRaritData = Properties.rewardedItems?.Length ?? 0;
        var itemEquipmentRaritData = Properties.rewardedEquipments?.Length ?? 0;
        return itemRaritData + itemEquipmentRaritData;
    }

    public virtual float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return this.rewardItemCellSize;
    }

    public virtual EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Cell views come from the scroller's pool for the reward prefab, so every field is set
        // again on each call.
        var item = scroller.GetCellView(this.rewardItemPrefab) as RewardItem;
        // Indices below the item count map to rewardedItems, and the rest map to
        // rewardedEquipments offset by that count. With 3 items and 2 equipments, index 2 is item
        // 2 and index 4 is equipment 1.
        if (dataIndex < (Properties.rewardedItems?.Length ?? 0))
        {
            var itemData = Properties.rewardedItems[dataIndex];
            var rarityData = RarityService.GetRarityData((int)itemData.item.Rarity);
            // Without rarity data the border path is empty.
            var border = rarityData != null ? rarityData.EquipIconPath : string.Empty;
            item.SetData(itemData.item.IconPath, border, itemData.count, false);
        }
        else
        {
            var equipmentData = Properties.rewardedEquipments[dataIndex - (Properties.rewardedItems?.Length ?? 0)];
            var rarityData = RarityService.GetRarityData(equipmentData.rarity);
            var border = rarityData != null ? rarityData.EquipIconPath : string.Empty;
            // Each equipment reward shows a count of 1.
            item.SetData(equipmentData.equipment.IconPath, border, 1, false);
        }

        return item;
    }
}
