/*
 * Buff effect that, when added, asks the gameplay helper to apply another buff from the same
 * source unit to the same target unit. The ID of the buff to apply comes from the effect's
 * additional data.
 */
using CombatSystem.Core;
using System;
using Helper;
using CombatSystem.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CombatSystem.Scripts
{
    public class AddBuffEffect : ABuffEffect
    {
        protected int buffShouldAddId;

        public AddBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
            : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Read once at construction with Convert.ToInt32, so a value under buff_should_add_id
            // that cannot convert throws here, before the effect is ever added.
            buffShouldAddId = Convert.ToInt32(GameHelper.GetDataValueByName("buff_should_add_id", BuffEffectData.AdditionalData));
        }
        
        public override BuffEffectType GetType()
        {
            return BuffEffectType.AddBuff;
        }
        
        public override void OnTrigger()
        {
            base.OnTrigger();
        }

        public override void OnAdd()
        {
            base.OnAdd();
            GameplayHelper.TriggerTakeBuffAction(new CombatSystem.Content.TakeBuffParameters(buffShouldAddId, FromUnit, TargetUnit));
        }
        
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
