/*
 * Buff effect that deals physical damage with crits disabled on each trigger, computed from three
 * coefficients in the effect data applied to the source's attack and the target's hp stat.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Manager;
using Cysharp.Threading.Tasks;
using Helper;
using static CombatSystem.Core.BaseStatDefinitions;

namespace CombatSystem.Scripts
{
    public class DamageBuffEffect : ABuffEffect
    {
        private DamageEventParameters parameters = new DamageEventParameters();

        public DamageBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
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

        public override BuffEffectType GetType() => BuffEffectType.Damage;

        public override void OnTrigger()
        {
            base.OnTrigger();

            var targetUnit = TargetUnit;
            // Cookie1 is flat, Cookie2 scales the source's attack total and Cookie3 the target's
            // hp total, all read fresh each tick: Cookie1 10, Cookie2 0.5, attack 100 and Cookie3
            // 0 give 60. StackCount is not applied.
            var amount = BuffEffectData.Cookie1 + BuffEffectData.Cookie2 * FromUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.atk).Total + BuffEffectData.Cookie3 * targetUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.hp).Total;
            parameters.Damage = amount;
            GameplayHelper.TriggerTakeDamageAction(parameters);
        }
    }
}
