/*
 * Factory for buffs: it logs and returns null when the data is null, and otherwise builds a
 * concrete Buff from the data, source, target, spell, event flag and optional duration override.
 */
using UnityEngine;
using CombatSystem.Core;


namespace CombatSystem.GamePlay
{
    public static class BuffCreator
    {
        public static IBuff CreateBuff(IBuffData data, IAttackableUnit fromUnit, IAttackableUnit targetUnit, ISpell spell, bool isEventBuff = false, float? overrideDuration = null)
        {
            if (data == null)
            {
                Debug.Log("Create buff without data");
                return null;
            }

            return new Buff(data, fromUnit, targetUnit, spell, isEventBuff, overrideDuration);
        }
    }
}
