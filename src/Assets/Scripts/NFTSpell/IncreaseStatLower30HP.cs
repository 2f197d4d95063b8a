/*
 * Applies a single bonus to the stat named by statModifierID the first time a trigger finds the
 * owner at or below 30% health. Subclasses choose the stat, and isFlat decides whether the bonus
 * goes to BaseBonus or PercentBaseBonus.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Game.Runtime;
using UnityEngine;

public class IncreaseStatLower30HP : BaseNFTPassive
{
    private bool isTriggered;
    private IStat stat;
    /// <summary>
    /// id : Stat Modifier ID
    /// </summary>
    public virtual int statModifierID { get; }
    public virtual bool isFlat { get; }

    public IncreaseStatLower30HP(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner)
    {
        isTriggered = false;
    }

    public override void OnTrigger()
    {
        bool isCompletedSpell = isTriggered;
        if(isCompletedSpell)
        {
            return;
        }
        if (Owner.Stats.GetCurrentHealthPointPercent() <= 0.3f)
        {
            // Above 30% health the latch stays clear, so later triggers keep checking.
            isTriggered = true;
            stat = Owner.Stats.GetBaseStatByID(statModifierID);

            var value = Data.sRarityValue * 0.01f; // config show 10 is 10%, need 0.1f
            StatModifier statModifier = new StatModifier(statModifierID, 0, 0, 0, 0, 0);

            // Example: sRarityValue 15 puts 0.15 into BaseBonus when isFlat is true, or into
            // PercentBaseBonus otherwise.
            if (isFlat)
            {
                statModifier.BaseBonus = value;
            }
            else
            {
                statModifier.PercentBaseBonus = value;
            }

            stat.ApplyStatModifier(statModifier);
        }
    }
}
