/*
 * Spell availability states plus projectile settings for a spell: whether projectiles can bounce
 * or pierce walls, with nullable caps on bounce and pierce counts.
 */
namespace CombatSystem.Core
{
    public enum SpellStatus
    {
        Activated = 0,
        Disabled = 1,
        Locked = 2,
        LockedByDebuff = 3
    }
    public interface ISpellStatus
    {
        bool ProjectileCanBounce { get; set; }
        bool ProjectileCanPierceWall { get; set; }
        /// <summary>
        /// Nullable, so a cap can be left unset.
        /// </summary>
        int? MaxProjectileBounceTime { get; set; }
        int? MaxWallProjectilePierceTime { get; set; }
    }
}
