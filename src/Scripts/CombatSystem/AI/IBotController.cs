/*
 * Contract a bot exposes to its tasks: the unit it controls, its state and destination, spell
 * lookup by ID or by slot, and a way to find the local character.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace CombatSystem.Core.AI
{
    public interface IBotController
    {
        IAttackableUnit ControllingUnit { get; }
        BotState State { get; set; }
        Vector3 CurrentDestination { get; set; }
        ISpell GetSpellByID(int spellID);
        /// <summary>
        /// Slot is a byte, matching the byte-backed SpellSlotType.
        /// </summary>
        ISpell GetSpellBySlot(byte slot);
        IAttackableUnit FindLocalCharacter();
    }
}
