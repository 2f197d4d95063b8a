/*
 * Records one heal event: the healing unit, the healed unit, the spell source and the amount
 * healed.
 */
using CombatSystem.Content;
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class HealInfo : IHealInfo
    {
        public IAttackableUnit FromUnit { get; set; }
        public IAttackableUnit TargetUnit { get; set; }
        public ISpell SpellSource { get; set; }
        public float HealAmount { get; set; }
    }
}
