/*
 * Response models for world boss rewards. The personal model splits its ";"-separated id, value
 * and rarity strings into RankingRewardItemModel entries, items first and equipment after. The
 * guild model reports only a trophy count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// What the server answers for a player's reward of one world boss.
public static class WorldBossPersonalRewardAPIModels
{
    public class WorldBossPersonalRewardModel
    {
        public bool show_claim;
        public int rank;
        public WorldBossPersonalLeaderboardReward reward;
        public UserData user_data;

        /// <summary>
        /// Items come before equipment. Both sequences are split lazily, again each time they are
        /// enumerated.
        /// </summary>
        public IEnumerable<RankingRewardItemModel> GetRewards() => GetItemRewards().Concat(GetEquipmentRewards());

        public IEnumerable<RankingRewardItemModel> GetItemRewards()
            => reward == null ? Enumerable.Empty<RankingRewardItemModel>() : Split(reward.item_ids, reward.item_values, reward.item_rarities);

        public IEnumerable<RankingRewardItemModel> GetEquipmentRewards()
            => reward == null ? Enumerable.Empty<RankingRewardItemModel>() : Split(reward.equipment_ids, reward.equipment_values, reward.equiment_rarities);

        // The reward lists come as ";"-separated strings, one entry per item.
        private static IEnumerable<RankingRewardItemModel> Split(string ids, string values, string rarities)
        {
            // Entries follow the id list, and a value or rarity that is missing at that position
            // or is not a number becomes 0. For example, ids "300001;300002", values "5" and null
            // rarities give 300001 ×5 with rarity 0 and 300002 ×0 with rarity 0.
            if (string.IsNullOrEmpty(ids)) yield break;
            string[] idList = ids.Split(';');
            string[] valueList = (values ?? "").Split(';');
            string[] rarityList = (rarities ?? "").Split(';');
            for (int i = 0; i < idList.Length; i++)
            {
                yield return new RankingRewardItemModel
                {
                    itemId = idList[i],
                    itemCount = i < valueList.Length && int.TryParse(valueList[i], out var count) ? count : 0,
                    rarity = i < rarityList.Length && int.TryParse(rarityList[i], out var rarity) ? rarity : 0
                };
            }
        }
    }

    public class UserData
    {
        public HeroDataModel hero;
    }
}

/// What the server answers for the reward of the player's guild for one world boss.
public static class WorldBossGuildRewardAPIModels
{
    public class WorldBossGuildRewardModel
    {
        public bool show_claim;
        public int rank;
        public WorldBossPersonalLeaderboardGuildData guild_data;
        public RewardData reward;
    }

    public class RewardData
    {
        /// <summary>
        /// The JSON key "trophies" maps to this field; the other fields here bind by their own
        /// names.
        /// </summary>
        [JsonProperty("trophies")] public int Trophies;
    }
}
