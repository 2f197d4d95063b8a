/*
 * Shared contract for hero unlock configs: an editable ID and description plus a read-only unlock
 * type.
 */
namespace CombatSystem.Core
{
    public interface IUnlockHeroConfig
    {
        int ID { get; set; }
        HeroUnlockType HeroUnlockType { get; }
        string Description { get; set; }
    }
}
