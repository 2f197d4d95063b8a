/*
 * Maps a projectile script class name to a new instance of that class wrapping the given
 * projectile, and throws NotImplementedException for any name it does not list.
 */
using System;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class ProjectileCreator
    {
        public static IProjectileScript CreateProjectileScript(string classname, ISpellProjectile projectile)
        {
            // Labels use nameof, so classname must equal the simple class name exactly; a null
            // name goes to the default branch and throws, and renaming a class changes the name
            // callers must pass.
            switch (classname)
            {
                case nameof(ElementalBallProjectile):
                    return new ElementalBallProjectile(projectile);
                case nameof(ThrowedBombProjectile):
                    return new ThrowedBombProjectile(projectile);
                case nameof(OrbitProjectile):
                    return new OrbitProjectile(projectile);
                case nameof(AttachTargetProjectile):
                    return new AttachTargetProjectile(projectile);
                case nameof(OrangeBounceProjectile):
                    return new OrangeBounceProjectile(projectile);
                case nameof(MonsterCactus4Bullet):
                    return new MonsterCactus4Bullet(projectile);
                case nameof(ThrowBackProjectile):
                    return new ThrowBackProjectile(projectile);
                case nameof(BlockShieldProjectile):
                    return new BlockShieldProjectile(projectile);
                default:
                    throw new NotImplementedException($"Not implement projectile {classname}");
            }
        }
    }
}
