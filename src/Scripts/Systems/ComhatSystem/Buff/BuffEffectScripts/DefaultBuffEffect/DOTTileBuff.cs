/*
 * Damage-over-time effect that deals, per trigger, a flat amount plus a fraction of the target's
 * hp stat total as physical damage from the source unit, with no stack scaling.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using DataAccess.RuntimeData.Scripts;
using System;
using System.Collections.Generic;
namespace CombatSystem.Scripts
{
    public class DOTTileBuff : ABuffEffect
    {
        public float flatDamage;
        public float percentDamage;

        private DamageEventParameters parameters = new DamageEventParameters();

        public DOTTileBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
            : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            flatDamage = Convert.ToInt32(GameHelper.GetDataValueByName("flat_damage", BuffEffectData.AdditionalData));
            // flat_damage is used as stored, while percent_damage is divided by 100, so 5 becomes
            // 0.05.
            percentDamage = Convert.ToInt32(GameHelper.GetDataValueByName("percent_damage", BuffEffectData.AdditionalData))/100f;
        }

        public override BuffEffectType GetType() => BuffEffectType.Damage;

        public override void OnTrigger()
        {
            base.OnTrigger();

          
            // Parameters and a new single-target list are rebuilt on every trigger, so the current
            // TargetUnit is the one hit.
            parameters.From = FromUnit;
            parameters.DamageType = DamageType.Physic;
            parameters.CritRate = 0;
            parameters.CritDamageRate = 0;
            parameters.TrueHitRate = 100;
            parameters.Targets = new List<IAttackableUnit>()
            {
              TargetUnit
            };
            
            var HP = TargetUnit.Stats.GetBaseStat(BaseStatDefinitions.hp).Total;

            // Flat 20, percent 5 and an hp total of 1000 give 20 + 0.05 * 1000 = 70.
            var DOT = flatDamage + percentDamage* HP;

            parameters.Damage = DOT;
            Helper.GameplayHelper.TriggerTakeDamageAction(parameters);
        }
    }
}
