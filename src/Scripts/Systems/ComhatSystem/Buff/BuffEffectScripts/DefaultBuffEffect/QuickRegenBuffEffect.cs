/*
 * Heal-over-time effect that spreads a total flat heal and a total percent heal evenly over the
 * ticks of its buff, healing the target once per trigger.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Content.Resource.Scripts.GamePlay;
using DataAccess.RuntimeData.Scripts;
using System;

namespace CombatSystem.Scripts
{
    public class QuickRegenBuffEffect : ABuffEffect
    {
        private float flatHeal;
        private float percentHeal;
        private float flatHealPerTick;
        private float percentHealPerTick;

        public QuickRegenBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
            : base(buff, fromUnit, targetUnit, buffEffectData)
        {
           // Stored scaled by 1000, so flat_heal 100000 is a total of 100.
           flatHeal  = Convert.ToInt32(GameHelper.GetDataValueByName("flat_heal", BuffEffectData.AdditionalData)) / 1000f ;
           percentHeal = Convert.ToInt32(GameHelper.GetDataValueByName("percent_heal", BuffEffectData.AdditionalData)) / 1000f ;
           // The tick count is BuffTime / BuffTickTime: BuffTime 10 and tick time 2 give 5 ticks,
           // so a flat total of 100 heals 20 per tick.
           flatHealPerTick = flatHeal / (buff.BuffData.BuffTime / buff.BuffData.BuffTickTime);
           percentHealPerTick = percentHeal / (buff.BuffData.BuffTime / buff.BuffData.BuffTickTime);
        }

        public override BuffEffectType GetType() => BuffEffectType.Heal;

        public override void OnTrigger()
        {
            base.OnTrigger();

            if (TargetUnit == null)
                return;
            // The percent applies to the target's hp total: percent_heal 20000 gives 20, which is
            // 4 per tick, so hp 1000 heals 40 + 20 = 60 per tick.
            var healAmount = percentHealPerTick/100f * TargetUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.hp).Total + flatHealPerTick;

            Helper.GameplayHelper.TriggerTakeHealAction(new HealEventParameters()
            {
                From = FromUnit,
                Target = TargetUnit,
                SpellSource = null,
                Amount = healAmount,
                Projectile = null
            });
        }
    }
}
