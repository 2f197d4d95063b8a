/*
 * Drives a forward dash that accelerates the owner from base move speed up to a configured
 * multiple of it over a fixed duration. StartCast works out the acceleration and the expected
 * distance. StartDashing resets the speed scale, and DashingUpdate raises it every frame.
 * OnSpellCast puts a vulnerable buff on the owner, which ends on interrupt or on hitting an
 * obstacle mid-dash. The dash hit handler works with OnExitCollider: a target that was already
 * struck can be struck again only after it has left the collider.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BufenoSkill03 : Spell
    {
        /// <summary>
        /// Multiplier on base move speed, reset to 1 when each dash starts and raised each frame
        /// while dashing.
        /// </summary>
        float currentSpeedScale = 1;
        float maxSpeedScale;
        float dashDuration;
        float estimateDashDistance;
        IStat ownerStatSpeed;
        float dashAccelerateOvertime;
        int selfStunBuffId;
        int vulnerableBuffAddId;
        int cdBetweenHit;

        private class HitTargetInfo
        {
            public int count;
            public bool wasExitHit;
        }

        /// <summary>
        /// Per-cast hit record for each target, cleared in StartCast, so counts never carry over
        /// between casts.
        /// </summary>
        private Dictionary<IGameObject, HitTargetInfo> hitTargets = new Dictionary<IGameObject, HitTargetInfo>();

        BufenoChampion bufenoChampion;
        public BufenoSkill03(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
            // GetDashSpeed and CalculateDashDistance read BaseValue of this stat, so
            // movement-speed modifiers outside the base value do not change the dash.
            this.ownerStatSpeed = owner.Stats.GetBaseStat(BaseStatDefinitions.move_spd);
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // Config values are integers in thousandths, so 2000 becomes a 2.0 speed scale and
            // 1500 becomes a 1.5 second duration.
            maxSpeedScale = Convert.ToInt32(GameHelper.GetDataValueByName("max_speed_scale", data.AdditionalDatas)) / 1000f;
            dashDuration = Convert.ToInt32(GameHelper.GetDataValueByName("dash_duration", data.AdditionalDatas)) / 1000f;
            selfStunBuffId = Convert.ToInt32(GameHelper.GetDataValueByName("self_stun_buff_add_id", data.AdditionalDatas));
            vulnerableBuffAddId = Convert.ToInt32(GameHelper.GetDataValueByName("vulnerable_buff_add_id", data.AdditionalDatas));
            cdBetweenHit = Convert.ToInt32(GameHelper.GetDataValueByName("cd_between_hit", data.AdditionalDatas));
        }

        public override void SetOwner(IAttackableUnit owner)
        {
            base.SetOwner(owner);
            // Only a BufenoChampion owner gets linked; the dash, interrupt and obstacle callbacks
            // dereference bufenoChampion, so they rely on this link.
            BufenoChampion champion = owner as BufenoChampion;
            if (champion == null)
            {
                return;
            }
            this.bufenoChampion = champion;
            champion.SetSkill3(this);
        }
        protected override bool CheckForDashing()
        {
            return true;
        }
        protected override void StartCast()
        {
            hitTargets.Clear();
            base.StartCast();
            // Linear growth of the scale so it reaches maxSpeedScale after dashDuration seconds:
            // scale 2 over 1 s gives +1 per second.
            dashAccelerateOvertime = (maxSpeedScale - 1) / dashDuration;
            // Distance is fixed here from the base speed read at cast time.
            estimateDashDistance = CalculateDashDistance();
            Owner.AnimationController.PlayBoolAnimation("skill_3_activated");
        }

        public override void StartDashing()
        {
            // Reset before base.StartDashing so the first GetDashSpeed returns plain base speed.
            currentSpeedScale = 1;
            base.StartDashing();
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(true, this, dashDuration));
        }
        protected override void DashingUpdate(float deltaTime)
        {
            currentSpeedScale += dashAccelerateOvertime * deltaTime;
        }

        public override void OnSpellCast()
        {
            base.OnSpellCast();
            var vulnerableBuffData = ContentManager.Instance.GetSpellBuffAddData(vulnerableBuffAddId);
            if (vulnerableBuffData != null)
            {
                ApplyBuff(vulnerableBuffData, Owner, Owner);
            }
            // With no buff-add data, neither the buff nor its duration event is sent.
            if (vulnerableBuffData == null) return;
            var buffData = ContentManager.Instance.GetBuffData(vulnerableBuffData.BuffID);
            var decreaseDebuffTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.decrease_debuff_time).Total;
            // The shown duration is shortened by the owner's decrease_debuff_time stat, so the
            // event reports the time the buff will actually last.
            var buffDuration = buffData.GetBuffTimeUnderDebuffTime(decreaseDebuffTime);
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(true, this, buffDuration));
        }

        public override void OnSpellDashing(IDashMetadata dashMetadata)
        {
            bufenoChampion.SetIsInSkill3Action(true);
            base.OnSpellDashing(dashMetadata);
        }

        public override void OnSpellStopDashing(IDashMetadata dashMetadata)
        {
            bufenoChampion.SetIsInSkill3Action(false);
            Owner.AnimationController.PauseBoolAnimation("skill_3_activated");
            base.OnSpellStopDashing(dashMetadata);
            // false marks the end of the duration indicator that StartDashing opened with true.
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(false, this, dashDuration));
        }
        protected override float GetDashSpeed()
        {
            return ownerStatSpeed.BaseValue * currentSpeedScale;
        }
        protected override IAttackableUnit GetDashTarget()
        {
            return Owner;
        }
        protected override Vector3 GetDashDirection()
        {
            return Owner.FaceDirection;
        }
        protected override float GetDashEstimateDistance()
        {
            return estimateDashDistance;
        }
        private float CalculateDashDistance()
        {
            // Kinematic distance (v²−v0²)/(2a). With base 5, scale 2, duration 1 s: a = 5,
            // (100−25)/10 = 7.5, which equals the average speed 7.5 times 1 s.
            return (Mathf.Pow(ownerStatSpeed.BaseValue * maxSpeedScale, 2) - Mathf.Pow(ownerStatSpeed.BaseValue, 2)) / (2 * GetDashAcceleration());
        }
        private float GetDashAcceleration()
        {
            var speedBase = ownerStatSpeed.BaseValue;
            return (speedBase * maxSpeedScale - speedBase) / dashDuration;
        }
        public override void Interrupt()
        {
            bufenoChampion.SetIsInSkill3Action(false);
            Owner.AnimationController.PauseBoolAnimation("skill_3_activated");
            var vulnerableBuffSpell = ContentManager.Instance.GetSpellBuffAddData(vulnerableBuffAddId);
            bufenoChampion.EndBuff(vulnerableBuffSpell.BuffID);
            base.Interrupt();
        }

        public void OnHitObstacle()
        {
            // The vulnerable buff ends early only when the obstacle is hit during the dash action
            // itself.
            if (bufenoChampion.IsInSkill3Action)
            {
                var vulnerableBuffSpell = ContentManager.Instance.GetSpellBuffAddData(vulnerableBuffAddId);
                bufenoChampion.EndBuff(vulnerableBuffSpell.BuffID);
            }
        }
        public void OnExitCollider(IGameObject go)
        {
            // Exits are tracked only while dashing; that is the only time this mark re-arms a
            // target.
            if (this.State != SpellState.Dashing) return;
            if (hitTargets.ContainsKey(go))
            {
                hitTargets[go].wasExitHit = true;
            }
        }
        public override void ApplyDashAoeEffect(ICastInfo castInfo, IDashMetadata dashMetadata, IEnumerable<IAttackableUnit> targets, ISpellProjectile projectile, IEnumerable<int> buffs)
        {
            foreach (var target in targets)
            {
                if (target == null || !ValidateTarget(target))
                {
                    continue;
                }
                // The shared ObjectsHit list decides whether a repeat hit may go on at all;
                // hitTargets then limits how often.
                if (dashMetadata.ObjectsHit.Contains(target))
                {
                    if (!SpellData.AllowDashHitSameTarget)
                    {
                        continue;
                    }
                }
                else
                {
                    dashMetadata.ObjectsHit.Add(target);
                }
                if (hitTargets.ContainsKey(target))
                {
                    // A target still inside the collider since its last hit is skipped, so a
                    // single overlap cannot hit it every frame.
                    if (!hitTargets[target].wasExitHit)
                    {
                        continue;
                    }
                    hitTargets[target].count += 1;
                }
                else
                {
                    hitTargets.Add(target, new HitTargetInfo());
                }
                dashMetadata.HitCount++;
                // count is 0 on the first hit and grows by one per re-entry, so effects apply on
                // the first three hits (count 0, 1, 2). Later re-entries still add to HitCount but
                // apply nothing and keep the target marked as exited.
                if (hitTargets[target].count <= 2)
                {
                    hitTargets[target].wasExitHit = false;
                    ApplyEffect(castInfo, target, projectile, buffs);
                }
            }
        }
    }
}
