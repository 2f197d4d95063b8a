/*
 * A mutable description of one damage event: the source unit, the targets, the spell and
 * projectile, the damage amount and type, the crit and hit rates, and a callback that receives a
 * sequence of per-target results.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class DamageEventParameters : IDamageEventParameters {
        public IAttackableUnit From { get; set; }
        public IEnumerable<IAttackableUnit> Targets { get; set; }
        public ISpell SpellSource { get; set; }
        public float CritRate { get; set; }
        public float CritDamageRate { get; set; }
        public float Damage { get; set; }
        /// <summary>
        /// SpellDamageAction sets this to 1 for spells flagged AlwaysHit and to 0 otherwise.
        /// </summary>
        public float TrueHitRate { get; set; }
        public DamageType DamageType { get; set; }
        public Action<IEnumerable<ISpellActionCallbackParameters>> Callback { get; set; }
        public ISpellProjectile Projectile { get; set; }
        public bool UseNormalAttackDamage { get; set; }
        
        public DaggerNftDame DaggerNftDamage { get; set; }
    }
}
