/*
 * Fires a spell at the local player character a set number of times, spaced in time, then waits
 * one more interval and succeeds. OnStart resets the counters, looks up the spell and the target,
 * and fires the first shot. OnUpdate fires again once the last shot's cast-cancel time plus
 * intervalShot has passed. After numberOfShot shots it marks completion and returns Success a
 * further intervalShot later. When a shot cannot be cast, canCast stays false and the next update
 * fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Scripts;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("JackBoss")]
    public class JackShootAction : BaseBotAction
    {
        public SharedFloat          intervalShot;
        public SharedInt            numberOfShot;
        public SharedInt            spellId;
        private Core.ISpell         spellToCast;
        private Core.IAttackableUnit mainCharacter;

        private float               startTime;
        private float               waitTime;
        private bool                canCast;
        private int                 countNumberShot;

        /// <summary>
        /// Set only once the shot count is reached. Until then, OnUpdate can return only Running or
        /// Failure.
        /// </summary>
        private bool                isCompelteShot;

        public override void OnStart()
        {
            countNumberShot = 0;
            isCompelteShot  = false;
            spellToCast     = BotCharacter.GetSpellByID(spellId.Value);
            mainCharacter   = BotCharacter.FindLocalCharacter();
            canCast = mainCharacter != null
                      && BotCharacter.ControllingUnit.CanCast(spellToCast);
           
            if (canCast)
            {
                Cast();
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (!canCast) return TaskStatus.Failure;
            // Example with waitTime 0.5, intervalShot 1 and the first shot at t=10: the second
            // shot fires on the first update after t=11.5. With numberOfShot 2, completion is
            // stamped at about t=13, and Success comes after t=14.
            if (startTime + waitTime + intervalShot.Value < Time.time)
            {
                if (countNumberShot >= numberOfShot.Value)
                {
                    // Restarting startTime here makes the final wait one intervalShot from this
                    // moment, without the cast-cancel time.
                    startTime = Time.time;
                    isCompelteShot = true;
                }
                else
                {
                    Cast();
                }
            }

            if (isCompelteShot && startTime + intervalShot.Value < Time.time)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
        private void Cast()
        {
            startTime = Time.time;
            // canCast is re-evaluated on every shot, so a spell that becomes uncastable
            // mid-sequence makes the next update fail. countNumberShot grows only when a cast
            // actually happens.
            canCast = mainCharacter != null
                      && BotCharacter.ControllingUnit.CanCast(spellToCast);
            if (canCast)
            {
                BotCharacter.ControllingUnit.StopMovement();
                BotCharacter.ControllingUnit.StopDashing();
                // The spell's cast-cancel point becomes part of the spacing, so each gap is that
                // value plus intervalShot.
                waitTime = spellToCast.GetAnimationCastCancelPoint();
                // The aim is the normalized direction from the unit to the target's position at
                // the moment of the shot.
                BotCharacter.ControllingUnit.Cast(spellToCast, mainCharacter,
                    (mainCharacter.Position - BotCharacter.ControllingUnit.Position).normalized);
                countNumberShot++;
            }
        }
    }
}
