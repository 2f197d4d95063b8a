/*
 * Buff effect that reports its type as Reloading; on trigger it runs the base trigger, then reads
 * Cookie1 as a reduce percent and casts Cookie2 to RestoreManaType into local variables.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class ReLoadingBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Reloading;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            var reducePercent = BuffEffectData.Cookie1;
            var reduceReloadType = (RestoreManaType)BuffEffectData.Cookie2;
        }

        public ReLoadingBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
