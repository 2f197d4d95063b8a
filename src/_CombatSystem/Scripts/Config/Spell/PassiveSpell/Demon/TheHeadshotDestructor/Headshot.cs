/*
 * Lets the owner's normal attack instantly kill a wounded target. The HP threshold and the kill
 * chance are read from additional data in per-mille units. Active adds a HasHeadshot modifier and
 * subscribes to before-damage events, and Disable removes both. For each normal-attack hit, the
 * target must pass ValidateTarget, be at or below the HP threshold and win a chance roll before
 * Die is called with the attacker and the target.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class Headshot : PassiveSpell
    {
        private float remainHpPercentToCheck;
        private float chance;

        public Headshot(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            // Example: a stored value of 200 becomes 0.2, which is compared directly with the
            // target's current health percent value.
            remainHpPercentToCheck =
                Convert.ToInt32(GameHelper.GetDataValueByName("remain_hp_percent",
                    data.AdditionalDatas)) / 1000f;

            chance =
                Convert.ToInt32(GameHelper.GetDataValueByName("chance", data.AdditionalDatas)) /
                1000f;
        }

        public override void Active()
        {
            base.Active();
            ActiveHeadshot();
            APIEventManager.Dispatcher.RegisterListener(EventID.BeforeTakeDamageEvent, BeforeTakeDamage);
        }

        public override void Disable()
        {
            base.Disable();
            DisableHeadshot();
            APIEventManager.Dispatcher.RemoveListener(EventID.BeforeTakeDamageEvent, BeforeTakeDamage);
        }

        private void BeforeTakeDamage(object e)
        {
            var data = (IDamageInfo)e;
            // Only damage whose SpellSource is the owner's normal attack spell can trigger the
            // kill.
            if (data.SpellSource != Owner.NormalAttackSpell)
            {
                return;
            }

            var isValidType = ValidateTarget(data.TargetUnit);
            var targetRemainHpPercent = data.TargetUnit.Stats.GetCurrentHealthPointPercent();
            // The roll runs on every qualifying event, because all three checks are evaluated
            // before the combined test.
            var pass = GameHelper.Chance(chance);
            if (isValidType && targetRemainHpPercent <= remainHpPercentToCheck && pass)
            {
                // Passes FromUnit as the killer and TargetUnit as the victim.
                data.TargetUnit.Die(new CharacterDieParameters(data.FromUnit, data.TargetUnit));
            }
        }

        private void ActiveHeadshot()
        {
            // Adds true as a modifier, and DisableHeadshot removes the same value, so each Active
            // must be matched by a Disable.
            Owner.Status.HasHeadshot.AddModifier(true);
        }

        private void DisableHeadshot()
        {
            Owner.Status.HasHeadshot.RemoveModifier(true);
        }
    }
}
