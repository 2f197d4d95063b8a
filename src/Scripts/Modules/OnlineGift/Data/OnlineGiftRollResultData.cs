/*
 * Roll outcome: a reward_id and rewards whose rarity and level are nullable.
 */
using System.Collections.Generic;

public class OnlineGiftRollResultData
{
    public List<OnlineGiftResultItemData> rewards;
    public int reward_id;
}

public class OnlineGiftResultItemData
{
    public string id;
    public int amount;
    public int? rarity;
    public int? level;
}
