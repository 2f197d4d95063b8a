/*
 * Extends a champion with two skill modes. While skill 1 is active, animator layers 2 to 4 are
 * weighted in and the skill_1_running bool follows movement. Each permitted move also sets
 * running_x and running_y from the angle between facing and move direction. While skill 3 is
 * active, touching a non-walkable obstacle notifies the skill 3 object and stops the dash. The
 * skill objects arrive through SetSkill1 and SetSkill3; until then, skill 3 callbacks are skipped
 * and every held spell goes to the base.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Scripts;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace CombatSystem.GamePlay
{
    public class BufenoChampion : ChampionCharacter
    {
        private const string IGNORE_MOVE_ANIMATION = "ignore_move_animation";
        private const string SKILL_1_RUN = "skill_1_running";

        /// <summary>
        /// Set only through SetIsInSkill1Action and SetIsInSkill3Action; they gate the extra
        /// animation, movement and obstacle handling below.
        /// </summary>
        public bool IsInSkill3Action { get; private set; }
        public bool IsInSkill1Action { get; private set; }

        private BufenoSkill01 bufenoSkill01;
        private BufenoSkill03 bufenoSkill03;

        public void SetSkill1(BufenoSkill01 skill01)
        {
            bufenoSkill01 = skill01;
        }

        public void SetSkill3(BufenoSkill03 skill03)
        {
            bufenoSkill03 = skill03;
        }

        /// <summary>
        /// After the base move animation, skill_1_running mirrors the skill 1 flag, so leaving
        /// skill 1 while moving clears it on the next call.
        /// </summary>
        protected override void PlayMoveAnimation()
        {
            base.PlayMoveAnimation();

            if (IsInSkill1Action)
            {
                AnimationController.PlayBoolAnimation(SKILL_1_RUN);
            }
            else
            {
                AnimationController.PauseBoolAnimation(SKILL_1_RUN);
            }
        }

        /// <summary>
        /// Always clears skill_1_running, whatever the skill 1 flag, so the bool is never left on
        /// after a stop.
        /// </summary>
        protected override void PlayStopMoveAnimation()
        {
            base.PlayStopMoveAnimation();
            AnimationController.PauseBoolAnimation(SKILL_1_RUN);
        }

        public void IgnoreMoveAnimation(bool value)
        {
            if (value)
            {
                AnimationController.PlayBoolAnimation(IGNORE_MOVE_ANIMATION);
            }
            else
            {
                AnimationController.PauseBoolAnimation(IGNORE_MOVE_ANIMATION);
            }
        }

        /// <summary>
        /// The flag and the weights of layers 2, 3 and 4 change together: 1 while skill 1 is
        /// active, 0 otherwise.
        /// </summary>
        public void SetIsInSkill1Action(bool action)
        {
            IsInSkill1Action = action;

            if (action)
            {
                AnimationController.SetLayerWeight(2, 1);
                AnimationController.SetLayerWeight(3, 1);
                AnimationController.SetLayerWeight(4, 1);
            }
            else
            {
                AnimationController.SetLayerWeight(2, 0);
                AnimationController.SetLayerWeight(3, 0);
                AnimationController.SetLayerWeight(4, 0);
            }
        }

        public void SetIsInSkill3Action(bool action)
        {
            IsInSkill3Action = action;
        }

        /// <summary>
        /// Base handling runs first, then each guard returns early: not in skill 3, no callback on
        /// the other detector, other object not an IObstacle (null fails this test too), or a
        /// walkable obstacle. Only a solid obstacle gets through, and StopDashing runs even when no
        /// skill 3 object is set.
        /// </summary>
        public override void TriggerEnterWith(ICollisionDetector detector)
        {
            base.TriggerEnterWith(detector);

            if (!IsInSkill3Action)
            {
                return;
            }

            if (detector.ColliderCallback == null)
            {
                return;
            }

            var ColliderObject = detector.ColliderCallback.GetGameObject();

            if (!(ColliderObject is IObstacle))
            {
                return;
            }

            if ((ColliderObject as IObstacle).Walkable)
            {
                return;
            }

            if (bufenoSkill03 != null)
            {
                bufenoSkill03.OnHitObstacle();
            }

            StopDashing();
        }

        /// <summary>
        /// Base movement always runs; the blend update follows only when skill 1 is active and the
        /// unit can move or force is set.
        /// </summary>
        public override void MoveDirection(Vector3 direction, bool force = false)
        {
            base.MoveDirection(direction, force);

            if (!IsInSkill1Action)
            {
                return;
            }

            if (!CanMove() && !force)
            {
                return;
            }

            MovementWhenCastingSkill1(direction);
        }

        /// <summary>
        /// Same rule as the overload without speed; speed only affects the base call.
        /// </summary>
        public override void MoveDirection(Vector3 direction, float speed, bool force = false)
        {
            base.MoveDirection(direction, speed, force);

            if (!IsInSkill1Action)
            {
                return;
            }

            if (!CanMove() && !force)
            {
                return;
            }

            MovementWhenCastingSkill1(direction);
        }

        /// <summary>
        /// The angle is converted from degrees to radians, and its sine and cosine become the blend
        /// pair. For example, 90° gives running_x 1 and running_y 0; 0° gives 0 and 1; 180° gives
        /// running_y -1.
        /// </summary>
        private void MovementWhenCastingSkill1(Vector3 moveDirection)
        {
            var angleBetweenTwo = Helper.Math.MathHelper.CalculateAngleOf2Vector(FaceDirection, moveDirection) * Mathf.Deg2Rad;

            AnimationController.SetFloatAnimator("running_x", Mathf.Sin(angleBetweenTwo));
            AnimationController.SetFloatAnimator("running_y", Mathf.Cos(angleBetweenTwo));
        }

        /// <summary>
        /// Skill 1 never reaches the base. While it is channeling, the champion turns to the held
        /// direction and the skill stores it; in any other state the hold is ignored.
        /// </summary>
        public override void HoldCastingSpell(ISpell spell, IAttackableUnit unit, Vector3 direct)
        {
            if (spell == bufenoSkill01)
            {
                if (bufenoSkill01.State == SpellState.Channeling)
                {
                    RotateTo(0, GameHelper.Angle(direct), 0, true);
                    bufenoSkill01.SetFinalSelectedDirection(direct);
                }
            }
            else
            {
                base.HoldCastingSpell(spell, unit, direct);
            }
        }

        /// <summary>
        /// After the base, any non-null other object goes to the skill 3 exit callback, without
        /// checking the skill 3 flag.
        /// </summary>
        public override void TriggerExitWith(ICollisionDetector detector)
        {
            base.TriggerExitWith(detector);

            if (detector.ColliderCallback.GetGameObject() == null)
            {
                return;
            }

            if (bufenoSkill03 != null)
            {
                bufenoSkill03.OnExitCollider(detector.ColliderCallback.GetGameObject());
            }
        }
    }
}
