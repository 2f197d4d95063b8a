/*
 * Looks up rarity definitions and rarity upgrades from ContentManager storage and applies upgrades
 * when the user inventory holds the required items. Rarity objects are cached by id and rarity
 * data by name; misses are not cached, so a missing id or name is looked up again on each call.
 * RarityUp checks items first, then sets the success callback and runs the upgrade.
 */
using System.Collections.Generic;
using System.Linq;

namespace CombatSystem.Core
{
    public class RarityService : IRarityService
    {
        private Content.ContentManager contentManager => Content.ContentManager.Instance;
        private ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;

        /// <summary>
        /// Cache of Rarity objects built by GetRarity, keyed by rarity id.
        /// </summary>
        private Dictionary<int, IRarity> rarityDic = new Dictionary<int, IRarity>();
        /// <summary>
        /// Cache for GetRarityData(string), keyed by the exact name string passed in.
        /// </summary>
        Dictionary<string, IRarityData> rarityDataDic = new Dictionary<string, IRarityData>();
        public ICharacterStatModifier GetRarityUpStat(IRarityUp rarityUp)
        {
            return Helper.CharacterDataHelper.GetStatModifiers(rarityUp.upgradeStats);
        }

        public IRarity GetRarity(int id)
        {
            if (rarityDic.ContainsKey(id))
            {
                return rarityDic[id];
            }

            IRarityData rarityData = GetRarityData(id);
            if (rarityData != null)
            {
                var rarity = new Rarity(rarityData);
                rarityDic.Add(id, rarity);
                return rarity;
            }

            return null;
        }

        public IRarityData GetRarityData(int id)
        {
            if (contentManager.Storage.RarityData.ContainsKey(id))
            {
                return contentManager.Storage.RarityData[id];
            }

            return null;
        }

        public IRarityUp GetRarityUp(int objId, int rarityId)
        {
            var rarityData = GetRarityUpData(objId, rarityId);
            if (rarityData != null)
            {
                return new RarityUp(rarityData);
            }

            return null;
        }

        public IRarityUpData GetRarityUpData(int objId, int rarityId)
        {
            var rarityDatas = contentManager.Storage.RarityUpData;
            if (rarityDatas.ContainsKey(objId))
            {
                // An object can have several rarity-up entries; this picks the first with the
                // requested rarity id, or null.
                return rarityDatas[objId].Find(x => x.RarityID == rarityId);
            }

            return null;
        }

        /// <summary>
        /// The callback is assigned before Upgrade so it is in place when the upgrade reports
        /// success; if items are short, neither happens.
        /// </summary>
        public void RarityUp(IRarityUp rarityUp, System.Action<int> upgradeSucess)
        {
            if (IsEnoughItemUpgrde(rarityUp))
            {
                rarityUp.OnUpgradeSuccess = upgradeSucess;
                rarityUp.Upgrade();
            }
        }

        /// <summary>
        /// Same rule as the level-up check: a missing item or a count below the requirement fails,
        /// and an empty requirement set passes.
        /// </summary>
        public bool IsEnoughItemUpgrde(IRarityUp rarityUp)
        {
            foreach (var reqItems in rarityUp.upgradeItemDic)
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

        /// <summary>
        /// Only id 5 counts as maximum.
        /// </summary>
        public bool IsMaxRarity(int id)
        {
            return id == 5;
        }

        public IRarityData GetRarityData(string name)
        {
            var rarityData = contentManager.Storage.RarityData;
            if (rarityDataDic.ContainsKey(name))
            {
                return rarityDataDic[name];
            }

            // The match ignores case but the cache key keeps the caller's casing, so names
            // differing only in case each get their own entry for the same data.
            var data = rarityData.Values.FirstOrDefault(x => string.Compare(x.Name, name, System.StringComparison.OrdinalIgnoreCase) == 0);
            if (data != null)
            {
                rarityDataDic.Add(name, data);
            }

            return data;
        }

        
    }


}
