/*
 * OnlineGiftItemData lists item and equipment ids with separate value and rarity lists and a
 * hero_id. OnlineGiftData wraps these entries with claim, day and roll counters.
 */
using System.Collections.Generic;

public class OnlineGiftItemData
{
    public string id;
    public List<string> item_ids;
    public List<int> item_values;
    public List<int> item_rarities;
    public List<string> equipment_ids;
    public List<int> equipment_values;
    public List<int> equipment_rarities;
    public string hero_id;
}

public class OnlineGiftData
{
    public List<OnlineGiftItemData> data;
    public int claimed_count;
    public int day;
    public int last_claimed;
    public bool can_roll;
    public int next_roll;
    public int max_roll_per_day;
}
