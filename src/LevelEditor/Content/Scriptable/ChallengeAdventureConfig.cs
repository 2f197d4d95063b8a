/*
 * Holds one adventure challenge as read from server JSON with Newtonsoft.Json and exposes it
 * through the challenge interfaces. The snake_case properties match their JSON keys by name, while
 * the JsonProperty ones take the nested lists and the reward. The interface getters hand those
 * lists on as interface sequences. ChallengeWinConfig turns one goal into display text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    /// One adventure challenge as the server sends it (adventure v2), with its conditions and rewards.
    [Serializable]
    public class ChallengeAdventureConfig : IChallengeAdventureConfig
    {
        /// <summary>
        /// [field: SerializeField] lets Unity serialize each auto-property's backing field, so
        /// these values also show and save in the Inspector.
        /// </summary>
        [field: SerializeField] public string challenge_id { get; set; }
        [field: SerializeField] public int adventure_id { get; set; }
        [field: SerializeField] public string name { get; set; }
        [field: SerializeField] public string description { get; set; }
        [field: SerializeField] public int dungeon_id { get; set; }
        [field: SerializeField] public int floor { get; set; }
        /// <summary>
        /// Id lists default to empty, so an absent key leaves an empty list rather than null.
        /// </summary>
        [field: SerializeField] public List<string> challenge_win_condition_ids { get; set; } = new List<string>();
        [field: SerializeField] public List<string> challenge_condition_ids { get; set; } = new List<string>();
        [field: SerializeField] public List<string> challenge_debuff_ids { get; set; } = new List<string>();
        [field: SerializeField] public string challenge_reward_id { get; set; }
        [field: SerializeField] public string challenge_reward_ranking_id { get; set; }
        /// <summary>
        /// Mapped through JsonProperty because lock is a C# keyword.
        /// </summary>
        [JsonProperty("lock")] public int Lock { get; set; }

        [JsonProperty("challenge_join_conditions")] public List<ChallengeCondition> JoinConditions { get; set; } = new List<ChallengeCondition>();
        [JsonProperty("challenge_win_conditions")] public List<ChallengeWinConfig> WinConditions { get; set; } = new List<ChallengeWinConfig>();
        [JsonProperty("challenge_debuff")] public List<ChallengeDebuff> Debuffs { get; set; } = new List<ChallengeDebuff>();
        [JsonProperty("challenge_reward_ranking")] public List<ChallengeRankingReward> RankingRewards { get; set; } = new List<ChallengeRankingReward>();
        /// <summary>
        /// Has no default: it stays null when the JSON has no challenge_reward, and
        /// Challenge_reward then returns null.
        /// </summary>
        [JsonProperty("challenge_reward")] public ChallengeReward Reward { get; set; }

        /// <summary>
        /// These return the lists themselves, so changes to the lists show through these views.
        /// </summary>
        public IEnumerable<IChallengeCondition> Challenge_join_conditions => JoinConditions;
        public IEnumerable<IChallengeWinConfig> Challenge_win_conditions => WinConditions;
        public IEnumerable<IChallengeDebuff> Challenge_debuff => Debuffs;
        public IEnumerable<IChallengeRankingReward> Challenge_reward_ranking => RankingRewards;
        public IChallengeReward Challenge_reward => Reward;

        public int GetFloor()
        {
            return floor;
        }
    }

    /// A goal of a challenge: reach "amount" of "type" (e.g. survive a Time).
    [Serializable]
    public class ChallengeWinConfig : IChallengeWinConfig
    {
        [field: SerializeField] public string challenge_win_condition_id { get; set; }
        [field: SerializeField] public string challenge { get; set; }
        [field: SerializeField] public int amount { get; set; }
        [field: SerializeField] public string type { get; set; }

        public (bool, string) GetWinCondition()
        {
            // The first value is always true; when challenge is empty, the text falls back to type
            // and amount, e.g. type Time and amount 60 give "Time 60".
            return (true, string.IsNullOrEmpty(challenge) ? $"{type} {amount}" : challenge);
        }
    }
}
