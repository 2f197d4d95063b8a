/*
 * Builds a character's passive spells from a list of config IDs and files each one into a list by
 * its trigger condition. Spells flagged isUpdate are also kept in SpellOnUpdate. Game code calls a
 * TriggerAt method at the matching moment, or SpellsUpdate each frame, and each call runs every
 * spell in that list in insertion order. Extra event data reaches only the take-damage and attack
 * lists, through the two Set…AdditionalData methods. Spells that read that data in OnTrigger see
 * whatever was set last, so it should be set before the matching trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.Content;

public class CharacterNFTSpell : ICharacterNFTSpell
{
    public IAttackableUnit Owner { get; set; }
    public List<INFTSpellPassive> SpellTriggerTakeDamage { get; set; } = new List<INFTSpellPassive>();
    public List<INFTSpellPassive> SpellTriggerReload { get; set; } = new List<INFTSpellPassive>();
    public List<INFTSpellPassive> SpellTriggerNormalAtk { get; set; } = new List<INFTSpellPassive>();
    public List<INFTSpellPassive> SpellTriggerLevelCleared { get; set; } = new List<INFTSpellPassive>();
    public List<INFTSpellPassive> SpellTriggerAttack { get; set; } = new List<INFTSpellPassive>();
    public List<INFTSpellPassive> SpellTriggerStartGame { get; set; } = new List<INFTSpellPassive>();
    public List<INFTSpellPassive> SpellOnUpdate { get; set; } = new List<INFTSpellPassive>();

    /// <summary>
    /// Owner is assigned before InitSpellData because every spell is constructed with it; swapping
    /// the two lines would give each spell a null owner.
    /// </summary>
    public CharacterNFTSpell(IAttackableUnit owner, List<int> idSpells)
    {
        Owner = owner;
        InitSpellData(idSpells);
    }


    /// <summary>
    /// Calls OnTrigger on each spell in the list. Nothing runs while Owner is null, and an empty
    /// list is a no-op.
    /// </summary>
    private void TriggerAt(List<INFTSpellPassive> spells)
    {
        if (!Valiadate())
        {
            return;
        }
        foreach (var iter in spells)
        {
            iter.OnTrigger();
        }
    }


    /// <summary>
    /// Uses the same Owner guard as TriggerAt, but forwards the frame delta to OnUpdate instead.
    /// </summary>
    private void OnUpdate(List<INFTSpellPassive> spells, float dt)
    {
        if (!Valiadate())
        {
            return;
        }
        foreach (var iter in spells)
        {
            iter.OnUpdate(dt);
        }
    }

    public void TriggerAtTakeDamage()
    {
        TriggerAt(SpellTriggerTakeDamage);
    }

    public void TriggerAtReload()
    {
        TriggerAt(SpellTriggerReload);
    }

    public void TriggerAtNormalAtk()
    {
        TriggerAt(SpellTriggerNormalAtk);
    }

    public void TriggerAtLevelCleared()
    {
        TriggerAt(SpellTriggerLevelCleared);
    }
    public void TriggerAtAtk()
    {
        TriggerAt(SpellTriggerAttack);

    }

    public void TriggerAtStartGame()
    {
        TriggerAt(SpellTriggerStartGame);
    }
    /// <summary>
    /// Only spells whose data has isUpdate set are in this list. They may also sit in a trigger
    /// list, so they can run both per frame and on events.
    /// </summary>
    public void SpellsUpdate(float dt)
    {
        OnUpdate(SpellOnUpdate, dt);
    }


    /// <summary>
    /// If config storage is missing or empty, this logs an error and leaves every list empty. An ID
    /// with no config, or whose config ID has no class in GetPassiveSpell, is skipped silently. A
    /// repeated ID builds a second instance, so that passive runs twice per trigger.
    /// </summary>
    private void InitSpellData(List<int> spellIds)
    {
        var spellConfigs = ContentManager.Instance.Storage.NftSpellPassiveDatas;
        if (spellConfigs == null || spellConfigs.Count <= 0)
        {
            Debug.LogError("NFT spell configs unavailable");
            return;
        }
        foreach (var id in spellIds)
        {
            if (spellConfigs.ContainsKey(id))
            {
                var spell = GetPassiveSpell(spellConfigs[id], Owner);
                if (spell != null)
                {
                    AddSpell(spell);
                    if (spell.Data.isUpdate)
                    {
                        SpellOnUpdate.Add(spell);
                    }
                }
            }
        }
    }

    public void SetTakeDamgeAdditionalData(object[] datas)
    {
        SetAddionalData(SpellTriggerTakeDamage, datas);
    }

    public void SetAtkAdditionalData(object[] datas)
    {
        SetAddionalData(SpellTriggerAttack, datas);
    }

    /// <summary>
    /// Chooses the class from data.ID, the config's own field, not the dictionary key that
    /// InitSpellData looked up. IDs outside 1 to 14 return null, which InitSpellData drops.
    /// </summary>
    private INFTSpellPassive GetPassiveSpell(INFTPassiveSpellData data, IAttackableUnit owner)
    {
        var id = data.ID;
        INFTSpellPassive spell = null;
        switch (id)
        {
            case 1:
                return new IncreaseAttackLower30HP(data, owner);
            case 2:
                return new FullAmmoWhenReload(data, owner);
            case 3:
                return new IncreaseCritRateLower30HP(data, owner);
            case 4:
                return new AddIceEffectToNormalAtk(data, owner);
            case 5:
                return new CounterAtk(data, owner);
            case 6:
                return new IncreaseDefWhenTakeDamage(data, owner);
            case 7:
                return new IncraseAvade(data, owner);
            case 8:
                return new DecreaseDebuffTime(data, owner);
            case 9:
                return new IncreaseSpeedWhenLower30HP(data, owner);
            case 10:
                return new IncraseSpeedFirst30s(data, owner);
            case 11:
                return new IncreaseSpeedWhenReload(data, owner);
            case 12:
                return new HealNFTPassive(data, owner);
            case 13:
                return new HealWhenHpLower50(data, owner);
            case 14:
                return new HealWhenAtk(data, owner);
            default:
                return spell;
        }

    }


    /// <summary>
    /// A trigger condition with no case here leaves the spell out of every trigger list. It can
    /// still run through SpellOnUpdate if isUpdate is set.
    /// </summary>
    private void AddSpell(INFTSpellPassive spell)
    {
        switch (spell.Data.TriggerCondition)
        {
            case PassiveTriggerCondition.TakeDamage:
                SpellTriggerTakeDamage.Add(spell);
                break;
            case PassiveTriggerCondition.Reload:
                SpellTriggerReload.Add(spell);
                break;
            case PassiveTriggerCondition.NormalAtk:
                SpellTriggerNormalAtk.Add(spell);
                break;
            case PassiveTriggerCondition.LevelClear:
                SpellTriggerLevelCleared.Add(spell);
                break;
            case PassiveTriggerCondition.Attack:
                SpellTriggerAttack.Add(spell);
                break;
            case PassiveTriggerCondition.StartGame:
                SpellTriggerStartGame.Add(spell);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unlike TriggerAt, this has no Owner check, so data is stored even while Owner is null.
    /// </summary>
    private void SetAddionalData(List<INFTSpellPassive> spells, object[] datas)
    {
        foreach (var iter in spells)
        {
            iter.SetAdditionData(datas);
        }
    }

    /// <summary>
    /// Only a null Owner fails.
    /// </summary>
    private bool Valiadate()
    {
        if (Owner == null)
        {
            return false;
        }
        return true;
    }
}
