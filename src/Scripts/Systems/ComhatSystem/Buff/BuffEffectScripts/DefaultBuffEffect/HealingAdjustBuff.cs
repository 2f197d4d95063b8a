/*
 * Heal effect that restores a random percentage of the target's hp stat total when triggered,
 * unless current health already reaches that total, and heals again on each later stack change
 * once it has triggered.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using Content.Resource.Scripts.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class HealingAdjustBuff : ABuffEffect
    {
        private bool _triggered;
        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }
        
        public override void OnTrigger()
        {
            base.OnTrigger();
            // Set before the full-health check, so a stack change still re-runs the heal after a
            // trigger that healed nothing.
            _triggered = true;

            if (TargetUnit.Stats.CurrentHealthPoint >= TargetUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.hp).Total) return;

            // Float Random.Range picks a percent between Cookie1 and Cookie2: Cookie1 5, Cookie2
            // 10 and hp total 1000 heal 50 to 100.
            var healAmount = UnityEngine.Random.Range(BuffEffectData.Cookie1,BuffEffectData.Cookie2) / 100 * TargetUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.hp).Total;
            Helper.GameplayHelper.TriggerTakeHealAction(new HealEventParameters()
            {
                From = FromUnit,
                Target = TargetUnit,
                SpellSource = null,
                Amount = healAmount,
                Projectile = null
            });
        }

        public override void OnEnd()
        {
            base.OnEnd();
            _triggered = false;
        }

        public override void OnSetStack()
        {
            base.OnSetStack();
            if (StackCount < 1) return;
            
            if (_triggered) OnTrigger();
        }

        public HealingAdjustBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
