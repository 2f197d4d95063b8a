/*
 * Stat effect that overrides the target's bounce settings while active: OnAdd saves the current
 * overrideBounce and overrideBounceLimit, OnTrigger writes values from the effect data, and OnEnd
 * puts the saved values back, so OnAdd has to run before the first trigger.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using DataAccess.RuntimeData.Scripts;
using Helper;
using UnityEngine;
namespace CombatSystem.Scripts
{
    public class PierceAdjustBuff : ABuffEffect
    {
        public PierceAdjustBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }


        /// <summary>
        /// Nullable like the stats fields, so a null read in OnAdd is restored unchanged.
        /// </summary>
        private int? previousPierceLimit;
        private bool? previousPierce;

        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }

        public override void OnAdd()
        {
            base.OnAdd();
            previousPierce = TargetUnit.Stats.overrideBounce;
            previousPierceLimit = TargetUnit.Stats.overrideBounceLimit;

        }


        public override void OnTrigger()
        {
            base.OnTrigger();
            var overrideBounceValue = (int)BuffEffectData.Cookie1;

            // Any Cookie1 above zero turns the override on; 0 or a negative value writes false.
            // Cookie2 is truncated, so 3.7 sets a limit of 3.
            var overrideBounce = (overrideBounceValue > 0) ? true : false;

            var overrideBounceLimit = (int)BuffEffectData.Cookie2;

            TargetUnit.Stats.overrideBounce = overrideBounce;
            TargetUnit.Stats.overrideBounceLimit = overrideBounceLimit;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            TargetUnit.Stats.overrideBounce = previousPierce;
            TargetUnit.Stats.overrideBounceLimit = previousPierceLimit;
        }
    }
}
