/*
 * Places a stationary time field wherever the spell's main projectile stops.
 * OnSpellProjectileReachedDestination reacts to the main projectile by spawning a field projectile
 * at that spot. The new field is stored in timeFieldProjectile. While a unit stays inside the
 * field, OnSpellProjectileTriggerHitStay applies the spell's hit buffs to it. The empty
 * projectile-hit overrides mean the main projectile does nothing on contact.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Helper;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class LunaSkill1 : Spell
    {
        /// <summary>
        /// Template for the field projectile, looked up by the id found under
        /// "time_field_projectile_id".
        /// </summary>
        private IProjectileData timeFieldProjectileData;
        /// <summary>
        /// The most recently spawned field. Only this field's trigger contacts apply effects.
        /// </summary>
        private ISpellProjectile timeFieldProjectile;
        public LunaSkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            int projId = Convert.ToInt32(GameHelper.GetDataValueByName("time_field_projectile_id", data.AdditionalDatas));
            timeFieldProjectileData = ContentManager.Instance.GetProjectileData(projId);
        }
        protected override void ProjectileCollideObstacle(IObstacle obstacle, Collision other, ISpellProjectile projectile)
        {

        }

        protected override void ProjectileHitObstacle(IObstacle obstacle, ISpellProjectile projectile)
        {
        }

        protected override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
        }

        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            // Ignores stay events from any projectile other than the current field.
            if (projectile != timeFieldProjectile) return;
            if (hitObject.ColliderCallback.GetGameObject() is not IAttackableUnit character) return;
            ApplyTimeFieldEffect(character);
        }

        private void ApplyTimeFieldEffect(IAttackableUnit character)
        {
            if (!ValidateTarget(character)) return;
            // When the target is another unit, it is passed as the target. When it is the owner,
            // null is passed, so the buffs apply with no explicit target.
            if (character != Owner)
            {
                ApplyEffect(castInfo, character, null, SpellData.HitBuffIds);
            }
            else
            {
                ApplyEffect(castInfo, null, null, SpellData.HitBuffIds);
            }
        }

        public override async void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            base.OnSpellProjectileReachedDestination(isInterrupted, projectile);
            
            // Only the main spell projectile spawns a field. The field's own arrival does not fall
            // into this branch.
            if(projectile.Data == projectileData)
            {
                timeFieldProjectile = await CreateTimeFieldProjectileData(timeFieldProjectileData, projectile.Position);
                Debug.Log("create new projectile");

            }
        }
        private async Task<ISpellProjectile> CreateTimeFieldProjectileData(IProjectileData data, Vector3 position)
        {
            var bullet_speed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            var bullet_lifetime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            var createProjectileData = new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bullet_lifetime,
                Speed = data.Speed + bullet_speed,
                TurnRate = data.TurnRate,
            };
            var proj = await GameSpawnManager.Instance.CreateSpellProjectile(createProjectileData, position.x, 0, position.z, 0);

            proj.CastInfo = castInfo;
            // A zero direction, no target, and matching start and target positions keep the field
            // in place.
            proj.StartDirection = Vector3.zero;
            proj.Target = null;
            proj.TargetPosition = position;
            proj.StartPosition = position;
            proj.OriginSpell = this;
            proj.RicochetTime = 0;
            proj.AllowHitSameTarget = data.AllowHitSameTarget;
            proj.AllowBounce = data.CanBounce;
            proj.AllowPierceWall = data.CanPierceWall;
            proj.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            if (SpellHelper.HasLaunchVfxIds(this))
                PlayVfxs(LaunchProjectileVfxIds, position, Quaternion.identity, Owner, proj, castInfo.Target);
            if (SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, position, null);
            return proj;
        }

    }
}
