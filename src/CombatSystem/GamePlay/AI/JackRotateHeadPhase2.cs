/*
 * Executes the idSpell spell from the controlled unit, with a zero vector, only on the first
 * OnStart of this task instance. OnUpdate always returns Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("JackBoss")]
    public class JackRotateHeadPhase2 : BaseBotAction
    {
        public SharedInt idSpell;
        private bool     isFirst;

        public override void OnAwake()
        {
            base.OnAwake();
            isFirst = true;
        }

        public override void OnStart()
        {
            // isFirst is cleared before the spell lookup, so a missing spell is not retried on
            // later runs.
            if (!isFirst) return;
            if (isFirst)
                isFirst = false;
            var spell = BotCharacter.GetSpellByID(idSpell.Value);
            if (spell != null)
            {
                spell.Execute(BotCharacter.ControllingUnit, Vector3.zero);
            }
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
