/*
 * Plain serializable data shapes for an adventure leaderboard and its end-of-game rewards: one
 * rank entry, a leaderboard with the caller's own entry plus a list of entries, the endgame reward
 * state and a claim result. Only the rank entry has any logic, which is Clone. Both reward models
 * use the nested Item type, so an item has the same shape in endgame and claim data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [Serializable]
    public class AdventureV2Rank
    {
        [field: SerializeField] public int rank { get; set; }
        [field: SerializeField] public Rank.User user { get; set; }
        [field: SerializeField] public Rank.Guild guild { get; set; }
        [field: SerializeField] public long time { get; set; }
        [field: SerializeField] public string challenge_id { get; set; }
        [field: SerializeField] public int hero_id { get; set; }

        /// <summary>
        /// Returns a new entry with the same six property values; user and guild are assigned as
        /// they are rather than cloned themselves.
        /// </summary>
        public AdventureV2Rank Clone()
        {
            return new AdventureV2Rank()
            {
                rank = rank,
                user = user,
                guild = guild,
                time = time,
                challenge_id = challenge_id,
                hero_id = hero_id
            };
        }
    }

    
    [Serializable]
    public class AdventureV2LeaderboardModel
    {
        public AdventureV2Rank user_rank { get; set; }
        /// <summary>
        /// Starts as an empty list so callers can iterate it before any ranks are set; user_rank
        /// has no default and stays null until assigned.
        /// </summary>
        public List<AdventureV2Rank> list_ranks { get; set; } = new List<AdventureV2Rank>();
    }

    [Serializable]
    public class AdventureV2EndgameModel
    {
        public bool reward_claimed { get; set; }
        public RewardDrop reward_drop { get; set; }

        [Serializable]
        public class RewardDrop
        {
            public List<Item> item_drop = new List<Item>();
            public List<Item> equipment_drop = new List<Item>();
        }
        
        [Serializable]
        public class Item
        {
            public int amount = 0;
            public int item_id = 0;
            public int item_rarity = 0;
        }
    }

    [Serializable]
    public class AdventureV2ClaimRewardModel
    {
        public List<AdventureV2EndgameModel.Item> item_drop = new List<AdventureV2EndgameModel.Item>();
        public List<AdventureV2EndgameModel.Item> equipment_drop = new List<AdventureV2EndgameModel.Item>();
    }
}
