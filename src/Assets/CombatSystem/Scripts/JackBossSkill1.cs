/*
 * Boss variant of the head-throw spell. When the attached projectile comes back, Heal restores 5%
 * of the owner's base HP stat to the owner. The jackboss_phase2 character gets no heal at all, not
 * even the base one.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class JackBossSkill1 : JackSkill02
    {
        const int HP_STAT_ID = 1;

        public JackBossSkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        public override void Heal()
        {
            if (Owner.CharData.CharID == (int)CharID.jackboss_phase2)
                return;
            
            base.Heal();
			
            float percentBaseTotalHp = 0.05f;

            // Example: a base HP total of 2000 heals 2000 × 0.05 = 100.
            var healAmount = Owner.Stats.GetBaseStatByID(HP_STAT_ID).Total * percentBaseTotalHp;
            
            var eventParameters = new HealEventParameters
            {
                From = Owner,
                Target = Owner,
                SpellSource = null,
                Amount = healAmount
            };
            GameplayHelper.TriggerTakeHealAction(eventParameters);
        }
    }
}
