/*
 * Action that clears the named trigger on the unit's animation controller in a single update and
 * returns Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    public class ResetAnimation : BaseBotAction
    {
        public SharedString animation;
        public override TaskStatus OnUpdate()
        {
            BotCharacter.ControllingUnit.AnimationController.ResetTriggerAnimation(animation.Value);
            return TaskStatus.Success;
        }
    }
}
