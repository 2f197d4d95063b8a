/*
 * Damage effect that hits the target once, when the effect is added, for a flat amount plus a
 * percent of the source's attack total; it adds no behaviour to triggering.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using DataAccess.RuntimeData.Scripts;

namespace CombatSystem.Scripts
{
    public class TriggerDamageEffect : ABuffEffect
    {
        private DamageEventParameters parameters = new DamageEventParameters();
        private float flatBonus;
        private float percentBonus;



        private IStat fromUnitAttackStat;
        private float damage;

        public TriggerDamageEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            fromUnitAttackStat = FromUnit.Stats.GetBaseStat(BaseStatDefinitions.atk);

            flatBonus = Convert.ToInt32(GameHelper.GetDataValueByName("flat_bonus", BuffEffectData.AdditionalData)) / 1000f;
            percentBonus = Convert.ToInt32(GameHelper.GetDataValueByName("percent_bonus", BuffEffectData.AdditionalData)) / 1000f;

            parameters.From = FromUnit;
            // damage is still 0 here; OnAdd sets the real value before the action fires.
            parameters.Damage = damage;

            parameters.DamageType = DamageType.Physic;
            parameters.CritRate = 0;
            parameters.CritDamageRate = 0;
            parameters.TrueHitRate = 100;
            parameters.Targets = new List<IAttackableUnit>()
            {
                targetUnit
            };
        }

        /// <summary>
        /// Has no base.OnAdd call. flat_bonus 50000 and percent_bonus 100000 give 50 and 100, so
        /// attack 200 deals 50 + 200 = 250.
        /// </summary>
        public override void OnAdd()
        {
            damage = flatBonus + fromUnitAttackStat.Total * (percentBonus/100f);
            parameters.Damage = damage;
            Helper.GameplayHelper.TriggerTakeDamageAction(parameters);
        }

        public override BuffEffectType GetType() => BuffEffectType.Damage;
    }
}
