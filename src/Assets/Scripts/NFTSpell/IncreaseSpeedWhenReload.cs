/*
 * On each trigger, applies a modifier to stat ID 6 worth sRarityValue / 100, passed as the fourth
 * constructor argument. There is no one-shot latch, so every trigger applies another modifier.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

public class IncreaseSpeedWhenReload : BaseNFTPassive
{
    private IStat stat;
    public int statModifierID => 6;
    public IncreaseSpeedWhenReload(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) {}

    public override void OnTrigger()
    {
        // Looked up on the first trigger, then cached.
        if (stat == null)
        {
            stat = Owner.Stats.GetBaseStatByID(statModifierID);
        }

        var value = Data.sRarityValue * 0.01f;
        StatModifier statModifier = new StatModifier(statModifierID, 0, 0, value, 0, 0);
        stat.ApplyStatModifier(statModifier);
    }
}
