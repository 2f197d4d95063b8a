/*
 * Variant of AddBuffEffect that, on each trigger, applies the buff with the inherited
 * buffShouldAddId from the source unit to the target.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;

namespace CombatSystem.Scripts
{
    public class AddBuffTriggerEffect : AddBuffEffect
    {
        public AddBuffTriggerEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
               IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }

        public override void OnTrigger()
        {
            base.OnTrigger();

            GameplayHelper.TriggerTakeBuffAction(new TakeBuffParameters(buffShouldAddId, FromUnit, TargetUnit, null, false));
        }

        /// <summary>
        /// Empty override, so AddBuffEffect's OnAdd does not run when this effect is added.
        /// </summary>
        public override void OnAdd()
        {
           
        }
    }
}
