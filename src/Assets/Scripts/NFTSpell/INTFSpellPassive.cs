/*
 * Base for the passive spells. It stores the owner and the config and requires OnTrigger. OnUpdate
 * and SetAdditionData are empty hooks that subclasses override when they need per-frame work or
 * event data.
 */
using CombatSystem.Core;
using CombatSystem.Services;
using UnityEngine;

public abstract class BaseNFTPassive : INFTSpellPassive
{
    public IAttackableUnit Owner { get; set; }
    public INFTPassiveSpellData Data { get; set; }
 


    public BaseNFTPassive(INFTPassiveSpellData data, IAttackableUnit owner)
    {
        Owner = owner;
        Data = data;
    }

    public abstract void OnTrigger();

    public virtual void OnUpdate(float dt)
    {
    }

    public virtual void SetAdditionData(object[] datas)
    {

    }

    public static string Tag = "NFT SPELL";
}
