/*
 * Dungeon-wide configuration and buff pool for a run. It holds the dungeon config, per-floor
 * experience config and total experience, builds the set of buffs a player may be offered, and
 * answers reward queries by floor. Buff data is set up either from a dungeon config or from
 * explicit buff ID lists, and offers are narrowed by collected buffs, a requested count, attack
 * type and an exclusion list.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using LevelEditor.Core;

namespace CombatSystem.Core
{
    public interface IDungeonSession
    {
        IDungeonConfig DungeonConfig { get; }
        IExperiencePerFloorConfig DungeonExpConfig { get; }
        float DungeonTotalExperience { get; }

        void SetDungeonConfig(IDungeonConfig config);
        void SetDungeonExpConfig(IExperiencePerFloorConfig config);
        void SetDungeonTotalExperience(float value);

        void InitializeBuffsData(IDungeonConfig dungeonConfig, bool isDungeonUnlocked);

        /// <summary>
        /// Works from main and extra buff ID lists plus a total experience value instead of a
        /// dungeon config.
        /// </summary>
        void InitializeBuffData(IEnumerable<int> buffIds, IEnumerable<int> extraBuffIds, bool isDungeonUnlocked,
            float totalExperience);

        int GetAvailablePoolAmount();
        void InitializeTierPriority();
        IEnumerable<IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff);

        /// <summary>
        /// Each overload adds to the previous one: first a buff count and attack type, then a set
        /// of IDs to exclude.
        /// </summary>
        IEnumerable<IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff,
            AttackType attackMode);

        IEnumerable<IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff,
            AttackType attackMode, IEnumerable<int> exceptBuff);

        /// <summary>
        /// Takes one buff config out of the available pool.
        /// </summary>
        void RemoveBuffAvailable(IDungeonBuffConfig buff);
        /// <summary>
        /// Experience needed for a given power-up level, computed against the config passed in
        /// rather than the stored one.
        /// </summary>
        float GetExperienceNeedForPowerUp(IDungeonConfig config, int powerUpLevel);

        /// <summary>
        /// Rewards can be queried for a single floor, up to a floor, or for the whole dungeon.
        /// </summary>
        IEnumerable<IDungeonRewardConfig> GetDungeonRewardAtFloor(int floor);
        IEnumerable<IDungeonRewardConfig> GetDungeonRewardTillFloor(int floor);
        IEnumerable<IDungeonRewardConfig> GetAllDungeonRewards();
    }
}
