/*
 * Gives a projectile hit a chance to kill its first target outright. The target must pass the
 * configured filter relative to the buff's source, be at or below the health threshold and win a
 * random roll. A kill counts as one extra hit on the projectile, which is removed once it reaches
 * its hit limit.
 */
using System;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class HeadshotEffect : ABuffEffect
    {
        private float headshotChance;
        private float remainHpEventValue;
        private TargetFilter targetFilter;
        
        public HeadshotEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Both values are in thousandths: 250 becomes a 0.25 chance and 300 a threshold of
            // 0.3.
            headshotChance = Convert.ToInt32(GameHelper.GetDataValueByName("headshot_chance",
                BuffEffectData.AdditionalData)) / 1000f;
            remainHpEventValue = Convert.ToInt32(GameHelper.GetDataValueByName("remain_hp_percent_threshold",
                BuffEffectData.AdditionalData)) / 1000f;
            // Enum.Parse reads the filter by name and throws if the text matches no TargetFilter
            // member.
            targetFilter = (TargetFilter)Enum.Parse(typeof(TargetFilter),
                GameHelper.GetDataValueByName("target_filter", BuffEffectData.AdditionalData));
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.CastBullet;
        }

        public override void OnTrigger(IBuffEffectEventTriggerInfo triggerData)
        {
            if (!triggerData.Projectile.IsAlive()) return;
            var target = triggerData.Targets.ElementAt(0);
            if (!SpellHelper.IsValidTarget(FromUnit, target, targetFilter)) return;
            Debug.Log("Trigger headshot logic");
            // Only a health percent strictly above the threshold blocks the headshot; an equal
            // value passes.
            if (target.Stats.GetCurrentHealthPointPercent() > remainHpEventValue) return;
            if (!GameHelper.Chance(headshotChance)) return;
            target.Die(new CharacterDieParameters(triggerData.From, target));
            var projectile = triggerData.Projectile;
            triggerData.Projectile.UnitHitCount++;
            // A limit of -1 means no limit; otherwise, with a limit of 2 and one earlier hit, the
            // count reaches 2 here and the projectile is removed.
            if (projectile.Data.HitTargetTimeLimitation != -1 &&
                projectile.UnitHitCount >=
                projectile.Data.HitTargetTimeLimitation)
            {
                GameSpawnManager.Instance.RemoveObject(projectile);
            }
        }
    }
}
