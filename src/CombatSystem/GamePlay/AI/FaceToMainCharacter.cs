/*
 * Turns the controlled unit about the vertical axis to face the local player character and
 * succeeds. It fails when no such character is found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Face to main character
    /// </summary>
    public class FaceToMainCharacter : BaseBotAction
    {
        private Core.IGameObject mainCharacter;
        private Vector3          direct;
        private float            angle;

        public override void OnStart()
        {
            // The lookup runs only while the cache is empty, so a character found once stays the
            // facing target across runs of this task.
            if (mainCharacter == null)
                mainCharacter = BotCharacter.FindLocalCharacter();
        }
        
        public override TaskStatus OnUpdate()
        {
            if (mainCharacter == null)
                return TaskStatus.Failure;
            
            direct = mainCharacter.Position - BotCharacter.ControllingUnit.Position;
            angle  = GameHelper.Angle(direct);
            
            BotCharacter.ControllingUnit.RotateTo(0, angle, 0);
            
            return TaskStatus.Success;
        }
    }
}
