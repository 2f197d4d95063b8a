/*
 * Keeps one progress record per campaign dungeon, stored as a JSON list under a single PlayerPrefs
 * key. The list loads lazily on first access through Saved, or on demand through LoadData.
 * GetRecord, HasRecord and AddNewRecord work only on the in-memory list, and nothing reaches
 * PlayerPrefs until SaveData is called. CampaignHistoryRecord is the stored entry, and its private
 * fields carry [SerializeField] so JsonUtility writes them.
 */
using System;
using System.Collections.Generic;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// The furthest floor the player reached in each campaign dungeon; kept in PlayerPrefs.
    [CreateAssetMenu(fileName = "ScriptableCampaignPlayHistory", menuName = "Collections/GameData/CampaignPlayHistory")]
    public class ScriptableCampaignPlayHistory : ScriptableObject, IDungeonPlayHistory
    {
        private const string SaveKey = "campaign_play_history";

        [Serializable]
        private class SavedRecords
        {
            public List<CampaignHistoryRecord> records = new List<CampaignHistoryRecord>();
        }

        private SavedRecords saved;

        private SavedRecords Saved
        {
            get
            {
                if (saved == null) LoadData();
                return saved;
            }
        }

        public void LoadData()
        {
            var json = PlayerPrefs.GetString(SaveKey, string.Empty);
            // A missing key, an empty string, or JSON that deserializes to null all start an empty
            // list. Calling this again replaces the in-memory list, so unsaved changes are
            // dropped.
            saved = (string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<SavedRecords>(json)) ?? new SavedRecords();
        }

        private List<CampaignHistoryRecord> Records => Saved.records;

        public IDungeonProgress GetRecord(int dungeonID)
        {
            // Returns the first record with this ID, or null when the dungeon has none.
            return Records.Find(record => record.CampaignID == dungeonID);
        }

        public bool HasRecord(int dungeonID)
        {
            return GetRecord(dungeonID) != null;
        }

        public void AddNewRecord(IDungeonProgress dungeonProgress)
        {
            // Any other IDungeonProgress implementation is copied into a CampaignHistoryRecord so
            // JsonUtility can serialize it. A CampaignHistoryRecord is stored by reference, so
            // later edits to it change the stored record.
            var record = dungeonProgress as CampaignHistoryRecord ?? new CampaignHistoryRecord(dungeonProgress.CampaignID)
            {
                UnlockedLevel = dungeonProgress.UnlockedLevel,
                MaxLeveLRewardClaimed = dungeonProgress.MaxLeveLRewardClaimed,
                RetryCount = dungeonProgress.RetryCount
            };
            // Removing first keeps at most one record per campaign ID. The replacement goes to the
            // end of the list.
            Records.RemoveAll(r => r.CampaignID == record.CampaignID);
            Records.Add(record);
        }

        public void SaveData()
        {
            // Goes through Saved, so saving before any load first reads the stored data and writes
            // it back unchanged.
            PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(Saved));
            PlayerPrefs.Save();
        }
    }

    [Serializable]
    public class CampaignHistoryRecord : IDungeonProgress
    {
        [SerializeField] private int campaignID;
        [SerializeField] private int unlockedLevel;
        [SerializeField] private int maxLevelRewardClaimed;
        [SerializeField] private int retryCount;

        public CampaignHistoryRecord(int dungeonId)
        {
            campaignID = dungeonId;
        }

        public int CampaignID { get => campaignID; set => campaignID = value; }
        public int UnlockedLevel { get => unlockedLevel; set => unlockedLevel = value; }
        public int MaxLeveLRewardClaimed { get => maxLevelRewardClaimed; set => maxLevelRewardClaimed = value; }
        public int RetryCount { get => retryCount; set => retryCount = value; }
    }
}

namespace CombatSystem.Content
{
    /// The tutorial's dungeon run data asset.
    [CreateAssetMenu(fileName = "ScriptableDungeonGameData", menuName = "Collections/GameData/DungeonGameData")]
    public class ScriptableDungeonGameData : ScriptableObject
    {
    }
}
