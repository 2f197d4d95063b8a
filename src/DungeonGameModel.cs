/*
 * Describes dungeon runs as data. DungeonGameModel ties a run id and a user to a DropData, which
 * splits drops by kind into coin, item and equipment lists; each entry carries a floor number, an
 * amount and an item id. DungeonEventData records a timed event on a floor together with the
 * monsters defeated.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using CombatSystem.Model;
using UnityEngine;

[System.Serializable]
public class DungeonGameModel
{
    public int id;
    public int user_id;
    public bool reward_claimed;
    public DropData data;
}

[System.Serializable]
public class CoinDrop
{
    public int floor;
    public int amount;
    public string item_id;
    public int drop_number;
}

[System.Serializable]
public class DropData
{
    public List<CoinDrop> coin_drop;
    public List<ItemDrop> item_drop;
    public List<EquipmentDrop> equipment_drop;
}

[System.Serializable]
public class EquipmentDrop
{
    public int floor;
    public int amount;
    public string item_id;
    public int item_rarity;
}

[System.Serializable]
public class ItemDrop
{
    public int floor;
    public int amount;
    public string item_id;
}

[System.Serializable]
public class DungeonEventData
{
    public int time;
    public int floor;
    public string hero_id;
    /// <summary>
    /// Starts as an empty list, so code can add entries without a null check.
    /// </summary>
    public List<MonsterDefeatExtraData> monster_defeated = new List<MonsterDefeatExtraData>();
}
