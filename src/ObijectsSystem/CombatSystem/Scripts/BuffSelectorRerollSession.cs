/*
 * Keeps two independent per-level counters, a reroll count and a watch-ad reroll count, each held
 * as a SafeInt in its own dictionary keyed by level. The getters and adders insert a default entry
 * for an unseen level, so even a read creates state, while the resets only overwrite existing
 * entries and ignore unknown levels.
 */
using System.Collections.Generic;
using Med.SafeValue;

namespace CombatSystem.GamePlay
{
    public class BuffSelectorRerollSession
    {
        private Dictionary<int, SafeInt> rerollHistory;

        private Dictionary<int, SafeInt> rerollCurrentWatchAd;

        public BuffSelectorRerollSession()
        {
            rerollHistory = new Dictionary<int, SafeInt>();
            rerollCurrentWatchAd = new Dictionary<int, SafeInt>();
        }

        public int GetWatchAdReroll(int level)
        {
            if (!rerollCurrentWatchAd.ContainsKey(level))
            {
                rerollCurrentWatchAd.Add(level, default);
            }

            return rerollCurrentWatchAd[level].Value;
        }

        public int AddWatchAdReroll(int level)
        {
            if (!rerollCurrentWatchAd.ContainsKey(level))
            {
                rerollCurrentWatchAd.Add(level, default);
            }

            // The prefix increment reads the entry through the indexer, applies SafeInt's ++ and
            // writes the result back, so the value returned is the one now stored.
            return (++rerollCurrentWatchAd[level]).Value;
        }

        public int GetRerolledCount(int level)
        {
            if (!rerollHistory.ContainsKey(level))
            {
                rerollHistory.Add(level, default);
            }

            return rerollHistory[level].Value;
        }

        public int AddLevelRerollHistory(int level)
        {
            if (!rerollHistory.ContainsKey(level))
            {
                rerollHistory.Add(level, default);
            }

            return (++rerollHistory[level]).Value;
        }

        public void ResetRerolHistory(int level)
        {
            if (!rerollHistory.ContainsKey(level))
            {
                return;
            }

            // Overwrites the entry with the default rather than removing it, so the key stays
            // present.
            rerollHistory[level] = default;
        }

        public void ResetWatchAdReroll(int level)
        {
            if (!rerollCurrentWatchAd.ContainsKey(level))
            {
                return;
            }

            rerollCurrentWatchAd[level] = default;
        }
    }
}
