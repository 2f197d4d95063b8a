/*
 * Fires projectiles that sweep straight across the current level along one fixed axis. The is_left
 * setting chooses between a horizontal sweep along x and a vertical sweep along z.
 * CreateProjectileAsync sets the cast direction before the base creates the projectile, then moves
 * it to a start point on the map edge. It targets a point 10 units past the opposite edge, at the
 * middle of the other axis and a fixed height of 0.1.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class DragonFruitPhase1Skill : Spell
    {
        private bool isLeft;

        public DragonFruitPhase1Skill(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            // isLeft is true when the configured value is 0.
            isLeft = System.Convert.ToInt32(GameHelper.GetDataValueByName("is_left", data.AdditionalDatas)) == 0;
        }

        public override async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0.0f, int ricochetTime = 0)
        {
            // Must be set before the base call so the projectile is built facing the sweep
            // direction.
            if (isLeft)
            {
                castInfo.CastDirection = Vector3.right;
            }
            else
            {
                castInfo.CastDirection = Vector3.forward;
            }

            var projectile = await base.CreateProjectileAsync(data, recoil, ricochetTime);
            if (isLeft)
            {
                projectile.Position = GetStartPosByWidth();
                projectile.TargetPosition = GetEndPosByWidth();
            }
            else
            {
                projectile.Position = GetStartPosByHeight();
                projectile.TargetPosition = GetEndPosByHeight();
                // Only the vertical sweep sets StartDirection explicitly.
                projectile.StartDirection = Vector3.forward;
            }

            return projectile;
        }

        private Vector3 GetStartPosByHeight()
        {
            var pos = Vector3.zero;
            var width = MapController.Instance.CurrentLevelData.Width;

            pos.y = 0.1f;
            // For example, width 20 and height 30 give a start of (10, 0.1, 0); GetEndPosByHeight
            // gives (10, 0.1, 40).
            pos.x = width * 0.5f;
            pos.z = 0;

            return pos;
        }

        private Vector3 GetEndPosByHeight()
        {
            var pos = Vector3.zero;
            var width = MapController.Instance.CurrentLevelData.Width;
            var height = MapController.Instance.CurrentLevelData.Height;

            pos.y = 0.1f;
            pos.x = width * 0.5f;
            pos.z = height + 10;

            return pos;
        }

        private Vector3 GetStartPosByWidth()
        {
            var pos = Vector3.zero;
            var width = MapController.Instance.CurrentLevelData.Width;

            pos.y = 0.1f;
            pos.x = 0;
            // With width 20 and height 30, this starts at (0, 0.1, 15) and GetEndPosByWidth ends
            // at (30, 0.1, 15).
            pos.z = MapController.Instance.CurrentLevelData.Height * 0.5f;

            return pos;
        }

        private Vector3 GetEndPosByWidth()
        {
            var pos = Vector3.zero;
            var width = MapController.Instance.CurrentLevelData.Width;
            var height = MapController.Instance.CurrentLevelData.Height;

            pos.y = 0.1f;
            pos.x = width + 10;
            pos.z = height * 0.5f;

            return pos;
        }
    }
}
