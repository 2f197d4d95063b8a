/*
 * Holds one challenge reward as parallel lists of item and equipment ids with their values and
 * rarities, and pairs the lists up by index. Every list starts empty, so a reward with nothing
 * configured yields empty results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [Serializable]
    public class ChallengeReward : IChallengeReward
    {
        [field: SerializeField] public int id { get; set; }
        [field: SerializeField] public string challenge_reward_id { get; set; }

        [field: SerializeField] public List<int> item_ids { get; set; } = new List<int>();
        [field: SerializeField] public List<int> item_values { get; set; } = new List<int>();
        [field: SerializeField] public List<int> item_rarities { get; set; } = new List<int>();
        [field: SerializeField] public List<int> equipment_ids { get; set; } = new List<int>();
        [field: SerializeField] public List<int> equipment_values { get; set; } = new List<int>();
        [field: SerializeField] public List<int> equipment_rarities { get; set; } = new List<int>();
        
        /// <summary>
        /// Pairs each equipment id with its rarity, not its value; if the two lists differ in
        /// length it logs an error and returns an empty list rather than a partial one.
        /// </summary>
        public List<(int, int)> GetEquips()
        {
            List<(int, int)> res = new List<(int, int)>();
            if (equipment_ids.Count != equipment_rarities.Count)
            {
                Debug.LogError(challenge_reward_id + " have equipment ids != rarity");
                return res;
            }

            for (int i = 0; i < equipment_ids.Count; i++)
            {
                res.Add((equipment_ids[i], equipment_rarities[i]));
            }

            return res;
        }

        /// <summary>
        /// Pairs each item id with its value by index; for example, ids [3, 7] and values [100, 2]
        /// give [(3, 100), (7, 2)]. A length mismatch logs an error and returns an empty list.
        /// </summary>
        public List<(int, int)> GetItems()
        {
            List<(int, int)> res = new List<(int, int)>();
            if (item_ids.Count != item_values.Count)
            {
                Debug.LogError(challenge_reward_id + " have item ids != rarity");
                return res;
            }

            for (int i = 0; i < item_ids.Count; i++)
            {
                res.Add((item_ids[i], item_values[i]));
            }

            return res;
        }
    }
}
