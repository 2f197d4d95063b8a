/*
 * Builds the random buff choices offered during a dungeon run, and reports the run's experience
 * total and floor rewards. InitializeBuffsData or InitializeBuffData must run first. It loads tier
 * priorities, sums the experience needed and fills Pool with one record per buff ID. Each offer
 * narrows Pool to buffs whose prerequisites are met and drops records still on cooldown. It groups
 * the rest by priority and draws from those groups, weighted by each group's priority, without
 * repeats. RemoveBuffAvailable then either deletes a picked record or starts its cooldown.
 */
using Med.SafeValue;
using Saro.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace CombatSystem.GamePlay
{
    public class NormalDungeonSession : ADungeonSession
    {
        private SafeFloat dungeonTotalExperience;
        /// <summary>
        /// Fraction of the mean of distinct priorities at or below which a record is put into one
        /// shared low-priority group; see GroupPoolByPriority.
        /// </summary>
        private SafeFloat minimumBuffPriorityAverage = new SafeFloat(0.7f);
        [SerializeField]
        private List<BuffPoolRecord> Pool = new List<BuffPoolRecord>();
        /// <summary>
        /// Priority per buff tier, refilled by InitializeTierPriority. Each buff's Tier must have
        /// an entry here or the lookup in InitializeBuffData throws.
        /// </summary>
        private Dictionary<int, SafeFloat> tierPriority = new Dictionary<int, SafeFloat>();
        public override LevelEditor.Core.IDungeonConfig DungeonConfig { get; protected set; }
        public override LevelEditor.Core.IExperiencePerFloorConfig DungeonExpConfig { get; protected set; }
        public override float DungeonTotalExperience { get => dungeonTotalExperience.Value; protected set => dungeonTotalExperience.Value = value; }

        public override void SetDungeonConfig(LevelEditor.Core.IDungeonConfig config)
        {
            DungeonConfig = config;
        }

        public override void SetDungeonExpConfig(LevelEditor.Core.IExperiencePerFloorConfig config)
        {
            DungeonExpConfig = config;
        }

        public override int GetAvailablePoolAmount()
        {
            return Pool.Count;
        }

        /// <summary>
        /// Draws up to numberOfBuff buffs for the given attack type. The result is lazy: the draw
        /// happens while it is enumerated, and enumerating it again draws again.
        /// </summary>
        public override IEnumerable<CombatSystem.Core.IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff, CombatSystem.Core.AttackType attackMode)
        {
            List<BuffPoolRecord> availableBuffs = GetAvailableBuffs(Pool, collectedBuff, attackMode).ToList();
            return GetCurrentAvailableBuffs(collectedBuff, numberOfBuff, attackMode, availableBuffs);
        }
        /// <summary>
        /// For each ID in exceptBuff, only the first matching record is taken out, so a buff named
        /// there cannot be offered in this draw.
        /// </summary>
        public override IEnumerable<CombatSystem.Core.IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff, CombatSystem.Core.AttackType attackMode, IEnumerable<int> exceptBuff)
        {
            List<BuffPoolRecord> availableBuffs = GetAvailableBuffs(Pool, collectedBuff, attackMode).ToList();
            //remove the buff to avoid continuity Buff
            foreach (var item in exceptBuff)
            {
                BuffPoolRecord buff = availableBuffs.Find(x => x.Buff.BuffID == item);
                if (buff != null)
                    availableBuffs.Remove(buff);
            }
            return GetCurrentAvailableBuffs(collectedBuff, numberOfBuff, attackMode, availableBuffs);
        }
        /// <summary>
        /// Each pass regroups the remaining candidates, so the low-priority threshold is recomputed
        /// after every pick. Example: group keys 0.9, 0.5 and 0.35 sum to 1.75 and get ranges
        /// 0–0.514, 0.514–0.8 and 0.8–1. A roll of 0.6 selects the 0.5 group, and one of its
        /// records is then picked uniformly.
        /// </summary>
        private IEnumerable<CombatSystem.Core.IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff, int numberOfBuff, CombatSystem.Core.AttackType attackMode, List<BuffPoolRecord> availableBuffs)
        {
            List<BuffPoolRecord> filteredBuffs = FilterAvailableBuff(availableBuffs).ToList();
            for (int i = 0; i < numberOfBuff; i++)
            {
                Dictionary<float, List<BuffPoolRecord>> priorityGroup = GroupPoolByPriority(filteredBuffs);
                List<float> priorities = priorityGroup.Keys.ToList();
                List<(float, float, float)> scale = GetScaleRange(priorities);
                int scaleIndex = GetRangeInScale(GameHelper.PsudoRandom(), scale);
                // -1 comes back when no candidates remain or the roll falls outside every range.
                // That pass yields nothing, so fewer than numberOfBuff buffs can be returned.
                if (scaleIndex != -1)
                {
                    float priority = scale[scaleIndex].Item3;
                    List<BuffPoolRecord> buffs = priorityGroup[priority];
                    int buffIndex = UnityEngine.Random.Range(0, buffs.Count);
                    BuffPoolRecord buffPool = buffs[buffIndex];
                    // Removing the pick keeps one draw from returning the same record twice.
                    filteredBuffs.Remove(buffPool);
                    yield return buffPool.Buff;
                }
            }
        }
        /// <summary>
        /// Applies no attack-type filter and takes no exceptBuff. It always returns an array of
        /// three, with null in any slot reached after the candidates run out.
        /// </summary>
        public override IEnumerable<CombatSystem.Core.IDungeonBuffConfig> GetCurrentAvailableBuffs(IEnumerable<int> collectedBuff)
        {
            //only can show 3 buff

            List<BuffPoolRecord> availableBuffs = GetAvailableBuffs(Pool, collectedBuff);
            List<BuffPoolRecord> filteredBuffs = FilterAvailableBuff(availableBuffs).ToList();
            CombatSystem.Core.IDungeonBuffConfig[] buffsToReturn = new CombatSystem.Core.IDungeonBuffConfig[3];
            for (int i = 0; i < buffsToReturn.Length; i++)
            {
                Dictionary<float, List<BuffPoolRecord>> priorityGroup = GroupPoolByPriority(filteredBuffs);
                List<float> priorities = priorityGroup.Keys.ToList();
                List<(float, float, float)> scale = GetScaleRange(priorities);
                int scaleIndex = GetRangeInScale(GameHelper.PsudoRandom(), scale);
                if (scaleIndex != -1)
                {
                    float priority = scale[scaleIndex].Item3;
                    List<BuffPoolRecord> buffs = priorityGroup[priority];
                    int buffIndex = UnityEngine.Random.Range(0, buffs.Count);
                    BuffPoolRecord buffPool = buffs[buffIndex];
                    buffsToReturn[i] = buffPool.Buff;
                    filteredBuffs.Remove(buffPool);
                }
            }
            return buffsToReturn;

        }

        /// <summary>
        /// In Flat mode each power-up level adds ExperienceGain; otherwise each level adds
        /// ExperienceGain percent of ExperiencePerPower. Example with ExperiencePerPower 50,
        /// ExperienceGain 20 and level 5: Flat gives 50 + 100 = 150, and the other mode gives 50 ×
        /// (1 + 100/100) = 100.
        /// </summary>
        public override float GetExperienceNeedForPowerUp(LevelEditor.Core.IDungeonConfig config, int powerUpLevel)
        {
            if (config.ExperienceGainType != LevelEditor.Core.ExperienceGainType.Flat)
                return config.ExperiencePerPower * (1 + powerUpLevel * config.ExperienceGain / 100);
            else
                return config.ExperiencePerPower + powerUpLevel * config.ExperienceGain;
        }
        public override void InitializeBuffsData(LevelEditor.Core.IDungeonConfig dungeonConfig, bool isDungeonUnlocked)
        {
            float totalExperience = CalculateDungeonTotalExperience(dungeonConfig);
            InitializeBuffData(dungeonConfig.BuffIDs, dungeonConfig.BuffIDsPlus, isDungeonUnlocked, totalExperience);
        }
        /// <summary>
        /// Tier priorities must be loaded before records are built, since each record's priority is
        /// read from tierPriority. Pool is cleared, so a second call replaces the earlier buffs,
        /// and extra IDs join only when isDungeonUnlocked. Every record starts with CurrentTurn 0,
        /// so none is on cooldown.
        /// </summary>
        public override void InitializeBuffData(IEnumerable<int> buffIds, IEnumerable<int> extraBuffIds, bool isDungeonUnlocked, float totalExperience)
        {
            InitializeTierPriority();
            SetDungeonTotalExperience(totalExperience);
            Pool.Clear();
            List<int> dungeonBuffIds = new List<int>();
            dungeonBuffIds.AddRange(buffIds);
            if (isDungeonUnlocked)
                dungeonBuffIds.AddRange(extraBuffIds);
            foreach (var item in dungeonBuffIds)
            {
                var buff = CombatSystem.Content.ContentManager.Instance.GetDungeonBuffConfig(item);
                Pool.Add(new BuffPoolRecord(buff, 0, tierPriority[buff.Tier].Value));
            }
        }
        /// <summary>
        /// Sums the cost of levels 0 to PowerUp − 1. With Flat mode, ExperiencePerPower 100,
        /// ExperienceGain 20 and PowerUp 3 this is 100 + 120 + 140 = 360. A PowerUp of 0 or less
        /// gives 0.
        /// </summary>
        private float CalculateDungeonTotalExperience(LevelEditor.Core.IDungeonConfig config)
        {
            float totalExperience = 0;
            for (int i = 0; i < config.PowerUp; i++)
            {
                totalExperience += GetExperienceNeedForPowerUp(config, i);
            }
            return totalExperience;
        }

        public override void InitializeTierPriority()
        {
            tierPriority.Clear();
            foreach (var item in CombatSystem.Content.ContentManager.Instance.GetAllTiersPriority())
            {
                // TryAdd keeps the first priority seen for a tier, so a later duplicate tier is
                // ignored.
                tierPriority.TryAdd(item.Tier, new SafeFloat(item.Priority));
            }
        }

        /// <summary>
        /// Matches by reference and acts on the first match only. A buff with Turn above 0 stays in
        /// Pool with CurrentTurn set to Turn, which FilterAvailableBuff excludes while it stays
        /// above 0. Any other buff leaves Pool for good.
        /// </summary>
        public override void RemoveBuffAvailable(CombatSystem.Core.IDungeonBuffConfig buff)
        {
            for (int i = 0; i < Pool.Count; i++)
            {
                if (Pool[i].Buff == buff)
                {
                    if (buff.Turn > 0)
                    {
                        BuffPoolRecord record = Pool[i];
                        record.CurrentTurn = record.Buff.Turn;
                        Pool[i] = record;
                        break;
                    }
                    else
                    {
                        Pool.RemoveAt(i);
                        break;
                    }
                }
            }
        }
#nullable enable
        /// <summary>
        /// Reads the Pool field. A record qualifies when its target attack type matches or is 0. It
        /// must also be a repeating buff (Turn &gt; 0), a first-level buff, or a higher level whose
        /// ParentBuffID is among the collected IDs. It is evaluated lazily, so callers turn it into
        /// a list with ToList before removing records.
        /// </summary>
        private IEnumerable<BuffPoolRecord> GetAvailableBuffs(IEnumerable<BuffPoolRecord> pool, IEnumerable<int> collectedBuff, CombatSystem.Core.AttackType attackType)
        {
            foreach (var item in Pool)
            {
                if (item.Buff.TargetHeroAttackType == attackType || item.Buff.TargetHeroAttackType == 0)
                {
                    if (item.Buff.Turn > 0)
                        yield return item;
                    else if (item.Buff.Level <= 1)
                        yield return item;
                    else if (item.Buff.Level > 1 && collectedBuff.Contains(item.Buff.ParentBuffID))
                        yield return item;
                }
            }
            yield break;
        }
        /// <summary>
        /// Same prerequisite rules without the attack-type check, collected eagerly into a new
        /// list.
        /// </summary>
        private List<BuffPoolRecord> GetAvailableBuffs(List<BuffPoolRecord> pool, IEnumerable<int> collectedBuff)
        {
            List<BuffPoolRecord> buffs = new List<BuffPoolRecord>();
            foreach (var item in Pool)
            {
                if (item.Buff.Turn > 0)
                    buffs.Add(item);
                else if (item.Buff.Level <= 1)
                    buffs.Add(item);
                else if (item.Buff.Level > 1 && collectedBuff.Contains(item.Buff.ParentBuffID))
                    buffs.Add(item);
            }
            return buffs;
        }
        private IEnumerable<BuffPoolRecord> FilterAvailableBuff(List<BuffPoolRecord> buffs)
        {
            // A record with CurrentTurn above 0 is on cooldown from RemoveBuffAvailable and is
            // left out.
            return buffs.Where((BuffPoolRecord buff) => buff.CurrentTurn <= 0);
        }

        /// <summary>
        /// Group the Pool with cycle priority<br/>
        /// IE:<br/>
        /// Original <br/>
        /// Buff1 : 0.9999 <br/>
        /// Buff2 : 0.9872 <br/>
        /// Buff3 : 0.1222 <br/> 
        /// Buff4 : 0.4568 <br/>
        /// Buff5 : 0.1222 <br/>
        /// Buff6 : 0.4568 <br/>
        /// Buff7 : 0.8932 <br/>
        /// <br/>
        /// Group return priority group: <br/>
        /// Group 1 : <br/>
        /// Buff1 : 0.9999 <br/>
        /// Buff2 : 0.9872 <br/>
        /// Buff7 : 0.8932 <br/>
        /// Group 2 : <br/>
        /// Buff4 : 0.4568 <br/> 
        /// Buff6 : 0.4568 <br/>
        /// Group 3 : <br/>
        /// Buff3 : 0.1222 <br/>
        /// Buff5 : 0.1222 <br/>
        /// </summary>

        private Dictionary<float, List<BuffPoolRecord>> GroupPoolByPriority(List<BuffPoolRecord> pool)
        {
            // The threshold is 0.7 × the mean of the distinct priorities, not of every record.
            // Example: records at 0.9, 0.5, 0.5 and 0.1 give distinct values 0.9, 0.5 and 0.1, a
            // mean of 0.5 and a threshold of 0.35. The 0.1 record is filed under key 0.35, so its
            // group weighs 0.35 in the draw instead of 0.1.
            Dictionary<float, List<BuffPoolRecord>> buffPool = new Dictionary<float, List<BuffPoolRecord>>();
            List<float> allPriority = GetAllPriority(pool);
            // An empty pool gives threshold 0 and an empty dictionary.
            float minimumPriority = (allPriority.Count > 0 ? allPriority.Average() : 0f)
                * minimumBuffPriorityAverage.Value;
            foreach (var item in pool)
            {
                if (buffPool.ContainsKey(item.Priority))
                {
                    buffPool[item.Priority].Add(item);
                }
                else
                {
                    if (item.Priority <= minimumPriority)
                    {
                        if (buffPool.ContainsKey(minimumPriority))
                            buffPool[minimumPriority].Add(item);
                        else
                            buffPool.Add(minimumPriority, new List<BuffPoolRecord> { item });
                    }
                    else
                        buffPool.Add(item.Priority, new List<BuffPoolRecord> { item });
                }
            }
            return buffPool;
        }

        private List<float> GetAllPriority(List<BuffPoolRecord> pool)
        {
            List<float> priorities = new List<float>();
            foreach (var item in pool)
            {
                if (!priorities.Contains(item.Priority))
                    priorities.Add(item.Priority);
            }
            return priorities;
        }

        private List<(float min, float max, float priority)> GetScaleRange(List<float> priorities)
        {
            // Each range's width is that priority's share of the sum, and ranges are laid end to
            // end in list order.
            float totalOfPriority = priorities.Sum();
            List<(float min, float max, float priority)> scale = new List<(float min, float max, float priority)>();
            for (int i = 0; i < priorities.Count; i++)
            {
                if (i == 0)
                {
                    scale.Add((0f, priorities[i] / totalOfPriority, priorities[i]));
                }
                else if (i == priorities.Count - 1)
                    scale.Add((scale[i - 1].max, 1f, priorities[i]));
                else
                    scale.Add((scale[i - 1].max, scale[i - 1].max + priorities[i] / totalOfPriority, priorities[i]));
            }
            return scale;
        }
        private int GetRangeInScale(float value, List<(float min, float max, float priority)> scales)
        {
            for (int i = 0; i < scales.Count; i++)
            {
                // Bounds are inclusive, so a value on a shared edge goes to the lower index.
                if (scales[i].min <= value && value <= scales[i].max)
                    return i;
            }
            return -1;
        }

        public override IEnumerable<LevelEditor.Core.IDungeonRewardConfig> GetAllDungeonRewards()
        {
            // Uses DungeonConfig.ID, so SetDungeonConfig must have been called first. Each call of
            // the two methods below fetches the full list again.
            return APIManager.Data.GameViewModel.GetAllDungeonReward(DungeonConfig.ID);
        }

        public override IEnumerable<LevelEditor.Core.IDungeonRewardConfig> GetDungeonRewardAtFloor(int floor)
        {
            // Keeps rewards whose ModeLevel equals floor exactly. The method below keeps every
            // reward up to and including floor.
            return GetAllDungeonRewards().Where((LevelEditor.Core.IDungeonRewardConfig reward) => reward.ModeLevel == floor);
        }

        public override IEnumerable<LevelEditor.Core.IDungeonRewardConfig> GetDungeonRewardTillFloor(int floor)
        {
            return GetAllDungeonRewards().Where((LevelEditor.Core.IDungeonRewardConfig reward) => reward.ModeLevel <= floor);
        }

        /// <summary>
        /// This class is used to determine buff to be spawn after level up<br/>
        /// If a character have 20 power point<br/>
        /// the level 1 will have power 0 -> 10, level 2 will have 10 -> 20<br/>
        /// the pool will generate at all level where 1 -> 2, 2 -> 3, 3 -> 4, 4 -> 5 <br/>
        /// Each pool will generate 3 buff, each buff have only 1 chance to spawn. When a buff is spawned, it will be remove in the pool
        /// </summary>
        [Serializable]
        public class BuffPoolRecord
        {
            [SerializeField]
            private CombatSystem.Content.Scriptable.ScriptableDungeonBuffConfig buff;
            private SafeInt currentTurn;
            private SafeFloat priority;
            public CombatSystem.Core.IDungeonBuffConfig Buff => buff;
            /// <summary>
            /// when generate pool, set with value = buff.turn, when 1 round pass -> turn--
            /// </summary>
            public int CurrentTurn { get => currentTurn.Value; set => currentTurn.Value = value; }
            public float Priority { get => priority.Value; set => priority.Value = value; }
            public BuffPoolRecord(CombatSystem.Core.IDungeonBuffConfig buff, int currentTurn, float priority)
            {
                // The as cast stores null when the config is not a ScriptableDungeonBuffConfig,
                // and Buff then returns null.
                this.buff = buff as CombatSystem.Content.Scriptable.ScriptableDungeonBuffConfig;
                this.CurrentTurn = currentTurn;
                this.Priority = priority;
            }
        }
    }
}
