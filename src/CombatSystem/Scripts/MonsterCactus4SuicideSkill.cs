/*
 * Turns the owner into a bomb: Execute makes the owner ignore stuns and clears all of its buffs
 * before the cast starts. FinishCast flags an elite owner as blown, lifts the stun immunity, and
 * kills the owner, naming it as its own killer.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MonsterCactus4SuicideSkill : Spell
    {
        public MonsterCactus4SuicideSkill(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(
            owner, data, equipment)
        {
        }

        public override bool Execute(IAttackableUnit unit, Vector3 castDirect)
        {
            // This modifier is removed again in FinishCast; the two must stay paired or the owner
            // keeps ignoring stuns.
            Owner.Status.IgnoreStun.AddModifier(true);
            Owner.CharacterBuff.ClearAllBuffs();
            return base.Execute(unit, castDirect);
        }

        protected override void FinishCast()
        {
            //Explode
            var elite = Owner as MonsterCactus4Elite;
            if (elite)
            {
                elite.IsBlown = true;
            }
            
            Owner.Status.IgnoreStun.RemoveModifier(true);
            Owner.Die(new CharacterDieParameters(Owner, Owner));
        }

        /// <summary>
        /// Empty override, so the base interrupt handling does not run for this spell.
        /// </summary>
        public override void Interrupt()
        {
        }
    }
}
