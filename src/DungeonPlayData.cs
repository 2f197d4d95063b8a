/*
 * Models the dungeon config payload and a user's dungeon progress. DungeonPlayDataModel
 * deserializes four lists (dungeons, rewards, unlock conditions, adventure dungeons) into private
 * fields and exposes each as an enumerable, mostly through interfaces. DungeonUserDataModel does
 * the same for play history and unlocked condition IDs. DungeonPlayHistoryModel and
 * DungeonRewardDataModel translate JSON names and types into the ones their interfaces use. The
 * enumerables are the stored lists, so each is null if its key was missing.
 */
using System.Collections.Generic;
using System.Linq;
using LevelEditor.Core;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class DungeonPlayDataModel
{
    [JsonProperty("dungeon_data")]
    private List<DungeonDataModel> dungeonData;
    public IEnumerable<IDungeonConfig> DungeonConfigs => dungeonData;

    [JsonProperty("dungeon_reward_data")]
    private List<DungeonRewardDataModel> dungeonRewardData;
    public IEnumerable<IDungeonRewardConfig> DungeonRewards => dungeonRewardData;

    [JsonProperty("dungeon_unlock_conditions")]
    private List<DungeonUnlockModel> dungeonUnlockConditions;
    /// <summary>
    /// Unlike the other three lists, this one is exposed as the concrete DungeonUnlockModel type
    /// rather than an interface.
    /// </summary>
    public IEnumerable<DungeonUnlockModel> UnlockedDungeonUnlockConditions => dungeonUnlockConditions;

    [JsonProperty("adventure_dungeon_data")]
    private List<AdventureDungeonModel> adventureDungeonData;
    public IEnumerable<IAdventureConfig> AdventureDungeonData => adventureDungeonData;
}

[System.Serializable]
public class DungeonUserDataModel
{
    [JsonProperty("user_game_data")]
    private List<DungeonPlayHistoryModel> userGameData;

    [JsonProperty("dungeon_condition_unlocked")]
    private List<int> unlockedDungeonConditions;

    public IEnumerable<int> UnlockedDungeonConditions => this.unlockedDungeonConditions;

    /// <summary>
    /// userGameData is exposed as IDungeonProgress, so max_level surfaces as UnlockedLevel and
    /// dungeon_id as CampaignID.
    /// </summary>
    public IEnumerable<IDungeonProgress> DungeonProgresses => this.userGameData;
}

[System.Serializable]
public class DungeonPlayHistoryModel: IDungeonProgress
{
    [JsonProperty("max_level")]
    private int maxLevel;
    [JsonProperty("dungeon_id")]
    private int dungeonId;
    [JsonProperty("max_level_reward_claimed")]
    private int maxLevelRewardClaimed;
    [JsonProperty("retry_count")]
    private int? retryCount;

    public int CampaignID
    {
        get => dungeonId;
        set => dungeonId = value;
    }
    public int UnlockedLevel
    {
        get => maxLevel;
        set => maxLevel = value;
    }

    public int MaxLeveLRewardClaimed
    {
        get => maxLevelRewardClaimed;
        set => maxLevelRewardClaimed = value;
    }

    /// <summary>
    /// retry_count is nullable in the JSON, and GetValueOrDefault turns a missing value into 0.
    /// </summary>
    public int RetryCount
    {
        get => retryCount.GetValueOrDefault();
        set => retryCount = value;
    }
}

[System.Serializable]
public class DungeonRewardDataModel : IDungeonRewardConfig
{
    
    [JsonProperty("dungeonID")]
    private int dungeonID;

    
    [JsonProperty("firstRewards")]
    private List<string> firstRewards;

    
    [JsonProperty("firstRewardEquipments")]
    private List<string> firstRewardEquipments;

    
    [JsonProperty("retryRewards")]
    private List<string> retryRewards;

    
    [JsonProperty("firstRewardEquipmentRarity")]
    private List<int> firstRewardEquipmentRarity;

    
    [JsonProperty("firstRewardEquipmentValues")]
    private List<int> firstRewardEquipmentValues;

    
    [JsonProperty("firstRewardsRarity")]
    private List<int> firstRewardsRarity;

    
    [JsonProperty("firstRewardValues")]
    private List<int> firstRewardValues;
    
    
    [JsonProperty("modeLevel")]
    private int modeLevel;

    
    [JsonProperty("retryRewardEquipmentRarity")]
    private List<int> retryRewardEquipmentRarity;

    
    [JsonProperty("retryRewardEquipments")]
    private List<string> retryRewardEquipments;

    
    [JsonProperty("retryRewardEquipmentValues")]
    private List<int> retryRewardEquipmentValues;

    
    [JsonProperty("retryRewardValues")]
    private List<int> retryRewardValues;
    /// <summary>
    /// ID and RankID have no JsonProperty-tagged backing field, unlike the rest of this class.
    /// </summary>
    public int ID { get; set; }
    public int DungeonID => this.dungeonID;
    /// <summary>
    /// FirstRewards, FirstRewardEquipments, RetryRewards and RetryRewardEquipments convert on
    /// demand, running Convert.ToInt32 over the stored strings on each enumeration. For example,
    /// ["101","7"] yields 101 and 7. A non-numeric entry throws FormatException only when iterated,
    /// but a null list makes Select throw ArgumentNullException as soon as the property is read.
    /// </summary>
    public IEnumerable<int> FirstRewards => firstRewards.Select(item => System.Convert.ToInt32(item)); 
    public IEnumerable<int> FirstRewardValues => firstRewardValues;
    public IEnumerable<int> FirstRewardEquipments => firstRewardEquipments.Select(item => System.Convert.ToInt32(item));
    public IEnumerable<int> FirstRewardEquipmentValues => firstRewardEquipmentValues;
    public IEnumerable<int> RetryRewards => retryRewards.Select(item => System.Convert.ToInt32(item));
    public IEnumerable<int> RetryRewardValues => retryRewardValues;
    public IEnumerable<int> RetryRewardEquipments => retryRewardEquipments.Select(item => System.Convert.ToInt32(item));
    public IEnumerable<int> RetryRewardEquipmentValues => retryRewardEquipmentValues;
    public int ModeLevel => modeLevel;
    public int RankID { get; set; }
}

[System.Serializable]
public class DungeonUnlockModel : IDungeonUnlockCondition
{
    public int ID { get; set; }
    /// <summary>
    /// These are public fields bound to snake_case keys by JsonProperty, unlike the private fields
    /// elsewhere in this file.
    /// </summary>
    [JsonProperty("previous_dungeon_id")]
    public int previousDungeonId;
    [JsonProperty("unlocked_level")]
    public int unlockedLevel;
    [JsonProperty("lock_format")]
    public string lockFormat;
    
    /// <summary>
    /// Returns lock_format exactly as stored, without any formatting applied.
    /// </summary>
    public string GetLockReason()
    {
        return lockFormat;
    }

    public bool ValidateCondition(IDungeonConfig dungeon, IEnumerable<IDungeonProgress> dungeonPlayHistory)
    {
        return false;
    }
}
