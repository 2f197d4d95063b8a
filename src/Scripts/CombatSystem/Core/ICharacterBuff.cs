/*
 * Buff container for a unit, itself an IUpdate, exposing plain buffs alongside separate group
 * stack and group cooldown lists, with add, end, lookup, event and clear operations.
 */
using System.Collections.Generic;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ICharacterBuff : IUpdate
    {
        List<IBuff> Buffs { get; }
        List<IGroupStackBuff> GroupStackBuffs { get; }
        List<IGroupCooldownBuff> GroupCooldownBuffs { get; }
        /// <summary>
        /// Only buffID, fromUnit and targetUnit are required; spell defaults to null, isEventBuff
        /// to false and overrideDuration to null.
        /// </summary>
        void AddBuff(int buffID, IAttackableUnit fromUnit, IAttackableUnit targetUnit, ISpell spell = null, bool isEventBuff = false, float? overrideDuration = null);
        void EndBuff(int buffID);
        /// <summary>
        /// HasBuff is overloaded to check either by buff instance or by integer ID.
        /// </summary>
        bool HasBuff(IBuff buff);
        bool HasBuff(int ID);
        IBuff GetBuffWithID(int buffID);
        void ProcessEvents(BuffEventType buffEventType);
        void ProcessEvents(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData);
        void ClearAllBuffs();
        void UpdateEventBuffs(float deltaTime);
    }
}
