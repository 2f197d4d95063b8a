/*
 * Adds a rank bracket to a challenge reward so callers can test whether a leaderboard position
 * earns it.
 */
using System;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [Serializable]
    public class ChallengeRankingReward: ChallengeReward, IChallengeRankingReward
    {
        [field: SerializeField] public string rank { get; set; }

        /// <summary>
        /// Reads rank in one of three forms, tried in this order: a plain number matches exactly,
        /// "Above N" matches any rank of N or more, and "S-E" matches S through E inclusive. For
        /// example, "11-20" accepts 15 and rejects 21, and any other text returns false.
        /// </summary>
        public bool IsInRank(int compareRank)
        {
            if (int.TryParse(rank, out int r)) 
            {
                return compareRank == r;
            } 
            else if (rank.Contains("Above"))
            {
                var rs = rank.Split(' ');
                if (rs.Length > 1)
                {
                    if (int.TryParse(rs[1], out r))
                    {
                        return compareRank >= r;
                    }
                }
            }
            else
            {
                var ranks = rank.Split('-');
                if (ranks.Length > 1)
                {
                    string start = ranks[0];
                    string end = ranks[1];
                    if (int.TryParse(start, out int s) && int.TryParse(end, out int e))
                    {
                        return compareRank >= s && compareRank <= e;
                    }
                }
            }

            return false;
        }
    }
}
