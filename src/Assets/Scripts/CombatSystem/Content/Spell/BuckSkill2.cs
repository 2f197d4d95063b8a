/*
 * Makes the owner dash itself toward the cast's target position in an arc. While dashing, the
 * owner ignores stun and knock-back, and its graphic is lifted along a parabola whose peak grows
 * with the length of the dash. OnSpellStartDashing works out the peak height and the horizontal
 * distance, OnSpellDashing updates the lift on each step from those values, and OnSpellStopDashing
 * removes the modifiers and puts the graphic back on the ground.
 */
using System;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BuckSkill2 : Spell
    {
        private float minDashHeight;
        private float maxDashHeight;
        private float dashDistance;
        private float dashHeight;
        private float currentHeight;

        public BuckSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // The data stores heights as integers in thousandths, so a value of 1500 becomes 1.5
            // units.
            minDashHeight =
                Convert.ToInt32(GameHelper.GetDataValueByName("min_dash_height", data.AdditionalDatas)) / 1000f;
            maxDashHeight =
                Convert.ToInt32(GameHelper.GetDataValueByName("max_dash_height", data.AdditionalDatas)) / 1000f;
        }

        protected override IAttackableUnit GetDashTarget()
        {
            return this.Owner;
        }

        protected override Vector3 GetDashDirection()
        {
            return (castInfo.TargetPosition - GetActorPosition()).normalized;
        }

        public override void OnSpellStartDashing(IDashMetadata dashMetadata)
        {
            Owner.Status.IgnoreStun.AddModifier(true);
            Owner.Status.IgnoreKnockBack.AddModifier(true);
            base.OnSpellStartDashing(dashMetadata);
            var origin = GetActorPosition();
            var deltaDash = dashMetadata.Destination - origin;
            // Zeroing y makes the distance purely horizontal, so the arc height depends only on
            // ground travel.
            deltaDash.y = 0;
            dashDistance = deltaDash.magnitude;
            // The peak scales with the fraction of cast range covered. With min 0.5, max 2, range
            // 10 and a 5-unit dash, Lerp gives 1.25, and because Lerp clamps the fraction, a
            // longer dash tops out at max.
            dashHeight = Mathf.Lerp(minDashHeight, maxDashHeight, dashDistance / SpellData.CastRange);
            currentHeight = 0;
        }

        protected override float GetCalculateDistance()
        {
            var target = GetDashTarget();
            // The distance is taken to where the owner would actually stop, given its radius and
            // the obstacle layers, rather than to the raw target point.
            var factMove = Helper.GameplayHelper
                .GetDashFinalPosition(target.Position, castInfo.TargetPosition, target.MoveController.CharacterRadius,
                    target.MoveController.GetObstacleLayerMask()) - target.Position;
            return factMove.magnitude;
        }

        public override void OnSpellDashing(IDashMetadata dashMetadata)
        {
            base.OnSpellDashing(dashMetadata);
            // A zero-length dash would make the progress fraction divide by zero, so the graphic
            // is simply left unlifted.
            if (dashDistance != 0)
            {
                // The dashed fraction, clamped to 0..1, is passed with the peak height to
                // MathParabola.Parabola, and the result becomes the graphic's local lift.
                currentHeight = MathParabola.Parabola(dashHeight,
                    Mathf.Clamp01(dashMetadata.DashedDistance / dashDistance));
                Owner.GraphicHolder.localPosition = new Vector3(0, currentHeight, 0);
            }
        }
        public override void OnSpellStopDashing(IDashMetadata dashMetadata)
        {
            // Each modifier added at dash start is removed here, and the graphic's local offset is
            // reset to zero.
            Owner.Status.IgnoreStun.RemoveModifier(true);
            Owner.Status.IgnoreKnockBack.RemoveModifier(true);
            Owner.GraphicHolder.localPosition = new Vector3(0, 0, 0);
            base.OnSpellStopDashing(dashMetadata);
        }
    }
}
