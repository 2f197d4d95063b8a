/*
 * Buff effect that heals its target on each trigger by a flat amount plus shares of the source's
 * maxmana stat and the target's hp stat, sent through the heal action helper.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Content.Resource.Scripts.GamePlay;

namespace CombatSystem.Scripts
{
    public class HealBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Heal;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();

            var targetUnit = TargetUnit;
            // Cookie1 10, Cookie2 0.1 with maxmana 200, and Cookie3 0 give a heal of 30; stack
            // count plays no part.
            var amount = BuffEffectData.Cookie1 + BuffEffectData.Cookie2 * FromUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.maxmana).Total + BuffEffectData.Cookie3 * targetUnit.Stats.GetBaseStatByID((int)BaseStatDefinitions.hp).Total;
            Helper.GameplayHelper.TriggerTakeHealAction(new HealEventParameters()
            {
                From = FromUnit,
                Target = TargetUnit,
                SpellSource = null,
                Amount = amount,
                Projectile = null
            });
        }

        public HealBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
