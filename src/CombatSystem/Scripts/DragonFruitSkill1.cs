/*
 * Spawns two projectiles, one at each jaw bone of the owner, and turns them outward by the same
 * angle in opposite directions. Units inside either projectile are damaged through the stay
 * callback. A single isDamaged flag limits this to one hit per dame_interval milliseconds, shared
 * by both projectiles and all units.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class DragonFruitSkill1 : Spell
    {
        private ISpellProjectile projectile1, projectile2;
        private Transform jawLeft, jawRight;
        private int dameInterval;
        private bool isDamaged;
        private float anglePlus;

        public DragonFruitSkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            isDamaged = false;
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            dameInterval = System.Convert.ToInt32(GameHelper.GetDataValueByName("dame_interval", data.AdditionalDatas));
            // Integer degrees, applied to the projectiles' local Y rotation.
            anglePlus = System.Convert.ToInt32(GameHelper.GetDataValueByName("angle", data.AdditionalDatas));
        }

        public async override void LaunchProjectiles()
        {
            if (projectileData == null) return;

            // Both projectiles are created in turn and then moved, so they briefly sit at the base
            // spawn position.
            projectile1 = await CreateProjectileAsync(projectileData);
            projectile2 = await CreateProjectileAsync(projectileData);

            jawLeft = Owner.BoneManager.GetBone("Jaw_L");
            jawRight = Owner.BoneManager.GetBone("Jaw_R");

            // The height is fixed at 2 whatever the jaw's own height.
            projectile1.Position = new Vector3(jawLeft.position.x, 2, jawLeft.position.z);
            projectile2.Position = new Vector3(jawRight.position.x, 2, jawRight.position.z);

            var euler1 = projectile1.GameObject.transform.localEulerAngles;
            var euler2 = projectile2.GameObject.transform.localEulerAngles;

            // For example, an angle of 15 and a base yaw of 90 give 105 for the left projectile
            // and 75 for the right.
            euler1.y += anglePlus;
            projectile1.GameObject.transform.localEulerAngles = euler1;
            euler2.y -= anglePlus;
            projectile2.GameObject.transform.localEulerAngles = euler2;
        }

        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            var hit = hitObject.ColliderCallback.GetGameObject();
            if (hit == null) return;

            if (hit is IAttackableUnit)
            {
                // While the flag is set, every further overlap from either projectile is skipped.
                if (isDamaged) return;

                isDamaged = true;
                ProjectileHitCharacter(hit as IAttackableUnit, projectile);
                SetIsDamaged();
            }
        }

        private async void SetIsDamaged()
        {
            await UniTask.Delay(dameInterval);
            isDamaged = false;
        }
    }
}
