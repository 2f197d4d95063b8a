namespace CombatSystem.Core
{
    public interface IProjectileScript : IUpdate, IFixedUpdate
    {
        bool Enabled { get; set; }

        /// <summary>
        /// projectile that holds this script
        /// </summary>
        ISpellProjectile Projectile { get; set; }

        /// <summary>
        /// Action to execute when projectile is going to die 
        /// </summary>
        void OnProjectileSetDie();
    }

}
