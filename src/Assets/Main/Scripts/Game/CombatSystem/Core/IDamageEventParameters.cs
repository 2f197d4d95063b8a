/*
 * Inputs for one damage event: source unit, target list, spell or projectile origin, damage type,
 * crit and hit figures, and a callback that receives the per-target results.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;

namespace CombatSystem.Core
{
    public interface IDamageEventParameters
    {
        IAttackableUnit From { get; }
        IEnumerable<IAttackableUnit> Targets { get; }
        /// <summary>
        /// SpellSource and Projectile have setters, so they can be attached after the rest is
        /// built.
        /// </summary>
        ISpell SpellSource { get; set; }
        ISpellProjectile Projectile { get; set; }
        DamageType DamageType { get; }
        bool UseNormalAttackDamage { get; }
        float CritRate { get; }
        float CritDamageRate { get; }
        float Damage { get; }
        float TrueHitRate { get; }
        Action<IEnumerable<ISpellActionCallbackParameters>> Callback { get; }
        DaggerNftDame DaggerNftDamage { get; set; }
    }
}
