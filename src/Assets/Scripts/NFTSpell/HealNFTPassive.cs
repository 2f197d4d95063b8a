/*
 * On every trigger, with no chance roll, heals the owner by a fraction of the total of stat ID 1.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

public class HealNFTPassive : BaseNFTPassive
{
    public HealNFTPassive(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) {}

    public override void OnTrigger()
    {
        var value = Data.sRarityValue * 0.01f; // config show 10 is 10%, need 0.1f

        var hpMax = Owner.Stats.GetBaseStatByID(1).Total;
        // Example: sRarityValue 10 with a stat total of 500 heals 50. The heal is sent from the
        // owner to the owner.
        var amount = value * hpMax;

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
