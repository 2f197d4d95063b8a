/*
 * Heal effect that, on each trigger, restores a random percentage of the target's hp stat total,
 * with no full-health check and no stack scaling.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using Content.Resource.Scripts.GamePlay;

namespace CombatSystem.Scripts
{
    public class RandomHpHealingEffect : ABuffEffect
    {

        public RandomHpHealingEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Heal;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();

            // Float Random.Range between Cookie1 and Cookie2, divided by 100: Cookie1 5, Cookie2
            // 10 and hp 1000 heal between 50 and 100.
            var healAmount = UnityEngine.Random.Range(BuffEffectData.Cookie1, BuffEffectData.Cookie2) / 100 * TargetUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.hp).Total;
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
