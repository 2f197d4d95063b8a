/*
 * Service for equipment progression: checks level and rarity caps, performs level-up and rarity-up
 * on saved equipment, checks item costs, looks up upgrade steps, computes stat modifiers from
 * upgrades, rarity and sets, and lists items returned on detach.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IEquipService : IService
    {
        int GetLevelMaxByRarity(int equipId, int rarityId);
        bool IsMaxLevel(EquipmentDataModel equipSavedData);
        bool IsMaxRarity(int curRarityId);
        /// <summary>
        /// Both upgrade calls report their outcome through the Action&lt;bool&gt; callback rather
        /// than a return value, so callers handle success or failure there.
        /// </summary>
        void EquipLevelUp(EquipmentDataModel equipSavedData, System.Action<bool> resulLevelUp);
        void EquipRarityUp(EquipmentDataModel equipSavedData, System.Action<bool> resulLevelUp);
        bool IsEnoughItem(IUpgradeable upgradeable);
        IEquipLevelUp GetELevelUp(int equipId, int level);
        IEquipRarityUp GetERarityUp(int equipId, int rarityId);
        ICharacterStatModifier GetStat(IUpgradeable upgradeable);
        ICharacterStatModifier GetStat(IUpgradeable upgradeable, int rarity, int equipId);
        ICharacterStatModifier GetUnlockRarityStat(int rarity, int equipId);
        List<IEquipRarityUp> GetERarties(int equipId);
        Dictionary<IGameItem, int> DetachItems(EquipmentDataModel equipSavedData);
        ICharacterStatModifier GetEquipSetStat(int numberSet, int setId);
        IEquipmentSet GetEquipSet(int equipId);
    }
}
