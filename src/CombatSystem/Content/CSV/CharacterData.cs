/*
 * Rows of the character and character stat tables, plus stat definitions and added-stat configs,
 * each exposed through a Core interface. CharacterData also reaches other sources: it loads its
 * unlock assets from Resources on first use, builds its server save data from the cached hero
 * list, and keeps a local CharacterSavedData that InitData creates and SaveData writes. The stat
 * row and the model name are worked out by CharacterDataHelper. StatAddedConfig takes its value
 * format from ContentManager.
 */
using System.Linq;
using CombatSystem.Core;
using CombatSystem.Data;
using Helper;
using UnityEngine;

namespace CombatSystem.Content.CSV
{
    /// <summary>
    /// SavedData builds a new CharacterSavedServerData on every read. It passes the id of the first
    /// cached hero whose ingame_id equals CharID, or 0 when no hero matches.
    /// </summary>
    public class CharacterData : ICharacterData
    {
        /// <summary>
        /// The local save record. It stays null until InitData runs, and SaveData calls InitData
        /// itself when needed.
        /// </summary>
        private CharacterSavedData savedData;
        private ScriptableBaseUnlockHero coinUnlockConfig;
        private ScriptableBaseUnlockHero specialUnlockConfig;

        public int CharID { get; set; }
        public bool IsNft { get; set; }
        public int SkinID { get; set; }
        public int DefaultSkin { get; set; }
        public string ModelCode { get; set; }
        public bool ShowOnUI { get; set; }
        public bool IsUseWeaponAnim { get; set; }
        public Vector3 UIModelScale { get; set; }
        public int RarityId { get; set; }
        public string CharacterName { get; set; }
        public string CharacterDescription { get; set; }
        public CharacterType CharacterType { get; set; }
        public AttackType AttackType { get; set; }
        public CharacterClass CharacterClass { get; set; }
        public int[] PassiveSpellsID { get; set; }
        public int[] ActiveSpellsID { get; set; }
        public int[] PerkIDs { get; set; }
        public int NormalAttackSpellID { get; set; }
        public string AnimatorName { get; set; }
        public string AnimatorWeaponPrefix { get; set; }
        public string IconPath { get; set; }
        public string AvatarPath { get; set; }
        public int DieSfxID { get; set; }
        public int DieVfxID { get; set; }
        public float DelayDeadTime { get; set; }
        public bool IsDefaultUnlock { get; set; }
        public string CharacterLogicName { get; set; }
        public int DefaultWeaponId { get; set; }
        public bool ShowBulletBar { get; set; }
        public int HudID { get; set; }
        public float VfxScale { get; set; }
        public string CoinUnlockConfigPath { get; set; }
        public string SpecialUnlockConfigPath { get; set; }

        // A row names its unlock assets by Resources path.
        ScriptableBaseUnlockHero ICharacterData.CoinUnlockConfig
        {
            // The ??= loads on the first read and keeps the result. A null result, from an empty
            // path or a missing asset, is not kept, so the next read tries again. Assigning a
            // value replaces whatever was loaded.
            get => coinUnlockConfig ??= LoadUnlockConfig(CoinUnlockConfigPath);
            set => coinUnlockConfig = value;
        }

        ScriptableBaseUnlockHero ICharacterData.SpecialUnlockConfig
        {
            get => specialUnlockConfig ??= LoadUnlockConfig(SpecialUnlockConfigPath);
            set => specialUnlockConfig = value;
        }

        // Heroes that animate by weapon use the controller of their default weapon.
        string ICharacterData.AnimatorByWeapon =>
            IsUseWeaponAnim && !string.IsNullOrEmpty(AnimatorWeaponPrefix) ? $"{AnimatorWeaponPrefix}{DefaultWeaponId}" : AnimatorName;

        // The player's hero of this character as the server holds it (level, rarity, unlocked).
        ICharacterSaveData ISavedDataWrapper<ICharacterSaveData>.SavedData =>
            new CharacterSavedServerData(APIManager.Data.VmListHero.DictCachedHero.Values.FirstOrDefault(h => h.HeroData.ingame_id == CharID)?.HeroData.id ?? 0);

        public void InitData(string id)
        {
            // InitData checks PlayerPrefs for the id before asking LocalSaveManager to load. When
            // the key is absent or the load returns null, a new record is built from the id, the
            // value 1, IsDefaultUnlock and RarityId.
            savedData = (PlayerPrefs.HasKey(id) ? LocalSaveManager.GetInstance().LoadData<CharacterSavedData>(id) : null)
                        ?? new CharacterSavedData(id, 1, IsDefaultUnlock, RarityId);
        }

        public void SaveData()
        {
            // If InitData was never called, SaveData falls back to the key "character_{CharID}"
            // (e.g. "character_12" for CharID 12). It loads that record if it is stored, then
            // writes it.
            if (savedData == null) InitData($"character_{CharID}");
            savedData.SaveData();
        }

        public string GetModelName()
        {
            // CharacterDataHelper derives the model name from this row, so this class holds no
            // naming rule of its own.
            return CharacterDataHelper.GetCharacterDataModelName(this);
        }

        private static ScriptableBaseUnlockHero LoadUnlockConfig(string path)
        {
            // An empty path returns null without calling Resources. Otherwise Resources.Load
            // returns null when no asset of that type is at the path.
            return string.IsNullOrEmpty(path) ? null : Resources.Load<ScriptableBaseUnlockHero>(path);
        }
    }

    public class CharacterStatsData : ICharacterStatsData
    {
        public int CharID { get; set; }
        public float MaxHP { get; set; }
        public float Attack { get; set; }
        public float Defend { get; set; }
        public float EvadeRate { get; set; }
        public float CritRate { get; set; }
        public float CritDamageRate { get; set; }
        public float MoveSpeed { get; set; }
        public float AttackSpeed { get; set; }
        public float HpRegen { get; set; }
        public float ReloadSpeed { get; set; }
        public float MaxBullet { get; set; }
        public float HeroSkillCooldownReduction { get; set; }
        public float WeaponSkillCooldownReduction { get; set; }
        public float HpGain { get; set; }
        public float AttackGain { get; set; }
        public float DefendGain { get; set; }

        public IStat[] GetBaseStats()
        {
            // CharacterDataHelper builds a new stat array from this row's values on every call.
            return CharacterDataHelper.GetCharacterBaseStat(this);
        }
    }

    public class BaseStatDefinition : IStatDefinition
    {
        public int ID { get; set; }
        public string CodeName { get; set; }
        public string Name { get; set; }
        public StatValueFormat ValueFormat { get; set; }
        public float Min { get; set; }
        public float Max { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
    }

    /// <summary>
    /// ValueFormat is not stored. Each read asks ContentManager for the definition with ID
    /// BaseStatID, and it falls back to Undefined when the manager or that definition is missing.
    /// </summary>
    public class StatAddedConfig : IStatAddedConfig
    {
        public int ID { get; set; }
        public int BaseStatID { get; set; }
        public string DisplayName { get; set; }
        public string CodeName { get; set; }
        public StatAddedMethod AddMethod { get; set; }
        public bool UseRound { get; set; }

        // An added stat is shown in the format of the stat it adds to.
        StatValueFormat IStatAddedConfig.ValueFormat =>
            ContentManager.Instance?.GetStatDefinition(BaseStatID)?.ValueFormat ?? StatValueFormat.Undefined;
    }
}
