/*
 * Moves the controlled unit toward a position held in a shared variable until it is within
 * stopDistance. OnStart sets the bot to Chase, starts movement and caches the move-speed stat the
 * first time. Each OnUpdate recomputes the direction, turns the unit to face it, stores the target
 * as the bot's current destination and moves at the stat's total. It returns Running until the
 * unit arrives.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Bot move to a position
    /// </summary>
    public class BotGoToPosition : BaseBotAction
    {
        public  SharedVector3       position;
        public  SharedFloat         stopDistance;

        private Vector3             direct;
        private float               angle;
        private Core.IStat          moveSpeedStat;

        public override void OnStart()
        {
            // If the unit cannot move, OnStart skips setup entirely, and OnUpdate then fails on
            // the same check.
            if (!BotCharacter.ControllingUnit.CanMove()) return;
            
            BotCharacter.State = Core.AI.BotState.Chase;
            BotCharacter.ControllingUnit.StartMovement();
            
            if (moveSpeedStat == null)
                moveSpeedStat = BotCharacter.ControllingUnit.Stats.GetBaseStat(Core.BaseStatDefinitions.move_spd);  
        }

        public override TaskStatus OnUpdate()
        {
            if (!BotCharacter.ControllingUnit.CanMove()) return TaskStatus.Failure;
            
            // The squared distance is compared with stopDistance squared, which avoids a square
            // root. For example, stopDistance 2 stops the unit once the squared gap is 4 or less.
            direct = position.Value - BotCharacter.ControllingUnit.Position;
            angle  = GameHelper.Angle(direct);
            
            // Stop follow if arrived to distance 
            if (direct.sqrMagnitude <= Mathf.Pow(stopDistance.Value, 2f))
            {
                BotCharacter.ControllingUnit.StopMovement();
                return TaskStatus.Success;
            }
            
            BotCharacter.ControllingUnit.RotateTo(0, angle, 0);
            BotCharacter.CurrentDestination = position.Value;
            BotCharacter.ControllingUnit.MoveToPosition(BotCharacter.CurrentDestination, moveSpeedStat.Total);
            return TaskStatus.Running;
        }
    }
}
