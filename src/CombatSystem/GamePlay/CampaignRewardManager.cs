/*
 * Records campaign progress when a dungeon floor is cleared. On the level-cleared event it fetches
 * the history record for the current dungeon, or creates and adds one. It raises the record's
 * unlocked level to the floor just finished when that floor is higher, then saves the history. The
 * listener is registered in Awake and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using LevelEditor;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CampaignRewardManager : MonoBehaviour
    {
        [SerializeField] private ADungeonSession dungeonSession;
        [SerializeField] private ADungeonPlayerSession dungeonPlayerSession;
        [SerializeField] private ScriptableCampaignPlayHistory campaignPlayHistory;

        #region API event listen
        void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);
        }
        #endregion

        private void OnLevelCleared(object obj)
        {
            var dungeonRewards = dungeonSession.GetAllDungeonRewards();

            var record = campaignPlayHistory.GetRecord(dungeonSession.DungeonConfig.ID);
            if (record == null)
            {
                record = new CampaignHistoryRecord(dungeonSession.DungeonConfig.ID);
                campaignPlayHistory.AddNewRecord(record);
            }

            // Only raises the level and never lowers it: replaying floor 2 with UnlockedLevel 5
            // leaves 5, while finishing floor 6 sets 6.
            if (dungeonPlayerSession.CurrentDungeonFloor > record.UnlockedLevel)
            {
                Debug.Log($"finish level: {dungeonPlayerSession.CurrentDungeonFloor}");
                record.UnlockedLevel = dungeonPlayerSession.CurrentDungeonFloor;
            }

            campaignPlayHistory.SaveData();

            CheckLevelHasReward(dungeonPlayerSession.CurrentDungeonFloor, dungeonRewards);
        }

        /// <summary>
        /// Returns true at the first config whose ModeLevel equals level, and false when none match
        /// or the sequence is empty.
        /// </summary>
        private bool CheckLevelHasReward(int level, IEnumerable<IDungeonRewardConfig> allReward)
        {
            foreach (var item in allReward)
            {
                if (item.ModeLevel == level)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
