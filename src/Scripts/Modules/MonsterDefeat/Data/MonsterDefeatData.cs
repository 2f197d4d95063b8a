/*
 * Serializable monster event data. MonsterDefeatData combines long start/end and show times,
 * MonsterID, a guild level requirement, a play cost item and amount, and a mode list with
 * play_count, claimed and is_end flags. Its MonsterDefeatExtraData holds a monster_id and killed
 * count. Rewards come as MonsterItemRewardData entries, each tagged with a Rank.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;

[Serializable]
public class MonsterDefeatData
{
    public string EventID;
    public long DateTimeStart;
    public long DateTimeEnd;
    public long ShowTimeStart;
    public long ShowTimeEnd;
    public string EventName;
    public int MonsterID;
    public string BannerID;

    public int GuildLvRequired;

    public string RewardID;
    public string ShortDescription;
    public string LongDescription;

    public string PlayCostItem;
    public int PlayCostItemAmount;

    public List<string> ModeContain;

    public List<MonsterItemRewardData> rewards;
    public int play_count;
    public bool claimed;

    public bool is_end;

    public MonsterDefeatExtraData extra_data;
}

[Serializable]
public class MonsterItemRewardData
{
    public string EventID;
    public string RewardID;
    public string SlotRewardID;
    public int Rank;

    public int GuildTrophies;

    public List<ItemRewardData> ItemRewards;
    /// <summary>
    /// Uses ItemRewardData rather than SpeicalShopEquipmentRewardData, so these entries expose
    /// ItemID, ItemValue and ItemRarity.
    /// </summary>
    public List<ItemRewardData> EquipmentRewards;
}

[Serializable]
public class MonsterDefeatExtraData
{
    public int monster_id;
    public int killed;
}
