/*
 * Drives a boomerang-style projectile. In Throw state it flies along its start direction. After
 * SetBack, it heads toward the owner's current position each update and turns to face it. Throw is
 * the enum's default, so a new script throws until told otherwise.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
	public class ThrowBackProjectile : ProjectileScript
	{
		private enum State { Throw, Back }
		
		private State ThrowState { get; set; }

		private float directionAngle;

		private Transform ownerTrf;

		public ThrowBackProjectile(ISpellProjectile projectile) : base(projectile)
		{
			directionAngle = projectile.StartDirection.Angle();
			// The owner's transform is cached at construction, so the projectile's spell must have
			// its owner set before this script is built.
			ownerTrf = projectile.OriginSpell.Owner.GameObject.transform;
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
			if (ThrowState == State.Throw)
			{
				Projectile.MoveDirection(Projectile.StartDirection);

				if (Projectile.Data.FaceToFlyDirection)
				{
					Projectile.SetRotation(new Vector3(0, directionAngle, 0));
				}
			}
			else if (ThrowState == State.Back)
			{
				// The heading is recomputed every update, so the projectile keeps chasing an owner
				// who moves.
				var direction = ownerTrf.position - Projectile.GameObject.transform.position;
				directionAngle = direction.Angle();
				Projectile.MoveDirection(direction);
				
				if (Projectile.Data.FaceToFlyDirection)
				{
					Projectile.SetRotation(new Vector3(0, directionAngle, 0));
				}
			}
		}

		public void SetThrow()
		{
			ThrowState = State.Throw;
		}

		public void SetBack()
		{
			ThrowState = State.Back;
		}
	}
}
