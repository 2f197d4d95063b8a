/*
 * Stat effect that adds a StatModifier to one of the target's base stats, chosen by Cookie1. OnAdd
 * caches that stat, OnSetStack builds the modifier from Cookie2 to Cookie6, and OnTrigger applies
 * it, so OnAdd and a first OnSetStack must both come before OnTrigger or it reads null. Once
 * triggered, each later stack change applies the rebuilt modifier again, and OnEnd removes one
 * built with every value multiplied by StackCount.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using static CombatSystem.Core.BaseStatDefinitions;

namespace CombatSystem.Scripts
{
    public class StatAdjustBuff : ABuffEffect
    {
        private int oldStack = 0;
        private StatModifier oldStatModifier;
        private StatModifier newStatModifier;
        private IStat cachedStat = null;
        private bool _triggered = false;
        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }

        public override void OnAdd()
        {
            base.OnAdd();
            cachedStat = TargetUnit.Stats.GetBaseStatByID((int)BuffEffectData.Cookie1);
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            cachedStat.ApplyStatModifier(newStatModifier);
            _triggered = true;
            UnityEngine.Debug.Log(
                $"Trigger Adjust stat {(BaseStatDefinitions)(int)BuffEffectData.Cookie1}, value = {cachedStat.Total}");
        }

        public override void OnEnd()
        {
            base.OnEnd();
            _triggered = false;
            oldStack = 0;
            // Removal example: StackCount 3, Cookie2 10 and Cookie3 20 give a flat bonus of 30 and
            // a percent bonus of 0.6.
            var flatBonus = BuffEffectData.Cookie2 * StackCount;

            var percentBonus = BuffEffectData.Cookie3 / 100 * StackCount;
            var flatPenalty = BuffEffectData.Cookie4 * StackCount;

            var percentPenalty = BuffEffectData.Cookie5 / 100 * StackCount;

            var magnitude = BuffEffectData.Cookie6 * StackCount;


            cachedStat.RemoveStatModifier(new StatModifier((int)BuffEffectData.Cookie1, magnitude, flatPenalty, percentPenalty, flatBonus,
                percentBonus));
        }

        public override void OnSetStack()
        {
            base.OnSetStack();
            if (StackCount < 1) return;

            var flatBonus = BuffEffectData.Cookie2;

            // Percent cookies are whole percentages, so Cookie3 20 becomes 0.2; unlike in OnEnd,
            // nothing here is multiplied by StackCount.
            var percentBonus = BuffEffectData.Cookie3 / 100;
            var flatPenalty = BuffEffectData.Cookie4;

            var percentPenalty = BuffEffectData.Cookie5 / 100;

            var magnitude = BuffEffectData.Cookie6;

            // StatModifier takes the stat ID, then magnitude, then the penalties, then the
            // bonuses, in that order.
            newStatModifier = new StatModifier((int)BuffEffectData.Cookie1, magnitude, flatPenalty,
                percentPenalty, flatBonus,
                percentBonus);

            if (_triggered) OnTrigger();
        }

        public StatAdjustBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
