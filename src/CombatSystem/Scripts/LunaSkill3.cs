/*
 * Blinks the caster to a target point over the three cast phases. Pre-cast makes the owner ignore
 * damage, stun and knockback, works out a landing spot that respects obstacles, and plays the
 * vanish animation and VFX. The cast phase moves the owner to that spot. Post-cast removes the
 * three modifiers and plays the reappear animation and VFX. Each modifier added in pre-cast is
 * removed once in post-cast, so the two phases must stay paired.
 */
using _ZenmelorGames.BehaviorTree.Delegates;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Helper;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class LunaSkill3 : Spell
    {
        private Vector3 blinkPosition;
        List<int> vfxAppears = new List<int>();
        List<int> vfxDisappears = new List<int>();
        public LunaSkill3(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            // The constructor replaces the field initializers' lists with single VFX ids.
            vfxAppears = new List<int> { 153 };
            vfxDisappears = new List<int> { 152 };
        }
        public override void OnSpellPreCast()
        {
            base.OnSpellPreCast();
            Owner.Status.IgnoreDamage.AddModifier();
            Owner.Status.IgnoreStun.AddModifier();
            Owner.Status.IgnoreKnockBack.AddModifier();
            // Must run before OnSpellCast, which reads blinkPosition. It uses castInfo, which
            // already holds the target position at this point.
            CalculateFinalBlinkPosition();
            DoAnimationHide();
            var position = Owner.Position + castInfo.CastDirection;
            PlayVfxs(vfxDisappears, position, Quaternion.identity, Owner, null, castInfo.Target);
        }

        private void CalculateFinalBlinkPosition()
        {
            // Stops the blink short of obstacles, using the owner's collision radius and obstacle
            // layer mask.
            blinkPosition = GameplayHelper.GetDashFinalPosition(Owner.Position, castInfo.TargetPosition, Owner.MoveController.CharacterRadius, Owner.MoveController.GetObstacleLayerMask());
        }


        public override void OnSpellCast()
        {
            Owner.Position = blinkPosition;
            base.OnSpellCast();
        }

        public override void OnSpellPostCast()
        {
            base.OnSpellPostCast();
            Owner.Status.IgnoreDamage.RemoveModifier();
            Owner.Status.IgnoreStun.RemoveModifier();
            Owner.Status.IgnoreKnockBack.RemoveModifier();
            DoAnimationShow();
            // Plays the reappear VFX one unit behind the direction the owner faces.
            var position = Owner.Position + Owner.FaceDirection.normalized * -1;
            PlayVfxs(vfxAppears, position, Quaternion.identity, Owner, null, castInfo.Target);
        }
        void DoAnimationHide()
        {
            Owner.PlayAnimation("skill_3_start");
        }
        void DoAnimationShow()
        {
            Owner.PlayAnimation("skill_3_end");
        }

    }
}
