/*
 * Turns a spell action parameter into a physical damage event by working out the crit and true-hit
 * rates and then calling the gameplay helper.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellDamageAction : BaseSpellAction {
        public override void ExecuteAction(ISpellActionParameter parameter) {
            float critRate = 0f;
            // Only normal-attack logic reads the owner's crit_rate, and AlwaysCrit then forces the
            // rate to 1. For example, a stat total of 0.25 gives 0.25, or 1 with AlwaysCrit;
            // without normal-attack logic the rate is 0 unless AlwaysCrit is set.
            if (parameter.UseNormalAttackDamageLogic) {
                critRate = parameter.Owner.Stats.GetBaseStat(BaseStatDefinitions.crit_rate).Total;
            }
            
            if (parameter.Spell.SpellData.AlwaysCrit) {
                critRate = 1f;
            }

            float trueHitRate = 0f;
            if (parameter.Spell.SpellData.AlwaysHit) {
                trueHitRate = 1f;
            }
            
			 // CritDamageRate is read from Owner.Stats in every case, so Owner and its stats must
			 // be set even when the crit rate is 0.
			 Helper.GameplayHelper.TriggerTakeDamageAction(new DamageEventParameters() {
                From = parameter.Owner,
                UseNormalAttackDamage = parameter.UseNormalAttackDamageLogic,
                Targets = parameter.Targets,
                SpellSource = parameter.Spell,
                Projectile = parameter.Projectile,
                CritDamageRate = parameter.Owner.Stats.GetBaseStat(BaseStatDefinitions.crit_dmg_rate).Total,
                Damage = parameter.CastInfo.Damage,
                DamageType = DamageType.Physic,
                CritRate = critRate,
                TrueHitRate = trueHitRate,
                Callback = parameter.Callback,
				DaggerNftDamage = parameter.DaggerNftDame
            });
		 
        }
    }
}
