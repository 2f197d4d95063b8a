/*
 * Keeps a projectile pinned to a chosen target's transform, teleporting it there every update once
 * SetAttachTarget has been called. If the projectile's target dies, the spell is told with the
 * flag set to true, and the projectile is not killed here.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
	public class AttachTargetProjectile : ProjectileScript
	{
		private Transform attachingTransform;
		private Vector3 direction;

		public AttachTargetProjectile(ISpellProjectile projectile) : base(projectile)
		{
		}

		public override void OnUpdate(float deltaTime)
		{
			if (!Enabled)
			{
				return;
			}

			if (Projectile == null || Projectile.IsAlive() == false || Projectile.Target == null)
			{
				return;
			}

			if (Projectile.Target.IsDead == true)
			{
				Projectile.OriginSpell?.OnSpellProjectileReachedDestination(true, Projectile);
				return;
			}

			// Unity's bool conversion treats a destroyed transform as missing, and before any
			// attach target is set the projectile stays still.
			if (!attachingTransform)
			{
				return;
			}
			direction = attachingTransform.position - Projectile.GameObject.transform.position;
			Projectile.TeleportTo(attachingTransform.position);
		}

		public void SetAttachTarget(IAttackableUnit target)
		{
			if (target == null)
			{
				return;
			}

			attachingTransform = target.GameObject.transform;
		}
	}
}
