/*
 * Holds a unit's stats keyed by integer ID, plus current health, a virtual health pool and a
 * level. InitCharacterStats must run before other members are used: the parameterless constructor
 * leaves Stats and the cached stat fields null. Initialisation fills the dictionary from base and
 * additional stat arrays, caches five frequently read stats, and starts health at the max HP
 * total. Regeneration, modifier changes, percent-HP setting and virtual HP gains each post a
 * CharacterHpChange event through APIEventManager so listeners receive the updated values.
 */
using System.Collections.Generic;
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class CharacterStats : ICharacterStats, IUpdate {
        public IAttackableUnit Owner { get; set; }

        public Dictionary<int, IStat> Stats { get; protected set; }
        public float CurrentHealthPoint { get; set; }
        public float CurrentHpVirtual { get; set; }
        public float MaxHpVirtual { get; set; }
        public IPerk[] Perks { get; set; }
        public int Level { get; private set; }
        public float HpGain { get; private set; }
        public float AttackGain { get; private set; }
        public float DefendGain { get; private set; }

        public bool? overrideBounce { get; set; } = null;
        public bool? overridePierce { get; set; } = null;
        
        public int? overrideBounceLimit { get; set; } = null;
        public int? overridePierceLimit { get; set; } = null;
        
        private IStat hpRegentStat;
        private IStat hpRegenByMaxHpPercent;
        private IStat maxHpStat;
        private IStat healModify;
        private IStat hpVirtualStat;

        public CharacterStats() {
            
        }
        
        public CharacterStats(IAttackableUnit owner, ICharacterStatsData statData) {
            InitCharacterStats(owner, statData);
        }
        
        public void InitCharacterStats(IAttackableUnit owner, ICharacterStatsData statData) {
            Owner = owner;
            Stats = new Dictionary<int, IStat>();
            statData.GetBaseStats();
            // Base stats are added before additional stats; an ID seen again is merged into the
            // earlier stat by AddStat instead of replacing it.
            InitializeStats(statData.GetBaseStats());
            InitializeStats(Helper.CharacterDataHelper.GetAdditionalStats());
            HpGain = statData.HpRegen;
            AttackGain = statData.AttackGain;
            DefendGain = statData.DefendGain;
            
            // These cached references read straight from the dictionary, so they are null when the
            // arrays lack the matching IDs.
            hpRegentStat = GetBaseStat(BaseStatDefinitions.hp_gen);
            hpRegenByMaxHpPercent = GetAdditionalStat(AdditionalStatDefinitions.max_hp_percent_regen);
            maxHpStat = GetBaseStat(BaseStatDefinitions.hp);
            healModify = GetAdditionalStat(AdditionalStatDefinitions.healing_modify);
            hpVirtualStat = GetAdditionalStat(AdditionalStatDefinitions.hp_virtual);
            
            // Health starts full at the max HP total and the virtual pool's maximum at zero.
            CurrentHealthPoint = maxHpStat.Total;
            MaxHpVirtual = 0;
        }
        
        
        private void InitializeStats(IStat[] stats) {
            foreach (IStat stat in stats) {
                AddStat(stat);
            }
        }

        /// <summary>
        /// On a duplicate ID, the incoming stat's values are applied to the existing stat as a
        /// StatModifier, so they stack; otherwise the stat object itself is stored.
        /// </summary>
        public void AddStat(IStat stat) {
            if (Stats.ContainsKey(stat.StatData.ID)) {
                GetBaseStatByID(stat.StatData.ID).ApplyStatModifier(new StatModifier(stat.StatData.ID, stat.BaseValue, stat.BaseBonus, stat.PercentBaseBonus, stat.FlatBonus, stat.PercentBonus));
            } else {
                Stats.Add(stat.StatData.ID, stat);
            }
        }

        public void OnUpdate(float deltaTime) {
            // Regeneration is flat regen plus a fraction of max HP, scaled by healing_modify and
            // deltaTime. Example: regen 5, percent 0.01, max 1000, healing 0.2, deltaTime 0.5
            // gives (5 + 10) * 1.2 * 0.5 = 9 HP, clamped to max. Units at zero HP or full health
            // skip regen and the event.
            if (hpRegentStat.Total > 0 || hpRegenByMaxHpPercent.Total > 0) {
                if (CurrentHealthPoint > 0 && CurrentHealthPoint < maxHpStat.Total) {
                    CurrentHealthPoint = Mathf.Min(CurrentHealthPoint + ((hpRegentStat.Total + hpRegenByMaxHpPercent.Total * maxHpStat.Total) * (1 + healModify.Total) * deltaTime), maxHpStat.Total);
                    APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, 
                        new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total, CurrentHpVirtual, MaxHpVirtual));
                }
            }
        }

        public void LevelUp() {
            Level++;
        }
        
        /// <summary>
        /// A null argument is ignored, and modifiers whose StatID is not in the dictionary are
        /// skipped by the null-conditional call.
        /// </summary>
        public void AddModifier(ICharacterStatModifier statModifier) {
            if (statModifier == null) {
                return;
            }
            
            foreach (IStatModifier modifier in statModifier.Modifiers)
            {
                GetBaseStatByID(modifier.StatID)?.ApplyStatModifier(modifier);
            }
            
            RefreshStats();
        }


        public void RemoveModifier(ICharacterStatModifier statModifier) {
            if (statModifier == null) {
                return;
            }
            
            foreach (IStatModifier modifier in statModifier.Modifiers)
            {
                GetBaseStatByID(modifier.StatID)?.RemoveStatModifier(modifier);
            }
            
            RefreshStats();
        }
        
        

        /// <summary>
        /// Health is clamped down to the max HP total but never raised. Example: max falls from
        /// 1000 to 800 with 900 HP, leaving 800. The event posts even when nothing changed.
        /// </summary>
        public void RefreshStats() {
            var currentHP = CurrentHealthPoint;
            CurrentHealthPoint = maxHpStat.Total < currentHP ? maxHpStat.Total : currentHP;
            
            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, 
                new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total, CurrentHpVirtual, MaxHpVirtual));
        }

        /// <summary>
        /// Only raises the level; a target at or below the current level leaves it unchanged.
        /// </summary>
        public void SetLevel(int level) {
            while (Level < level) {
                LevelUp();
            }
        }
        
        

        /// <summary>
        /// Returns a fraction of max HP; a zero max total yields an infinite or NaN float result.
        /// </summary>
        public float GetCurrentHealthPointPercent() {
            return CurrentHealthPoint/maxHpStat.Total;
        }

        /// <summary>
        /// Percent is a fraction: 0.5 with max 1000 sets 500. The result is not clamped.
        /// </summary>
        public void SetCurrentPercentHP(float percent) {
            CurrentHealthPoint = maxHpStat.Total * percent;
            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, 
                new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total, CurrentHpVirtual, MaxHpVirtual));
        }

        /// <summary>
        /// The value goes into the hp_virtual stat's base and into MaxHpVirtual, which is then
        /// raised to at least the stat's total. Example: both at 0 with no bonuses, adding 200
        /// makes base, max and current virtual HP 200.
        /// </summary>
        public void AddHpVirtualByValue(float value) {
            hpVirtualStat.BaseValue += value;
            MaxHpVirtual += value;
            MaxHpVirtual = Mathf.Max(MaxHpVirtual, hpVirtualStat.Total);

            CurrentHpVirtual = hpVirtualStat.Total;
            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, 
                new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total, CurrentHpVirtual, MaxHpVirtual));
        }

        /// <summary>
        /// Converts a fraction of max HP into an amount and returns it. Example: 0.1 of 1000 adds
        /// and returns 100.
        /// </summary>
        public float AddHpVirtualByPercent(float percent) {
            var value = maxHpStat.Total * percent;
            AddHpVirtualByValue(value);
            return value;
        }
        
        /// <summary>
        /// Enum values are cast to int, so base and additional definitions share one key space; a
        /// missing ID returns null.
        /// </summary>
        public IStat GetBaseStat(BaseStatDefinitions statDefinition) {
            if (Stats.TryGetValue((int)statDefinition, out var stat)) {
                return stat;
            }
            return null;
        }
        
        public IStat GetAdditionalStat(AdditionalStatDefinitions statDefinition) {
            if (Stats.TryGetValue((int)statDefinition, out var stat)) {
                return stat;
            }
            return null;
        }

        public IStat GetBaseStatByID(int id) {
            if (Stats.TryGetValue(id, out var stat)) {
                return stat;
            }
            return null;
        }
    }
}
