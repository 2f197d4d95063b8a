/*
 * Wraps one hero's data model for the UI and resolves its game content (character, stats, rarity,
 * level-up, equipment, passive spell) through singletons and services on first read, caching each
 * result in a field. Assigning HeroData clears those caches, so the next read recomputes against
 * the new model. GetFinalStatListCalculated layers modifiers onto the base stats, finishing with
 * the set bonuses from GetDictSetEquipVerified. The Post methods send a request, replace HeroData
 * with the response while keeping the previous equipped list, and then raise a change notification
 * named after the method.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Content.Data;
using CombatSystem.Core;
using Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Display-ready summary of one equipment set of which the hero has at least two pieces equipped,
/// built by GetDictSetEquipVerified.
/// </summary>
[System.Serializable]
public class HeroEquipmentSetVerifiedData
{
    /// <summary>
    /// Number of equipped pieces of the set; it also selects the bonus tier passed to
    /// GetEquipSetStat.
    /// </summary>
    public int setNumber;
    public string setTitle;
    /// <summary>
    /// Concatenated text of every stat modifier in the set bonus.
    /// </summary>
    public string setValueStr;
    /// <summary>
    /// The set bonus itself, which GetFinalStatListCalculated applies to the final stats.
    /// </summary>
    public ICharacterStatModifier SetStatModifier;
}

[System.Serializable]
public class HeroInfoViewModel : ViewModel
{
    [SerializeField]
    private HeroDataModel heroData;
    private HeroDataModel _heroData;
    /// <summary>
    /// The setter resets every cached lookup and both stat arrays, but not the set dictionary,
    /// which GetDictSetEquipVerified rebuilds on each call anyway. The Post methods rely on this
    /// reset so that stats recompute after a server response.
    /// </summary>
    public HeroDataModel HeroData
    {
        get
        {
            return _heroData;
        }
        set
        {
            _heroData = value;
            _charData = null;
            _charStatData = null;
            _rarity = null;
            _rarityUp = null;
            _levelUp = null;
            _equips = null;
            _passiveSpellData = null;
            _baseStats = null;
            _finalStats = null;
        }
    }

    public void HeroDataOnPropertyChanged()
    {
        // Listeners receive the method's own name as the property name and must match on that
        // string.
        OnPropertyChanged(nameof(HeroDataOnPropertyChanged));
    }

    private ContentManager ContentManager => ContentManager.Instance;
    private ScriptableUserEquipInventory EquipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private IRarityService RarityService => ServiceManager.Instance.GetService<IRarityService>();
    private ILevelupService LevelupService => ServiceManager.Instance.GetService<ILevelupService>();
    private IEquipService EquipmentService => ServiceManager.Instance.GetService<IEquipService>();


    private ICharacterData _charData;
    /// <summary>
    /// Each lazy property computes its value on first read and keeps it until HeroData is assigned.
    /// A null lookup result is not cached, so the lookup runs again on the next read. Reading any
    /// of these while HeroData is null throws a NullReferenceException.
    /// </summary>
    public ICharacterData CharacterData => _charData ?? (_charData = ContentManager.GetCharacterData(HeroData.ingame_id));

    private ICharacterStatsData _charStatData;
    public ICharacterStatsData CharacterStatData => _charStatData ?? (_charStatData = ContentManager.GetCharacterStatData(HeroData.ingame_id));

    private IRarity _rarity;
    public IRarity RarityData => _rarity ?? (_rarity = RarityService.GetRarity(HeroData.rarity));

    private IRarityUp _rarityUp;
    public IRarityUp RarityUpData => _rarityUp ?? (_rarityUp = RarityService.GetRarityUp(HeroData.ingame_id, HeroData.rarity));

    private ILevelUp _levelUp;
    public ILevelUp LevelUpData => _levelUp ?? (_levelUp = LevelupService.GetLevelUp(HeroData.level, HeroData.ingame_id));

    private IEquipmentData[] _equips;
    public IEquipmentData[] Equips => _equips ?? (_equips = Helper.EquipmentDataHelper.GetEquipmentBasedHeroData(HeroData));

    private INFTPassiveSpellData _passiveSpellData;
    public INFTPassiveSpellData PassiveSpellData
    {
        get
        {
            // Returns null without touching the cache when the NFT data or its passive list is
            // missing or empty, so storage is never queried for such heroes.
            if ((HeroData.nft_data?.passive_skill_ids?.Count ?? 0) <= 0)
            {
                return null;
            }
            if (_passiveSpellData == null)
            {
                List<int> passiveList = HeroData.nft_data.passive_skill_ids;
                // Keeps only the first match in storage enumeration order, not in the order of
                // passive_skill_ids. For ids [7, 3] with both present, whichever key storage
                // yields first wins. With no match the field stays null and the query repeats on
                // every read.
                var passiveSpells = ContentManager.Storage.NftSpellPassiveDatas
                    .Where(x => passiveList.Exists(y => y == x.Key))
                    .Select(x => x.Value)
                    .ToList();
                if (passiveSpells.Count > 0)
                {
                    _passiveSpellData = passiveSpells[0];
                }
            }
            return _passiveSpellData;
        }
    }

    private Dictionary<int, HeroEquipmentSetVerifiedData> _dictHeroSetEquipped = new Dictionary<int, HeroEquipmentSetVerifiedData>();

    public string GetLevelString(string maxLevelColorHex = "#B5ACA1")
    {
        // For level 12 and MaxLevelUnlock 30 this yields "Level 12/<color=#B5ACA1>30</color>",
        // using Unity rich text to colour only the cap.
        return $"Level {HeroData.level}/<color={maxLevelColorHex}>{RarityData.Data.MaxLevelUnlock}</color>";
    }

    public void ActiveStarHandle(GameObject starContainer)
    {
        new StarsHandle(starContainer).Active(RarityData.Data.ID);
    }

    public void SetClassHandle(GameObject classContainer)
    {
        new CharacterClassHandle(classContainer).Set(CharacterData.CharacterClass);
    }

    public void SetAttackTypeHandle(GameObject attackTypeContainer)
    {
        new AttackTypeHandle(attackTypeContainer).Set(CharacterData.AttackType);
    }

    private IStat[] _baseStats;
    /// <summary>
    /// Returns the character's base stats with rarity-up modifiers applied; test heroes skip the
    /// rarity step. A cached empty array counts as absent and is rebuilt.
    /// </summary>
    private IStat[] GetBaseStatListCalculated()
    {
        if (_baseStats == null || _baseStats.Length == 0)
        {
            IStat[] stats = CharacterStatData.GetBaseStats();
            if (!HeroData.isTestHero)
            {
                ICharacterStatModifier rarityUpStatModifier = RarityService.GetRarityUpStat(RarityUpData);
                CharacterDataHelper.ApplyStatModifiers(stats, rarityUpStatModifier.Modifiers);
            }
            _baseStats = stats;
        }
        return _baseStats;
    }

    private IStat[] _finalStats;
    /// <summary>
    /// Applies modifiers in this order: base with rarity, hero level-up, equipment from Equips,
    /// then each inventory-equipped item's level, rarity and unlock bonuses, and finally set
    /// bonuses. The result is cached until HeroData is assigned.
    /// </summary>
    public IStat[] GetFinalStatListCalculated()
    {
        if (_finalStats == null || _finalStats.Length == 0)
        {
            // The array returned here is the cached base array itself, so the modifiers below are
            // applied to that same object.
            IStat[] stats = GetBaseStatListCalculated();
            // cal level up
            if (LevelUpData != null)
            {
                ICharacterStatModifier modifiers = LevelupService.GetLevelUpStat(LevelUpData);
                CharacterDataHelper.ApplyStatModifiers(stats, modifiers.Modifiers);
            }

            // cal equip stat
            List<IStatModifier> equipStatMods = EquipmentDataHelper.GetEquipmentStatModifiers(Equips);
            if (equipStatMods != null)
            {
                CharacterDataHelper.ApplyStatModifiers(stats, equipStatMods);
            }

            // calculate hero-equipped equip stat
            List<EquipmentDataModel> equippedBasedHero = EquipInventory.GetEquippedBasedHero(HeroData);
            for (int i = 0; i < equippedBasedHero.Count; i++)
            {
                EquipmentDataModel equipmentData = equippedBasedHero[i];

                // cal equip level-up stat
                IEquipLevelUp eLeveUp = EquipmentService.GetELevelUp(equipmentData.ingame_id, equipmentData.level);
                // An item whose id and level have no level-up entry contributes none of the three
                // bonuses, even the unlock stat, which is looked up without the level-up data.
                if (eLeveUp != null)
                {
                    ICharacterStatModifier levelUpStat = EquipmentService.GetStat(eLeveUp);
                    if (levelUpStat != null)
                    {
                        CharacterDataHelper.ApplyStatModifiers(stats, levelUpStat.Modifiers);
                    }

                    // cal rarity-up modifier
                    ICharacterStatModifier rarityUpStat = EquipmentService.GetStat(eLeveUp, equipmentData.rarity, equipmentData.ingame_id);
                    if (rarityUpStat != null)
                    {
                        CharacterDataHelper.ApplyStatModifiers(stats, rarityUpStat.Modifiers);
                    }

                    // cal unlock stat
                    ICharacterStatModifier unlockRarityStat = EquipmentService.GetUnlockRarityStat(equipmentData.rarity, equipmentData.ingame_id);
                    if (unlockRarityStat != null)
                    {
                        CharacterDataHelper.ApplyStatModifiers(stats, unlockRarityStat.Modifiers);
                    }
                }
            }
            // cal hero-equip-set stat
            foreach (var data in GetDictSetEquipVerified())
            {
                if (data.Value.SetStatModifier != null)
                {
                    CharacterDataHelper.ApplyStatModifiers(stats, data.Value.SetStatModifier.Modifiers);
                }
            }
            _finalStats = stats;
        }
        return _finalStats;
    }

    /// <summary>
    /// Counts equipped pieces per set id and keeps only sets with two or more. For example, three
    /// pieces of set 5 and one of set 8 produce only key 5, with setNumber 3 and the tier-3 stat.
    /// The field is replaced with a new dictionary on each call, so a reference from an earlier
    /// call does not see later results.
    /// </summary>
    public Dictionary<int, HeroEquipmentSetVerifiedData> GetDictSetEquipVerified()
    {
        _dictHeroSetEquipped = new Dictionary<int, HeroEquipmentSetVerifiedData>();
        var dictSetEquipOfEquipped = EquipmentDataHelper.GetNumberEquipSetBasedHeroData(HeroData);
        foreach (var datas in dictSetEquipOfEquipped)
        {
            if (datas.Value >= 2)
            {
                var stat = EquipmentService.GetEquipSetStat(datas.Value, datas.Key);
                var equipSetContent = EquipmentService.GetEquipSet(datas.Key);
                var equipSetData = equipSetContent.Data;
                var upgradeInfo = equipSetContent.UpgradeStats(datas.Value);
                // The first element of the UpgradeStats tuple for this piece count prefixes the
                // set name.
                var setTitle = $"{upgradeInfo.Item1} {equipSetData.Name} Set";
                var modDescription = string.Empty;
                foreach (IStatModifier statMod in stat.Modifiers)
                {
                    IStatDefinition def = ContentManager.GetStatDefinition(statMod.StatID);
                    // Stat id 11 is formatted from its base value, while every other id uses
                    // GetStatStr. The pieces are concatenated with no separator added here.
                    if (statMod.StatID != 11)
                    {
                        modDescription += CharacterDataHelper.GetStatStr(statMod, def);
                    }
                    else
                    {
                        modDescription += CharacterDataHelper.GetStatStrByBaseValue(statMod, def);
                    }
                }
                // Add cannot collide, because the keys come from a dictionary.
                _dictHeroSetEquipped.Add(datas.Key, new HeroEquipmentSetVerifiedData()
                {
                    setNumber = datas.Value,
                    setTitle = setTitle,
                    setValueStr = modDescription,
                    SetStatModifier = stat
                });
            }
        }
        
        return _dictHeroSetEquipped;
    }

    private CancellationTokenSource _levelUpHeroTokenSource;
    /// <summary>
    /// Saves the equipped list before the await, because the response replaces HeroData, which also
    /// clears the caches. The saved list is then put back onto the new model. On failure HeroData
    /// is left unchanged and the exception propagates to the caller.
    /// </summary>
    public async UniTask PostLevelUpHero()
    {
        _levelUpHeroTokenSource?.Cancel();
        try
        {
            _levelUpHeroTokenSource = new CancellationTokenSource();
            var lastEquip = HeroData.equipped;
            var result = await APIGame.PostLevelUpHero(HeroData.id);
            HeroData = result;
            HeroData.equipped = lastEquip;
            OnPropertyChanged(nameof(PostLevelUpHero));
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    private CancellationTokenSource _rarityUpHeroTokenSource;
    /// <summary>
    /// Same flow as PostLevelUpHero, using the rarity-up endpoint.
    /// </summary>
    public async UniTask PostRarityUpHero()
    {
        _rarityUpHeroTokenSource?.Cancel();
        try
        {
            _rarityUpHeroTokenSource = new CancellationTokenSource();
            var lastEquip = HeroData.equipped;
            var result = await APIGame.PostRarityUpHero(HeroData.id);
            HeroData = result;
            HeroData.equipped = lastEquip;
            OnPropertyChanged(nameof(PostRarityUpHero));
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Same replace-and-restore flow, sending true along with the hero id.
    /// </summary>
    public async UniTask PostSelectThisHero()
    {
        try
        {
            var lastEquip = HeroData.equipped;
            var result = await APIGame.PostSelectHero(HeroData.id, true);
            HeroData = result;
            HeroData.equipped = lastEquip;
            OnPropertyChanged(nameof(PostSelectThisHero));
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Equips a weapon on this hero: it validates the slot type, posts the equip request, updates
    /// the local equipped list and dispatches a ChangeEquip event.
    /// </summary>
    public async UniTask PostChangeWeapon(EquipmentDataModel newEquipData, Action callBack = null)
    {
        try
        {
            this.ShowApiLoadingScreen();
            // A non-weapon item shows a toast, hides the loader and returns without invoking the
            // callback.
            if (newEquipData.equipment_type != EquipmentType.Weapon)
            {
                ToastNew.Show("Can not equip normal item for Weapon slot");
                this.HideApiLoadingScreen();
                return;
            }
            var listCurrentEquip = HeroData.equipped;
            // The first equipped entry of the same type is replaced; if there is none, the new
            // item is appended.
            var currentEquipIndex = listCurrentEquip.FindIndex(x => x.equipment_type.Equals(newEquipData.equipment_type));
            // The local list changes only after this call succeeds. On an exception the loader is
            // hidden and the error shown, with no rethrow and no callback.
            await APIManager.Data.EquipmentViewModel.PostEquipItem(HeroData.id, newEquipData.id);
            ChangeEquipEventData eventData;
            if (currentEquipIndex != -1)
            {
                var currentEquip = listCurrentEquip[currentEquipIndex];
                // The event carries the new id and the replaced id; an empty slot sends -1
                // instead.
                eventData = new ChangeEquipEventData(newEquipData.id, currentEquip.id);
                listCurrentEquip[currentEquipIndex] = new HeroEquipmentDataModel(HeroData.id, newEquipData);
            }
            else
            {

                listCurrentEquip.Add(new HeroEquipmentDataModel(HeroData.id, newEquipData));
                eventData = new ChangeEquipEventData(newEquipData.id, -1);
            }
            // The same list object was already edited in place. HeroData is not reassigned here,
            // so the cached lookups and stat arrays are not reset by this method.
            HeroData.equipped = listCurrentEquip;
            OnPropertyChanged(nameof(PostChangeWeapon));
            APIEventManager.Dispatcher.PostEvent(EventID.ChangeEquip, eventData);
            this.HideApiLoadingScreen();
            callBack?.Invoke();
        }
        catch (Exception e)
        {
            e.HideApiLoadingScreen();
            e.ShowException();
        }
    }
}
