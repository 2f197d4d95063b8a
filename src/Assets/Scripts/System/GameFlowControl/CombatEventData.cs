using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

/// Payload of EventID.CharacterHpChange: a unit's health before and after, with its virtual (shield) health.
public class CharacterHpChangeEventData
{
    public IAttackableUnit character;
    public float oldHp;
    public float newHp;
    public float maxHp;
    public float newVirtualHP;
    public float maxVirtualHP;

    public CharacterHpChangeEventData(IAttackableUnit character, float oldHp, float newHp, float maxHp, float newVirtualHP, float maxVirtualHP)
    {
        this.character = character;
        this.oldHp = oldHp;
        this.newHp = newHp;
        this.maxHp = maxHp;
        this.newVirtualHP = newVirtualHP;
        this.maxVirtualHP = maxVirtualHP;
    }
}

/// Payload of the spell ammo change: a spell's bullets before and after, and whether it is reloading.
public class SpellAmmoChangeEventData
{
    public ISpell spell;
    public int oldAmmo;
    public int newAmmo;
    public int maxAmmo;
    public bool isReloading;

    public SpellAmmoChangeEventData(ISpell spell, int oldAmmo, int newAmmo, int maxAmmo, bool isReloading)
    {
        this.spell = spell;
        this.oldAmmo = oldAmmo;
        this.newAmmo = newAmmo;
        this.maxAmmo = maxAmmo;
        this.isReloading = isReloading;
    }
}

/// Payload of EventID.CreateChampion: the hero just spawned and whether this device controls it.
public class CreateChampionEventData
{
    public IAttackableUnit champion;
    public bool isLocalPlayer;

    public CreateChampionEventData(IAttackableUnit champion, bool isLocalPlayer)
    {
        this.champion = champion;
        this.isLocalPlayer = isLocalPlayer;
    }
}

/// Payload of a spell key press: the spell slot pressed.
public class InputCastSpellData
{
    public byte slot;
}

/// Payload of EventID.OnExpEarned: the hero's match experience, level, and the exp each level passed needed.
public class ExpEarnedEventData
{
    public float currentExp;
    public float maxLevelExp;
    public int currentLevel;
    public Dictionary<int, float> lastLevelMaxExp;
}

/// Payload of EventID.ProcessBuffEvent: the buff event to run on its target, with what triggered it.
public class ProcessBuffEventExtendData
{
    public IProcessBuffEventInfo eventInfo;
    public IBuffEffectEventTriggerInfo triggerData;

    public ProcessBuffEventExtendData(IProcessBuffEventInfo eventInfo, IBuffEffectEventTriggerInfo triggerData)
    {
        this.eventInfo = eventInfo;
        this.triggerData = triggerData;
    }
}

/// Payload of EventID.TriggerShowSpellIndicator: which range indicator to show for a cast, optionally at a fixed position.
public class TriggerSpellIndicatorEventData
{
    public ISpellRangeIndicatorConfig rangeIndicatorConfig;
    public ICastInfo castInfo;
    public ISpellData spellData;
    public IAttackableUnit actor;
    public Vector3? forcePosition;

    public TriggerSpellIndicatorEventData(ISpellRangeIndicatorConfig rangeIndicatorConfig, ICastInfo castInfo, ISpellData spellData, IAttackableUnit actor = null)
    {
        this.rangeIndicatorConfig = rangeIndicatorConfig;
        this.castInfo = castInfo;
        this.spellData = spellData;
        this.actor = actor;
    }

    public void SetForPosition(Vector3 position)
    {
        forcePosition = position;
    }
}

/// Payload of a hero's equipment change: the equipment put on and the one it replaced (-1 for none).
public class ChangeEquipEventData
{
    public int equipmentId;
    public int oldId;

    public ChangeEquipEventData(int equipmentId, int oldId)
    {
        this.equipmentId = equipmentId;
        this.oldId = oldId;
    }
}

/// Payload of EventID.UserEquipItemUpdate: equipment picked up in a match.
public class EquipUpdateEventData
{
    public int equipId;
    public int amount;
    public int rarity;

    public EquipUpdateEventData(int equipId, int amount, int rarity)
    {
        this.equipId = equipId;
        this.amount = amount;
        this.rarity = rarity;
    }
}

/// Payload of EventID.UserInventoryItemUpdate: item id -> how its count changes.
public class InventoryUpdateEventData
{
    public Dictionary<int, InventoryUpdateData> data = new Dictionary<int, InventoryUpdateData>();
}

/// One item's count change in an InventoryUpdateEventData.
public class InventoryUpdateData
{
    public enum UpdateType
    {
        Add
    }

    public uint count;
    public UpdateType type;

    public InventoryUpdateData(uint count, UpdateType type)
    {
        this.count = count;
        this.type = type;
    }
}
