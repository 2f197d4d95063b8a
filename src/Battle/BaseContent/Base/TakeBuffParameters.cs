/*
 * A request to apply a buff by ID from one unit to another, with an optional spell source, an
 * event-buff flag and a duration override.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class TakeBuffParameters : ITakeBuffParameters {
        public int BuffID { get; set; }
        public IAttackableUnit From { get; set; }
        public IAttackableUnit Target { get; set; }
        public ISpell SpellSource { get; set; }
        public float? OverrideDuration { get; set; }
        public bool IsEventBuff { get; set; }

        /// <summary>
        /// The optional parameters come in the order spellSource, isEventBuff, overrideDuration,
        /// which differs from the property order; a null overrideDuration leaves the duration
        /// unset.
        /// </summary>
        public TakeBuffParameters(int buffID, IAttackableUnit from, IAttackableUnit target, ISpell spellSource = null, bool isEventBuff = false, float? overrideDuration = null) {
            BuffID = buffID;
            From = from;
            Target = target;
            SpellSource = spellSource;
            OverrideDuration = overrideDuration;
            IsEventBuff = isEventBuff;
        }
    }
}
