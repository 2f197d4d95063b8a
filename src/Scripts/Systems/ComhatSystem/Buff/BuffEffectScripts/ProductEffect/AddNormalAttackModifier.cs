/*
 * Effect that attaches a buff ID to the target's normal attack spell for as long as the effect
 * lasts: OnAdd registers it according to a modifier name from the additional data, and OnEnd
 * undoes it the same way. The spell is looked up once, in the constructor, and both hooks return
 * early if there was none.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Content.Resource.Scripts.GamePlay;
using DataAccess.RuntimeData.Scripts;

namespace CombatSystem.Scripts
{
    public class AddNormalAttackModifier : ABuffEffect
    {
        private int modifierBuffId;
        private string modifierName;
        private ISpell normalAttackSpell;
        public AddNormalAttackModifier(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            modifierBuffId = Convert.ToInt32(GameHelper.GetDataValueByName("modifier_buff_id", BuffEffectData.AdditionalData));
            // Matched case-sensitively below; any name other than toxic, fire, ice or electro
            // makes OnAdd and OnEnd do nothing.
            modifierName = GameHelper.GetDataValueByName("modifier_name", BuffEffectData.AdditionalData);
            if (TargetUnit != null && TargetUnit.NormalAttackSpell != null)
            {
                normalAttackSpell = TargetUnit.NormalAttackSpell;
            }
        }
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Stun;
        }


        public override void OnAdd()
        {
            if (normalAttackSpell == null)
            {
                return;
            }

            switch (modifierName)
            {
                case "toxic":
                case "fire":
                case "ice":
                {
                    // These three names share the NormalAttackModifiers collection, while electro
                    // uses a single slot.
                    normalAttackSpell.NormalAttackModifiers.Add(modifierBuffId);

                    break;
                }
                
                case "electro":
                {
                    normalAttackSpell.ElectroAttackModifier = modifierBuffId;

                    break;
                }
            }
        }

        public override void OnEnd()
        {
            if (normalAttackSpell == null)
            {
                return;
            }

            switch (modifierName)
            {
                case "toxic":
                case "fire":
                case "ice":
                {
                    normalAttackSpell.NormalAttackModifiers.Remove(modifierBuffId);

                    break;
                }
                
                case "electro":
                {
                    // Clears the slot to -1 without checking that it still holds this effect's ID.
                    normalAttackSpell.ElectroAttackModifier = -1;

                    break;
                }
            }
        }
    }
}
