/*
 * Applies a spell upgrade when the buff is added: Cookie1 picks the target's spell by id, and
 * Cookie2–Cookie6 become its upgrade values.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class UpgradeSpell : ABuffEffect
    {
        private object[] values;
        private int spellIdShouldUpgrade;

        public UpgradeSpell(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            spellIdShouldUpgrade = (int)BuffEffectData.Cookie1;
            // Keep this order, because TakeUpgrade receives these values as one positional array.
            values = new object[]
            {
                BuffEffectData.Cookie2,
                BuffEffectData.Cookie3,
                BuffEffectData.Cookie4,
                BuffEffectData.Cookie5,
                BuffEffectData.Cookie6,
            };
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.UpgradeSpell;
        }

        public override void OnAdd()
        {
            base.OnAdd();

            // If the target has no spell with this id, the null-conditional call skips the
            // upgrade.
            TargetUnit.GetSpellByID(spellIdShouldUpgrade)?.TakeUpgrade(values);
        }

        /// <summary>
        /// Only base cleanup runs; this class does not undo the upgrade from OnAdd.
        /// </summary>
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
