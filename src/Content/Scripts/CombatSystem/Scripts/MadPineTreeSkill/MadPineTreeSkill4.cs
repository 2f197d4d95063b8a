/*
 * Replaces the usual projectile launch with a line of projectiles placed one after another along
 * the cast direction. Each projectile is created asynchronously, with a pause before the next one.
 * The offsets, count, delay and projectile data come from named spell data read in
 * LoadAdditionalData.
 */
using System;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;
using CombatSystem.Content;

namespace CombatSystem.Scripts
{
    public class MadPineTreeSkill4 : Spell
    {
        private int delayInSecond;
        private int numProjectile;
        private float offset;
        private float startOffset;
        private int projectTileId;
        private IProjectileData projectTileData;
        public MadPineTreeSkill4(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            this.delayInSecond = Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("delayInSecond", data.AdditionalDatas));
            this.projectTileId = Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("projectTileId", data.AdditionalDatas));
            // offset and startOffset are stored as integers scaled by 1000, so 1500 becomes 1.5.
            this.offset = Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("offset", data.AdditionalDatas))/1000f;
            this.startOffset = Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("startOffset", data.AdditionalDatas)) / 1000f;
            this.numProjectile = Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("numProjectile", data.AdditionalDatas));
            this.projectTileData = ContentManager.Instance.GetProjectileData(projectTileId);
        }

        public override void LaunchProjectiles()
        {
            this.LaunchAoeProjectitles();
        }

        /// <summary>
        /// The start point and direction are read once, so later projectiles stay on the first line
        /// even if the caster moves. With startOffset 1, offset 2 and numProjectile 3, projectiles
        /// sit at 3, 5 and 7 cast-direction units from the caster.
        /// </summary>
        private async void LaunchAoeProjectitles()
        {
            var ownerPos = Owner.GraphicHolder.position;
            var castDir = castInfo.CastDirection;
            ownerPos += castDir * startOffset;
            for (var i = 0; i < numProjectile; ++i)
            {
                var pos = ownerPos + castDir * offset * (i + 1);
                ISpellProjectile projectile = await CreateProjectileAsync(projectTileData, 0, 0);
                projectile.Position = pos;
                ApplyVfxForProjectile(projectile, this.ProjectileVfxIds.ToArray());
                // UniTask.Delay reads an int as milliseconds, so delayInSecond is used as a
                // millisecond count.
                await UniTask.Delay(delayInSecond);
            }
        }
    }
}
