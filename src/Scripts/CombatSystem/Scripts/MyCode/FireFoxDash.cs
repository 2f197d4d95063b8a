/*
 * Dash spell that leaves a trail of projectiles and applies a buff to its caster for the length of
 * the cast. Casting applies the buff from "vulnerable_buff_add_id" and posts its duration,
 * shortened by the owner's debuff-time stat. During the dash, each time the distance dashed since
 * the last drop reaches the trail spacing, a projectile is created. Trail projectiles deal damage
 * only while units stay inside them. Interrupting the spell ends the buff early.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using GAME;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class FireFoxDash : Spell
    {
        /// <summary>
        /// Trail spacing in world units: the "distance_per_trail" value divided by 1000.
        /// </summary>
        private float dashCreateProjectileDistance;
        private int vulnerableBuffAddId;
        /// <summary>
        /// Dashed distance at the last trail drop; it is reset to zero at the start of each dash.
        /// </summary>
        private float lastCreateProjectileDistance;
        public FireFoxDash(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            dashCreateProjectileDistance = Convert.ToInt32(GameHelper.GetDataValueByName("distance_per_trail", data.AdditionalDatas)) / 1000f;
            vulnerableBuffAddId = Convert.ToInt32(GameHelper.GetDataValueByName("vulnerable_buff_add_id", data.AdditionalDatas));
        }

        public override void OnSpellCast()
        {
            base.OnSpellCast();
            var buffAdd = ContentManager.Instance.GetSpellBuffAddData(vulnerableBuffAddId);
            if (buffAdd != null)
            {
                ApplyBuff(buffAdd, Owner, Owner); 
            }
            else
            {
                // Without buff data, nothing is applied and no duration event is posted.
                return;
            }
            var buff = ContentManager.Instance.GetBuffData(buffAdd.BuffID);
            var debuffTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.decrease_debuff_time).Total;
            // The posted duration comes from the buff data adjusted by the owner's
            // decrease_debuff_time total, not from the buff's raw duration.
            var newDuration = buff.GetBuffTimeUnderDebuffTime(debuffTime);
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(true, this, newDuration));
        }

        public override void OnSpellStartDashing(IDashMetadata dashMetadata)
        {
            base.OnSpellStartDashing(dashMetadata);
            lastCreateProjectileDistance = 0;
        }

        public override async void OnSpellDashing(IDashMetadata dashMetadata)
        {
            base.OnSpellDashing(dashMetadata);
            // The minimum equals the spacing only when the distance since the last drop is at
            // least the spacing; with a spacing of 1.5 and drops at 0, a dash reaching 1.6 drops
            // one and moves the mark to 1.6, and the next drop needs 3.1.
            if (Mathf.Min(dashMetadata.DashedDistance - lastCreateProjectileDistance,
                    dashCreateProjectileDistance) == dashCreateProjectileDistance)
            {
                lastCreateProjectileDistance = dashMetadata.DashedDistance;
                await CreateProjectileAsync(projectileData, 0, 0);
            }
        }
        
        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (!projectile.IsAlive()) return;
            // Ignores anything whose game object is not an attackable unit.
            if(hitObject.ColliderCallback.GetGameObject() is not IAttackableUnit hitTarget) return;
            
            ProjectileHitCharacter(hitTarget, projectile);
        }

        /// <summary>
        /// Left empty so the base collision handling does not run; damage comes only from the
        /// trigger-stay callback.
        /// </summary>
        public override void OnSpellProjectileCollideHit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
        }

        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            
        }
        public override void  Interrupt()
        {
            // Ends the same buff that OnSpellCast applied, looked up by the same id, before the
            // base interrupt logic runs.
            var buffAdd = ContentManager.Instance.GetSpellBuffAddData(vulnerableBuffAddId);
            if (buffAdd != null) Owner.EndBuff(buffAdd.BuffID);
            base.Interrupt();
            Debug.Log($"interupt fox skill {State}");
           
        }
    }
}
