/*
 * Places one shield of a BlockShield spell on a ring around the target and spins it with the
 * spell's shared rotation angle. The shield faces the target. SetIndex must run before updates
 * start, because the ring offset is computed there.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BlockShieldProjectile : ProjectileScript
    {
        public byte Index { get; private set; }

        private BlockShield blockShieldSpell;
        private Vector3 rotationDirect;

        public BlockShieldProjectile(ISpellProjectile projectile) : base(projectile)
        {
            // The origin spell must be a BlockShield; otherwise the as cast leaves this null.
            blockShieldSpell = projectile.OriginSpell as BlockShield;
        }

        public void SetIndex(byte index)
        {
            Index = index;
            // Forward is turned by Index times AnglePerShield and scaled by CastRange: with index
            // 2 and 90 degrees per shield, the offset points backward at CastRange.
            rotationDirect =
                Quaternion.AngleAxis(Index * blockShieldSpell.AnglePerShield, Vector3.up) * Vector3.forward *
                    blockShieldSpell.SpellData.CastRange;
        }

        public override void OnUpdate(float deltaTime)
        {
            if (!Enabled)
            {
                return;
            }

            // Every shield adds the same CurrentRotateAngle to its own fixed offset, so the whole
            // ring keeps its spacing as it rotates.
            Projectile.Position = Projectile.Target.Position +
                Quaternion.Euler(0, blockShieldSpell.CurrentRotateAngle, 0) * rotationDirect;
            Projectile.GameObject.transform.LookAt(Projectile.Target.GameObject.transform, Vector3.up);
        }
    }
}
