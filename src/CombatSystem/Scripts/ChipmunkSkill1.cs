/*
 * Runs a two-phase area skill that swaps its animation, effect ids, hit delay, cooldown and
 * self-buff depending on which phase is active. Execute writes the current phase's values into the
 * shared spell data before the base cast runs, and GetCoolDown picks between hit and miss
 * cooldowns for that phase. After a hit, ApplyAoeEffect grants the owner the phase's buff. When
 * the cooldown ends, a hit flips the phase and a miss sends the skill back to the first phase.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class ChipmunkSkill1 : Spell
    {
        /// <summary>
        /// Starts false, so the first cast uses the first-phase values; only FinishCooldown changes
        /// it.
        /// </summary>
        private bool isPhase2;
        /// <summary>
        /// These come from the spell's additional data as integer text, because Convert.ToInt32 on
        /// a string throws for values such as "1.5".
        /// </summary>
        private float missSkillCooldown, missPhase2Cooldown, phase2Cooldown;
        string animSkill1, animSkill2;
        public ChipmunkSkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            missSkillCooldown = System.Convert.ToInt32(GameHelper.GetDataValueByName("miss_cooldown", data.AdditionalDatas));
            phase2Cooldown = System.Convert.ToInt32(GameHelper.GetDataValueByName("phase2_cooldown", data.AdditionalDatas));
            missPhase2Cooldown = System.Convert.ToInt32(GameHelper.GetDataValueByName("miss_phase2_cooldown", data.AdditionalDatas));
            animSkill1 = GameHelper.GetDataValueByName("anim_skill1", data.AdditionalDatas);
            animSkill2 = GameHelper.GetDataValueByName("anim_skill2", data.AdditionalDatas);
        }

        public override void Execute()
        {
            // Phase 2 plays animSkill1 and phase 1 plays animSkill2.
            SpellData.CastAnimation = isPhase2 ? animSkill1 : animSkill2;

            int castVfxId = isPhase2 ? 105 : 103;
            int finishVafId = isPhase2 ? 104 : 102;
            float delayHitTime = isPhase2 ? 0.22f : 0.01f;
            HitVfxIds = new List<int> { castVfxId };
            CastingVfxIds = new List<int> { finishVafId };
            SpellData.AnimationCastPoint = delayHitTime;

            // The base cast reads the animation, effect lists and cast point, so they must be set
            // before this call.
            base.Execute();
        }

        /// <summary>
        /// Picks the phase's hit or miss cooldown and scales it down by the owner's cooldown-rate
        /// stat. For example, a cooldown of 10 with a rate of 0.2 gives 10 × 0.8 = 8.
        /// </summary>
        public override float GetCoolDown()
        {
            var miss = missSkillCooldown;
            var cd = SpellData.Cooldown;

            if (isPhase2)
            {
                miss = missPhase2Cooldown;
                cd = phase2Cooldown;
            }

            var rs = IsAoeMiss ? miss : cd;
            // Hero skills use the hero rate and equipment skills use the weapon rate; a rate of 1
            // or more gives a cooldown of zero or less.
            var cdStat = Equipment == null ? Owner.Stats.GetBaseStat(BaseStatDefinitions.hero_skill_cd_rate) : Owner.Stats.GetBaseStat(BaseStatDefinitions.weapon_skill_cd_rate);

            return rs * (1 - cdStat.Total);
        }

        public override void ApplyAoeEffect(ICastInfo castInfo, IEnumerable<IAttackableUnit> targets, ISpellProjectile projectile, ApplyEffectType applyEffectType)
        {
            base.ApplyAoeEffect(castInfo, targets, projectile, applyEffectType);
            // The self-buff is granted only when the area effect hit something.
            if (!IsAoeMiss)
            {
                ApplyBuff(new IBuffAddData[] { GetBuffByPhase(isPhase2) }, Owner, Owner);
            }
        }

        /// <summary>
        /// Buff order matters: the first configured buff is for phase 1 and the second is for phase
        /// 2. With fewer than two buffs it logs an error and returns null.
        /// </summary>
        private IBuffAddData GetBuffByPhase(bool isPhase2)
        {
            List<int> buffs = GetAllBuffs(this).ToList();

            if (buffs.Count() < 2)
            {
                Debug.LogError("Set up buffs incorrect");
                return null;
            }

            var id = isPhase2 ? buffs.ElementAt(1) : buffs.ElementAt(0);
            return ContentManager.Instance.GetSpellBuffAddData(id);
        }

        protected override void FinishCooldown()
        {
            base.FinishCooldown();

            // A miss always resets to phase 1 instead of toggling.
            if (IsAoeMiss)
            {
                isPhase2 = false;
                return;
            }

            isPhase2 = !isPhase2;
        }
    }
}
