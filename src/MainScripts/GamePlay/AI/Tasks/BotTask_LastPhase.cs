/*
 * Runs a boss's last attack phase as a Behavior Designer action that keeps returning Running while
 * it casts spells at the local character. When the local character is farther than distance, it
 * cycles through the three spell3 spells in order. Otherwise it picks spell4 or spell5 with equal
 * odds. After each successful cast it waits until that spell's animation cancel point has passed
 * before choosing again. Once countCastSpell reaches 3 and the wait ends, the counter is cleared
 * and the task returns Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("PineTreeBoss")]
    public class PineTreeLastPhase : BaseBotAction
    {
        public SharedFloat distance;
        private ISpell spell3_1;
        private ISpell spell3_2;
        private ISpell spell3_3;
        private ISpell spell4;
        private ISpell spell5;

        /// <summary>
        /// Counts casts toward the end of the phase; spell3 casts only add to it once countSpell3
        /// is at least 3.
        /// </summary>
        private int countCastSpell;
        private bool isCastingSpell;
        private float startTime;
        private float waitTime;
        /// <summary>
        /// Picks the next spell3 by modulo; it is reset only in OnStart, not in OnReset.
        /// </summary>
        private int countSpell3;

        private ISpell[] spell3s;
        
        public override void OnAwake()
        {
            base.OnAwake();
        }

        public override void OnStart()
        {
            base.OnStart();
            countCastSpell = 0;
            countSpell3 = 0;
            spell3_1 = BotCharacter.GetSpellByID(87);
            spell3_2 = BotCharacter.GetSpellByID(97);
            spell3_3 = BotCharacter.GetSpellByID(98);
            spell4 = BotCharacter.GetSpellByID(88);
            spell5 = BotCharacter.GetSpellByID(89);
            // This order fixes the rotation: countSpell3 values 0, 1 and 2 pick spell3_1, spell3_2
            // and spell3_3, then 3 wraps back to spell3_1.
            spell3s = new[] {spell3_1, spell3_2, spell3_3};
        }

        public override void OnReset()
        {
            base.OnReset();
            countCastSpell = 0;
        }

        public override TaskStatus OnUpdate()
        {
            if (!isCastingSpell)
            {
                //check range
                if (!IsInRange())
                {
                    // Random.value lies in 0..1 inclusive, so a roll of exactly 0.5 selects
                    // spell4.
                    var rand = Random.value;
                    if (rand <= 0.5f)
                    {
                        CastSpell(spell4);
                    }
                    else
                    {
                        CastSpell(spell5);
                    }
                }
                else
                {
                    var randomSpell = spell3s[countSpell3 % spell3s.Length];
                    CastSpell3(randomSpell);
                    // isCastingSpell shows whether CastSpell3 actually cast. The third successful
                    // spell3 cast brings countSpell3 to 3 and is the first to add to
                    // countCastSpell.
                    if (isCastingSpell && countSpell3 >= 3)
                    {
                        countCastSpell++;
                    }
                }
            }
            else
            {
                // The wait ends once waitTime seconds have passed since startTime. Success is
                // returned only here, so the last cast always reaches its cancel point first.
                if (startTime + waitTime < Time.time)
                {
                    isCastingSpell = false;
                    if (countCastSpell >= 3)
                    {
                        countCastSpell = 0;
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Running;
        }

        private bool IsInRange()
        {
            var mainCharacter = BotCharacter.FindLocalCharacter();
            if (mainCharacter == null)
            {
                return false;
            }
            var distVector3 = mainCharacter.Position - BotCharacter.ControllingUnit.Position;
            var dist = distVector3.sqrMagnitude;
            // Compares squared lengths to avoid a square root; e.g. distance 4 gives 16, so a
            // target 5 units away (25) returns true.
            if (dist > Mathf.Pow(distance.Value, 2))
            {
                return true;
            }

            return false;
        }

        private void CastSpell(ISpell spell)
        {
            // Cleared first so a failed cast (no target, or CanCast false) leaves the task free to
            // retry on the next update, though startTime still moves.
            isCastingSpell = false;
            startTime = Time.time;
            var blendSource = BotCharacter.FindLocalCharacter();
            if (blendSource != null && BotCharacter.ControllingUnit.CanCast(spell))
            {
                BotCharacter.ControllingUnit.StopMovement();
                BotCharacter.ControllingUnit.StopDashing();
                // The cancel point becomes the wait that OnUpdate checks before the next choice.
                waitTime = spell.GetAnimationCastCancelPoint();
                BotCharacter.ControllingUnit.Cast(spell, blendSource, (
                    blendSource.Position - BotCharacter.ControllingUnit.Position).normalized);
                isCastingSpell = true;
                countCastSpell++;
            }
        }

        /// <summary>
        /// Same steps as CastSpell, but a successful cast advances the spell3 rotation instead of
        /// countCastSpell.
        /// </summary>
        private void CastSpell3(ISpell spell)
        {
            isCastingSpell = false;
            startTime = Time.time;
            var blendSource = BotCharacter.FindLocalCharacter();
            if (blendSource != null && BotCharacter.ControllingUnit.CanCast(spell))
            {
                BotCharacter.ControllingUnit.StopMovement();
                BotCharacter.ControllingUnit.StopDashing();
                waitTime = spell.GetAnimationCastCancelPoint();
                BotCharacter.ControllingUnit.Cast(spell, blendSource, (
                    blendSource.Position - BotCharacter.ControllingUnit.Position).normalized);
                isCastingSpell = true;
                countSpell3++;
            }
        }
    }
}
