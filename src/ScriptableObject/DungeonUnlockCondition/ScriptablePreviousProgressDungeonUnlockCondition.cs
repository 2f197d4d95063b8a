/*
 * Gates a dungeon on progress in another dungeon: it is unlocked once the play history holds a
 * record for previousDungeonID whose UnlockedLevel has reached the configured threshold, and
 * GetLockReason formats that dungeon's name into a message.
 */
using CombatSystem.Content;
using LevelEditor.Core;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewPreviousDungeonUnlockCondition", menuName = "ScriptableContent/LevelEditor/NewPreviousDungeonUnlockCondition")]
    public class ScriptablePreviousProgressDungeonUnlockCondition : ScriptableDungeonUnlockCondition
    {
        /// <summary>
        /// Matched against each progress record's CampaignID, not a dungeon ID field.
        /// </summary>
        [SerializeField] private int previousDungeonID;
        [SerializeField] private int unlockedLevel;
        [SerializeField] private string lockFormat = "Unlock when complete {0}";

        public override string GetLockReason()
        {
            var previousDungeon = ContentManager.Instance.GetDungeonConfig(previousDungeonID);
            // The {0} placeholder receives the previous dungeon's Name.
            return string.Format(lockFormat, previousDungeon.Name);
        }

        public override bool ValidateCondition(IDungeonConfig dungeon, IEnumerable<IDungeonProgress> dungeonPlayHistory)
        {
            var previousDungeonProgress = GetDungeonProgress(previousDungeonID, dungeonPlayHistory);
            if (previousDungeonProgress == null) return false;
            // The threshold is inclusive: with unlockedLevel 3, a record at level 2 stays locked
            // and one at level 3 unlocks.
            if (previousDungeonProgress.UnlockedLevel < unlockedLevel) return false;
            return true;
        }

        private IDungeonProgress GetDungeonProgress(int dungeonID, IEnumerable<IDungeonProgress> dungeonPlayHistory)
        {
            // Returns the first matching record, so later duplicates are ignored; an empty history
            // yields null, which keeps the dungeon locked.
            foreach (var dungeonProgress in dungeonPlayHistory)
            {
                if (dungeonProgress.CampaignID == dungeonID)
                {
                    return dungeonProgress;
                }
            }
            return null;
        }
    }
}
