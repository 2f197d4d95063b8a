/*
 * Behavior-tree action that cancels the spell the controlled unit is currently casting and
 * succeeds at once.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Cancel skill action
    /// </summary>
    public class BotCancelSkill : BaseBotAction
    {
        public override TaskStatus OnUpdate()
        {
            BotCharacter.ControllingUnit.CancelCurrentSpell();
            return TaskStatus.Success;
        }
    }
}
