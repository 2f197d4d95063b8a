/*
 * Wraps perk data and decides whether the perk unlocks for a given level and rarity, reporting
 * success by invoking OnUnlockSucess with the perk's skill ID. Unlock(level, rarityID) checks both
 * gates through CanUnlock before it calls the unconditional Unlock().
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public class Perk : IPerk
    {
        public IPerkData Data { get; private set; }
        public Perk(IPerkData data)
        {
            InitData(data);
        }
        public System.Action<int> OnUnlockSucess { get; set; }

        public void InitData(IPerkData data)
        {
            Data = data;
        }

        public bool CanUnlock(int level, int rarityId)
        {
            return EligibleLevelUnlock(level) && EligibleRarityUnlock(rarityId);
        }
        public bool EligibleLevelUnlock(int level)
        {
            // A negative LevelUnlock means no level requirement: LevelUnlock 5 passes for level 5
            // or higher, and LevelUnlock -1 passes for any level.
            return Data.LevelUnlock < 0 || level >= Data.LevelUnlock;
        }
        public bool EligibleRarityUnlock(int rarityID)
        {
            return Data.RarityUnlock < 0 || rarityID >= Data.RarityUnlock;
        }
        /// <summary>
        /// Fires the callback with no eligibility check; when nothing is subscribed, nothing
        /// happens.
        /// </summary>
        public void Unlock()
        {
            OnUnlockSucess?.Invoke(Data.SkillID);
        }

        public void Unlock(int level, int rarityID)
        {
            if (!CanUnlock(level, rarityID)) { return; }

            Unlock();
        }
    }
}
