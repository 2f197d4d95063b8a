/*
 * Gives the owner a temporary boost to stat 4 that ends 30 seconds of updates after the latest
 * trigger. OnTrigger fetches and caches the stat, resets the timer, and applies a modifier only
 * when no boost is active. OnUpdate advances the timer while a boost is active and, at 30 or more,
 * removes a modifier built with the same values. A trigger during an active boost only restarts
 * the timer.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Game.Runtime;
using UnityEngine;

public class IncraseAvade : BaseNFTPassive
{
    private IStat stat;
    /// <summary>
    /// id : 4 #	DamageReduction:	Avoidance
    /// </summary>
    public virtual int statModifierID => 4;
    private float cTime;
    private bool isCompleteBuff;
    public IncraseAvade(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) 
    {
        // Starting as true lets the first trigger apply the boost, and OnUpdate does nothing until
        // then.
        isCompleteBuff = true;
    }

    public override void OnTrigger()
    {
        if (stat == null)
        {
            stat = Owner.Stats.GetBaseStatByID(statModifierID);
        }
        cTime = 0;
        if (!isCompleteBuff)
        {
            return;
        }
        isCompleteBuff = false;
        // For example, an sRarityValue of 15 gives 0.15.
        var value = Data.sRarityValue * 0.01f;
        StatModifier statModifier = new StatModifier(statModifierID, 0, 0, value, 0, 0);
        stat.ApplyStatModifier(statModifier);
    }

    public override void OnUpdate(float dt)
    {
        if(isCompleteBuff)
        {
            return;
        }
        cTime += dt;
        if(cTime>= 30)
        {
            if (stat == null)
            {
                stat = Owner.Stats.GetBaseStatByID(statModifierID);
            }
            isCompleteBuff = true;
            var value = Data.sRarityValue * 0.01f;
            StatModifier statModifier = new StatModifier(statModifierID, 0, 0, value, 0, 0);

            stat.RemoveStatModifier(statModifier);
        }
    }
}
