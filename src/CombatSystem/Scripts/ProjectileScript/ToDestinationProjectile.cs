/*
 * Flies a projectile in a straight line toward a fixed target position. Within about 0.45 units it
 * reports arrival to its spell, passing false, and marks itself dead.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
	public class ToDestinationProjectile : ProjectileScript
	{
		public ToDestinationProjectile(ISpellProjectile projectile) : base(projectile)
		{
		}

		public override void OnUpdate(float deltaTime)
		{
			if (!Enabled)
			{
				return;
			}

			if (Projectile == null || Projectile.IsAlive() == false)
			{
				return;
			}

			if ((Projectile.TargetPosition - Projectile.Position).sqrMagnitude <= 0.2f)
			{
				Projectile.OriginSpell?.OnSpellProjectileReachedDestination(false, Projectile);
				Projectile.SetDie();
			}
			Projectile.MoveDirection((Projectile.TargetPosition - Projectile.Position).normalized);
		}
	}
}
