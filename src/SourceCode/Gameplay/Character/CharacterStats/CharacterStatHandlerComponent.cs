/*
 * Keeps a character's stats in a dictionary keyed by stat ID and tracks current health and virtual
 * health against them. InitCharacterStats must run first: it fills the dictionary from the data's
 * base stats, merges the shared additional stats, and caches the regen, max HP, healing and
 * virtual HP stats that the other methods read. Modifiers are applied to or removed from
 * individual stats, after which RefreshStats clamps health to the new maximum. Each health change
 * posts a CharacterHpChange event carrying current HP, max HP and the virtual HP values.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using Scripts.Configs;
using UnityEngine;
using System.Linq;
using CombatSystem.Scripts;
using Helper;

namespace CombatSystem.GamePlay
{
    public class CharacterStatHandlerComponent : ACharacterStatHandler, ICharacterStats
    {
        [SerializeField] private Stat         hpRegentStat;
        [SerializeField] private Stat         hpRegenByMaxHpPercent;
        [SerializeField] private Stat         maxHpStat;
        [SerializeField] private Stat         healModify;
        [SerializeField] private Stat         hpVirtualStat;
        
        [field: SerializeField] public float CurrentHealthPoint { get; set; }
        [field: SerializeField] public float CurrentHpVirtual   { get; set; }
        [field: SerializeField] public float MaxHpVirtual       { get; set; }
        [field: SerializeField] public bool? overrideBounce     { get; set; }
        [field: SerializeField] public bool? overridePierce     { get; set; }
        [field: SerializeField] public int? overrideBounceLimit { get; set; }
        [field: SerializeField] public int? overridePierceLimit { get; set; }
        public                         IPerk[] Perks             { get; set; }

        public  IAttackableUnit                      Owner { get; set; }
        private Dictionary<int, Stat>                stats;
        /// <summary>
        /// Builds a new dictionary from stats on each access, so each GetBaseStat,
        /// GetAdditionalStat and GetBaseStatByID call copies the whole table.
        /// </summary>
        public  Dictionary<int, IStat>               Stats => stats.ToDictionary(k => k.Key, v => (IStat)v.Value);

        [field: SerializeField] public int   Level      { get; private set; }
        [field: SerializeField] public float HpGain     { get; private set; }
        [field: SerializeField] public float AttackGain { get; private set; }
        [field: SerializeField] public float DefendGain { get; private set; }

        public override ICharacterStats CharacterStats => this;

        public void InitCharacterStats(IAttackableUnit owner, ICharacterStatsData statData)
        {
            Owner = owner;

            if (stats == null)
            {
                stats = new Dictionary<int, Stat>();
            }
            else
            {
                stats.Clear();
            }

            // Base stats go in first; an additional stat whose ID is already present is folded
            // into that stat as a modifier by AddStat rather than replacing it.
            InitializeStats(statData.GetBaseStats());
            var backupStats = CharacterDataHelper.GetAdditionalStats();
            InitializeStats(backupStats);

            HpGain = statData.HpRegen;
            AttackGain = statData.AttackGain;
            DefendGain = statData.DefendGain;

            // These lookups need the dictionary filled above; the cached stats are what OnUpdate,
            // RefreshStats and the health methods read.
            hpRegentStat = GetBaseStat(BaseStatDefinitions.hp_gen) as Stat;
            hpRegenByMaxHpPercent = GetAdditionalStat(AdditionalStatDefinitions.max_hp_percent_regen) as Stat;
            maxHpStat = GetBaseStat(BaseStatDefinitions.hp) as Stat;
            healModify = GetAdditionalStat(AdditionalStatDefinitions.healing_modify) as Stat;
            hpVirtualStat = GetAdditionalStat(AdditionalStatDefinitions.hp_virtual) as Stat;

            // Health starts full and virtual health starts at its stat total, with no recorded
            // virtual maximum.
            CurrentHealthPoint = maxHpStat.Total;
            CurrentHpVirtual = hpVirtualStat.Total;
            MaxHpVirtual = 0;
       

        }

        private void InitializeStats(IStat[] stats)
        {
            foreach (var stat in stats)
            {
                AddStat(stat);
            }
        }

        /// <summary>
        /// A duplicate ID does not add a second entry: the incoming stat's base value and bonuses
        /// become a StatModifier on the existing stat.
        /// </summary>
        public void AddStat(IStat stat)
        {
            if (stats.ContainsKey(stat.StatData.ID))
            {
                GetBaseStatByID(stat.StatData.ID).ApplyStatModifier(new StatModifier(stat.StatData.ID, stat.BaseValue,
                    stat.BaseBonus, stat.PercentBaseBonus, stat.FlatBonus, stat.PercentBonus));
            }
            else
            {
                stats.Add(stat.StatData.ID, stat as Stat);
            }
        }

        public void OnUpdate(float deltaTime)
        {
            // Regen per second is (flat regen + percent regen × max HP) × (1 + healing modifier);
            // e.g. flat 2, percent 0.01, max 500 and modifier 0.2 give 7 × 1.2 = 8.4 per second,
            // or 4.2 for a 0.5 s frame.
            if (hpRegentStat.Total > 0 || hpRegenByMaxHpPercent.Total > 0)
            {
                // Units at 0 HP or less and units already at full HP do not regenerate, and the
                // result is capped at max HP.
                if (CurrentHealthPoint > 0 && CurrentHealthPoint < maxHpStat.Total)
                {
                    CurrentHealthPoint = Mathf.Min(
                        CurrentHealthPoint + ((hpRegentStat.Total + (hpRegenByMaxHpPercent.Total * maxHpStat.Total)) *
                            (1 + healModify.Total)) * deltaTime, maxHpStat.Total);
                    APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange,
                        new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint,
                            maxHpStat.Total, CurrentHpVirtual, MaxHpVirtual));
                }
            }
        }

        public void LevelUp()
        {
            Level++;
        }

        public void AddModifier(ICharacterStatModifier statModifier)
        {
            if (statModifier == null)
            {
                return;
            }

            // Modifiers whose stat ID is not in the dictionary are skipped.
            foreach (var modifier in statModifier.Modifiers)
            {
                GetBaseStatByID(modifier.StatID)?.ApplyStatModifier(modifier);
            }

            RefreshStats();
        }

        public void RemoveModifier(ICharacterStatModifier statModifier)
        {
            if (statModifier == null)
            {
                return;
            }

            foreach (var modifier in statModifier.Modifiers)
            {
                GetBaseStatByID(modifier.StatID)?.RemoveStatModifier(modifier);
            }

            RefreshStats();
        }

        public void RefreshStats()
        {
            // Only lowers HP when max HP has dropped below it; a raised maximum leaves current HP
            // unchanged.
            var currentHp = CurrentHealthPoint;
            CurrentHealthPoint = maxHpStat.Total < currentHp ? maxHpStat.Total : currentHp;
            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange,
                new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total,
                    CurrentHpVirtual, MaxHpVirtual));
        }
        
        public void SetLevel(int level)
        {
            // Raises the level one step at a time; a target at or below the current level does
            // nothing.
            while (Level < level)
            {
                LevelUp();
            }
        }

        public float GetCurrentHealthPointPercent()
        {
            return CurrentHealthPoint / maxHpStat.Total;
        }

        public void SetCurrentPercentHP(float percent)
        {
            // Not clamped: a percent of 0.5 with max HP 400 sets 200, and values above 1 put HP
            // over the maximum.
            CurrentHealthPoint = maxHpStat.Total * percent;

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange,
                new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total,
                    CurrentHpVirtual, MaxHpVirtual));
        }

        public void AddHpVirtualByValue(float value)
        {
            // When the recorded maximum is already below the current virtual HP, it is reset
            // before the new amount is added.
            if (MaxHpVirtual < CurrentHpVirtual)
            {
                MaxHpVirtual = 0f;
            }

            // The base value is replaced, not added to, so the stat's Total reflects only this
            // call's amount plus any bonuses on the stat.
            hpVirtualStat.BaseValue = value;
            
            MaxHpVirtual += value;
            CurrentHpVirtual += hpVirtualStat.Total;
            // E.g. from 0/0, adding 100 with Total 100 gives current 100 and max 100; adding 50
            // next gives current 150 and max 150.
            MaxHpVirtual = Mathf.Max(MaxHpVirtual, hpVirtualStat.Total);

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange,
                new CharacterHpChangeEventData(Owner, CurrentHealthPoint, CurrentHealthPoint, maxHpStat.Total,
                    CurrentHpVirtual, MaxHpVirtual));
        }

        public float AddHpVirtualByPercent(float percent)
        {
            // The amount is a share of max HP, e.g. 0.2 × 500 = 100; the returned value is this
            // raw amount, not the stat Total actually added.
            var value = maxHpStat.Total * percent;
            AddHpVirtualByValue(value);

            return value;
        }

        public IStat GetBaseStat(BaseStatDefinitions statDefinition)
        {
            if (Stats.TryGetValue((int)statDefinition, out var result))
            {
                return result;
            }

            return null;
        }

        public IStat GetAdditionalStat(AdditionalStatDefinitions statDefinition)
        {
            if (Stats.TryGetValue((int)statDefinition, out var result))
            {
                return result;
            }

            return null;
        }
        
        public IStat GetBaseStatByID(int id)
        {
            if (Stats.TryGetValue(id, out var result))
            {
                return result;
            }

            return null;
        }
    }
}
