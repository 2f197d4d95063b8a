/*
 * Runs a pistol shot that, at full hit stack, becomes a special projectile which roots the shooter
 * until it expires. LaunchProjectiles picks normal or NFT projectile data by stack state. In the
 * NFT case it consumes the stack, freezes movement and rotation, locks every spell the owner has,
 * and schedules the undo after the projectile's lifetime. While isUseMaxStackProjectile is set,
 * hit-stay events take a custom path that hits once, applies the configured buff, then clears the
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using DG.Tweening;

namespace CombatSystem.Scripts
{
    public class NFTPistolSpell : ShootSpell
    {
        /// <summary>
        /// True from an NFT launch until its first valid hit or until the delayed unlock, whichever
        /// comes first.
        /// </summary>
        private bool  isUseMaxStackProjectile;
        private int   nftPistolProjectileId;
        private int   buffId;
        private List<IBuffAddData> buffAddDatas;
        public NFTPistolSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
            isUseMaxStackProjectile = false;
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            // Both ids are read from the spell's additional data; the buff id is resolved into a
            // one-element buff list reused for every NFT hit.
            nftPistolProjectileId = Convert.ToInt32(GameHelper.GetDataValueByName("NFTPistolProjectileID", data.AdditionalDatas));
            buffId = Convert.ToInt32(GameHelper.GetDataValueByName("buffId", data.AdditionalDatas));
            buffAddDatas = new List<IBuffAddData>();
            var buffAddData = ContentManager.Instance.GetSpellBuffAddData(buffId);
            buffAddDatas.Add(buffAddData);
        }
        public override void LaunchProjectiles()
        {
            if (!HitStack.IsMaxStack())
            {
                // projectileData is reassigned on every launch, so a normal launch after an NFT
                // launch reads the normal data again.
                projectileData = ContentManager.Instance.GetProjectileData(SpellData.ProjectileDataID);
            }
            else
            {
                projectileData = ContentManager.Instance.GetProjectileData(nftPistolProjectileId);
                isUseMaxStackProjectile = true;
                HitStack.HitMaxStack();
                // Movement, rotation and all spells stay locked for the NFT projectile's lifetime;
                // each change here has a matching undo in the delayed callback.
                Owner.ActiveMovement(false);
                Owner.Status.LockRotation.AddModifier(true);
                // Owner.Spells includes this spell, so it is locked as well.
                LockAllSpell();
                // Waits LifeTime seconds; the final true makes the delay ignore Time.timeScale.
                DOVirtual.DelayedCall(projectileData.LifeTime,()=>
                {
                    isUseMaxStackProjectile = false;
                    UnlockAllSpell();
                    Owner.ActiveMovement(true);
                    Owner.Status.LockRotation.RemoveModifier(true);
                }, true);
                
            }
            base.LaunchProjectiles();
        }
        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            // Without an active NFT projectile, hits use the base handling.
            if (!isUseMaxStackProjectile)
            {
                base.OnSpellProjectileTriggerHitStay(hitObject, projectile);
                return;
            }
            if (projectile == null || !projectile.IsAlive())
            {
                return;
            }
            var victim = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (!ValidateTarget(victim))
            {
                return;
            }

            // A victim already in the projectile's collided set is skipped unless the projectile
            // allows repeat hits on the same target.
            if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(victim))
            {
                return;
            }
            ProjectileHitCharacter(victim, projectile);
            ApplyBuff(buffAddDatas, Owner, victim);
            // Clearing the flag after the first hit sends later hits from this projectile through
            // the base handling.
            isUseMaxStackProjectile = false;
        }
        private void LockAllSpell()
        {
            foreach (var spell in Owner.Spells.Values)
            {
                spell.Lock();
            }
        }
        private void UnlockAllSpell()
        {
            foreach (var spell in Owner.Spells.Values)
            {
                spell.Unlock();
            }
        }
    }
}
