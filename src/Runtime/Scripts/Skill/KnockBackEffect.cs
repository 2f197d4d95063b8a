/*
 * Pushes the target unit away from the buff's source through the unit's dash system. OnTrigger
 * skips units flagged to ignore knockback, then starts a dash whose direction, speed and distances
 * are supplied as callbacks, so the dash reads them itself instead of having them fixed at trigger
 * time. The distance actually travelled is cut to the point that
 * GameplayHelper.GetDashFinalPosition returns for the obstacle check.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class KnockBackEffect : ABuffEffect
    {
        private float knockBackSpeed;
        private float knockBackDistance;
        private Vector3 direct;
        public KnockBackEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Both values are stored in thousandths, so a knock_back_speed of 8000 becomes 8 and a
            // knock_back_distance of 2500 becomes 2.5.
            knockBackSpeed = Convert.ToInt32(GameHelper.GetDataValueByName("knock_back_speed",
                BuffEffectData.AdditionalData)) / 1000f;

            knockBackDistance = Convert.ToInt32(GameHelper.GetDataValueByName("knock_back_distance",
                BuffEffectData.AdditionalData)) / 1000f;
        }
        
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Knock;
        }

        public override void OnTrigger()
        {
            if (TargetUnit.Status.IgnoreKnockBack.GetValue()) return;
            base.OnTrigger();
            // direct is recomputed by GetKnockBackDirection whenever the dash asks for it, so this
            // value is only a starting state.
            direct = (TargetUnit.Position - FromUnit.Position).normalized;
            direct.y = 0;
            TargetUnit.DashToDirection(CreateDashParameter(), true);
        }

        /// <summary>
        /// Virtual so subclasses can change the dash setup; the empty callbacks below are passed as
        /// no-ops.
        /// </summary>
        protected virtual IDashParameter CreateDashParameter()
        {
            return new DashParameter()
            {
                UseCalculatedDistance = true,
                GetDirection = GetKnockBackDirection,
                GetSpeed = GetKnockBackSpeed,
                GetEstimateDistance = GetKnockBackDistance,
                GetCalculatedDistance = GetCalculateDistance,
                Animation = "",
                FaceToDirection = false,
                DashVulnerable = false,
                DashColliding = false,
                OnStartDashing = OnStartDashing,
                OnStopDashing = OnStopDashing,
                OnDashing = OnDashing,
                DashLayerIndex = 0,
                DashMetaData = new DashMetaData()
            };
        }
        
        protected Vector3 GetKnockBackDirection()
        {
            direct = (TargetUnit.Position - FromUnit.Position).normalized;
            // When the unit knocks itself back, the source-to-target vector is zero, so the
            // opposite of its facing direction is used instead.
            if (TargetUnit == FromUnit) direct = TargetUnit.FaceDirection * -1;
            // y is cleared after normalizing, so the push stays horizontal and a direction with a
            // vertical part ends up shorter than one unit.
            direct.y = 0;

            return direct;
        }
        protected float GetKnockBackSpeed()
        {
            return knockBackSpeed;
        }

        protected float GetKnockBackDistance()
        {
            return knockBackDistance;
        }

        protected virtual float GetCalculateDistance()
        {
            IAttackableUnit unit = TargetUnit;
            // Returns the length from the unit's position to the point the helper gives for the
            // full knockback end point, using the character radius and obstacle mask; if the
            // helper stops the unit after 1 of a 2.5 distance, the result is 1.
            return (GameplayHelper.GetDashFinalPosition(unit.Position, unit.Position + GetKnockBackDirection() * GetKnockBackDistance(),
                unit.MoveController.CharacterRadius, unit.MoveController.GetObstacleLayerMask()) - unit.Position).magnitude;
        }

        public override void OnSetStack()
        {
            base.OnSetStack();
        }

        private void OnStartDashing(IDashMetadata data)
        {
        }

        private void OnStopDashing(IDashMetadata data)
        {
        }

        private void OnDashing(IDashMetadata data)
        {   
        }
    }
}
