/*
 * Describes what triggered a buff effect event: the source unit, the targets, and an optional
 * spell, cast info and projectile. The three constructors differ only in how Targets is filled:
 * from a single unit, from an existing sequence, or left empty.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class ProcessBuffEventTriggerData : IBuffEffectEventTriggerInfo {
        public IAttackableUnit From { get; set; }
        public IEnumerable<IAttackableUnit> Targets { get; set; }
        public ISpell SpellSource { get; set; }
        public ICastInfo CastInfo { get; set; }
        public ISpellProjectile Projectile { get; set; }

        public ProcessBuffEventTriggerData(IAttackableUnit from, IAttackableUnit target, ISpell spellSource = null, ICastInfo castInfo = null, ISpellProjectile projectile = null) {
            From = from;
            // Wraps the one target in a new list, so Targets has exactly one element here, even
            // when target is null.
            Targets = new List<IAttackableUnit>() { target };
            SpellSource = spellSource;
            CastInfo = castInfo;
            Projectile = projectile;
        }

        public ProcessBuffEventTriggerData(IAttackableUnit from, IEnumerable<IAttackableUnit> targets,
            ISpell spellSource = null, ICastInfo castInfo = null, ISpellProjectile projectile = null) {
            From = from;
            // Keeps the caller's sequence by reference, so a lazy query is evaluated again each
            // time Targets is enumerated.
            Targets = targets;
            SpellSource = spellSource;
            CastInfo = castInfo;
            Projectile = projectile;
        }

        public ProcessBuffEventTriggerData(IAttackableUnit from,
            ISpell spellSource = null, ICastInfo castInfo = null, ISpellProjectile projectile = null) {
            From = from;
            // Starts with an empty list rather than null, so enumerating Targets yields nothing
            // instead of throwing.
            Targets = new List<IAttackableUnit>();
            SpellSource = spellSource;
            CastInfo = castInfo;
            Projectile = projectile;
        }   
    }
}
