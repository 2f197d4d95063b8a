/*
 * Runs a normal shoot spell until the hit stack is full, then fires a separate sub-spell instead.
 * The sub-spell is a plain Spell built once from subSpellId and then reused. Each max-stack
 * execute consumes the stack, applies a knock-back buff, and executes the sub-spell. OnUpdate
 * forwards every frame to the sub-spell once it exists so it can run its own timing.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class NFTUziSpell : ShootSpell
    {
        public int    subSpellId;
        private ISpell subSpell;

        public NFTUziSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            subSpellId = Convert.ToInt32(GameHelper.GetDataValueByName("subSpellId", data.AdditionalDatas));
        }

        public override bool Execute(IAttackableUnit unit, Vector3 castDirect)
        {
            // Below max stack this behaves as the plain shoot spell.
            if (!HitStack.IsMaxStack())
                return base.Execute(unit, castDirect);

            // The sub-spell is built on the first max-stack execute and reused afterwards.
            if (subSpell == null)
            {
                var spellData = ContentManager.Instance.GetSpellData(subSpellId);
                subSpell = new Spell(Owner, spellData, Equipment);
            }

            HitStack.HitMaxStack();
            ApplyKnockBackBuff();
            // The sub-spell's result is returned, so a failed sub-cast reports false to the
            // caller.
            return subSpell.Execute(unit, castDirect);
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // Null until the first max-stack execute; before then only the base update runs.
            if (subSpell != null)
            {
                subSpell.OnUpdate(deltaTime);
            }
        }
        
        private void ApplyKnockBackBuff()
        {
            // Builds a fresh one-element list with buff data 63 on each call and applies it with
            // the cast target and the owner.
            var knockBackBuffs =
                new List<IBuffAddData>() { ContentManager.Instance.GetSpellBuffAddData(63) };

            var target = castInfo.Target;
            ApplyBuff(knockBackBuffs, target, Owner);
        }
    }
}
