/*
 * Adds a hit-stack finisher to the knife spell. Before each execute, a stack count above MaxStack
 * triggers HitMaxStack. While the stack is at max, the hit buffs apply and the cast animation is
 * fixed to castAnim1. Otherwise no buffs apply and the animation alternates as in the knife spell.
 */
using System.Collections.Generic;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class NFTBatonSpell : WeaponKnifeSpell
    {
        public NFTBatonSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        public override void Execute()
        {
            // Fires when the count exceeds MaxStack; with MaxStack 3 it triggers at a count of 4
            // or more.
            if (HitStack.Data != null && HitStack.Count >= HitStack.Data.MaxStack + 1)
            {
                HitStack.HitMaxStack();
            }

            base.Execute();
        }

        public override IEnumerable<int> GetListEffectBuffByPhase(IEnumerable<int> buffIds, ISpell spell,
            ApplyEffectType applyEffectType)
        {
            // Below max stack an empty list is returned, so no hit buffs apply.
            if (!HitStack.IsMaxStack())
                return new List<int>();

            return HitBuffIds;
        }

        protected override string GetCastAnimation()
        {
            return HitStack.IsMaxStack() ? castAnim1 : base.GetCastAnimation();
        }
    }
}
