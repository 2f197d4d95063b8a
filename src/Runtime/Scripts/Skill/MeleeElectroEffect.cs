/*
 * Chains lightning from a melee hit with the same cooldown, range, delay, target count, damage
 * share and effects as ElectroEffect. It drops the projectile checks and starts the exclusion list
 * with only the struck unit. Each jump's cast info holds just the new target, the buff's source
 * and the reduced damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MeleeElectroEffect : ElectroEffect
    {
        public MeleeElectroEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }

        public override async void OnTrigger(IBuffEffectEventTriggerInfo triggerData)
        {
            // As in the base class, the cooldown is spent as soon as the trigger passes this
            // check.
            if (currentCooldown > 0) return;
            currentCooldown = Cooldown;
            Debug.Log($"trigger electro with {triggerData == null}");
            var startTarget = triggerData.Targets.ElementAt(0);
            // There is no projectile here, so only the first target is excluded from the chain at
            // the start.
            var projectileHitTargets = new List<IGameObject>();
            projectileHitTargets.Add(startTarget);
            PlayVfx(ElectroVfxID, startTarget.Position, Quaternion.identity, triggerData.SpellSource.Owner,
                startTarget);
            await DoElectroJob(startTarget, projectileHitTargets, triggerData.SpellSource, triggerData.CastInfo);
        }

        protected override async Task DoElectroJob(IAttackableUnit startTarget, List<IGameObject> hitObjects, ISpell spell, ICastInfo castInfo, int shockTime = 0)
        {
            // With ShockTargets 3, at most three units beyond the first are shocked.
            if (shockTime >= ShockTargets) return;
            IAttackableUnit target = spell.FindNearestTarget(startTarget.Position,
                ShockRange, false,
                spell.SpellData.TargetFilterFlags, exceptions: hitObjects);
            if (target == null) return;
            // Damage per jump is a fixed share of the spell's physical damage, e.g. 0.2 of 150 is
            // 30 for every unit.
            float damage = spell.GetSpellPhysicDamage() * ShockDamagePercent;
            if (ShockDelay > 0)
            {
                await UniTask.Delay(TimeSpan.FromMilliseconds(1000 * ShockDelay));
            }
            // Unlike the base class, no aiming data or DontApplyElectroEffect flag is copied; only
            // target, source and damage are set.
            ICastInfo newCastInfo = new CastInfo()
            {
                Target = target,
                From = FromUnit,
                Damage = damage,
            };
            damageActionParameters.CastInfo = newCastInfo;
            damageActionParameters.Spell = spell;
            damageActionParameters.Owner = spell.Owner;
            damageActionParameters.ClearTargets();
            damageActionParameters.AddTarget(target);
            var vfx = await VfxManager.Instance.VisualizeAVfx(ElectroConnectVfxID, target.Position, Quaternion.identity);
            if (vfx.CurrentModel.TryGetComponent<IElectroLinkVfxController>(out IElectroLinkVfxController electroLinkAnim))
            {
                electroLinkAnim.SetConnectors(startTarget.BodyPartManager.GetBodyPart("Body").transform, target.BodyPartManager.GetBodyPart("Body").transform);
            }
            PlayVfx(ElectroVfxID, target.Position, Quaternion.identity, spell.Owner, target);
            damageAction.ExecuteAction(damageActionParameters);
            hitObjects.Add(target);
            // castInfo is only passed along in this override, so handing down the original instead
            // of newCastInfo does not change the result.
            await DoElectroJob(target, hitObjects, spell, castInfo, shockTime + 1);
        }
    }
}
