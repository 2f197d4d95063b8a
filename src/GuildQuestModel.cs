/*
 * Holds guild quest progress and the quest's static definition. GuildQuestDetailData.GetReward
 * reduces the item and equipment reward fields to a single (id, amount-or-rarity) pair.
 */
using LevelEditor.Core;
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.Model;

public class GuildQuestData
{
    public string id;

    public bool claimed;

    public int processed;

    public int quantity;

    public string ingame_event;// ingame event

    public string data_event;// data event

    public GuildQuestDetailData data;

    public bool can_claim;
}

public class GuildQuestDetailData
{
    public string id;

    public string quest_id;

    public string description_vi;

    public string description_eng;

    public string item_id;

    public int item_value;

    public int item_rarity;

    public string equipment_id;

    public int equipment_value;

    public int equipment_rarity;

    public int quantity;

    public int trophies;

    public int event_quantity;

    public string ingame_event;

    public string data_event;

    public string type;

    /// <summary>
    /// An item reward wins when item_id is set, returning the converted id and item_value.
    /// Otherwise a set equipment_id returns the converted id and equipment_rarity, so the second
    /// value is a rarity there rather than an amount. With neither id set, the result is (-1, -1).
    /// </summary>
    public (int, int) GetReward()
    {
        if (string.IsNullOrEmpty(this.item_id) == false)
        {
            return (GameItemIDHelper.ConvertFromString(this.item_id), this.item_value);
        }

        if (string.IsNullOrEmpty(this.equipment_id) == false)
        {
            return (GameItemIDHelper.ConvertFromString(this.equipment_id), this.equipment_rarity);
        }

        return (-1, -1);
    }
}
