/*
 * Result of one unit damaging one target, split into physical and magic parts, with crit, miss and
 * block flags and extra metadata.
 */
namespace CombatSystem.Core
{
    public interface IDamageInfo
    {
        IAttackableUnit FromUnit { get; }
        IAttackableUnit TargetUnit { get; }
        ISpell SpellSource { get; }
        float PhysicDamage { get; }
        float MagicDamage { get; }
        bool IsCrit { get; }
        bool IsMissed { get; }
        bool IsBlocked { get; }
        IDamageInfoMetadata Metadata { get; }
    }
}
