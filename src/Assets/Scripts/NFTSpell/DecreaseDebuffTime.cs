/*
 * The first time it triggers, applies one modifier scaled from sRarityValue to the stat given by
 * statModifierID; later triggers do nothing. statModifierID is virtual, so a subclass can aim at
 * another stat.
 */
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;

public class DecreaseDebuffTime : BaseNFTPassive
{
    private IStat stat;
    private bool isTriggered;
    /// <summary>
    /// 1008 : stat id decrease debuff
    /// </summary>
    public virtual int statModifierID => 1008;

    public DecreaseDebuffTime(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner)
    {
        isTriggered = false;
    }

    public override void OnTrigger()
    {
        if (isTriggered)
        {
            return;
        }
        // The stat is fetched lazily on the first trigger, so Owner must be set by then.
        if(stat == null)
        {
            stat = Owner.Stats.GetBaseStatByID(statModifierID);
        }
        isTriggered = true;
        var chance = Data.sRarityValue * 0.01f; // config show 10 is 10%, need 0.1f
        // Example: sRarityValue 10 gives 0.1, passed as the fourth constructor argument with every
        // other argument zero.
        StatModifier statModifier = new StatModifier(statModifierID, 0, 0, chance, 0, 0);

        stat.ApplyStatModifier(statModifier);
    }
}
