/*
 * Moves the controlled unit to the map centre once, with stun and knockback immunity while it
 * travels. OnStart does the setup. Unless the character ID is 505003, it calls
 * AddHpVirtualByPercent with 0.4. It then computes the centre, enters Chase, starts movement and
 * adds the immunity modifiers. If the idSpell spell has a projectile, it passes that projectile to
 * the destination handler with false. OnUpdate steers toward the centre. Within 1 unit of it,
 * OnUpdate stops the unit, removes the immunities, sets isCast and succeeds. From then on, every
 * run succeeds at once.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using CombatSystem.Scripts;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("JackBoss")]
    public class JackPhase3FirstAction : BaseBotAction
    {
        public SharedInt idSpell;
        private bool     isCast;
        private Vector3  centerPos;
        private IStat    moveSpeedStat;
        private bool     isSetUp;
        public override void OnAwake()
        {
            base.OnAwake();
            isCast = false;
        }
        public override void OnStart()
        {
            // isSetUp is cleared first, so any early return below makes OnUpdate fail instead of
            // steering toward an unset centre. Once isCast is true, OnUpdate returns Success
            // before this flag is read.
            isSetUp = false;
            if (!BotCharacter.ControllingUnit.CanMove())
                return;
            if (isCast)
                return;
            if (BotCharacter.ControllingUnit.CharData.CharID != 505003)
            {
                BotCharacter.ControllingUnit.Stats.AddHpVirtualByPercent(0.4f);
            }
            float w    = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Width;
            float h    = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Height;
            centerPos = new Vector3(w / 2f, 0, h / 2f);
            BotCharacter.State = Core.AI.BotState.Chase;
            BotCharacter.ControllingUnit.StartMovement();
            moveSpeedStat = BotCharacter.ControllingUnit.Stats.GetBaseStat(Core.BaseStatDefinitions
                .move_spd);
            SetUnControl(true);
            isSetUp = true;
            var  spell = BotCharacter.GetSpellByID(idSpell.Value) as JackBossSkill2; 
            if (spell != null && spell.Projectile != null)
            {
                spell.OnSpellProjectileReachedDestination(false,spell.Projectile);
            }
            base.OnStart();
        }
        /// <summary>
        /// Adds or removes one true modifier on both the stun and the knockback immunity. Setup
        /// calls this with true, and arrival calls it with false.
        /// </summary>
        private void SetUnControl(bool isUncontrol)
        {
            if (isUncontrol)
            {
                BotCharacter.ControllingUnit.Status.IgnoreStun.AddModifier(true);
                BotCharacter.ControllingUnit.Status.IgnoreKnockBack.AddModifier(true);
            }
            else
            {
                BotCharacter.ControllingUnit.Status.IgnoreStun.RemoveModifier(true);
                BotCharacter.ControllingUnit.Status.IgnoreKnockBack.RemoveModifier(true);
            }
        }

        public override TaskStatus OnUpdate()
        {
            // CanMove is checked before isCast, so a unit that cannot move fails even after it has
            // finished the move.
            if (!BotCharacter.ControllingUnit.CanMove())
                return TaskStatus.Failure;
            if (isCast)
                return TaskStatus.Success;
            if (!isSetUp)
                return TaskStatus.Failure;
            // The arrival radius is fixed at 1. For example, a gap of (0.6, 0, 0.7) has squared
            // length 0.85, which counts as arrived.
            Vector3 direct = centerPos - BotCharacter.ControllingUnit.Position;
            float   angle  = GameHelper.Angle(direct);

            // Stop follow if arrived to distance 
            if (direct.sqrMagnitude <= Mathf.Pow(1f, 2f))
            {
                BotCharacter.ControllingUnit.StopMovement();
                SetUnControl(false);
                isCast = true;
                return TaskStatus.Success;
            }

            BotCharacter.ControllingUnit.RotateTo(0, angle, 0);
            BotCharacter.CurrentDestination =  centerPos;
            BotCharacter.ControllingUnit.MoveToPosition(BotCharacter.CurrentDestination, moveSpeedStat.Total);
            return TaskStatus.Running;
        }
    }
}
