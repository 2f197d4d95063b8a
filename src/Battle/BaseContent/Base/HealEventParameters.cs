/*
 * A mutable description of one heal event: healer, single target, spell, amount and projectile,
 * with a callback that takes one result rather than a sequence.
 */
using System;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class HealEventParameters : IHealEventParameters {
        public IAttackableUnit From { get; set; }
        public IAttackableUnit Target { get; set; }
        public ISpell SpellSource { get; set; }
        public float Amount { get; set; }
        public Action<ISpellActionCallbackParameters> Callback { get; set; }
        public ISpellProjectile Projectile { get; set; }
    }
}
