/*
 * Self-cast spell for a BufenoChampion owner. On cast it applies a configured regeneration buff to
 * the owner and posts an OnBuffDuration event carrying that buff's duration, shortened by the
 * owner's debuff-time reduction. The owner's move animation is suppressed from cast start until
 * finish or interrupt, and the cast starts at the owner and points the way it faces.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BufenoSkill02 : Spell
    {
        private int regenBuffAddId;
        public BufenoSkill02(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // If ContentManager has no buff-add entry for this id, OnSpellCast applies nothing and
            // posts no event.
            regenBuffAddId = Convert.ToInt32(GameHelper.GetDataValueByName("regen_buff_id", data.AdditionalDatas));
        }

        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            return Owner.Position;
        }

        protected override Vector3 GetCastDirection(ICastInfo castInfo)
        {
            return Owner.FaceDirection;
        }
        public override IEnumerable<int> GetListEffectBuffByPhase(IEnumerable<int> buffIds, ISpell spell, ApplyEffectType applyEffectType)
        {
            return HitBuffIds;
        }

        protected override void StartCast()
        {
            base.StartCast();
            (Owner as BufenoChampion).IgnoreMoveAnimation(true);
        }

        public override void OnSpellCast()
        {
            base.OnSpellCast();
            var regenBuffData = ContentManager.Instance.GetSpellBuffAddData(regenBuffAddId);
            if(regenBuffData != null)
            {
                ApplyBuff(regenBuffData, Owner, Owner);
            }
            if (regenBuffData == null) return;
            var buffData = ContentManager.Instance.GetBuffData(regenBuffData.BuffID);
            // The total of the owner's decrease_debuff_time stat goes to the buff data, which
            // works out the shortened duration that the event reports.
            var decreaseDebuffTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.decrease_debuff_time).Total;
            var buffDuration = buffData.GetBuffTimeUnderDebuffTime(decreaseDebuffTime);
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(true, this, buffDuration));
        }

        protected override void FinishCast()
        {
            base.FinishCast();
            (Owner as BufenoChampion).IgnoreMoveAnimation(false);
        }

        public override void Interrupt()
        {
            (Owner as BufenoChampion).IgnoreMoveAnimation(false);
            base.Interrupt();
        }
    }
}
