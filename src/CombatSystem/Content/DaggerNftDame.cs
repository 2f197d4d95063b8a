/*
 * Mutable value struct carrying a flag and two float fields; assignment copies it.
 */
namespace CombatSystem.Content
{
    public struct DaggerNftDame
    {
        public bool IsDaggerNft;

        public float percentIncreaseDamage;

        public float hpCatch;
    }
}
