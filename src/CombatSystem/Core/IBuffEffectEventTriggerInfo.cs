/*
 * Context passed when an event triggers a buff or effect: source unit, target units, cast info,
 * projectile and source spell.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IBuffEffectEventTriggerInfo
    {
        IAttackableUnit From { get; }
        IEnumerable<IAttackableUnit> Targets { get; }
        ICastInfo CastInfo { get; }
        ISpellProjectile Projectile { get; }
        ISpell SpellSource { get; }
    }
}
