/*
 * Weights animator layer 2 fully for the length of a cast. StartCast sets the weight to 1 and
 * FinishCast sets it to 0, after the base steps in each case.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;

namespace CombatSystem.Scripts
{
    public class ShootSpell : Spell
    {
        public ShootSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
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
