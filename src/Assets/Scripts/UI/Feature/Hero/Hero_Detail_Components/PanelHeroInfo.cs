/*
 * Fills a hero detail panel with the hero's name, description, level against the rarity's cap,
 * title icon, stars, class, attack type, title bar colors, equipment set bonuses and a list of
 * stat rows. Open takes the chosen character and its equipment from helpers, while OpenWithParam
 * takes everything from a HeroDataModel. Both paths load the rarity, level-up, rarity-up and stat
 * data, build the set handles once, then call Init. Init computes the final stats and writes every
 * widget. The computed _heroStats is kept for the two click handlers that open stat panels.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelHeroInfo : APanel
{
    private const string maxLevelColor = "#B5ACA1";

    [Header("Name level info")][SerializeField]
    private TextMeshProUGUI txtName;
    [SerializeField] private TextMeshProUGUI txtLevel;
    [SerializeField] private TextMeshProUGUI txtHeroDescription;
    [SerializeField] private Image iconTitle;
    [SerializeField] private Image imgHolderTitle;
    [SerializeField] private Image imgHolderCornerTitle;
    [SerializeField] private GameObject starContainer;
    [SerializeField] private GameObject classContainer;
    [SerializeField] private GameObject attackTypeContainer;
    [SerializeField] private GameObject[] setContainers;
    [SerializeField] private Color[] arrColorNftTitleBar;
    [SerializeField] private Color[] arrColorTitleBar;
    /// <summary>
    /// When true, Open keeps the current _charData instead of fetching the chosen character, and
    /// SetStats leaves out every equipment, item-level and set bonus.
    /// </summary>
    [SerializeField] private bool isGalleryInfo;
    
    [Header("Stat info")] [SerializeField] private List<ItemUIStatRow> heroStatItems;

    #region Private Field
    private ICharacterData _charData;
    private ICharacterStatsData characterStatData;
    private IEquipmentData[] _equips;
    private IRarity _rarity;
    private ILevelUp _levelUp;
    private IRarityUp _rarityUp;
    private IStat[] _heroStats;
    private StarsHandle starHandle;
    private CharacterClassHandle classHandle;
    private AttackTypeHandle attackTypeHandle;

    /// <summary>
    /// One handle per entry of setContainers, in the same order; created on the first open and
    /// reused afterwards.
    /// </summary>
    public SetHandle[] setHandles;
    #endregion

    #region Property
    private ContentManager content => ContentManager.Instance;
    private ServiceManager service => ServiceManager.Instance;
    private ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private IRarityService _rarityService => service.GetService<IRarityService>();
    private ILevelupService _levelUpService => service.GetService<ILevelupService>();
    private IEquipService _equipService => service.GetService<IEquipService>();

    private ICharacterSaveData _charSaveData => _charData.SavedData;

    /// <summary>
    /// Returns starHandle when it is set, otherwise a new handle wrapping starContainer; the two
    /// properties below work the same way.
    /// </summary>
    public StarsHandle StarsHandle =>
        starHandle ?? new StarsHandle(starContainer);
    
    public CharacterClassHandle ClassHandle =>
        classHandle ?? new CharacterClassHandle(classContainer);
    
    public AttackTypeHandle AttackTypeHandle =>
        attackTypeHandle ?? new AttackTypeHandle(attackTypeContainer);
    
    private TutorialSystem tutSystem => TutorialSystem.Instance;
    #endregion

    #region Override Method
    /// <summary>
    /// Outside gallery mode the character and equipment are re-read on every open; rarity and level
    /// come from the character's saved data.
    /// </summary>
    public override async void Open()
    {
        base.Open();
        if (!isGalleryInfo)
        {
            _charData = CharacterDataHelper.GetChooseCharacterData();
            _equips = EquipmentDataHelper.GetEquipmentDatas();
        }
        // _charData may be null when its not in hero detail panel

        if (_charData == null) return;

        _rarity = _rarityService.GetRarity(_charSaveData.RarityID);
        _levelUp = _levelUpService.GetLevelUp(_charSaveData.Level, _charData.CharID);
        _rarityUp = _rarityService.GetRarityUp(_charData.CharID, _charSaveData.RarityID);
        characterStatData = content.GetCharacterStatData(_charData.CharID);
        // Built only once because SetStats resets every handle before filling it, so reusing them
        // across opens is enough.
        if (setHandles == null)
        {
            setHandles = new SetHandle[setContainers.Length];
            int num = 0;
            foreach (var item in setContainers)
            {
                setHandles[num] = new SetHandle(item);
                num++;
            }
        }
        Init();
    }

    /// <summary>
    /// Expects instantiateData[0] to be a HeroDataModel; any other type makes the cast throw. Being
    /// async void, callers return before the delay below finishes.
    /// </summary>
    public override async void OpenWithParam(params object[] instantiateData)
    {
        HeroDataModel hero = (HeroDataModel)instantiateData[0];
        _charData = ContentManager.Instance.GetCharacterData(hero.ingame_id);
        _rarity = _rarityService.GetRarity(hero.rarity);
        _levelUp = _levelUpService.GetLevelUp(hero.level, hero.ingame_id);
        _rarityUp = _rarityService.GetRarityUp(hero.ingame_id, hero.rarity);
        characterStatData = content.GetCharacterStatData(hero.ingame_id);
        _equips = EquipmentDataHelper.GetEquipmentBasedHeroData(hero);
        
        if (setHandles == null)
        {
            setHandles = new SetHandle[setContainers.Length];
            int num = 0;
            foreach (var item in setContainers)
            {
                setHandles[num] = new SetHandle(item);
                num++;
            }
        }

        // All data fields are filled before this 75 ms wait; the base open, Init and the tutorial
        // check run only after it.
        await UniTask.Delay(75);

        base.OpenWithParam(instantiateData);
        Init();

        // Activates step 2 of Tutorial4 each time this panel opens until that tutorial is
        // complete.
        if (!tutSystem.IsCompleteTut(E_Tutorial.Tutorial4))
        {
            tutSystem.ActiveTut(E_Tutorial.Tutorial4, 2);
        }
    }
    #endregion

    public void SetCharacterData(ICharacterData characterData)
    {
        this._charData = characterData;
    }

    /// <summary>
    /// SetStats runs first because it fills _heroStats, which the stat rows read. A null _rarity
    /// here throws when its Data is read.
    /// </summary>
    private void Init()
    {
        SetStats();

        SetName(_charData.CharacterName);
        SetDescription(_charData.CharacterDescription);
        SetLevel(_charSaveData.Level, _rarity.Data.MaxLevelUnlock);
        SetIconTitle(_rarity.Data.HeroInfoIconPath);
        StarsHandle.Active(_rarity.Data.ID);
        ClassHandle.Set(_charData.CharacterClass);
        AttackTypeHandle.Set(_charData.AttackType);
        UpdateColorTitleBar(_charData.IsNft);
    }

    private void SetName(string name)
    {
        txtName.text = name;
    }

    private void SetLevel(int curLevel, int maxLevel)
    {
        // For level 5 with a cap of 20 this gives "Level 5/20", with the "20" in the maxLevelColor
        // rich-text color.
        txtLevel.text = $"Level {curLevel}/<color={maxLevelColor}>{maxLevel}";
    }

    /// <summary>
    /// The sprite loads asynchronously and the previous sprite stays when the load returns null.
    /// </summary>
    private async void SetIconTitle(string path)
    {
        var sprite = await GraphicLoader.Instance.LoadSpriteAsync(path);
        if (sprite != null)
            iconTitle.sprite = sprite;
    }

    private void SetDescription(string des)
    {
        txtHeroDescription.text = des;
    }

    /// <summary>
    /// Stats start from the base stats and receive modifiers in this order: equipment (not in
    /// gallery), rarity-up, level-up, each equipped item's level, rarity and unlock stats, then
    /// sets with two or more pieces.
    /// </summary>
    private void SetStats()
    {
        ICharacterStatModifier rarityStatModifier = _rarityService.GetRarityUpStat(_rarityUp);
        _heroStats = characterStatData.GetBaseStats();
        //Set Equipment stats
        if (!isGalleryInfo)
        {
            List<IStatModifier> equipmentStatModifiers = EquipmentDataHelper.GetEquipmentStatModifiers(_equips);
            CharacterDataHelper.ApplyStatModifiers(_heroStats, equipmentStatModifiers);
        }

        CharacterDataHelper.ApplyStatModifiers(_heroStats, rarityStatModifier.Modifiers);
        // With no level-up entry for the current level, level bonuses are skipped.
        if (_levelUp != null)
        {
            ICharacterStatModifier levelUpStatModifier = _levelUpService.GetLevelUpStat(_levelUp);
            CharacterDataHelper.ApplyStatModifiers(_heroStats, levelUpStatModifier.Modifiers);
        }


        // Every slot is reset to "Empty slot" first so slots not filled below do not keep text
        // from the previous hero.
        foreach (var handle in setHandles)
        {
            handle.SetValue("");
            handle.SetTitle(true, "Empty slot");
        }
        if (!isGalleryInfo)
        {
            // Item bonuses are taken from the user's equipped items in the global inventory, not
            // from _equips.
            foreach (var equip in equipInventory.GetsEquiped())
            {
                var equipLevel = _equipService.GetELevelUp(equip.ingame_id, equip.level);
                // Items without level-up data add no level, rarity or unlock bonus.
                if (equipLevel != null)
                {
                    ICharacterStatModifier equipLevelStat = _equipService.GetStat(equipLevel);
                    CharacterDataHelper.ApplyStatModifiers(_heroStats, equipLevelStat.Modifiers);

                    ICharacterStatModifier equipRarityStat = _equipService.GetStat(equipLevel, equip.rarity, equip.ingame_id);
                    CharacterDataHelper.ApplyStatModifiers(_heroStats, equipRarityStat.Modifiers);

                    ICharacterStatModifier unlockRarity = _equipService.GetUnlockRarityStat(equip.rarity, equip.ingame_id);
                    CharacterDataHelper.ApplyStatModifiers(_heroStats, unlockRarity.Modifiers);
                }
            }

            // Each entry pairs a set ID (Key) with the number of pieces equipped from it (Value).
            var setEquipArr = EquipmentDataHelper.GetNumberEquipSet();
            int indexSetUI = 0;
            foreach (var itemSet in setEquipArr)
            {
                // Only sets with at least two pieces count; each one fills the next UI slot, so
                // with three pieces of one set and one of another, only the first slot is filled.
                if (itemSet.Value >= 2)
                {
                    ICharacterStatModifier statUpSet = _equipService.GetEquipSetStat(itemSet.Value, itemSet.Key);
                    CharacterDataHelper.ApplyStatModifiers(_heroStats, statUpSet.Modifiers);

                    var objEquipSet = _equipService.GetEquipSet(itemSet.Key);
                    IEquipmentSetData equipSetData = objEquipSet.Data;
                    var objUpgradeEquipSet = objEquipSet.UpgradeStats(itemSet.Value);

                    var setEquipName = $"{objUpgradeEquipSet.Item1} {equipSetData.Name} Set";

                    string statDescrip = string.Empty;
                    foreach (var stat in statUpSet.Modifiers)
                    {
                        var statDefInfo = content.GetStatDefinition(stat.StatID);
                        // Stat ID 11 is written with GetStatStrByBaseValue; every other stat uses
                        // GetStatStr.
                        if (stat.StatID != 11)
                            statDescrip += CharacterDataHelper.GetStatStr(stat, statDefInfo);
                        else
                            statDescrip += CharacterDataHelper.GetStatStrByBaseValue(stat, statDefInfo);

                    }

                    setHandles[indexSetUI].SetTitle(false, setEquipName);
                    setHandles[indexSetUI].SetValue(statDescrip);
                    
                    indexSetUI++;
                }
            }

        }
        
        // Each row gets its list index, the character and the stat matching its IdStat.
        for (int i = 0; i < heroStatItems.Count; i++)
        {
            var item = heroStatItems[i];
            item.SetData(i, _charData, GetStatByID(item.IdStat));
        }
    }
    /// <summary>
    /// First throws InvalidOperationException when no stat has the requested ID.
    /// </summary>
    private IStat GetStatByID(int id)
    {
        return _heroStats.First(x => x.StatData.ID == id);
    }

    /// <summary>
    /// Index 0 colors the main holder and index 1 its corner, so both color arrays need at least
    /// two entries.
    /// </summary>
    private void UpdateColorTitleBar(bool isNftBar)
    {
        if (isNftBar)
        {
            imgHolderTitle.color = arrColorNftTitleBar[0];
            imgHolderCornerTitle.color = arrColorNftTitleBar[1];
        }
        else
        {
            imgHolderTitle.color = arrColorTitleBar[0];
            imgHolderCornerTitle.color = arrColorTitleBar[1];
        }
    }

    public void OnClickSeeHeroName()
    {
        var panelStat = PanelM.Open<HeroStatDetailPanel>();
        panelStat.SetupHeroInfo(_charData);
    }

    /// <summary>
    /// Passes a new list holding the same stat objects computed by the last SetStats.
    /// </summary>
    public void OnClickSeeHeroStat()
    {
        var panelStat = PanelM.Open<HeroStatOverviewPanel>();
        panelStat.Setup(_charData, _heroStats.ToList(), null);
    }
}
