/*
 * Sends half of the last recorded damage back at its source, with a 50% roll per trigger.
 * SetAdditionData records the source and the amount, and OnTrigger raises the damage with no From
 * unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CombatSystem.GamePlay;
using CombatSystem.Core;
using CombatSystem.Content;
using CombatSystem.Services;

public class CounterAtk : BaseNFTPassive
{
    IAttackableUnit damageOwner;
    float damageTake;
    public CounterAtk(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) { }

    public override void OnTrigger()
    {
        bool isValidate = ValidateData();
        if(!isValidate)
        {
            return;
        }
        // Random.value lies in [0, 1], so returning at or below 0.5 gives about an even chance. A
        // zero or negative stored amount also stops the counter.
        var chance = UnityEngine.Random.value;
        if(chance <= 0.5f || damageTake <= 0)
        {
            return;
        }

        List<IAttackableUnit> targets = new List<IAttackableUnit>() { damageOwner };

        var eventParameters = new DamageEventParameters()
        {
            Damage = damageTake,
            From = null,
            Targets = targets
        };
        Helper.GameplayHelper.TriggerTakeDamageAction(eventParameters);
    }

    /// <summary>
    /// Expects datas[0] to be the source unit and datas[1] to be a boxed float; a boxed int or
    /// double throws at the unboxing cast. Example: amount 80 stores 40. The stored values persist,
    /// so a later trigger without new data reuses them.
    /// </summary>
    public override void SetAdditionData(object[] datas)
    {
        if (datas == null || datas.Length < 2)
        {
            return;
        }
        var from = datas[0] as IAttackableUnit;
        var amount = (float)datas[1];

        if (from == null)
        {
            return;
        }
        damageTake = amount * 0.5f;
        damageOwner = from; 
    }

    private bool ValidateData()
    {
        if (damageOwner == null)
        {
            return false;
        }
        return true;
    }

}
