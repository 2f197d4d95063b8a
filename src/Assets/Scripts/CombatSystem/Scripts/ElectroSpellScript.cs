/*
 * Chains a shock from a projectile's victim to nearby units. When a trigger hit passes its checks,
 * the victim gets the electro VFX and DoElectroJob recurses. Each step finds the nearest valid
 * unit within ShockRange that the chain has not hit and waits ShockDelay. It then draws a link VFX
 * between the two bodies, plays the electro VFX and applies scaled spell damage. The chain stops
 * after ShockTargets jumps or when no unit is found, and one hit list is shared down the
 * recursion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class ElectroSpellScript : ISpellScript, IUpdate, ISpellBehavior
    {
        /// <summary>
        /// Holds the unit picked by the latest chain step, or null when that search found none.
        /// Every step of every running chain overwrites it.
        /// </summary>
        public IAttackableUnit target;
        /// <summary>
        /// One damage action instance is reused for every shock.
        /// </summary>
        private SpellDamageAction damageAction;
        public ISpell Spell { get; private set; }
        public int ShockTargets { get; set; }
        public float ShockDamagePercent { get; set; }
        public float ShockDamageFlat { get; set; }
        public float ShockRange { get; set; }
        /// <summary>
        /// In seconds. It is converted to milliseconds before each wait.
        /// </summary>
        public float ShockDelay { get; set; }
        public bool MustBeUsedByWeapon { get; private set; }
        public int ElectroConnectVfxID { get; private set; }
        public int ElectroVfxID { get; private set; }

        public ElectroSpellScript(ISpell spell,
                                  int shockTargets,
                                  float shockDamagePercent,
                                  float shockDamageFlat,
                                  float shockRange,
                                  float shockDelay,
                                  int electroVfxID,
                                  int electroConnectVfxID,
                                  bool mustBeUseByWeapon = false)
        {
            Spell                 = spell;
            damageAction          = new SpellDamageAction();
            ShockTargets          = shockTargets;
            ShockRange            = shockRange;
            ShockDamagePercent    = shockDamagePercent;
            ShockDamageFlat       = shockDamageFlat;
            ShockDelay            = shockDelay;
            MustBeUsedByWeapon    = mustBeUseByWeapon;
            ElectroConnectVfxID   = electroConnectVfxID;
            ElectroVfxID          = electroVfxID;
        }

        public void SetShockDamageFlat(float value)
        {
            ShockDamageFlat = value;
        }

        public void SetShockDamagePercent(float value)
        {
            ShockDamagePercent = value;
        }

        public void LaunchProjectiles() { }

        public void OnSpellAmmoLoaded() { }

        public void OnSpellCast() { }

        public void OnSpellChanneling() { }

        public void OnSpellDashing(IDashMetadata dashMetadata) { }

        public void OnSpellPostCast() { }

        public void OnSpellPostChanneling() { }

        public void OnSpellPreCast() { }

        public void OnSpellPreChannel() { }

        public void OnSpellProjectileCollideHit(ICollisionDetector detector, Collision other, ISpellProjectile spellProjectile) { }

        public void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile) { }

        /// <summary>
        /// Being async void, the handler returns at the first await, and the hit caller cannot wait
        /// for the chain to end.
        /// </summary>
        public async void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            // With MustBeUsedByWeapon set, only casts from equipment that use normal attack damage
            // logic start a chain.
            if (MustBeUsedByWeapon)
            {
                if (Spell.Equipment == null || !Spell.UseNormalAttackDamageLogic)
                    return;
            }

            if (!projectile.IsAlive())
                return;

            var victim = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (victim == null)
                return;

            // A unit already in the projectile's collided list starts no chain.
            if (projectile.CollidedObjects.Contains(victim))
                return;

            if (!Spell.ValidateTarget(victim))
                return;

            // The copy is what the chain grows, so the projectile's own list is unchanged. Seeding
            // it with the victim keeps the first jump off the victim.
            var hitObjects = new List<IGameObject>(projectile.CollidedObjects);
            hitObjects.Add(victim);

            Spell.PlayVfx(ElectroVfxID, victim.Position, Quaternion.identity, Spell.Owner, victim);
            await DoElectroJob(victim, hitObjects, projectile.CastInfo);
        }

        private async Task DoElectroJob(IAttackableUnit startTarget, List<IGameObject> hitObjects, ICastInfo castInfo, int shockTime = 0)
        {
            // shockTime counts finished jumps. With ShockTargets 3, at most three units beyond the
            // first victim are shocked. Zero or less disables chaining.
            if (shockTime >= ShockTargets)
                return;

            // hitObjects is passed as the list to skip, so units hit earlier in this chain are not
            // picked again.
            var nextTarget = Spell.FindNearestTarget(startTarget.Position, Spell.SpellData.TargetFilterFlags, ShockRange, false, Vector3.zero, 360, hitObjects);
            target = nextTarget;
            if (nextTarget == null)
                return;

            // Recomputed at every jump from the spell's current total. For example, total 100 with
            // ShockDamagePercent 0.2 and ShockDamageFlat 5 gives 100 * 1.2 + 5 = 125.
            var playDamage = Spell.GetSpellTotalDamage() * (1 + ShockDamagePercent) + ShockDamageFlat;

            // A ShockDelay of 0.25 waits 250 ms before each jump, so jumps are spaced out rather
            // than instant.
            if (ShockDelay > 0)
                await UniTask.Delay(System.TimeSpan.FromMilliseconds(1000 * ShockDelay));

            // Copies the original cast info but replaces Damage, so each jump deals playDamage
            // instead of the projectile's damage.
            var newCastInfo = new CastInfo()
            {
                TargetPosition           = castInfo.TargetPosition,
                Target                   = castInfo.Target,
                From                     = castInfo.From,
                CastDirection            = castInfo.CastDirection,
                Damage                   = playDamage,
                AffectBuffs              = castInfo.AffectBuffs,
                DontApplyElectroEffect   = castInfo.DontApplyElectroEffect
            };
            var damageActionParameters = new SpellActionParameter(newCastInfo,
                                                                  Spell,
                                                                  false,
                                                                  null,
                                                                  Spell.Owner,
                                                                  nextTarget,
                                                                  default);

            // The link VFX spawns at the new target. SetConnectors then ties it to the previous
            // and new Body transforms when the model has the controller.
            var electroVisualizeVfx = await VfxManager.Instance.VisualizeAVfx(ElectroConnectVfxID, nextTarget.Position, Quaternion.identity);

            if (electroVisualizeVfx.CurrentModel.TryGetComponent<IElectroLinkVfxController>(out var electroConnectVfx))
            {
                electroConnectVfx.SetConnectors(startTarget.BodyPartManager.GetBodyPart("Body").transform,
                                                nextTarget.BodyPartManager.GetBodyPart("Body").transform);
            }

            Spell.PlayVfx(ElectroVfxID, nextTarget.Position, Quaternion.identity, Spell.Owner, nextTarget);
            damageAction.ExecuteAction(damageActionParameters);

            // Adding the target before recursing keeps later jumps off it. The original castInfo,
            // not newCastInfo, is passed on, so every step copies from the same source.
            hitObjects.Add(nextTarget);
            await DoElectroJob(nextTarget, hitObjects, castInfo, shockTime + 1);
        }

        public void OnSpellReloadDone() { }

        public void OnSpellReloading() { }

        public void OnSpellStartDashing(IDashMetadata dashMetadata) { }

        public void OnSpellStopDashing(IDashMetadata dashMetadata) { }

        public void OnUpdate(float deltaTime) { }

        public void OnSpellProjectileCollideHitStay(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile) { }

        public void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile) { }

        public void OnSpellProjectileCollideHitExit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile) { }

        public void OnSpellProjectileTriggerHitExit(ICollisionDetector hitObject, ISpellProjectile projectile) { }

        public void OnSpellProjectileMove(ISpellProjectile projectile) { }
    }
}
