/*
 * Condition that succeeds when the local character is within distance of the bot's unit, with the
 * boundary counted as inside. It fails when there is no local character. Squared lengths are
 * compared, so a distance of 3 accepts a squared gap of up to 9.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class CompareDistanceFromLocalCharacter : BaseBotConditional
    {
        public SharedFloat distance;

        private IAttackableUnit mainCharacter;
        private float checkDistance;
        
        public override TaskStatus OnUpdate()
        {
            mainCharacter = BotCharacter.FindLocalCharacter();
            if (mainCharacter == null)
            {
                return TaskStatus.Failure;
            }

            checkDistance = (mainCharacter.Position - BotCharacter.ControllingUnit.Position).sqrMagnitude;
            if (checkDistance > Mathf.Pow(distance.Value, 2))
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
