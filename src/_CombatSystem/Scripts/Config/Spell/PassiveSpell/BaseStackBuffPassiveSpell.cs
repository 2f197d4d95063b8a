/*
 * Builds up buff stacks over time and clears them when the owner is hit. MaxStack comes from the
 * "max_buff_stack" entry of the spell's additional data. Active zeroes the stack count and
 * subscribes to take-damage events. While the spell is enabled, Ready and below MaxStack, each
 * update adds one stack, restores the cooldown value and executes the spell on the owner. A hit on
 * the owner that is neither missed nor blocked resets the count and the cooldown, and Disable
 * unsubscribes and does the same reset.
 */
using System;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BaseStackBuffPassiveSpell : PassiveSpell
    {
        public int MaxStack { get; set; }
        protected int currentStack;

        public BaseStackBuffPassiveSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(
            owner, data, equipment)
        {
            // Starts the cooldown at its full configured value, the same value StackBuff and
            // RemoveAllBuffStack restore.
            CurrentCooldown = SpellData.Cooldown;
        }

        public override void Active()
        {
            base.Active();
            currentStack = 0;
            // Must be paired with the RemoveListener call in Disable using the same method, or the
            // handler keeps firing after the spell is disabled.
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeDamageEvent, OnTakeDamage);
        }

        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeDamageEvent, OnTakeDamage);
            RemoveAllBuffStack();
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            MaxStack =
                Convert.ToInt32(GameHelper.GetDataValueByName("max_buff_stack",
                    data.AdditionalDatas));
        }

        public override void OnUpdate(float deltaTime)
        {
            // Checked before base.OnUpdate, so a disabled spell neither runs the base update nor
            // gains stacks.
            if (!Enabled)
            {
                return;
            }

            base.OnUpdate(deltaTime);

            // Example: with MaxStack 3, three Ready updates take the count 0→1→2→3, and stacking
            // then stops until a hit resets it.
            if (State == SpellState.Ready && currentStack < MaxStack)
            {
                StackBuff();
            }
        }

        private void StackBuff()
        {
            CurrentCooldown = SpellData.Cooldown;
            // Math.Min keeps the count at most MaxStack even if this is reached without the guard
            // in OnUpdate.
            currentStack = Math.Min(MaxStack, currentStack + 1);
            Execute(Owner, Vector3.zero);
        }

        private void RemoveAllBuffStack()
        {
            Debug.Log("remove buff stack");
            CurrentCooldown = SpellData.Cooldown;
            currentStack = 0;
        }

        private void OnTakeDamage(object e)
        {
            var data = (IDamageInfo)e;

            // The dispatcher delivers damage events for every unit, so only hits on the owner
            // count.
            if (data.TargetUnit != Owner)
            {
                return;
            }

            if (data.IsMissed || data.IsBlocked)
            {
                return;
            }

            RemoveAllBuffStack();
        }
    }
}
