/*
 * Flies a projectile in a straight line along its start direction and can turn it to face that
 * heading. For a finite lifetime it computes the end point in advance, and after death it snaps
 * the projectile there each update.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
	public class OnDirectionFlyProjectile : ProjectileScript
	{
		private Vector3 positionWhenEnd;
		private float directionAngle;
		
		public OnDirectionFlyProjectile(ISpellProjectile projectile) : base(projectile)
		{
			// A LifeTime of -1 means no fixed end, so no end point is computed.
			if (projectile.LifeTime != -1)
			{
				// As an example, a start at the origin, direction (1,0,0), speed 5 and lifetime 2
				// give an end point of (10,0,0).
				positionWhenEnd = projectile.StartPosition + projectile.StartDirection * projectile.Data.Speed * projectile.LifeTime;
			}
			// The facing angle is computed once, because the flight direction never changes.
			directionAngle = projectile.StartDirection.Angle();
		}

		public override void OnUpdate(float deltaTime)
		{
			if (!Enabled)
			{
				return;
			}

			if (Projectile == null)
			{
				return;
			}

			if (Projectile.IsAlive() == false)
			{
				if (Projectile.LifeTime != -1)
				{
					Projectile.TeleportTo(positionWhenEnd);
				}
				return;
			}
			Projectile.MoveDirection(Projectile.StartDirection);

			if (Projectile.Data.FaceToFlyDirection)
			{
				Projectile.SetRotation(new Vector3(0, directionAngle, 0));
			}
		}
	}
}
