/*
 * Ties the spell to a BufenoChampion owner. SetOwner registers the spell with the champion, and
 * while channelling or casting the champion is flagged as busy with this skill; the flag is
 * cleared on finish or interrupt. The cast starts at the owner's position, uses a direction
 * supplied from outside through SetFinalSelectedDirection, and applies its hit buffs whatever the
 * phase.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BufenoSkill01 : Spell
    {
        BufenoChampion bufenoChampion;
        Vector3 finalSelectDirection;
        public BufenoSkill01(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        public override bool Execute(IAttackableUnit unit, Vector3 castDirect)
        {
            Debug.Log("Execute");
            return base.Execute(unit, castDirect);
        }

        public override void SetOwner(IAttackableUnit owner)
        {
            base.SetOwner(owner);
            // For any other owner type bufenoChampion stays null, yet the channel, cast, finish
            // and interrupt hooks dereference it, so the owner must be a BufenoChampion.
            bufenoChampion = Owner as BufenoChampion;
            if (bufenoChampion != null)
            {
                bufenoChampion.SetSkill1(this);
            }
        }

        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            return Owner.Position;
        }

        protected override Vector3 GetCastDirection(ICastInfo castInfo)
        {
            // This is the zero vector until SetFinalSelectedDirection has been called.
            return finalSelectDirection;
        }
        public override IEnumerable<int> GetListEffectBuffByPhase(IEnumerable<int> buffIds, ISpell spell, ApplyEffectType applyEffectType)
        {
            // The incoming ids and the phase are ignored; every phase returns HitBuffIds.
            return HitBuffIds;
        }

        protected override void StartChannel()
        {
            base.StartChannel();
            bufenoChampion.SetIsInSkill1Action(true);
        }

        protected override void StartCast()
        {
            base.StartCast();
            bufenoChampion.SetIsInSkill1Action(true);
        }

        protected override void FinishCast()
        {
            base.FinishCast();
            bufenoChampion.SetIsInSkill1Action(false);
        }

        public override void Interrupt()
        {
            bufenoChampion.SetIsInSkill1Action(false);
            base.Interrupt();
        }

        public void SetFinalSelectedDirection(Vector3 direction)
        {
            finalSelectDirection = direction;
        }
    }
}
