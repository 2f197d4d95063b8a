/*
 * Behavior-tree action that makes the controlled unit apply a buff to itself, as both source and
 * target, and always return Success. When addOne is set, the buff is applied only on the first
 * update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem;
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Add buff to monster
    /// </summary>
    public class BotAddBuff : BaseBotAction
    {
        public SharedBool addOne;
        public SharedInt buffId;

        private bool isAdded;
        
        public override TaskStatus OnUpdate()
        {
            // isAdded is set on the first run and never reset here. With addOne true, every later
            // update of this task instance returns Success without reapplying the buff.
            if (isAdded && addOne.Value) return TaskStatus.Success;
            isAdded = true;

            var bot = BotCharacter.ControllingUnit;
            
            Helper.GameplayHelper.TriggerTakeBuffAction(new TakeBuffParameters(buffId.Value, bot, bot));
            
            return TaskStatus.Success;
        }
    }
}
