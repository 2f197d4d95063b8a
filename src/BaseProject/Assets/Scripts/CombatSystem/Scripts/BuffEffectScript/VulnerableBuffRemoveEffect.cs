/*
 * Buff effect that reports the stat-adjust type and otherwise runs only the base class behavior;
 * its add override calls the base and does nothing more.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class VulnerableBuffRemoveEffect : ABuffEffect
    {
        public VulnerableBuffRemoveEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }

        public override void OnAdd()
        {
            base.OnAdd();
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }
    }
}
