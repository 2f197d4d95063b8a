/*
 * Throws a main projectile at the owner's own position, and when it lands without interruption,
 * spawns an explosion projectile at the owner. Only the explosion deals damage: its trigger hits
 * reach the base handler, and units inside it are damaged repeatedly through the stay callback. A
 * single isDamaged flag limits that damage to one hit per dame_interval milliseconds for the whole
 * spell.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class CococopterSkill : Spell
    {
        /// <summary>
        /// dameInterval is passed to UniTask.Delay as milliseconds.
        /// </summary>
        private int explosionProjectID, dameInterval;
        /// <summary>
        /// Shared by every unit and every explosion, so while one unit is being hit, others in the
        /// area take no stay damage.
        /// </summary>
        private bool isDamaged;
        private IProjectileData explodeProjectile;
        public CococopterSkill(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            isDamaged = false;
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            dameInterval = System.Convert.ToInt32(GameHelper.GetDataValueByName("dame_interval", data.AdditionalDatas));
            explosionProjectID = System.Convert.ToInt32(GameHelper.GetDataValueByName("explosion_projectile_id", data.AdditionalDatas));
        }

        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            // Trigger hits from the main projectile are ignored; only the explosion reaches the
            // base handler.
            if (projectile.Data.ProjectileID == explosionProjectID)
            {
                base.OnSpellProjectileTriggerHit(hitObject, projectile);
            }
        }

        public override void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            base.OnSpellProjectileReachedDestination(isInterrupted, projectile);

            // Compares against the spell's main projectile. Interrupted flights end with no
            // explosion.
            if (projectile.Data.ProjectileID == projectileData.ProjectileID)
            {
                if (isInterrupted) return;

                // Fetched on every landing, just before LaunchAoeProjectitles reads it.
                explodeProjectile = ContentManager.Instance.GetProjectileData(explosionProjectID);
                LaunchAoeProjectitles();
            }
        }

        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (projectile.Data.ProjectileID == explosionProjectID)
            {
                var hit = hitObject.ColliderCallback.GetGameObject();
                if (hit == null) return;

                if (hit is IAttackableUnit)
                {
                    if (isDamaged) return;

                    isDamaged = true;
                    ProjectileHitCharacter(hit as IAttackableUnit, projectile);
                    // Starts the timer that clears the flag after dameInterval.
                    SetIsDamaged();
                }
            }

        }

        private async void SetIsDamaged()
        {
            await UniTask.Delay(dameInterval);
            isDamaged = false;
        }

        public override void OnSpellCast()
        {
            base.OnSpellCast();
            // Overrides the target after the base cast, so the main projectile aims at where the
            // owner stands.
            castInfo.TargetPosition = Owner.Position;
        }

        private async void LaunchAoeProjectitles()
        {
            var indicator = await CreateProjectileAsync(explodeProjectile);
            // The explosion is placed at the owner's current position, not where the main
            // projectile landed.
            indicator.Position = Owner.Position;
            ApplyVfxForProjectile(indicator, ProjectileVfxIds.ToArray());
        }
    }
}
