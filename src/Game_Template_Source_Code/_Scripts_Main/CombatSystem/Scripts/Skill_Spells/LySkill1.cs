/*
 * Throws a projectile that flies out and comes back, like a boomerang. While it is in flight, the
 * caster's other spells and normal attack stay locked. The constructor sets the projectile
 * lifetime to cover both the outward and return phases. LaunchProjectiles runs the flight as a
 * timed async sequence, switching the ThrowBackProjectile script from throw to back, then unlocks,
 * starts the cooldown and removes the projectile. ProjectileHitCharacter applies hit effects once
 * per unit unless repeat hits are allowed. FinishCast does its own cleanup without calling the
 * base.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Helper;
using UnityEngine;
using System;

namespace CombatSystem.Scripts
{
    public class LySkill1 : Spell
    {
        float timeBack;
        float timeThrough;
        private ISpellProjectile CurProjectTile;
        public LySkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            // Both durations are stored in milliseconds. Example: time_through 800 and time_back
            // 500 become 0.8 and 0.5 seconds.
            timeBack = Convert.ToInt32(GameHelper.GetDataValueByName("time_back", data.AdditionalDatas)) / 1000f;
            timeThrough = Convert.ToInt32(GameHelper.GetDataValueByName("time_through", data.AdditionalDatas)) / 1000f;
            // The lifetime covers both phases, 1.3 seconds in the example above.
            projectileData.LifeTime = timeBack + timeThrough;
        }



        public override async void LaunchProjectiles()
        {
            foreach (ISpellScript script in SpellScripts)
            {
                script.LaunchProjectiles();
            }
            // Scripted launches still run even when there is no projectile template.
            if (projectileData == null) return;

            CurProjectTile = await CreateProjectileAsync(projectileData, 0, 0);
            if (CurProjectTile != null)
            {
                ApplyVfxForProjectile(CurProjectTile, ProjectileVfxIds.ToArray());
            }
            // The timed sequence below runs only when a projectile was created and carries a
            // ThrowBackProjectile script.
            var throwBackProjectile = (ThrowBackProjectile)CurProjectTile?.ProjectileScript;
            if (throwBackProjectile != null) { 
                // Hides the right-hand weapon holder while the weapon is in flight. It is shown
                // again at the end of the sequence.
                Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.WeaponHolder_R.ToString()).SetActive(false);
                var values = Owner.Spells.Values;
                LockActiveOtherOwnerSpell(true);
                Owner.NormalAttackSpell.Lock();
                throwBackProjectile.SetThrow();
                // The outward phase is split 80/20 around the end animation. With 0.8 seconds,
                // that is 640 ms before the animation and 160 ms after it.
                await UniTask.Delay((int)(timeThrough * 1000 *0.8f), false, PlayerLoopTiming.Update);
                Owner.PlayAnimation("skill_01_end");
                await UniTask.Delay((int)(timeThrough * 1000 * 0.2f), false, PlayerLoopTiming.Update);
                throwBackProjectile.SetBack();
                // Only 40% of the return time is awaited before cleanup, 200 ms for 0.5 seconds,
                // so the projectile is removed before its lifetime runs out.
                await UniTask.Delay((int)(timeBack * 1000*0.4f), false, PlayerLoopTiming.Update);
               
                // Spells stay locked if the GameController is missing or the game has completed.
                if (GameController.Instance && !GameController.Instance.CompleteGame) {
                    LockActiveOtherOwnerSpell(false);
                    Owner.NormalAttackSpell.Unlock();
                }
                // Cooldown starts only after the return phase, not when the cast finishes.
                StartCooldown();
                GameSpawnManager.Instance.RemoveObject(CurProjectTile);
                Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.WeaponHolder_R.ToString()).gameObject.SetActive(true);
            }
            
        }


        protected override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
            if (!ValidateTarget(character)) return;
            if (!projectile.IsAlive()) return;
            if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(character)) return;
            // Each unit is recorded once, so AllowHitSameTarget decides whether later contacts
            // pass the check above.
            if (!projectile.CollidedObjects.Contains(character)) projectile.CollidedObjects.Add(character);
            PlayProjectileHitCharacterVfxs(character, projectile);

            if (Helper.SpellHelper.HasProjectileHitSfx(SpellData))
                PlaySfx(SpellData.ProjectileHitSfxID, projectile.Position, projectile);
            // Hit VFX and sound play before this filter, so a unit outside TargetFilterFlags still
            // shows the hit but gets no effect.
            if (!Helper.SpellHelper.IsValidTarget(projectile.CastInfo.From, character, SpellData.TargetFilterFlags)) return;
            // Only buffs tagged for the projectile-hit phase are applied, and only if the spell's
            // ApplyEffectType includes that phase.
            if (SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnProjectileHit))
                ApplyEffect(projectile.CastInfo, character, projectile, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnProjectileHit));
        }

        protected override void ProjectileCollideObstacle(IObstacle obstacle, Collision other, ISpellProjectile projectile)
        {

        }

        protected override void FinishCast()
        {
            // The finish animation and the switch to Unknown state are skipped while the owner is
            // dashing.
            if (!CheckForDashing())
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
                SwitchState(SpellState.Unknown);
            }
            casted = false;
            // Reload starts only for spells with ammo and an empty magazine. A CalculatedMaxAmmo
            // of 0 skips it.
            if (CalculatedMaxAmmo > 0 && CurrentAmmo == 0)
            {
                StartReload();
            }
            if (SpellData.AfterCastSoftLockRotationTime > 0)
            {
                Owner.ApplySoftLockRotation(Owner.Rotation.eulerAngles, SpellData.AfterCastSoftLockRotationTime);
            }
            // The movement and rotation lock modifiers are removed only when the matching
            // SpellData flag is set.
            if (SpellData.CastCancelMovement)
            {
                Owner.Status.LockMovement.RemoveModifier();
            }
            if (SpellData.CastLockRotation)
            {
                Owner.Status.LockRotation.RemoveModifier();
            }
        }
    }
}
