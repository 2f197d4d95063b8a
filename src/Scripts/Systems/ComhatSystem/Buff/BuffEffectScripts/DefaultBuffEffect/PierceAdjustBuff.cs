/*
 * Temporarily overrides a target unit's pierce stats as a buff effect. OnAdd saves the current
 * override values, OnTrigger writes new ones taken from the effect data's Cookie1 and Cookie2, and
 * OnEnd writes the saved values back.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using DataAccess.RuntimeData.Scripts;
using Helper;
using UnityEngine;
namespace CombatSystem.Scripts
{
    public class PierceAdjustBuff : ABuffEffect
    {
        public PierceAdjustBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }


        /// <summary>
        /// Filled by OnAdd and written back by OnEnd; if OnAdd never ran, OnEnd writes null into
        /// both stats.
        /// </summary>
        private int? previousPierceLimit;
        private bool? previousPierce;

        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }

        public override void OnAdd()
        {
            base.OnAdd();
            previousPierce = TargetUnit.Stats.overridePierce;
            previousPierceLimit = TargetUnit.Stats.overridePierceLimit;

        }


        public override void OnTrigger()
        {
            base.OnTrigger();
            var overridePierceValue = (int)BuffEffectData.Cookie1;

            // Any positive Cookie1 turns pierce on, and zero or a negative value turns it off; for
            // example, 2 gives true and 0 gives false.
            var overridePierce = (overridePierceValue > 0) ? true : false;

            var overridePierceLimit = (int)BuffEffectData.Cookie2;

            TargetUnit.Stats.overridePierce = overridePierce;
            TargetUnit.Stats.overridePierceLimit = overridePierceLimit;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // Restores the values captured in OnAdd, which undoes OnTrigger however many times it
            // ran.
            TargetUnit.Stats.overridePierce = previousPierce;
            TargetUnit.Stats.overridePierceLimit = previousPierceLimit;
        }
    }
}
