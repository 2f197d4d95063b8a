/*
 * Makes the owner burrow and wait, then spring out and blow itself up when the local player comes
 * close. Execute does no base execute; it calls Hide, which on the first use makes the owner
 * immune to knock-back and stun, plays the skill_2 animation, disables its colliders and, after
 * one second, sets isHiding. While hiding, OnUpdate skips the base update and checks the player's
 * distance. Within range it re-enables colliders, resets the timer and starts the cast. FinishCast
 * then kills the owner.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class PineNutsSkill2 : Spell
    {
        private int   countCast;
        private bool  isHiding;
        /// <summary>
        /// Trigger radius in world units; compared squared, so 4 means a squared distance below 16.
        /// </summary>
        private float distanceCheck;

        public PineNutsSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
            isHiding = false;
            countCast = 0;
            distanceCheck = 4;
        }

        public override void OnUpdate(float deltaTime)
        {
            if (isHiding)
            {
                // With no local player the owner stays hidden and the base update does not run.
                var player = GameController.Instance.GameControllerStates.LocalPlayer;
                if (player == null)
                {
                    return;
                }

                var playerPos = player.Position;
                var pos = Owner.Position;
                var dis = (playerPos - pos).sqrMagnitude;
                // A player 3 units away gives 9 < 16 and triggers; at 5 units, 25 does not.
                if (dis < distanceCheck * distanceCheck)
                {
                    Owner.ColliderController.SetAllColliderActive(true);
                    ResetTimer();
                    StartCast();
                    // Raising countCast makes every later Hide call do nothing.
                    countCast++;
                    isHiding = false;
                }
            }
            else
            {
                base.OnUpdate(deltaTime);
            }
        }

        private void Hide()
        {
            // Only the first Hide acts; countCast becomes positive once the hidden owner is
            // triggered.
            if (countCast <= 0)
            {
                Owner.Status.IgnoreKnockBack.AddModifier(true);
                Owner.Status.IgnoreStun.AddModifier(true);
                var atkSpeed = Owner.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).Total;
                // Clears a pending hit trigger so it cannot fire over the skill animation.
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                ((IGraphicObject)Owner).PlayAnimation("skill_2", (SpellData.UseAttackCastPoint ? atkSpeed : 1f) * SpellData.CastAnimationSpeed);
                Owner.ColliderController.SetAllColliderActive(false);
                ChangePos();
            }
        }

        private async void ChangePos()
        {
            // isHiding turns on only after a 1000 ms delay, so the proximity check does not run
            // during that second.
            await UniTask.Delay(1000);
            isHiding = true;
        }

        public override void Execute()
        {
            Hide();
        }
        protected override void FinishCast()
        {
            // Ending the cast kills the owner, naming it as its own killer.
            Owner.Die(new CharacterDieParameters(Owner, Owner));
        }
    }
}
