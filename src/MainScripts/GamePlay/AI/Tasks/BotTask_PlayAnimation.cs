/*
 * Action that, in one update, clears any pending hit trigger and the target animation's trigger on
 * the unit's animation controller, then plays the named animation at the given speed and succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;

namespace CombatSystem.GamePlay.AI
{
    public class PlayAnimation : BaseBotAction
    {
        public SharedString animation;
        public SharedFloat animationSpeed = 1f;
        public override TaskStatus OnUpdate()
        {
            BotCharacter.ControllingUnit.AnimationController.ResetTriggerAnimation(AnimationStates.hit.ToString());
            BotCharacter.ControllingUnit.AnimationController.ResetTriggerAnimation(animation.Value);
            BotCharacter.ControllingUnit.PlayAnimation(animation.Value, animationSpeed.Value);
        
            return TaskStatus.Success;
        }
    }
}
