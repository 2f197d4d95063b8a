/*
 * Re-posts the target unit's health whenever this buff effect is added, ended, restacked or
 * triggered, so listeners of the health-change event can refresh. Every lifecycle override calls
 * the base behavior first and then posts the same event.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class TriggerUpdateCharacterStatEffect : ABuffEffect
    {
        public TriggerUpdateCharacterStatEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }


        public override void OnAdd()
        {
            base.OnAdd();
            UpdateCharacterHp();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            UpdateCharacterHp();
        }

        public override void OnSetStack()
        {
            base.OnSetStack();
            UpdateCharacterHp();
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            UpdateCharacterHp();
        }

        public override void OnTrigger(IBuffEffectEventTriggerInfo triggerData = null)
        {
            base.OnTrigger(triggerData);
            UpdateCharacterHp();
        }

        /// <summary>
        /// Sends the current health as both the old and the new value, with the base hp stat total
        /// and the virtual current and max health. The stats are read at call time and nothing is
        /// changed.
        /// </summary>
        private void UpdateCharacterHp()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, new CharacterHpChangeEventData(TargetUnit, TargetUnit.Stats.CurrentHealthPoint,
                TargetUnit.Stats.CurrentHealthPoint, TargetUnit.Stats.GetBaseStat(BaseStatDefinitions.hp).Total,
                TargetUnit.Stats.CurrentHpVirtual, TargetUnit.Stats.MaxHpVirtual));
        }
    }
}
