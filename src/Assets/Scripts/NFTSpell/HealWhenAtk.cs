/*
 * Heals the owner for half of the damage last passed in through SetAdditionData, then clears it,
 * so each recorded amount heals only once.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

public class HealWhenAtk : BaseNFTPassive
{
    private int damage;
    public HealWhenAtk(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) 
    {
     
    }

    public override void OnTrigger()
    {
        // Zero means no damage has been recorded since the last heal, or none has been recorded
        // yet.
        if (damage <= 0)
        {
            return;
        }
        var value = 0.5f;
        var amount = value * damage;

        var eventParameters = new HealEventParameters
        {
            From = Owner,
            Target = Owner,
            SpellSource = null,
            Amount = amount,
            Projectile = null
        };
        Helper.GameplayHelper.TriggerTakeHealAction(eventParameters);
        damage = 0;
    }

    public override void SetAdditionData(object[] datas)
    {
        base.SetAdditionData(datas);
        if (datas == null || datas.Length < 1)
        {
            return;
        }
        // datas[0] must be a boxed int; any other boxed numeric type throws at this cast. Example:
        // 40 damage heals 20 on the next trigger.
        damage = (int)datas[0];
    }

}
