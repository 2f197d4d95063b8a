/*
 * Holds one play session's statistics and turns them into a single comma-separated row, which
 * Record writes to the Unity log and passes to SaveToFile.
 */
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.Core
{
    public class GameplayTracking : IGameplayTracking
    {
        private IGameplayTrackingData data;
        public IGameplayTrackingData Data => data;
        private static string fileName = "TrackingGameplayData.csv";

        public GameplayTracking()
        {
            data = new GameplayTrackingData();
        }

        /// <summary>
        /// Formats the current data twice, once for the log and once for SaveToFile, so both get
        /// identical text.
        /// </summary>
        public void Record()
        {
            Debug.Log(data.ToString());
            SaveToFile(data.ToString());
        }

        public void SaveToFile(string content)
        {
        }
    }

    public class GameplayTrackingData : IGameplayTrackingData
    {
        public string Mode { get; set; }
        public int Floor { get; set; }
        public int LevelHero { get; set; }
        public string TimePlay { get; set; }
        public int LevelMonster { get; set; }
        public int MonsterCount { get; set; }
        public float DamageCount { get; set; }

        public override string ToString()
        {
            // Columns follow a fixed order, from mode to damage; a null Mode or TimePlay gives an
            // empty column.
            return string.Format("{0},{1},{2},{3},{4},{5},{6}", Mode, Floor, LevelHero, TimePlay, LevelMonster, MonsterCount, DamageCount);
        }
    }
}
