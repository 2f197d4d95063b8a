/*
 * Casts from the caster's own position and weights animator layer 2 during the cast. It sets the
 * weight to 1 at cast start and back to 0 when the cast finishes, after the base steps.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class ShotgunSpell : Spell
    {
        public ShotgunSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            // Ignores any target position in the cast info and uses the caster's position.
            return castInfo.From.Position;
        }

        protected override void StartCast()
        {
            base.StartCast();
            Owner.Animator.SetLayerWeight(2, 1);
        }

        protected override void FinishCast()
        {
            base.FinishCast();
            Owner.Animator.SetLayerWeight(2, 0);
        }
    }
}
