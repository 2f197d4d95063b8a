/*
 * Abstract base for dungeon-wide session data: the dungeon config, the per-floor experience config
 * and the total experience. Subclasses implement reward queries by floor, buff pool queries that
 * filter out collected buffs, tier priority setup and buff data initialisation. The three virtual
 * setters are the base class's only concrete code; each writes the matching abstract property
 * through its protected setter, so subclasses choose where the values are stored.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ADungeonSession : MonoBehaviour, IDungeonSession
    {
        public abstract IDungeonConfig DungeonConfig { get; protected set; }
        
        public abstract IExperiencePerFloorConfig DungeonExpConfig { get; protected set; }

        public abstract float DungeonTotalExperience { get; protected set; }
        
        public abstract IEnumerable<IDungeonRewardConfig> GetAllDungeonRewards();

        public abstract int GetAvailablePoolAmount();

        public abstract IEnumerable<IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff);

        public abstract IEnumerable<IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff, AttackType attackMode);

        public abstract IEnumerable<IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff, AttackType attackMode, IEnumerable<int> exceptBuff);

        public abstract IEnumerable<IDungeonRewardConfig> GetDungeonRewardAtFloor(int floor);

        public abstract IEnumerable<IDungeonRewardConfig> GetDungeonRewardTillFloor(int floor);

        public abstract float GetExperienceNeedForPowerUp(IDungeonConfig config, int powerUpLevel);

        public abstract void InitializeBuffData(IEnumerable<int> buffIds, IEnumerable<int> extraBuffIds, bool isDungeonUnlocked, float totalExperience);

        public abstract void InitializeBuffsData(IDungeonConfig dungeonConfig, bool isDungeonUnlocked);

        public abstract void InitializeTierPriority();

        public abstract void RemoveBuffAvailable(IDungeonBuffConfig buff);

        /// <summary>
        /// Goes through the protected setter, so an override of DungeonConfig decides how the value
        /// is stored.
        /// </summary>
        public virtual void SetDungeonConfig(IDungeonConfig config)
        {
            DungeonConfig = config;
        }

        public virtual void SetDungeonExpConfig(IExperiencePerFloorConfig config)
        {
            DungeonExpConfig = config;
        }

        public virtual void SetDungeonTotalExperience(float value)
        {
            DungeonTotalExperience = value;
        }
    }
}
