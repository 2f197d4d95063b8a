/*
 * A perk over perk data that checks level and rarity eligibility, unlocks, and reports success
 * through an int callback.
 */
using System;

namespace CombatSystem.Core
{
    public interface IPerk : IDataWrapper<IPerkData>
    {
        Action<int> OnUnlockSucess { get; set; }

        bool EligibleLevelUnlock(int level);

        bool EligibleRarityUnlock(int rarityID);

        bool CanUnlock(int level, int rarityId);

        void Unlock();
        void Unlock(int level, int rarityID);
    }
}
