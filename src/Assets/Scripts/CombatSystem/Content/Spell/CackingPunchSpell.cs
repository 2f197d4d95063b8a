/*
 * Same as the base spell, except the cast starts from the position of castInfo.From.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;


namespace CombatSystem.Scripts
{
    public class CackingPunchSpell : Spell
    {
        public CackingPunchSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {

        }
        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            return castInfo.From.Position;
        }
    }
}
