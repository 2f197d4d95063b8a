/*
 * Builds level-up objects from content data and checks them against the user inventory before
 * applying them. GetLevelUp wraps the per-character data that GetLevelUpData finds.
 * IsEnoughItemsUpgrade compares each required item with inventory counts, and Levelup calls
 * Upgrade only when that check passes.
 */
namespace CombatSystem.Core
{
    public class LevelUpService : ILevelupService
    {
        private Content.ContentManager contentManager => Content.ContentManager.Instance;
        private ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;
        public LevelUpService()
        {
        }

        public ILevelUp GetLevelUp(int level, int idChar)
        {
            var dataLevelUp = GetLevelUpData(level, idChar);
            if (dataLevelUp != null)
            {
                return new LevelUp(dataLevelUp);
            }

            return null;
        }

        /// <summary>
        /// Returns false as soon as any required item is missing from the inventory or held in
        /// fewer than the required count; an empty requirement dictionary returns true.
        /// </summary>
        public bool IsEnoughItemsUpgrade(ILevelUp levelUp)
        {
            foreach (var reqItems in levelUp.upgradeItemDic)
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

        public ICharacterStatModifier GetLevelUpStat(ILevelUp levelUp)
        {
            return Helper.CharacterDataHelper.GetStatModifiersLevelUp(levelUp.upgradeStats);
        }

        /// <summary>
        /// When items are short, nothing happens and nothing is reported back to the caller.
        /// </summary>
        public void Levelup(ILevelUp levelUp)
        {
            if (IsEnoughItemsUpgrade(levelUp))
            {
                levelUp.Upgrade();
            }
        }

        /// <summary>
        /// Level 1 has no entry, and level n maps to index n-2 of the character's list, so a list
        /// of 3 entries covers levels 2 to 4 and level 5 (5 &gt; 3+1) returns null.
        /// </summary>
        private ILevelUpData GetLevelUpData(int level, int idObjUp)
        {
            var dataLevels = contentManager.Storage.LevelupData;
            if (level == 1)
            {
                return null;
            }

            if (dataLevels.ContainsKey(idObjUp))
            {
                var levels = dataLevels[idObjUp];
                if (level <= levels.Count + 1)
                {
                    return dataLevels[idObjUp][level - 2];
                }
                else
                   return null;
            }

            return null;
        }

        public bool IsMaxLevel(IRarity rarity, int level)
        {
            return rarity.IsMaxlevel(level);
        }



    }
}
