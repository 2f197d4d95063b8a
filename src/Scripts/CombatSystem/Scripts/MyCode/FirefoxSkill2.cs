/*
 * Reads two stop timings and two buff ids from the spell data. On channel start it runs an async
 * sequence: optional AOE visuals and sound, a wait until the animation cast point, self buffs plus
 * an area hit, and then a timed movement lock. The cast step is overridden to play casting effects
 * and apply the on-cast effect to the single target before post-cast handling.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using GAME;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class FirefoxSkill2 : Spell
    {
        private int delayTimeStopMove;
        private int timeStopMove;
        private float dashSpeed;
        private float dashDistance;
        /// <summary>
        /// LoadAdditionalData fills this in order, movement-speed buff id first and attack-speed
        /// buff id second; both are applied to the caster at the AOE step.
        /// </summary>
        private List<int> customBuffs = new();
        
        public FirefoxSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            delayTimeStopMove = Convert.ToInt32(GameHelper.GetDataValueByName("stop_delay_time", data.AdditionalDatas));
            timeStopMove = Convert.ToInt32(GameHelper.GetDataValueByName("stop_movement_cast_time", data.AdditionalDatas));
            var speedBuff = Convert.ToInt32(GameHelper.GetDataValueByName("move_speed_buff_id", data.AdditionalDatas));
            var attackBuff = Convert.ToInt32(GameHelper.GetDataValueByName("attack_speed_buff_id", data.AdditionalDatas));
            customBuffs.Add(speedBuff);
            customBuffs.Add(attackBuff);
        }

        protected override void StartChannel()
        {
            base.StartChannel();
            CustomChanel();
        }

        public override void OnSpellCast()
        {
            foreach (var script in SpellScripts) script.OnSpellCast();
            if (SpellHelper.HasCastingVfx(this))
                PlayVfxs(CastingVfxIds, GetCastPosition(castInfo), Quaternion.identity, Owner, null,  castInfo.Target);
            if (SpellHelper.HasCastingSfx(SpellData))
                PlaySfx(SpellData.CastSfxID, GetCastPosition(castInfo), castInfo.Target);
            // The on-cast effect needs a target, the OnCast flag and a target that passes the
            // filter flags; without them only visuals, sound and post-cast run.
            if (castInfo.Target != null && SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnCast) &&
                SpellHelper.IsValidTarget(castInfo.From, castInfo.Target, SpellData.TargetFilterFlags))
            {
                ApplyEffect(castInfo, castInfo.Target, null,
                    GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnCast));
            }
            OnSpellPostCast();
        }

        private async void CustomChanel()
        {
            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnStartCast))
            {
                // The AOE effect is placed at the caster's position and turned along the cast
                // direction, while the sound plays at the cast position.
                if (SpellHelper.HasAoeVfx(this))
                    PlayVfxs(AoeVfxIds, Owner.Position, GameHelper.RotationFromDirection(castInfo.CastDirection),
                        Owner, null,  castInfo.Target);
                if (SpellHelper.HasAoeSfx(SpellData))
                    PlaySfx(SpellData.AoeSfxID, GetCastPosition(castInfo), castInfo.Target);
            }

            // AnimationCastPoint is in seconds, so 0.35 becomes 350 ms, and the cast to int drops
            // any fraction of a millisecond.
            await UniTask.Delay((int)(SpellData.AnimationCastPoint * 1000));
            if (SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
            {
                // Self buffs and the area hit happen only with the OnAOE flag; the area callback
                // passes both the OnCast and OnAOE phases to ApplyAoeEffect.
                ApplyBuffs(customBuffs, Owner, Owner);
                ApplyAoe(GetCastPosition(castInfo), castInfo.CastDirection,
                    (targets) => { ApplyAoeEffect(castInfo, targets, null, ApplyEffectType.OnCast | ApplyEffectType.OnAOE); });
            }
            
            await UniTask.Delay(delayTimeStopMove);
            // Add and remove use the same value so the pair cancels. The lock starts
            // delayTimeStopMove ms after the AOE step and lasts timeStopMove ms.
            Owner.Status.LockMovement.AddModifier(true);
            await UniTask.Delay(timeStopMove);
            Owner.Status.LockMovement.RemoveModifier(true);
        }
        
        private void OnDashing(IDashMetadata obj)
        {
        }

        private void OnStopDashing(IDashMetadata obj)
        {
            
        }

        private void OnStartDashing(IDashMetadata obj)
        {
            
        }
    }
}
