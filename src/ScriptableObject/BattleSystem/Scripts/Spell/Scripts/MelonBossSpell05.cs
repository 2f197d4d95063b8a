/*
 * Turns a boss spell's projectile into a damage-over-time zone. Units enter a tracked list while
 * they stay in a live projectile's trigger and leave it on trigger exit. The list is cleared when
 * a cast starts and when a projectile reaches its destination. Every frame, OnUpdate counts down a
 * tick timer while the list is non-empty. On each tick, ApplyEffectDOT hits every living tracked
 * unit with a fixed damage value. Trigger-enter does nothing, so damage comes only from ticks.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
   

    public class MelonBossSpell05 : Spell
    {
        /// <summary>
        /// dot_tick_time is used as read, with no millisecond conversion, and is compared against
        /// deltaTime.
        /// </summary>
        private float dotTick;
        private float dotDamage;
        private float currentTick;

        /// <summary>
        /// Holds the units currently inside a projectile trigger, each at most once, because
        /// Contains is checked before Add.
        /// </summary>
        private List<IAttackableUnit> hitCharacters = new List<IAttackableUnit>();
        
        public MelonBossSpell05(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        { }
        
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            dotTick = Convert.ToInt32(GameHelper.GetDataValueByName("dot_tick_time", data.AdditionalDatas));
            dotDamage = Convert.ToInt32(GameHelper.GetDataValueByName("dot_damage", data.AdditionalDatas));
        }
        protected override void StartChannel()
        {
            base.StartChannel();
        }

        /// <summary>
        /// Each cast starts with an empty list and a full tick interval.
        /// </summary>
        public override void OnSpellCast()
        {
            base.OnSpellCast();
            hitCharacters.Clear();
            currentTick = dotTick;
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            UpdateDOT(deltaTime);
        }

        /// <summary>
        /// The countdown pauses while nobody is tracked. For example, with dotTick 1 and 0.4 s
        /// frames, it goes 0.6, 0.2 and then 0, so the first tick lands on the third frame and the
        /// timer refills to 1.
        /// </summary>
        private void UpdateDOT(float deltaTime)
        {
            if (hitCharacters.Count == 0) return;
            currentTick = Mathf.Max(0, currentTick - deltaTime);

            if (currentTick == 0)
            {
                currentTick = dotTick;
                foreach (var target in hitCharacters)
                {
                    if (target.IsDead) continue;
                    ApplyEffectDOT(castInfo, target, null, ApplyEffectType.OnAOE);
                }
            }
        }

        /// <summary>
        /// Only live projectiles add units, and only units that pass ValidateTarget and are not
        /// already tracked.
        /// </summary>
        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (!projectile.IsAlive())
                return;
            IAttackableUnit target = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (target == null) return;
            if (hitCharacters.Contains(target)) return;
            if (!ValidateTarget(target)) return;
            hitCharacters.Add(target);
        }

        /// <summary>
        /// Units are removed on exit whatever the projectile's state, so the next tick no longer
        /// reaches them.
        /// </summary>
        public override void OnSpellProjectileTriggerHitExit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            IAttackableUnit target = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (target == null) return;
            hitCharacters.Remove(target);
        }

        /// <summary>
        /// Trigger-enter is emptied so that entering the zone causes no immediate hit.
        /// </summary>
        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        { }

        public override void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            base.OnSpellProjectileReachedDestination(isInterrupted, projectile);
            hitCharacters.Clear();
        }

        // Replace hit function action to use only damage
        public void ApplyEffectDOT(ICastInfo castInfo, IAttackableUnit target,
            ISpellProjectile projectile, ApplyEffectType applyEffectType)
        {
            ISpellActionParameter spellActionResult = null;

            // This writes dotDamage into the shared castInfo, so the damage value stays set on it
            // after this call.
            castInfo.Damage = dotDamage;

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Damage))
            {
                spellActionResult = new SpellActionParameter(castInfo, this, false, projectile, Owner, target);
                ISpellAction action = new SpellDamageAction();
                action.ExecuteAction(spellActionResult);
            }

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Heal))
            {
                ISpellAction action = new SpellHealAction();
                action.ExecuteAction(spellActionResult);
            }

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Buff))
            {
                // Buffs are chosen for the given phase; UpdateDOT passes ApplyEffectType.OnAOE.
                ApplyBuffs(GetListEffectBuffByPhase(castInfo.AffectBuffs, this, applyEffectType), Owner, target);
            }

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Custom))
            {
            }

            if (SpellHelper.HasHitVfx(this) && target != null)
            {
                PlayVfxs(HitVfxIds, target.Position, target.Rotation, Owner, projectile, target);
            }

            if (SpellHelper.HasHitSfx(SpellData) && target != null)
            {
                PlaySfx(SpellData.HitSfxID, target.Position, target);
            }
        }
    }
}
