/*
 * Damage-over-time effect that deals physical damage on each trigger from the source unit's attack
 * total, four data-driven bonuses and the stack count. The constructor parses the bonuses and
 * fills one DamageEventParameters object that every tick reuses with only Damage changed, and the
 * cached attack stat is fetched again in OnHeroRevived.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Content.Resource.Scripts.GamePlay;
using DataAccess.RuntimeData.Scripts;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class DOTBuff : ABuffEffect
    {
        private DamageEventParameters parameters = new DamageEventParameters();

        private float totalPercentBonus;
        private float totalFlatBonus;
        private float initDamagePercentBonus;
        private float initDamageFlatBonus;
        private float calculatedDamage;



        private IStat fromUnitAttackStat;

        public DOTBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
            : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            fromUnitAttackStat = FromUnit.Stats.GetBaseStat(BaseStatDefinitions.atk);

            // Additional-data values are stored scaled by 1000, so 20000 becomes 20; a non-numeric
            // or decimal string makes Convert.ToInt32 throw during construction.
            initDamagePercentBonus = Convert.ToInt32(GameHelper.GetDataValueByName("init_damage_percent", BuffEffectData.AdditionalData)) / 1000f;
            initDamageFlatBonus = Convert.ToInt32(GameHelper.GetDataValueByName("init_damage_flat", BuffEffectData.AdditionalData)) / 1000f;   
            totalPercentBonus = Convert.ToInt32(GameHelper.GetDataValueByName("total_percent_bonus", BuffEffectData.AdditionalData))/1000f;
            totalFlatBonus = Convert.ToInt32(GameHelper.GetDataValueByName("total_flat_bonus", BuffEffectData.AdditionalData)) / 1000f;

            parameters.From = FromUnit;
            parameters.DamageType = DamageType.Physic;
            parameters.CritRate = 0;
            parameters.CritDamageRate = 0;
            parameters.TrueHitRate = 100;
            parameters.Targets = new List<IAttackableUnit>()
            {
                targetUnit
            };
        }

        protected override void OnHeroRevived(object obj)
        {
            base.OnHeroRevived(obj);
            // Later ticks then read the stat object Stats returns after revival, not the one
            // cached at construction.
            fromUnitAttackStat = FromUnit.Stats.GetBaseStat(BaseStatDefinitions.atk);

        }

        public override BuffEffectType GetType() => BuffEffectType.Damage;

        public override void OnTrigger()
        {
            base.OnTrigger();
            // Without an attack stat the tick deals nothing, not even the initial bonus.
            if (fromUnitAttackStat == null)
                return;
            
            // Percent terms are percentages of attack: total_percent_bonus 50000 gives 50, so
            // attack 200 and total_flat_bonus 10000 give 110 per stack, 220 at two stacks.
            calculatedDamage = (fromUnitAttackStat.Total * (totalPercentBonus / 100f) + totalFlatBonus) * StackCount;
                // The initial term is added only on ticks where StackCount is exactly 1, so it is
                // multiplied by 1.
                if (StackCount == 1)
            {
                calculatedDamage += (fromUnitAttackStat.Total * (initDamagePercentBonus / 100f) + initDamageFlatBonus) * StackCount;
            }
            parameters.Damage = calculatedDamage;
            Helper.GameplayHelper.TriggerTakeDamageAction(parameters);
        }
    }
}
