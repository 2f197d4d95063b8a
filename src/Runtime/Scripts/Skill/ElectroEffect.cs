/*
 * Chains lightning from a projectile's hit target to nearby units. OnTrigger is gated by a
 * cooldown that OnUpdate counts down; it plays a shock effect on the first target and starts
 * DoElectroJob. DoElectroJob recursively finds the nearest valid unit within ShockRange of the
 * previous one, waits ShockDelay, draws a link effect between both bodies, deals a share of the
 * spell's physical damage and repeats from that unit. One list of already-hit objects is shared
 * through the recursion so no unit is shocked twice, and it starts with everything the projectile
 * already collided with.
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
    public class ElectroEffect : ABuffEffect
    {
        /// <summary>
        /// These defaults are overwritten in the constructor by the buff data; only the two VFX IDs
        /// keep their values.
        /// </summary>
        public int ShockTargets { get; protected set; } = 3;
        public float ShockDamagePercent { get; protected set; } = 0.2f;
        public float ShockRange { get; protected set; } = 5f;
        public float ShockDelay { get; protected set; } = 0.1f;
        public int ElectroVfxID { get; private set; } = 26;
        public int ElectroConnectVfxID { get; private set; } = 27;
        public float Cooldown { get; private set; } = 2f;

        protected float currentCooldown = 0f;
        protected SpellDamageAction damageAction;
        protected SpellActionParameter damageActionParameters;
        
        public ElectroEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Every setting except the target count is stored in thousandths: a
            // shock_damage_percent of 200 becomes 0.2, a shock_range of 5000 becomes 5 and a
            // shock_delay of 100 becomes 0.1 seconds.
            ShockTargets = Convert.ToInt32(GameHelper.GetDataValueByName("shock_target_count",
                BuffEffectData.AdditionalData));
            ShockDamagePercent = Convert.ToInt32(GameHelper.GetDataValueByName("shock_damage_percent",
                BuffEffectData.AdditionalData)) / 1000f;
            ShockRange = Convert.ToInt32(GameHelper.GetDataValueByName("shock_range", BuffEffectData.AdditionalData))
                         / 1000f;
            ShockDelay = Convert.ToInt32(GameHelper.GetDataValueByName("shock_delay", BuffEffectData.AdditionalData)) /
                         1000f;
            Cooldown = Convert.ToInt32(GameHelper.GetDataValueByName("cooldown", BuffEffectData.AdditionalData)) /
                         1000f;
            damageAction = new SpellDamageAction();
            damageActionParameters = new SpellActionParameter();
            Debug.Log("Create electro effect");
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.CastBullet;
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // Clamped at zero so OnTrigger's "currentCooldown > 0" test opens as soon as the time
            // has run out.
            currentCooldown = Mathf.Max(0, currentCooldown - deltaTime);
        }

        public override async void OnTrigger(IBuffEffectEventTriggerInfo triggerData)
        {
            // The cooldown is spent before the projectile checks, so a trigger that returns on
            // them still blocks the next one for Cooldown seconds.
            if (currentCooldown > 0) return;
            currentCooldown = Cooldown;
            if (!triggerData.Projectile.IsAlive()) return;
            if (triggerData.Projectile.CastInfo.DontApplyElectroEffect) return;
            var startTarget = triggerData.Targets.ElementAt(0);
            // Copies the projectile's collided objects and adds the first target, so the chain
            // never jumps back to anything this shot already hit.
            var projectileHitTargets = new List<IGameObject>(triggerData.Projectile.CollidedObjects);
            projectileHitTargets.Add(startTarget);
            PlayVfx(ElectroVfxID, startTarget.Position, Quaternion.identity, triggerData.SpellSource.Owner,
                startTarget);
            await DoElectroJob(startTarget, projectileHitTargets, triggerData.SpellSource, triggerData.CastInfo);
        }

        protected virtual async Task DoElectroJob(IAttackableUnit startTarget, List<IGameObject> hitObjects, ISpell spell, ICastInfo castInfo, int shockTime = 0)
        {
            // shockTime counts jumps already made; with ShockTargets 3 the calls at 0, 1 and 2
            // each shock a unit and the call at 3 stops, so at most three extra units are hit.
            if (shockTime >= ShockTargets) return;
            IAttackableUnit target = spell.FindNearestTarget(startTarget.Position,
                ShockRange, false,
                spell.SpellData.TargetFilterFlags, exceptions: hitObjects);
            // The chain also ends early when no unshocked valid unit is in range.
            if (target == null) return;
            // Damage is taken from the spell on every jump, not from the previous jump, so it does
            // not fall off along the chain: 100 physical damage at 0.2 gives 20 per unit.
            float damage = spell.GetSpellPhysicDamage() * ShockDamagePercent;
            if (ShockDelay > 0)
            {
                // ShockDelay is in seconds, so 0.1 becomes a 100 ms wait before this jump
                // resolves.
                await UniTask.Delay(TimeSpan.FromMilliseconds(1000 * ShockDelay));
            }
            // A fresh cast info carries the reduced damage while keeping the original aiming data
            // and the DontApplyElectroEffect flag, and it is passed down so later jumps inherit
            // it.
            ICastInfo newCastInfo = new CastInfo()
            {
                TargetPosition = castInfo.TargetPosition,
                Target = castInfo.Target,
                From = castInfo.From,
                CastDirection = castInfo.CastDirection,
                Damage = damage,
                AffectBuffs = castInfo.AffectBuffs,
                DontApplyElectroEffect = castInfo.DontApplyElectroEffect
            };
            // damageActionParameters is one instance reused by every jump; its target list is
            // cleared so only this jump's unit is damaged.
            damageActionParameters.CastInfo = newCastInfo;
            damageActionParameters.Spell = spell;
            damageActionParameters.Owner = spell.Owner;
            damageActionParameters.ClearTargets();
            damageActionParameters.AddTarget(target);
            var vfx = await VfxManager.Instance.VisualizeAVfx(ElectroConnectVfxID, target.Position, Quaternion.identity);
            // The link effect is stretched between the "Body" parts of the previous and the new
            // unit only when its model has the link controller.
            if (vfx.CurrentModel.TryGetComponent<IElectroLinkVfxController>(out IElectroLinkVfxController electroLinkAnim))
            {
                electroLinkAnim.SetConnectors(startTarget.BodyPartManager.GetBodyPart("Body").transform, target.BodyPartManager.GetBodyPart("Body").transform);
            }
            PlayVfx(ElectroVfxID, target.Position, Quaternion.identity, spell.Owner, target);
            damageAction.ExecuteAction(damageActionParameters);
            // Added before recursing so the next search excludes this unit.
            hitObjects.Add(target);
            await DoElectroJob(target, hitObjects, spell, newCastInfo, shockTime + 1);
        }
    }
}
