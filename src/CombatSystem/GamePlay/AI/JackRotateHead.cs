/*
 * Wraps the inherited spell-casting task so it runs only until its first Success. After that,
 * OnStart skips setup and OnUpdate returns Success straight away. isFirst is set only in OnAwake,
 * so the limit holds for the life of this task instance.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Scripts;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("JackBoss")]
    public class JackRotateHead : BotCastSpell
    {
        private bool isFirst;

        public override void OnAwake()
        {
            base.OnAwake();
            isFirst = true;
        }
        
        public override void OnStart()
        {
            if (!isFirst) return;
            
            base.OnStart();
        }
        public override TaskStatus OnUpdate()
        {
            if (!isFirst) return TaskStatus.Success;
            
            var result = base.OnUpdate();
            if (result == TaskStatus.Success)
                isFirst = false;
            return result;
        }
    }
}
