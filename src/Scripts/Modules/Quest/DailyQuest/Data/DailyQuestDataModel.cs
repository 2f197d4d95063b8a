/*
 * Serializable daily quest definition with reward lists, a quantity and status, plus a helper that
 * picks its first reward.
 */
using System.Collections.Generic;
using CombatSystem.Core;

[System.Serializable]
public class DailyQuestDataModel
{
    public int id;
    public string quest_id;
    public DailyQuestType type;
    public string description_eng;
    public List<int> item_id;
    public List<int> item_value;
    public List<int> item_rarity;
    public List<int> equipment_id;
    public List<int> equipment_value;
    public List<int> equipment_rarity;
    public int quantity;
    public string Status;
    public (int,int) GetReward()
    {
        // Item rewards win: (item_id[0], item_value[0]), e.g. ids [5] and values [100] give (5,
        // 100). Otherwise it returns the first equipment id with its rarity, not its value. Empty
        // lists give (-1, -1); a null item_id throws.
        if (item_id.Count > 0)
        {
            return (item_id[0],item_value[0]);
        }
        if (equipment_id.Count > 0)
        {
            return (equipment_id[0],equipment_rarity[0]);
        }

        return (-1, -1);
    }

}
