/*
 * Counts triggers and on every hitLimit-th one grants a bonus attack. It adds an attack speed
 * modifier and a damage percent to the source's normal attack, interrupts that attack, resets it
 * to Ready and casts it at once toward the source's facing. The bonus window ends on the next
 * trigger or when nextHitDuration runs out in OnUpdate, whichever comes first, and EndEffect
 * undoes both changes. isActiveEffect guards both ends, so the bonus is applied and removed
 * exactly once per window.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MeleeThirdBlowEffect : ABuffEffect
    {
        private float damageBonusPercent;
        private float attackSpeedBonus;
        private int hitLimit;
        private float nextHitDuration;
        
        private IStat fromUnitAttackStat;
        private IStat fromUnitAttackSpeedStat;
        private ISpell ownerNormalAttack;
        
        private int currentHit = 0;
        private float currentDuration = 0f;
        private bool isActiveEffect = false;
        
        private StatModifier attackSpeedStatModifier;
        
        public MeleeThirdBlowEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            fromUnitAttackStat = FromUnit.Stats.GetBaseStat(BaseStatDefinitions.atk);
            fromUnitAttackSpeedStat = FromUnit.Stats.GetBaseStat(BaseStatDefinitions.attack_spd);
            ownerNormalAttack = fromUnit.NormalAttackSpell;
            // hit_limit is a plain count; the other three values are in thousandths, so a
            // next_hit_duration of 1500 becomes 1.5 seconds.
            hitLimit = Convert.ToInt32(GameHelper.GetDataValueByName("hit_limit", BuffEffectData.AdditionalData));
            damageBonusPercent = Convert.ToInt32(GameHelper.GetDataValueByName("damage_bonus_percent", BuffEffectData.AdditionalData)) / 1000f;
            attackSpeedBonus = Convert.ToInt32(GameHelper.GetDataValueByName("attack_speed_bonus", BuffEffectData.AdditionalData)) / 1000f;
            nextHitDuration = Convert.ToInt32(GameHelper.GetDataValueByName("next_hit_duration", BuffEffectData.AdditionalData)) / 1000f;
            attackSpeedStatModifier = new StatModifier(fromUnitAttackStat.StatData.ID, 0, attackSpeedBonus, 0, 0, 0);
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.Damage;
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (isActiveEffect)
            {
                currentDuration = Mathf.Max(currentDuration - deltaTime, 0);
                // Time only runs while the window is open; reaching zero closes it.
                if (currentDuration == 0) EndEffect();
            }
        }

        private void EndEffect()
        {
            isActiveEffect = false;
            fromUnitAttackSpeedStat.RemoveStatModifier(attackSpeedStatModifier);
            Debug.Log($"end speed stat: {fromUnitAttackSpeedStat.Total}");
            if (damageBonusPercent != 0)
            {
                // Subtracting the same percent that StartEffect added returns the normal attack to
                // its earlier damage.
                ownerNormalAttack.AddPhysicBaseDamagePercent(-damageBonusPercent);
            }
        }

        private void StartEffect()
        {   
            currentDuration = nextHitDuration;
            isActiveEffect = true;
            fromUnitAttackSpeedStat.ApplyStatModifier(attackSpeedStatModifier);
            Debug.Log($"end speed stat: {fromUnitAttackSpeedStat.Total} {fromUnitAttackSpeedStat.StatTotalCalculator.CalculateTotal(fromUnitAttackSpeedStat)}");
            // Interrupting and resetting to Ready lets the bonus cast start at once instead of
            // waiting for the attack in progress.
            ownerNormalAttack.Interrupt();
            ownerNormalAttack.SwitchState(SpellState.Ready);
            if (damageBonusPercent != 0)
            {
                ownerNormalAttack.AddPhysicBaseDamagePercent(damageBonusPercent);
            }
            FromUnit.Cast(ownerNormalAttack, null, FromUnit.FaceDirection);

        }
        
        public override void OnTrigger(IBuffEffectEventTriggerInfo triggerData)
        {
            // While the window is open, the next trigger only closes it and is not counted toward
            // the following bonus.
            if (isActiveEffect)
            {
                EndEffect();
                return;
            }
            // With hitLimit 3 the count goes 1, 2, then 3 starts the effect and resets to 0; a
            // hitLimit of 0 keeps the count at 0 and starts the effect on every trigger outside a
            // window.
            currentHit = Mathf.Min(currentHit + 1, hitLimit);
            if (currentHit != hitLimit) return;
            StartEffect();
            currentHit = 0;
            Debug.Log("Active third blow");
        }
    }
}
