/*
 * Waits interval seconds of frame time, then executes the bot's spell 70 from the controlled unit
 * with a zero vector and succeeds. The spell is looked up once and cached. The timer restarts at
 * zero on each OnStart, so every run waits the full interval. If the spell is missing, the task
 * still succeeds after the wait.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using CombatSystem.Scripts;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("JackBoss")]
    public class JachPhase3RotateHead : BaseBotAction
    {   
        public SharedFloat interval;
        private bool isCast;

        private ISpell spell;
        
        private float cTime;
        public override void OnAwake()
        {
            base.OnAwake();
            isCast = false;
        }
        public override void OnStart()
        {
            base.OnStart();
            if (spell == null)
            {
                spell = BotCharacter.GetSpellByID(70);
            }
            cTime = 0;
        }
        public override TaskStatus OnUpdate()
        {
            // Time.deltaTime accumulates scaled frame time. For example, interval 2 at a steady 60
            // frames per second fires on about the 120th update.
            cTime += Time.deltaTime;
            if (cTime >= interval.Value)
            {
                cTime = 0f;
                if (spell != null)
                {
                    spell.Execute(BotCharacter.ControllingUnit, Vector3.zero);
                }
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
