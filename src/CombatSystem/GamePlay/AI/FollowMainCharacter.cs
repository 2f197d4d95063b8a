/*
 * Chases the local player character until the unit is within stopDistance, returning Running while
 * moving and Success on arrival. OnStart sets the Chase state even when the unit cannot move. It
 * then starts movement, caches the move-speed stat, looks up the character and subscribes to
 * HeroRevived; OnEnd unsubscribes. Each OnUpdate re-aims at the character's current position, so a
 * moving target is tracked. The revive handler replaces the cached character with the event's
 * payload.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Bot follows the main character
    /// </summary>
    public class FollowMainCharacter : BaseBotAction
    {
        public SharedFloat      stopDistance;

        private Core.IGameObject    mainCharacter;
        private Vector3          direct;
        private float            angle;
        private Core.IStat       moveSpeedStat;

        public override void OnStart()
        {
            BotCharacter.State = Core.AI.BotState.Chase;
            
            // This early return skips the speed lookup, the character lookup and the HeroRevived
            // subscription. OnUpdate then fails on its own CanMove check.
            if (!BotCharacter.ControllingUnit.CanMove()) return;
            
            BotCharacter.ControllingUnit.StartMovement();
            
            if (moveSpeedStat == null)
                moveSpeedStat =
                    BotCharacter.ControllingUnit.Stats.GetBaseStat(Core.BaseStatDefinitions
                        .move_spd);

            mainCharacter = BotCharacter.FindLocalCharacter();
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived,OnHeroRevived);
        }
        public override void OnEnd()
        {
            base.OnEnd();
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived,OnHeroRevived);
        }

        private void OnHeroRevived(object data)
        {
            // The as cast gives null when the payload is not an attackable unit. The null check in
            // OnUpdate then retries the lookup.
            mainCharacter = data as Core.IAttackableUnit;
            Debug.Log($"main character revive wtf {mainCharacter.GameID}");
        }

        public override TaskStatus OnUpdate()
        {
            // A missing character is looked up again on each update, so the task can recover once
            // a character exists.
            if (mainCharacter == null)
            {
                mainCharacter = BotCharacter.FindLocalCharacter();
                if (mainCharacter == null)
                    return TaskStatus.Failure;
            }

            if (!BotCharacter.ControllingUnit.CanMove())
                return TaskStatus.Failure;
            
            // Uses the same squared comparison as the stop check. For example, stopDistance 1.5
            // means arrival at a squared gap of 2.25 or less.
            direct = mainCharacter.Position - BotCharacter.ControllingUnit.Position;
            angle  = GameHelper.Angle(direct);
            
            // Stop follow if arrived to distance 
            if (direct.sqrMagnitude <= Mathf.Pow(stopDistance.Value, 2f))
            {
                BotCharacter.ControllingUnit.StopMovement();
                return TaskStatus.Success;
            }
            
            BotCharacter.ControllingUnit.RotateTo(0, angle, 0);
            BotCharacter.CurrentDestination = mainCharacter.Position;
            BotCharacter.ControllingUnit.MoveToPosition(BotCharacter.CurrentDestination, moveSpeedStat.Total);
            return TaskStatus.Running;
        }
    }
}
