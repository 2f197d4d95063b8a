/*
 * Writable extra flags on a damage result, here a body-shield block.
 */
namespace CombatSystem.Core
{
    public interface IDamageInfoMetadata
    {
        bool IsBlockedFromBodyShield { get; set; }
    }
}
