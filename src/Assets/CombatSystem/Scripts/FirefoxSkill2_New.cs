/*
 * Casts a self-buff: it reads two buff ids from the spell's additional data, applies both to the
 * caster after the cast, and posts the first buff's duration through the event dispatcher. That
 * duration is shortened by the caster's debuff-time reduction stat. The cast position is always
 * the caster's own position.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class FirefoxSkill2_New : Spell
    {
        /// <summary>
        /// Filled in LoadAdditionalData with the move-speed id first and the attack-speed id
        /// second, so index 0 is the buff whose duration is posted.
        /// </summary>
        List<int> customBuffs = new List<int>();

        public FirefoxSkill2_New(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            int moveSpeedBuffID = Convert.ToInt32(
                GameHelper.GetDataValueByName("move_speed_buff_id", data.AdditionalDatas));
            int attackSpeedBuffID = Convert.ToInt32(
                GameHelper.GetDataValueByName("attack_speed_buff_id", data.AdditionalDatas));

            customBuffs.Add(moveSpeedBuffID);
            customBuffs.Add(attackSpeedBuffID);
        }

        public override void OnSpellPostCast()
        {
            base.OnSpellPostCast();
            ApplyBuffs(customBuffs, Owner, Owner);

            // Guards customBuffs[0], since the list stays empty until LoadAdditionalData has run.
            if (customBuffs.Count > 0)
            {
                // The listed id is looked up as spell-buff-add data, and its BuffID then gives the
                // buff data used for the timing.
                var spellBuffAddData = ContentManager.Instance.GetSpellBuffAddData(customBuffs[0]);
                var buff = ContentManager.Instance.GetBuffData(spellBuffAddData.BuffID);
                var decreaseDebuffTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.decrease_debuff_time).Total;
                float buffTime = buff.GetBuffTimeUnderDebuffTime(decreaseDebuffTime);
                APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(true, this, buffTime));
            }
        }

        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            return Owner.Position;
        }
    }
}
