/*
 * Describes a request to apply one buff: the buff id, source and target units, the spell that
 * caused it, whether it is an event buff and an optional duration override.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class BuffInfo : IBuffInfo
    {
        public int BuffID { get; set; }
        public IAttackableUnit From { get; set; }
        public IAttackableUnit Target { get; set; }
        public ISpell SpellSource { get; set; }
        public float? OverrideDuration { get; set; }
        public bool IsEventBuff { get ; set ; }

        /// <summary>
        /// Copies every argument straight into its property; isEventBuff defaults to false and
        /// overrideDuration to null when omitted. All setters stay public, so values can change
        /// after construction.
        /// </summary>
        public BuffInfo(int buffID, IAttackableUnit from, IAttackableUnit target, ISpell spellSource, bool isEventBuff = false, float? overrideDuration = null)
        {
            this.BuffID = buffID;
            this.From = from;
            this.Target = target;
            this.SpellSource = spellSource;
            this.IsEventBuff = isEventBuff;
            this.OverrideDuration = overrideDuration;
        }
    }
}
