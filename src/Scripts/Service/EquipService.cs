/*
 * Answers equipment upgrade questions from content storage tables: the level cap for a rarity,
 * whether a level or rarity is the maximum, and whether the inventory holds the required items.
 * Level-ups and rarity-ups pass through these checks before GameDataHelper is called. It also
 * builds stat modifiers from upgrade stats, rarity bonuses and set bonuses, and totals the items
 * returned when equipment is detached. Level-up rows are found by position (level - 1), while
 * rarity rows are found by matching RarityID. Equipment sets are wrapped on first request and
 * cached in dicEquipSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helper;
using UnityEngine;

namespace CombatSystem.Core
{
    public class EquipService : IEquipService
    {
        private Content.ContentManager content => Content.ContentManager.Instance;
        private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();

        /// <summary>
        /// Lazily filled by GetEquipSet and never cleared, so repeated calls for a set ID return
        /// the same EquipmentSet instance.
        /// </summary>
        private Dictionary<int, IEquipmentSet> dicEquipSet = new Dictionary<int, IEquipmentSet>();
        private ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;

        public EquipService()
        {
        }

        /// <summary>
        /// Returns -1 when the equipment has no row for this rarity or the rarity service has no
        /// data for it.
        /// </summary>
        public int GetLevelMaxByRarity(int equipId, int rarityId)
        {
            var rarityUpData = GetERarityUpData(equipId, rarityId);
            if (rarityUpData == null)
            {
                return -1;
            }

            var rarityData = rarityService.GetRarityData(rarityUpData.RarityID);
            if (rarityData == null)
            {
                return -1;
            }

            return rarityData.MaxLevelUnlock;
        }

        /// <summary>
        /// Returns false, not true, when rarity data is missing, so equipment with no table rows
        /// counts as still upgradable.
        /// </summary>
        public bool IsMaxLevel(EquipmentDataModel equipSavedData)
        {
            var rarityUpData = GetERarityUpData(equipSavedData.ingame_id, equipSavedData.rarity);
            if (rarityUpData == null)
            {
                return false;
            }

            var rarityData = rarityService.GetRarity(rarityUpData.RarityID);
            if (rarityData == null)
            {
                return false;
            }
            return rarityData.IsMaxlevel(equipSavedData.level);
        }

        public bool IsMaxRarity(int curRarityId)
        {
            return rarityService.IsMaxRarity(curRarityId);
        }

        /// <summary>
        /// Fails through the callback when no row exists for level + 1 or the inventory is short.
        /// Unlike EquipRarityUp, this method does not change equipSavedData.level itself.
        /// </summary>
        public void EquipLevelUp(EquipmentDataModel equipSavedData
            , Action<bool> resulLevelUp)
        {
            var nextLevel = equipSavedData.level + 1;
            var levelUpData = GetELevelUp(equipSavedData.ingame_id, nextLevel);

            if (levelUpData == null)
            {
                resulLevelUp?.Invoke(false);
                return;
            }

            if (!IsEnoughItem(levelUpData))
            {
                resulLevelUp?.Invoke(false);
                return;
            }
            Helper.GameDataHelper.UpgradebleSuccess(levelUpData);
            resulLevelUp?.Invoke(true);
        }

        public void EquipRarityUp(EquipmentDataModel equipSavedData
            , Action<bool> resultRarityUP)
        {
            // The next rarity is the current ID + 1. Example: rarity 2 looks up the row whose
            // RarityID is 3.
            var nextLevel = equipSavedData.rarity + 1;
            var rarityUp = GetERarityUp(equipSavedData.ingame_id, nextLevel);

            if (rarityUp == null)
            {
                resultRarityUP?.Invoke(false);
                return;
            }
            if (!IsEnoughItem(rarityUp))
            {
                resultRarityUP?.Invoke(false);
                return;
            }
            // The saved rarity is raised before UpgradebleSuccess runs, and only after both checks
            // have passed.
            equipSavedData.rarity++;
            Helper.GameDataHelper.UpgradebleSuccess(rarityUp);
            resultRarityUP?.Invoke(true);
        }

        /// <summary>
        /// Each required item must be in the inventory with a count at least equal to the
        /// requirement. Example: needing 5 of an item while holding 3 returns false. An empty
        /// requirement dictionary returns true.
        /// </summary>
        public bool IsEnoughItem(IUpgradeable upgradeable)
        {
            foreach (var reqItems in upgradeable.upgradeItemDic)
            {
                if (userInventory.TryGetItem(reqItems.Key.ID, out var item))
                {
                    if (item.count >= reqItems.Value) continue;
                    return false;
                }

                return false;
            }

            return true;
        }

        private IEquipRarityUpData GetERarityUpData(int equipId, int rarityId)
        {
            var equips = content.Storage.EquipRarityUpData;
            if (!equips.ContainsKey(equipId))
            {
                return null;
            }

            // Returns null when no row in the equipment's list has this RarityID.
            return equips[equipId].Find(x => x.RarityID == rarityId);
        }

        private IEquipLevelUpData GetELevelUpData(int equipId, int level)
        {
            var equipsLevelUp = content.Storage.EquipLevelupData;
            if (!equipsLevelUp.ContainsKey(equipId))
            {
                return null;
            }

            // Level 1 maps to index 0. ElementAtOrDefault yields null for indices past the end and
            // for level 0 or below, so a missing level reads as "no data" instead of throwing.
            return equipsLevelUp[equipId].ElementAtOrDefault(level - 1);
        }

        public IEquipLevelUp GetELevelUp(int equipId, int level)
        {
            var eLevelUp = GetELevelUpData(equipId, level);
            if (eLevelUp == null)
            {
                return null;
            }

            return new EquipLevelUp(eLevelUp);
        }

        public IEquipRarityUp GetERarityUp(int equipId, int rarityId)
        {
            var eRarityUpData = GetERarityUpData(equipId, rarityId);
            if (eRarityUpData == null)
            {
                return null;
            }

            return new EquipRarityUp(eRarityUpData);
        }
        
        public IEquipmentSet GetEquipSet(int setId)
        {
            // A cached set is returned before storage is consulted.
            if (dicEquipSet.ContainsKey(setId))
            {
                return dicEquipSet[setId];
            }
            
            IEquipmentSetData eSetData = null;
            if (content.Storage.EquipSetDatas.ContainsKey(setId))
            {
                eSetData = content.Storage.EquipSetDatas[setId];
            }

            if (eSetData == null)
            {
                return null;
            }
            
            var set = new EquipmentSet(eSetData);
            dicEquipSet.Add(setId, set);
            return dicEquipSet[setId];
        }

        /// <summary>
        /// Scales each upgrade stat by the rarity bonus from EquipmentDataHelper. Example:
        /// StatValue 10 with a bonus of 1.5 gives 15. The fresh UpStatFLoat is created with only
        /// its Id set, so its value comes only from this product.
        /// </summary>
        public ICharacterStatModifier GetStat(IUpgradeable upgradeable, int rarity, int equipId)
        {
            var upStats = new List<UpStatFLoat>();
            var bonus = EquipmentDataHelper.GetBonusRarity(equipId, rarity);
            foreach (var stat in upgradeable.upgradeStats)
            {
                var newStat = new UpStatFLoat
                {
                    Id = stat.Id
                };
                newStat.StatValue += stat.StatValue * bonus;
                upStats.Add(newStat);
            }
            return CharacterDataHelper.GetStatModifiers(upStats);
        }

        /// <summary>
        /// Unscaled version that uses the upgrade stats exactly as stored.
        /// </summary>
        public ICharacterStatModifier GetStat(IUpgradeable upgradeable)
        {
            return CharacterDataHelper.GetStatModifiers(upgradeable.upgradeStats);
        }

        /// <summary>
        /// Sums the stats of every rarity row from 1 up to the given rarity, merging by stat ID.
        /// Example: rows giving 5 and 3 of one stat yield 8. A rarity of 0 or less gives an empty
        /// modifier list.
        /// </summary>
        public ICharacterStatModifier GetUnlockRarityStat(int rarity, int equipId)
        {
            var dic = new Dictionary<int, UpStatFLoat>();
            for (int i = 1; i <= rarity; i++)
            {
                var reRarityUp = GetERarityUp(equipId, i);
                foreach (var stat in reRarityUp.upgradeStats)
                {
                    if (dic.ContainsKey(stat.Id))
                    {
                        dic[stat.Id].StatValue += stat.StatValue;
                    }
                    else
                    {
                        UpStatFLoat newStat = new UpStatFLoat
                        {
                            Id = stat.Id,
                            StatValue = stat.StatValue
                        };
                        dic.Add(stat.Id, newStat);
                    }
                }
            }
            return CharacterDataHelper.GetStatModifiers(new List<UpStatFLoat>(dic.Values));
        }

        /// <summary>
        /// An unknown set ID gives modifiers built from an empty stat list. Otherwise the second
        /// element of UpgradeStats for the equipped piece count is used.
        /// </summary>
        public ICharacterStatModifier GetEquipSetStat(int numberSet, int setId)
        {
            var upStats = new List<UpStatFLoat>();
            var eSet = GetEquipSet(setId);
            if (eSet != null)
            {
                upStats = eSet.UpgradeStats(numberSet).Item2;
            }
            return CharacterDataHelper.GetStatModifiers(upStats);
        }

        /// <summary>
        /// Returns null, not an empty list, when the equipment has no rarity rows. Rows keep
        /// storage order.
        /// </summary>
        public List<IEquipRarityUp> GetERarties(int equipId)
        {
            var rarities = new List<IEquipRarityUp>();
            var equips = content.Storage.EquipRarityUpData;
            if (!equips.ContainsKey(equipId))
            {
                return null;
            }
            foreach (var rarity in equips[equipId])
            {
                rarities.Add(new EquipRarityUp(rarity));
            }

            return rarities;
        }

        /// <summary>
        /// Merges the detach items for the current level and the current rarity, adding counts for
        /// items found in both. Example: 4 of an item from level and 6 from rarity gives 10.
        /// Missing rows count as empty.
        /// </summary>
        public Dictionary<IGameItem, int> DetachItems(EquipmentDataModel equipSavedData)
        {
            var items = LevelDetachItems(equipSavedData.ingame_id, equipSavedData.level) ?? new Dictionary<IGameItem, int>();
            foreach (var item in RarityDetachItems(equipSavedData.ingame_id, equipSavedData.rarity) ?? new Dictionary<IGameItem, int>())
            {
                if (items.ContainsKey(item.Key))
                {
                    items[item.Key] += item.Value;
                }
                else
                {
                    items.Add(item.Key, item.Value);
                }
            }
            return items;
        }

        /// <summary>
        /// Uses the row for the current level, so it returns what that level's row lists as detach
        /// items.
        /// </summary>
        private Dictionary<IGameItem, int> LevelDetachItems(int equipId, int level)
        {
            var levelUp = GetELevelUp(equipId, level);
            if (levelUp == null)
            {
                return null;
            }

            return levelUp.detachItemDic;
        }

        private Dictionary<IGameItem, int> RarityDetachItems(int equipId, int rarity)
        {
            var rarityUp = GetERarityUp(equipId, rarity);
            if (rarityUp == null)
            {
                return null;
            }
            return rarityUp.detachItemDic;
        }
    }
}
