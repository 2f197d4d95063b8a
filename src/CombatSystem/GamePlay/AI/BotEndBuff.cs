/*
 * Behavior-tree action that ends a buff on the controlled unit by ID and succeeds immediately.
 * From OnAwake until OnEnd, it also listens for the HeroRevived event and ends the same buff each
 * time that event fires.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    public class BotEndBuff : BaseBotAction
    {
        public SharedInt buffId;

        public override TaskStatus OnUpdate()
        {
            BotCharacter.ControllingUnit.EndBuff(buffId.Value);
            return TaskStatus.Success;
        }

        public override void OnAwake()
        {
            base.OnAwake();
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnRevive);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // The listener added in OnAwake is removed on the first OnEnd. Revive events after
            // that no longer end the buff through this task.
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnRevive);
        }

        void OnRevive(object data)
        {
            BotCharacter.ControllingUnit.EndBuff(buffId.Value);
        }
    }
}
