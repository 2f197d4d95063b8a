/*
 * Action tasks that make the bot cast one spell at the local character and hold until the spell's
 * animation cancel point. OnStart casts only if a local character exists and the unit can cast the
 * spell. OnUpdate fails if no cast happened, otherwise runs until the wait has passed and then
 * succeeds. BotCastSpellFirst lets only its first successful run cast; later runs succeed at once.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class BotCastSpell : BaseBotAction
    {
        [SerializeField] private SharedBool useSlot;
        [SerializeField] private SharedUInt selectedSpell;

        private ISpell spellToCast;

        private float startTime;
        private float waitTime;

        private IAttackableUnit mainCharacter;
        private bool successfulCast = false;

        public override void OnStart()
        {
            startTime = Time.time;
            // selectedSpell is unsigned; the byte cast keeps only the low 8 bits, so a value of
            // 257 selects slot 1.
            spellToCast = useSlot.Value ? BotCharacter.GetSpellBySlot((byte) selectedSpell.Value) : BotCharacter.GetSpellByID((int) selectedSpell.Value);

            successfulCast = false;
            mainCharacter = BotCharacter.FindLocalCharacter();
            if (mainCharacter != null && BotCharacter.ControllingUnit.CanCast(spellToCast))
            {
                BotCharacter.ControllingUnit.StopMovement();
                BotCharacter.ControllingUnit.StopDashing();
                waitTime = spellToCast.GetAnimationCastCancelPoint();
                // Aims from the bot toward the target; Unity's normalized returns a zero vector
                // when both stand at the same position.
                BotCharacter.ControllingUnit.Cast(spellToCast, mainCharacter, (mainCharacter.Position - BotCharacter.ControllingUnit.Position).normalized);
                successfulCast = true;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (!successfulCast)
            {
                return TaskStatus.Failure;
            }
            
            // Strict comparison: with startTime 10 and waitTime 0.8, Success first comes on a
            // frame after time 10.8.
            if (startTime + waitTime < Time.time)
            {
                successfulCast = false;
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }

    public class BotCastSpellFirst : BotCastSpell
    {
        private bool isFirst;

        /// <summary>
        /// isFirst is set only here, so it resets only when the task wakes again.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            isFirst = true;
        }

        /// <summary>
        /// When skipped, no cast state is touched, and OnUpdate below answers without consulting
        /// the base.
        /// </summary>
        public override void OnStart()
        {
            if (!isFirst)
            {
                return;
            }

            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (!isFirst)
            {
                return TaskStatus.Success;
            }
            
            var status = base.OnUpdate();
            // A failed first attempt returns Failure and keeps isFirst true, so the next run tries
            // to cast again.
            if (status == TaskStatus.Success)
            {
                isFirst = false;
            }

            return status;
        }
    }
}
