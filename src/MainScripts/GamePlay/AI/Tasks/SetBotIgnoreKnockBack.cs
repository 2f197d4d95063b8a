/*
 * Action that adds or removes a true modifier on the unit's IgnoreKnockBack status according to
 * the shared flag. It fails only when the bot has no controlling unit.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core.AI;
namespace CombatSystem.GamePlay.AI
{
    public class SetBotIgnoreKnockBack : BaseBotAction
    {
        public SharedBool IsIgnoreKnockBack;
        
        public override TaskStatus OnUpdate()
        {
            var bot = BotCharacter.ControllingUnit;
            if (bot == null)
            {
                return TaskStatus.Failure;
            }

            if (IsIgnoreKnockBack.Value)
            {
                // Each run with the flag set makes one AddModifier call, and each run without it
                // makes one RemoveModifier call.
                bot.Status.IgnoreKnockBack.AddModifier(true);
            }
            else
            {
                bot.Status.IgnoreKnockBack.RemoveModifier(true);
            }
            
            return TaskStatus.Success;
        }
    }
}
