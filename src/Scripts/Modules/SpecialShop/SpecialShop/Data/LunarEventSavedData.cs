/*
 * Keeps LunarEventSavedData in LocalSaveManager. GetSavedData loads by key and, when nothing comes
 * back, creates a default record, saves it and returns it. SavedData saves a given record and
 * ignores null. The record starts with an empty id and isAlreadyShow false.
 */
using CombatSystem.Content;
using CombatSystem.Core;

public static class LunarEventSaveDataHelper
{
    /// <summary>
    /// Holds the same literal that GetKey returns, so the two match only while both are edited
    /// together.
    /// </summary>
    private static string key = "LunarEventData";

    public static LunarEventSavedData GetSavedData()
    {
        var saveManager = LocalSaveManager.GetInstance();
        LunarEventSavedData data = saveManager.LoadData<LunarEventSavedData>(key);
        if (data == null)
        {
            data  = new LunarEventSavedData();
            saveManager.Save(data);
        }
        return data;
    }
    public static void SavedData(LunarEventSavedData data)
    {
        var saveManager = LocalSaveManager.GetInstance();
        if (data == null)
        {
            return;
        }
        saveManager.Save(data);
    }
}
[System.Serializable]
public class LunarEventSavedData : ISavedData
{
    public string lunarEventId;
    public bool isAlreadyShow;

    public LunarEventSavedData()
    {
        lunarEventId = "";
        isAlreadyShow = false;
    }
    
    public string GetKey()
    {
        return "LunarEventData";
    }
}
