using System;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

public enum UnlockableFeature
{
    Equipment = 3,
}

/// The player's local choices (selected hero) and the feature locks read against campaign progress.
[CreateAssetMenu(fileName = "UserData", menuName = "RuntimeData/UserData", order = 0)]
public class ScriptableUserData : ScriptableObject
{
    private const string SaveKey = "user_data";

    [Serializable]
    public class UserSavedData
    {
        public int characterChooseID;
    }

    private UserSavedData savedData;

    public UserSavedData SavedData
    {
        get
        {
            if (savedData == null) LoadData();
            return savedData;
        }
    }

    public void LoadData()
    {
        var json = PlayerPrefs.GetString(SaveKey, string.Empty);
        savedData = (string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<UserSavedData>(json)) ?? new UserSavedData();
    }

    public void SaveData()
    {
        PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(SavedData));
        PlayerPrefs.Save();
    }

    public bool IsUnlockFeature(UnlockableFeature feature)
    {
        return IsUnlockFeature((int)feature);
    }

    // A feature without a lock config is open; a dungeon lock opens once that campaign floor is reached.
    public bool IsUnlockFeature(int featureLockID)
    {
        var config = ContentManager.Instance != null ? ContentManager.Instance.GetFeatureLockConfig(featureLockID) : null;
        if (config == null) return true;
        switch (config.UnlockType)
        {
            case FeatureUnlockConditionType.DungeonLevel:
                var progress = CampaignProgress(config.DungeonID);
                return progress != null && progress.UnlockedLevel >= config.DungeonFloor;
            case FeatureUnlockConditionType.AccountLevel:
                // No account level is kept on this client: only level-1 locks are open.
                return config.AccountLevel <= 1;
            default:
                return true;
        }
    }

    private static LevelEditor.Core.IDungeonProgress CampaignProgress(int dungeonID)
    {
        try
        {
            return APIManager.Data?.GameViewModel?.GetDungeonProgress(dungeonID);
        }
        catch (NullReferenceException)
        {
            // The dungeon user data has not been fetched yet.
            return null;
        }
    }
}
