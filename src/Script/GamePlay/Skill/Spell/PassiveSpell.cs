/*
 * A spell that records whether it is enabled. Active sets the flag before the base activation
 * runs, and Disable clears it before the base deactivation runs, so the base code already sees the
 * new value.
 */
using CombatSystem.Content;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public class PassiveSpell : Spell, IPassiveSpell
    {
        #region PROPERTIES

        public bool Enabled { get; protected set; }

        #endregion

        #region CONSTRUCTORS
        public PassiveSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        #endregion

        #region METHODS

        public override void Active()
        {
            Enabled = true;
            base.Active();
        }

        public override void Disable()
        {
            Enabled = false;
            base.Disable();
        }

        #endregion
    }
}
