/*
 * Once the owner is at or below half health, makes a single roll with a sRarityValue percent
 * chance to heal 30% of the total of stat ID 1.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

public class HealWhenHpLower50 : BaseNFTPassive
{
    private bool isTriggered;
    public HealWhenHpLower50(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner)
    {
        isTriggered = false;
    }

    public override void OnTrigger()
    {
        if (isTriggered)
        {
            return;
        }

        if (Owner.Stats.GetCurrentHealthPointPercent() <= 0.5f)
        {
            // The latch is set before the roll, so a failed roll also uses up the passive. Above
            // 50% health nothing is used up, and later triggers check again.
            isTriggered = true;

            var chance = Data.sRarityValue * 0.01f;
            var random = UnityEngine.Random.value;
            if (random <= chance)
            {
                var hpMax = Owner.Stats.GetBaseStatByID(1).Total;
                // Example: a stat total of 600 heals 180.
                var amount = 0.3f * hpMax;

                var eventParameters = new HealEventParameters
                {
                    From = Owner,
                    Target = Owner,
                    SpellSource = null,
                    Amount = amount,
                    Projectile = null
                };
                Helper.GameplayHelper.TriggerTakeHealAction(eventParameters);
            }
        }
    }
}
