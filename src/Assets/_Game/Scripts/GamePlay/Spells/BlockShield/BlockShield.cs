/*
 * Runs a passive spell that keeps a ring of shield projectiles around its owner, each of which
 * destroys the first enemy projectile it touches and is consumed with it. Active registers for
 * GameBegin and spawns shields into every empty slot of the Shields array. OnGameBegin refills
 * slots that trigger hits have emptied, and Disable removes all shields. Shield creation goes
 * through CreateShield and CreateProjectileAsync, and slots stay null until the spawn's await
 * completes.
 */
using System;
using System.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BlockShield : PassiveSpell
    {
        /// <summary>
        /// Indexed by shield slot; a null entry means that slot has no live shield and will be
        /// refilled by InitializeShields or OnGameBegin.
        /// </summary>
        public ISpellProjectile[] Shields { get; private set; }
        /// <summary>
        /// Set only after InitializeShields has awaited every slot, so OnGameBegin cannot spawn a
        /// second shield into a slot still waiting on its first.
        /// </summary>
        private bool shieldInitialized = false;
        public int NumberOfShields { get; private set; }
        /// <summary>
        /// Integer division before conversion, so 7 shields give 51 rather than 51.43.
        /// </summary>
        public float AnglePerShield => 360 / NumberOfShields;
        public float CurrentRotateAngle { get; private set; }

        public BlockShield(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            // Sizes the array from ProjectilePerLaunch only when nothing has created it yet.
            if (Shields == null)
            {
                NumberOfShields = data.ProjectilePerLaunch;
                Shields = new ISpellProjectile[NumberOfShields];
            }
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // The shield_num value replaces the count set from ProjectilePerLaunch, and the array
            // is resized to match it.
            NumberOfShields = Convert.ToInt32(GameHelper.GetDataValueByName("shield_num", data.AdditionalDatas));
            var shields = Shields;
            // Array.Resize creates the array if it is null and keeps existing entries up to the
            // new length.
            Array.Resize(ref shields, NumberOfShields);
            Shields = shields;

        }

        public override void OnUpdate(float deltaTime)
        {
            if (!Enabled)
                return;

            // The projectile speed is used as degrees per second, so a speed of 90 with a 0.5 s
            // frame adds 45 degrees, then wraps below 360.
            CurrentRotateAngle += projectileData.Speed * deltaTime;
            CurrentRotateAngle %= 360;
        }

        public override void Active()
        {
            // Repeated calls do nothing, so the listener is registered and shields are spawned
            // only once per activation.
            if (Enabled)
                return;

            Enabled = true;

            APIEventManager.Dispatcher.RegisterListener(EventID.GameBegin, OnGameBegin);
            InitializeShields();
        }

        public override void Disable()
        {
            if (!Enabled)
                return;
            Enabled = false;

            APIEventManager.Dispatcher.RemoveListener(EventID.GameBegin, OnGameBegin);
            RemoveShields();
        }

        private async void OnGameBegin(object e)
        {
            // Skips until InitializeShields has finished, because its pending slots are still
            // null.
            if (!shieldInitialized)
                return;

            // Returning here also keeps AnglePerShield from dividing by zero.
            if (NumberOfShields == 0)
                return;

            for (byte i = 0; i < NumberOfShields; i++)
            {
                if (Shields[i] == null)
                {
                    var shield = await CreateShield(i, projectileData, AnglePerShield, SpellData.CastRange);
                    if (shield != null)
                    {
                        // Shields are released explicitly through RemoveShields or the trigger
                        // handler.
                        shield.ManualPoolRelease = true;
                        Shields[i] = shield;
                    }
                }
            }
        }

        private void RemoveShields()
        {
            for (byte i = 0; i < Shields.Length; i++)
            {
                if (Shields[i] != null)
                {
                    GameSpawnManager.Instance.RemoveObject(Shields[i]);
                    Shields[i] = null;
                }
            }
        }

        private async void InitializeShields()
        {
            shieldInitialized = false;

            for (byte i = 0; i < NumberOfShields; i++)
            {
                if (Shields[i] == null)
                {
                    var shield = await CreateShield(i, projectileData, AnglePerShield, SpellData.CastRange);
                    if (shield != null)
                    {
                        shield.ManualPoolRelease = true;
                        Shields[i] = shield;
                    }
                }
            }

            shieldInitialized = true;
        }

        private async Task<ISpellProjectile> CreateShield(byte index, IProjectileData projectileData, float anglePerShield, float shieldDistance)
        {
            var shield = await CreateProjectileAsync(projectileData);
            if (shield != null)
            {
                // The starting point is offset along world +Z by the cast range from the owner.
                shield.Position = Owner.Position + new Vector3(0, 0, shieldDistance);
                (shield.ProjectileScript as BlockShieldProjectile).SetIndex(index);
                ApplyVfxForProjectile(shield, ProjectileVfxIds.ToArray());
            }
            return shield;
        }

        public override void OnSpellProjectileCollideHit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
            Debug.Log($"collider hit object: {other.gameObject}");
        }

        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            var colObject = hitObject.ColliderCallback.GetGameObject();
            // Only projectiles are blocked. Projectiles from this owner and this spell's own
            // shields pass through.
            if (colObject is ISpellProjectile)
            {
                var hitProjectile = colObject as ISpellProjectile;
                if (hitProjectile.OriginSpell.Owner == Owner)
                    return;

                //Don't let shield kill other shield
                foreach (var shield in Shields)
                {
                    if (shield == colObject)
                        return;
                }

                // Both the enemy projectile and the shield that hit it are removed.
                hitProjectile.SetDie();
                GameSpawnManager.Instance.RemoveObject(colObject);
                GameSpawnManager.Instance.RemoveObject(projectile);

                // The shield's slot is cleared so OnGameBegin respawns it at the next game start.
                for (int i = 0; i < NumberOfShields; i++)
                {
                    if (Shields[i] == projectile)
                    {
                        Shields[i] = null;
                        break;
                    }
                }

                Debug.Log($"trigger hit object: {hitObject.ColliderCallback.GetGameObject().Name}");
            }
        }

        public override async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0, int ricochetTime = 0)
        {
            var initPosition = Owner.Position;                
            // The heading is the owner's yaw plus the recoil in degrees.
            float initRotation = Owner.Rotation.eulerAngles.y + recoil;
            var bulletSpeedBoost = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed);
            var bulletLifetimeBoost = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime);
            // Lifetime and speed add the owner's bullet_lifetime and bullet_speed bonuses to the
            // data's base values.
            var bullet = await GameSpawnManager.Instance.CreateSpellProjectile(new CombatSystem.Content.CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bulletLifetimeBoost.Total,
                Speed = data.Speed + bulletSpeedBoost.Total,
                TurnRate = data.TurnRate,
            }, initPosition.x, initPosition.y, initPosition.z, initRotation);
            bullet.OriginSpell = this;           
            // The target is the owner itself, not an enemy.
            bullet.Target = Owner;
            bullet.AllowHitSameTarget = data.AllowHitSameTarget;
            bullet.AllowBounce = data.CanBounce;
            bullet.AllowPierceWall = data.CanPierceWall;
            bullet.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            if (Helper.SpellHelper.HasLaunchVfxIds(this))
                PlayVfxs(SpellData.LaunchProjectileVfxIDs, initPosition, Quaternion.identity, Owner, bullet, castInfo.Target);
            if (Helper.SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);

            return bullet;
        }

    }

}
