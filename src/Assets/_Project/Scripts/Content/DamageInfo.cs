/*
 * Records one damage event: source, target and spell, separate physical and magic amounts, crit,
 * miss and block flags, and extra metadata.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class DamageInfo : IDamageInfo
    {
        public IAttackableUnit FromUnit { get; set; }
        public IAttackableUnit TargetUnit { get; set; }
        public ISpell SpellSource { get; set; }
        public float PhysicDamage { get; set; }
        public float MagicDamage { get; set; }
        public bool IsCrit { get; set; }
        public bool IsMissed { get; set; }
        public bool IsBlocked { get; set; }
        public IDamageInfoMetadata Metadata { get; set; }
    }

    /// <summary>
    /// Extra damage detail; currently only whether a block came from a body shield.
    /// </summary>
    public class DamageInfoMetadata : IDamageInfoMetadata
    {
        public bool IsBlockedFromBodyShield { get; set; }
    }
}
