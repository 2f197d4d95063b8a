/*
 * Buff effect that, on each trigger, shortens the current cooldown of every spell the target holds
 * by a flat part plus a percent of the remaining cooldown, both scaled by stack count.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class CooldownBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Cooldown;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();

            foreach (var keyValuePair in TargetUnit.Spells)
            {
                var spell = keyValuePair.Value;

                var currentCooldown = spell.CurrentCooldown;
                // Cookie1 0.5, Cookie2 10, StackCount 2 and cooldown 8 give 0.5 * 2 + 0.1 * 2 * 8
                // = 2.6, leaving 5.4.
                var reduceCooldown = BuffEffectData.Cookie1 * StackCount + BuffEffectData.Cookie2 / 100 * StackCount * currentCooldown;
                // The result is not clamped here before it is passed on.
                spell.SetCurrentCooldown(currentCooldown - reduceCooldown);
            }
        }

        public CooldownBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
