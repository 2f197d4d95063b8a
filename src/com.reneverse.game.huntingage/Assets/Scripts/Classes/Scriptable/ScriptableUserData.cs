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

    // Open when the server lists it as unlocked, when it has no lock config, or when its campaign floor is reached.
    public bool IsUnlockFeature(int featureLockID)
    {
        var unlocked = APIManager.Data?.VmMyInfo?.MyInfo?.game_feature_unlocked;
        if (unlocked != null && unlocked.Contains(featureLockID)) return true;
        var content = ContentManager.Instance;
        var config = content != null && content.Initialized ? content.GetFeatureLockConfig(featureLockID) : null;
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
